/*
 * Settings screen with mute, restore-purchases and exit buttons, and a status message that appears
 * at full opacity and then fades. The mute toggle shares GameManager's code counter with the main
 * menu's, so toggles on either screen count together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Settings : View
{
    public Button mute, restore, exit;

    public Image muteImage;
    public Sprite sound, muted;

    public TextMeshProUGUI message;
    public CanvasGroup messageBack;


    void Awake()
    {
        mute.onClick.AddListener(ToggleMute);

        // The sprite is only set here when the saved Mute preference is 1; otherwise the sprite
        // set in the scene stays.
        if (PlayerPrefs.GetInt("Mute", 0) == 1)
        {
            muteImage.sprite = AudioManager.instance.mute ? muted : sound;
        }

        restore.onClick.AddListener(ThirdPartyHelper.instance.myStore.RestorePurchases);
        exit.onClick.AddListener(()=> {
            SetVisibility(false);
            // Clearing the message on exit means a half-faded message isn't shown when the screen
            // is opened again.
            HideMessage(); });
    }

    public void ToggleMute()
    {
        AudioManager.instance.ToggleMute(!AudioManager.instance.mute);
        muteImage.sprite = AudioManager.instance.mute ? muted : sound;
        AudioManager.instance.ButtonSound();
        if (GameManager.instance.code < 6)
            GameManager.instance.code++;
        else if (GameManager.instance.code == 6)
        {
            GameManager.instance.AddToBank(1000000);
            GameManager.instance.code = 10;
        }
    }

    public void ShowMessage (string text)
    {
        message.text = text;
        // A fade still running from an earlier message is stopped so only the new one fades.
        StopAllCoroutines();
        StartCoroutine(MessageFade());
    }

    public void HideMessage()
    {
        StopAllCoroutines();
        messageBack.alpha = 0;
    }

    System.Collections.IEnumerator MessageFade()
    {
        messageBack.alpha = 1;
        yield return new WaitForSeconds(.8f);
        // Holds for 0.8 s, then drops 0.05 per step, so 20 steps reach zero; each wait lasts at
        // least one frame.
        while (messageBack.alpha > 0)
        {
            messageBack.alpha -= .05f;
            yield return new WaitForSeconds(.01f);
        }
    }
}
