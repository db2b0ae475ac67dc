using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store-rating prompt with accept and decline buttons.
/// </summary>
public class RateUs : View
{
    // Start is called before the first frame update
    void Awake()
    {
        // Expects the first child to hold a "Buttons" object with "Decline" and "Accept" children.
        Transform options = transform.GetChild(0);
        Transform buttons = options.Find("Buttons");
        buttons.Find("Decline").GetComponent<Button>().onClick.AddListener(() => ChoiceMade(false));
        buttons.Find("Accept").GetComponent<Button>().onClick.AddListener(()=> ChoiceMade(true));
    }

    /// <summary>
    /// Player has made a decision to review or not
    /// </summary>
    /// <param name="accepted"></param>
    private void ChoiceMade(bool accepted)
    {
        AudioManager.instance.ButtonSound();
        if (accepted)
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.copter&hl=en");

        GameManager.instance.uiManager.rateDismiss(accepted);
        SetVisibility(false);
    }
}
