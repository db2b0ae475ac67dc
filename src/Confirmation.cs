using UnityEngine;
using UnityEngine.UI;

public class Confirmation : View
{
    private bool awoken;

    private Button confirm, cancel;

    /// <summary>
    /// Awake may also run from SetConfirm or SetCancel before Unity calls it, so the awoken flag
    /// guards the lookups and the listeners.
    /// </summary>
    void Awake()
    {
        if (awoken) return;
        confirm = transform.Find("Panel").Find("Confirm").GetComponent<Button>();
        cancel = transform.Find("Panel").Find("Cancel").GetComponent<Button>();
        cancel.onClick.AddListener(AudioManager.instance.ButtonSound);
        cancel.onClick.AddListener(() => SetVisibility(false));
        awoken = true;
    }

    public void SetConfirm(UnityEngine.Events.UnityAction call)
    {
        if (!awoken)
            Awake();

        // Previous confirm actions are cleared so each confirmation runs only the latest action,
        // then hides itself.
        confirm.onClick.RemoveAllListeners();
        confirm.onClick.AddListener(call);
        confirm.onClick.AddListener(() => SetVisibility(false));
    }

    public void SetCancel(UnityEngine.Events.UnityAction call)
    {
        if (!awoken)
            Awake();

        // Clearing the listeners also drops the button sound and hide added in Awake; hiding is
        // re-added here.
        cancel.onClick.RemoveAllListeners();
        cancel.onClick.AddListener(call);
        cancel.onClick.AddListener(() => SetVisibility(false));
    }
}
