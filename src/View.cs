/*
 * Base for UI screens, shown or hidden through its GameObject's active state.
 */
using UnityEngine;

public class View : MonoBehaviour
{
    public void SetVisibility(bool visible) { gameObject.SetActive(visible); }
    public bool Visibility() { return gameObject.activeInHierarchy; }
}
