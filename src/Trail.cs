/*
 * Shop entry asset for a trail: a display name, icon, price, enabled flag and trail prefab. The
 * IPurchaseable getters return the fields directly.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Trail", menuName = "Trail")]
public class Trail : ScriptableObject, IPurchaseable
{
    [UniqueIdentifier]
    public string ID; 

    [Tooltip("The name that will be displayed in the shop")]
    public string displayName;

    [Tooltip("The icon that will be displayed in the shop")]
    public Sprite icon;

    [Tooltip("The trail prefab")]
    public GameObject trail;

    [Tooltip("Whether or not the customization is enabled in the game")]
    public bool enabled = true;

    [Tooltip("The gem price for the trail")]
    public int price = 2;

    [Tooltip("Type of customization")]
    CustomizationType type = CustomizationType.Trail;

    public int GetPrice()
    {
        return price;
    }

    public string GetName()
    {
        return displayName;
    }

    public Sprite GetIcon()
    {
        return icon;
    }

    public CustomizationType GetCType()
    {
        return type;
    }
}
