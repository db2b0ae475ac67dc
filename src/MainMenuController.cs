/*
 * Main menu screen whose Set methods let other code attach handlers to its buttons, plus a
 * remove-ads panel, a mute toggle, highscore text and debug controls. Most Set methods add
 * listeners without clearing, so calling one twice runs its handler twice per click; only the
 * leaderboard setter replaces its listeners. The remove-ads panel opens from the no-ads button and
 * closes from cancel or purchase.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MainMenuController : View
{
    public Button screenButton, settingsButton, customizeButton, noAdsButton, leaderboards, cancel, purchase, reward, missionBtn;
    public TextMeshProUGUI highscore;
    public GameObject removeAds;

    public Image muteImage;
    public Sprite sound, muted;
    public GameObject mute;
    private InputField startTimeDisplay;
    public GameObject ringB, noRingB;

    public void SetOnScreenClick(UnityEngine.Events.UnityAction call) { screenButton.onClick.AddListener(call); }
    public void SetOnSettingsClick(UnityEngine.Events.UnityAction call) { settingsButton.onClick.AddListener(call); }
    public void SetOnCustomizeClick(UnityEngine.Events.UnityAction call) { customizeButton.onClick.AddListener(call); }
    public void SetOnNoAdsClick(UnityEngine.Events.UnityAction call) { noAdsButton.onClick.AddListener(call); }
    public void SetOnMissionClick(UnityEngine.Events.UnityAction call) { missionBtn.onClick.AddListener(call); }
    public void SetOnLeaderboardClick(UnityEngine.Events.UnityAction call) { leaderboards.onClick.RemoveAllListeners();  leaderboards.onClick.AddListener(call); }

    public void SetOnPurchase( UnityEngine.Events.UnityAction call)
    {
        // Registered ahead of the caller's handler, so the panel closes before the purchase action
        // runs.
        purchase.onClick.AddListener(() => { removeAds.SetActive(false); });
        purchase.onClick.AddListener(call);
    }

    public void SetShowRemoveAds() {
        noAdsButton.onClick.AddListener(() => { removeAds.SetActive(true); });
    }

    public void SetOnCancel() { cancel.onClick.AddListener(() => { removeAds.SetActive(false); }); }

    public void SetActiveLeaderboards(bool active) { leaderboards.interactable = active; }

    /// <summary>
    /// Sets the visibility of the remove-ads button
    /// </summary>
    /// <param name="visible">Enable State</param>
    public void NoAdsVisible(bool visible = false) { noAdsButton.gameObject.SetActive(visible); }

    public void LoadHighscore() {
        highscore.text = GameManager.instance.highscore.ToString();
    }

    public void ToggleMute()
    {
        // The sprite is read after toggling, so it shows the new state. Each toggle below 6
        // advances the shared code counter; the toggle that finds 6 adds 1000000 to the bank and
        // sets it to 10, after which neither branch matches.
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

    public void ToggleRings(bool ring)
    {
        GameManager.instance.stageManager.ringDebug = ring;
        // Each object flips its own state whatever ring is, so the two stay opposite only if they
        // start opposite.
        ringB.SetActive(!ringB.gameObject.activeInHierarchy);
        noRingB.SetActive(!noRingB.gameObject.activeInHierarchy);
    }

    public void ChangeStartTime(float time)
    {
        // The input field is found under Panel/StartTimeDisplay on first use and kept.
        if (startTimeDisplay == null)
            startTimeDisplay = transform.Find("Panel").Find("StartTimeDisplay").GetComponent<InputField>();

        // Scaled by -60, e.g. a time of 2 gives a debugStart of -120; the display shows the
        // unscaled value.
        GameManager.instance.debugStart = time * -60;
        startTimeDisplay.text = time.ToString();
    }
}
