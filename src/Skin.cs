/*
 * Shop entry asset for a helicopter skin: a display name, icon, price, enabled flag and the prefab
 * to spawn. The IPurchaseable getters return the matching fields directly. The ID carries the
 * UniqueIdentifier attribute, and its tooltip describes it as the key for saved preferences.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Skin", menuName = "Skin")]
public class Skin : ScriptableObject, IPurchaseable
{

    [Tooltip("The unique identifier for this skin, used as the key while saving user preferences")]
    [UniqueIdentifier]
    public string ID;

    [Tooltip("The name that will be displayed in the shop")]
    public string displayName;

    [Tooltip("The icon that will be displayed in the shop")]
    public Sprite icon;

    [Tooltip("Type of customization")]
    CustomizationType type;

    [Tooltip("Whether or not the customization is enabled in the game")]
    public bool enabled = true;

    /// <summary>
    /// The skin prefab this entry stands for.
    /// </summary>
    public GameObject skin;
    [Tooltip("Price of the customization")]
    public int price = 2;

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
