/*
 * Drives the game's screen flow. Awake loads every UI prefab from Resources, and each screen is
 * then built under the canvas the first time it is needed and only shown or hidden after that.
 * currentUIView tracks the visible View, and most load methods hide it before showing their own,
 * so Start must run loadMainMenu before any other screen loads. currentUI is a coarse state that
 * OnClick reads to decide whether a tap restarts the game. The class also gathers per-run stats
 * for the analytics event in SessionFinished, and decides when to show the rate prompt from
 * counters and timestamps kept in PlayerPrefs. Coroutines animate the gem and streak messages and
 * the revive countdown.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Firebase.Analytics;
using Calmevia;
using System;
using Object = UnityEngine.Object;

public class UIManager : MonoBehaviour {
	public enum UIType {
		MainMenu,
		Customize,
		GameScreen,
		GameOver
	}

	public Canvas canvas;
	public UIType currentUI = UIType.MainMenu;

	/// <summary>
	/// Only loadMainMenu checks this for null; every other screen load dereferences it directly.
	/// </summary>
	View currentUIView;

	// UI Prefabs
	private Object globalUI; 
	private Object mainMenuUI;
	private Object gameScreenUI;
	private Object gameOverUI;
	private Object customizeScreenUI;
	private Object continueUI;
	private Object pauseUI;
	private Object confirmationUI;
	private Object rateUsUI;
	private Object tutorialUI;
	private Object settingsUI;
	private Object missionsUI;

	public MainMenuController main { get; private set; }
	public View gameScreen { get; private set; }
	public View gameover { get; private set; }
	public CustomizeController customize { get; private set; }
	public View continueView { get; private set; }
	public View pause { get; private set; }
	public Confirmation confirmation { get; private set; }
	public View rateUs { get; private set; }
	public View tutorial { get; private set; }
	public Settings settings { get; private set; }
	public Missions missions { get; private set; }

	TextMeshProUGUI gemTotal;
	TextMeshProUGUI scoreTotal;
	CanvasGroup message;
	TextMeshProUGUI messageWords;
	TextMeshProUGUI messageNumbers;
	/// <summary>
	/// True once the current run has used its revive. It blocks the tap-to-restart in OnClick and a
	/// second revive offer in ReviveTimer, and loadMainMenu clears it.
	/// </summary>
	bool revived;

	// Revive
	GameObject revive;
	Image timer;
	// Gems
	GameObject doubleGems;
	TextMeshProUGUI doubleGemsDisplay;
	TextMeshProUGUI gemsDisplay;

	GameObject preview;

	public int innerRingCount;
	public int outerRingCount;
	public string diedOn;
	public int gemsCollected;
	CanvasGroup gemAdded;
	/// <summary>
	/// Time the rate prompt was last shown, or the first launch. It is persisted as a
	/// DateTime.ToBinary string under "sysString".
	/// </summary>
	DateTime dateShown;
	DateTime paused;

	/// <summary>
	/// Time.time at which the current session started. loadRateUs waits rateUsSessionDelay seconds
	/// past this before prompting.
	/// </summary>
	float sessionDelay;
	bool playedBefore;

	public int timesShown { get; private set; }
	public bool rated { get; private set; }
	public RectTransform gemIcon { get; private set; }
	public bool revivePressed { get; private set; }
	public bool doublePressed { get; private set; }

	int scoreRevived;
	/// <summary>
	/// Time.time when the game-over revive check ran; SessionFinished subtracts GameManager's
	/// beginning from it to get the run's duration.
	/// </summary>
	float ending;

	public Sprite heart;

	void Awake () {
		if(!canvas)
			Debug.LogError("Canvas not set in UIManager");

		// Registering in Awake lets GameManager call back before Start runs. GameManager.instance
		// must already exist at this point.
		GameManager.instance.uiManager = this;

		globalUI = Resources.Load("Prefabs/UI/Global", typeof(GameObject));
		mainMenuUI = Resources.Load("Prefabs/UI/Main Menu", typeof(GameObject));
		gameScreenUI = Resources.Load("Prefabs/UI/Game Screen", typeof(GameObject));
		gameOverUI = Resources.Load("Prefabs/UI/Game Over", typeof(GameObject));
		customizeScreenUI = Resources.Load("Prefabs/UI/Customize Screen", typeof(GameObject));
		continueUI = Resources.Load("Prefabs/UI/Continue", typeof(GameObject));
		pauseUI = Resources.Load("Prefabs/UI/Pause", typeof(GameObject));
		confirmationUI = Resources.Load("Prefabs/UI/Confirmation", typeof(GameObject));
		rateUsUI = Resources.Load("Prefabs/UI/Rate Us", typeof(GameObject));
		tutorialUI = Resources.Load("Prefabs/UI/Tutorial", typeof(GameObject));
		settingsUI = Resources.Load("Prefabs/UI/Settings", typeof(GameObject));
		missionsUI = Resources.Load("Prefabs/UI/Missions", typeof(GameObject));

		preview = GameObject.FindGameObjectWithTag("PreviewCamera");

		rated = PlayerPrefs.GetInt("rated", 0) == 1;
		timesShown = PlayerPrefs.GetInt("RateShown", 0);
		playedBefore = PlayerPrefs.GetInt("played", 0) == 1;

		// The "-1" default marks a stamp that was never stored. In that case the current time is
		// saved, so the first rate-prompt delay counts from the first launch.
		long stamp = Convert.ToInt64(PlayerPrefs.GetString("sysString", "-1"));

		if (stamp != -1)
			dateShown = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("sysString")));
		else {
			dateShown = DateTime.Now;
			PlayerPrefs.SetString("sysString", dateShown.ToBinary().ToString());
		}

		sessionDelay = Time.time;
	}

	void OnClick () {
		// currentUI only becomes GameOver after WaitForAnimation's one-second wait, so taps during
		// the game-over animation do nothing. Revive also sets it back to MainMenu.
		if(currentUI == UIType.GameOver && !revived)
			GameManager.instance.RestartGame();
	}

	public void rateDismiss (bool accepted) {
		rated = accepted;
		PlayerPrefs.SetInt("rated", rated ? 1 : 0);
	}

	void Start () {
		loadGlobal();
		loadMainMenu();

		AudioManager.instance.PlayMusic();
	}

	public void StartGame () {	
		preview.SetActive(false);
		GameManager.instance.previewPad.gameObject.SetActive(false);
		AudioManager.instance.StopMusic();
		gemsCollected = 0;
		scoreRevived = 0;

		loadGameScreen();
	}

	public void GameOver () {
		loadGameOverScreen();
	}

	public void RestartGame () {
		Leaderboards.SetScore("highscores", GameManager.instance.score);

		// Must run before the ring counters are reset below, because the analytics event reads
		// them.
		SessionFinished();

		innerRingCount = 0;
		outerRingCount = 0;
		loadMainMenu();
		loadRateUs();
	}

	public void loadRateUs () {
		ParseHelper helper = ThirdPartyHelper.instance.parseHelper;

		if(!helper.rateUsEnabled) return;

		// Every condition must pass. For example, with sessionDelay 10 and rateUsSessionDelay 60,
		// Time.time must exceed 70. SendRateUsDelay gets true only before the first showing, so
		// the first prompt can use its own delay.
		if(!rated && timesShown < helper.rateUsShowLimit &&
			sessionDelay + helper.rateUsSessionDelay < Time.time &&
			dateShown.AddSeconds (helper.SendRateUsDelay(timesShown < 1)) < DateTime.Now) {

			// On first show the prompt is instantiated and moved to last sibling so it draws above
			// the other screens; on later shows it is only made visible.
			if(rateUs == null) {
				GameObject rateGO = loadUI(rateUsUI);
				rateUs = rateGO.GetComponent<View>();
				rateUs.transform.SetAsLastSibling();
			}
			else
				rateUs.SetVisibility(true);

			// The pre-increment stores the new count, so the limit check counts this showing.
			PlayerPrefs.SetInt("RateShown", ++timesShown);

			dateShown = DateTime.Now;
			PlayerPrefs.SetString("sysString", dateShown.ToBinary().ToString());
		}
	}

	public void OpenCustomize () {
		AudioManager.instance.ButtonSound();
		loadCustomizeScreen();
	}

	public void setScore (int score) {
		if(scoreTotal != null)
			scoreTotal.text = score.ToString();
	}

	public void setGems (int amount, int added) {
		// added accumulates the gems picked up this run, while amount is the bank total that is
		// displayed.
		gemsCollected += added;

		if(gemTotal != null)
			gemTotal.text = amount.ToString();
	}

	void loadGlobal () {
		GameObject ui = loadUI(globalUI);
		// Takes the first TextMeshProUGUI, Image and CanvasGroup found under the Global prefab, so
		// the prefab's child order decides which elements these are.
		gemTotal = ui.GetComponentInChildren<TextMeshProUGUI>();
		gemTotal.text = GameManager.instance.gems.ToString();
		gemIcon = ui.GetComponentInChildren<Image>().GetComponent<RectTransform>();
		gemAdded = ui.GetComponentInChildren<CanvasGroup>();
		// The gem popup stays hidden until FadeMessage() shows it.
		gemAdded.alpha = 0;
	}

	void loadMainMenu () {
		if(currentUIView != null)
			currentUIView.SetVisibility(false);

		GameObject ui;
		MainMenuController mainMenu;

		// The menu is built and its listeners attached only once; reopening it reuses the same
		// instance, so no listener is added twice.
		if(main == null) {
			// instantiate
			ui = loadUI(mainMenuUI);
			mainMenu = ui.GetComponent<MainMenuController>();

			// listeners
			mainMenu.SetOnScreenClick(GameManager.instance.StartGame);
			mainMenu.SetOnCustomizeClick(OpenCustomize);
			mainMenu.SetOnSettingsClick(loadSettings);
			mainMenu.NoAdsVisible(false);
			mainMenu.SetOnNoAdsClick(ThirdPartyHelper.instance.myStore.BuyNonConsumable);
			mainMenu.reward.onClick.AddListener(GameManager.instance.GiveReward);
			mainMenu.SetOnMissionClick(loadMissionScreen);

			mainMenu.SetOnLeaderboardClick(delegate {
				Leaderboards.ShowDialog("highscores");
			});
			mainMenu.leaderboards.GetComponent<Image>().color = Color.white;

			// game object
			main = mainMenu;
		}
		else {
			ui = main.gameObject;
			mainMenu = main;
		}

		mainMenu.LoadHighscore();

		mainMenu.SetVisibility(true);
		// Only activate reward if it's past time
		mainMenu.reward.gameObject.SetActive(DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("rewardAlert"))).Date == DateTime.Now.Date);
		// Per-run flags are cleared whenever the menu is shown, which is how a restarted run gets
		// a fresh revive.
		revived = false;
		revivePressed = false;
		doublePressed = false;

		preview.SetActive(true);
		GameManager.instance.previewPad.gameObject.SetActive(true);
		PreviewCarousel.instance.MainOpened();
		// The menu frames the preview at size 4.02, while loadCustomizeScreen zooms in to 2.
		preview.GetComponent<Camera>().orthographicSize = 4.02f;
		gemTotal.text = GameManager.instance.gems.ToString();

		currentUIView = mainMenu;
		currentUI = UIType.MainMenu;
	}

	void loadGameScreen () {
		currentUIView.SetVisibility(false);

		GameObject ui;

		if(gameScreen == null) {
			// instantiate
			ui = loadUI(gameScreenUI);
			scoreTotal = ui.GetComponentInChildren<TextMeshProUGUI>();
			scoreTotal.text = "0";

			message = ui.transform.Find("RingMessage").GetComponent<CanvasGroup>();
			messageWords = message.transform.Find("Word").GetComponent<TextMeshProUGUI>();
			messageNumbers = message.transform.Find("Number").GetComponent<TextMeshProUGUI>();

			// game object
			gameScreen = ui.GetComponent<View>();
		}
		else {
			ui = gameScreen.gameObject;
		}

		gemTotal.text = GameManager.instance.gems.ToString();

		currentUIView = gameScreen;
		currentUIView.SetVisibility(true);

		// On a first play, the tutorial replaces the game screen as currentUIView and freezes time
		// until its button calls Resume.
		if(!playedBefore)
			loadTutorialScreen();

		currentUI = UIType.GameScreen;
	}

	void loadGameOverScreen () {
		currentUIView.SetVisibility(false);

		GameObject ui;

		if(gameover == null) {
			// instantiate
			ui = loadUI(gameOverUI);

			revive = ui.transform.Find("Revive").gameObject;
			Button button = revive.GetComponentInChildren<Button>();
			button.onClick.AddListener(RevivePressed);

			// game object
			gameover = ui.GetComponent<View>();

			timer = revive.transform.Find("Timer").GetComponent<Image>();

			doubleGems = gameover.transform.Find("DoubleGems").gameObject;
			doubleGemsDisplay = doubleGems.transform.Find("GemsCollected").GetComponent<TextMeshProUGUI>();
			gemsDisplay = gameover.transform.Find("Gems").GetComponentInChildren<TextMeshProUGUI>();
		}
		else {
			ui = gameover.gameObject;
			// The doubling panel is hidden on reuse; ReviveTimer enables it again when gems were
			// collected.
			doubleGems.SetActive(false);
		}
		if(ThirdPartyHelper.instance.no_ads) {
			// Without ads, reviving needs no video, so the revive button shows the heart icon.
			revive.transform.Find("Icon").GetComponent<Image>().sprite = heart;
		}

		TextMeshProUGUI score = ui.transform.Find("Score").GetComponent<TextMeshProUGUI>();
		score.text = GameManager.instance.score.ToString();

		TextMeshProUGUI highscore = ui.transform.Find("Best Score").GetComponent<TextMeshProUGUI>();
		highscore.text = "Best: " + GameManager.instance.highscore.ToString();

		doubleGemsDisplay.text = gemsCollected.ToString();
		gemsDisplay.text = gemsCollected.ToString();

		currentUIView = gameover;
		currentUIView.SetVisibility(true);

		// A free revive is used up here: the countdown is skipped and the player is revived at
		// once.
		if(!GameManager.instance.freeRevive)
			StartCoroutine(ReviveTimer(timer));
		else {
			GameManager.instance.freeRevive = false;
			Revive();
		}

		StartCoroutine(WaitForAnimation(UIType.GameOver, 1f));
	}

	void loadContinueScreen () {
		currentUIView.SetVisibility(false);

		GameObject ui;

		if(continueView == null) {
			// instantiate
			ui = loadUI(continueUI);
			Button button = ui.GetComponentInChildren<Button>();
			button.onClick.AddListener(delegate {
				AudioManager.instance.TapToPlay();
				Resume();
			});

			// game object
			continueView = ui.GetComponent<View>();
		}
		else {
			ui = continueView.gameObject;
		}

		currentUIView = continueView;
		currentUIView.SetVisibility(true);
	}

	void loadPauseScreen () {
		currentUIView.SetVisibility(false);

		GameObject ui;

		if(pause == null) {
			// instantiate
			ui = loadUI(pauseUI);
			Button button = ui.GetComponentInChildren<Button>();
			button.onClick.AddListener(delegate {
				AudioManager.instance.PlayCopter();
				AudioManager.instance.TapToPlay();
				Resume();
			});

			// game object
			pause = ui.GetComponent<View>();
		}
		else {
			ui = pause.gameObject;
		}

		currentUIView = pause;
		currentUIView.SetVisibility(true);
	}

	void loadTutorialScreen () {
		currentUIView.SetVisibility(false);

		GameObject ui;

		if(tutorial == null) {
			// instantiate
			ui = loadUI(tutorialUI);
			tutorial = ui.GetComponent<View>();
			Button button = tutorial.GetComponentInChildren<Button>();
			button.onClick.AddListener(delegate {
				PlayerPrefs.SetInt("played", 1);
				playedBefore = true;

				AudioManager.instance.PlayCopter();
				AudioManager.instance.TapToPlay();
				Resume();
			});
		}
		else {
			ui = tutorial.gameObject;
		}

		currentUIView = tutorial;
		currentUIView.SetVisibility(true);

		Time.timeScale = 0;
		AudioManager.instance.StopCopterBeat();
	}

	/// <summary>
	/// This is an overlay: it does not touch currentUIView, and passing first as false keeps it in
	/// front of earlier siblings instead of moving it to the back.
	/// </summary>
	public void loadConfirmationScreen (UnityEngine.Events.UnityAction call) {
		if(confirmation == null)
			confirmation = loadUI(confirmationUI, false).GetComponent<Confirmation>();

		confirmation.SetConfirm(call);
		confirmation.SetVisibility(true);
	}

	public void loadSettings () {
		if(settings == null) {
			GameObject ui = loadUI(settingsUI);
			settings = ui.GetComponent<Settings>();
			settings.transform.SetAsLastSibling();
		}
		else
			settings.SetVisibility(true);
	}

	void loadMissionScreen () {
		currentUIView.SetVisibility(false);
		// Setting currentUI to MainMenu means a tap on the missions screen cannot trigger
		// OnClick's restart.
		currentUI = UIType.MainMenu;

		GameObject ui;
		if(missions == null) {
			ui = loadUI(missionsUI);
			missions = ui.GetComponent<Missions>();
		}
		else
			ui = missions.gameObject;

		preview.SetActive(false);
		GameManager.instance.previewPad.gameObject.SetActive(false);

		currentUIView = missions;
		currentUIView.SetVisibility(true);
	}
	
	public void RevivePressed () {
		StopCoroutine("ReviveTimer");
		revivePressed = true;

		// With ads on, the revive happens only in the rewarded video's callback; with no ads it
		// happens immediately.
		if(!ThirdPartyHelper.instance.no_ads) {
			GameManager.instance.ShowRewardedVideo(delegate { 
				GameManager.instance.uiManager.Revive();
			});
		}
		else
			GameManager.instance.uiManager.Revive();
	}

	public void DoublePressed () {
		doublePressed = true;

		GameManager.instance.ShowRewardedVideo(delegate {
			GameManager.instance.uiManager.DoubleGems();
		});
	}

	public void Revive () {
		AudioManager.instance.StopSoundFX();
		AudioManager.instance.ButtonSound();
		revivePressed = false;
		revived = true;
		// Setting currentUI away from GameOver stops OnClick from restarting. The continue screen
		// then waits, with time frozen, until a tap calls Resume.
		currentUI = UIType.MainMenu;
		GameManager.instance.Revive();

		// Records the score at revival for the session log, after Revive's StartGame has reset it.
		scoreRevived = GameManager.instance.score;

		loadContinueScreen();

		Time.timeScale = 0;
	}

	public void DoubleGems () {
		doublePressed = false;
		// Adds the run's gemsCollected to the bank once more and hides the offer.
		GameManager.instance.AddToBank(gemsCollected);
		doubleGems.SetActive(false);
	}

	void loadCustomizeScreen() {
		currentUIView.SetVisibility(false);
		currentUI = UIType.Customize;

		GameObject ui;

		if(customize == null) {
			ui = loadUI(customizeScreenUI);
			ui.GetComponent<CustomizeController>().SetOnExitClick(LoadMainFromCustomization);
			customize = ui.GetComponent<CustomizeController>();
		}
		else {
			ui = customize.gameObject;
		}

		customize.CheckConnection();

		preview.SetActive(true);
		GameManager.instance.previewPad.gameObject.SetActive(true);
		PreviewCarousel.instance.CustomizeOpened();
		preview.GetComponent<Camera>().orthographicSize = 2f;
		currentUIView = customize;
		currentUIView.SetVisibility(true);

		ui.GetComponent<CustomizeController>().HideMessage();
	}

	public void LoadMainFromCustomization() {
		AudioManager.instance.ButtonSound();
		loadMainMenu();
	}

	GameObject loadUI (Object ui, bool first = true) {
		GameObject instantiated = Instantiate(ui) as GameObject;
		// Passing false for worldPositionStays keeps the prefab's own layout under the canvas.
		instantiated.transform.SetParent(canvas.transform, false);

		if(first)
			instantiated.transform.SetAsFirstSibling();

		instantiated.SetActive(true);

		return instantiated;
	}

	public void BackButtonPressed () {
		if(GameManager.instance == null) return;
		if(GameManager.instance.playerController == null) return;

		// Pausing happens only while a run is being played; on the menus this does nothing.
		if(GameManager.instance.playerController.playerState == PlayerController.PlayerState.Playing) {
			Time.timeScale = 0;
			loadPauseScreen();
			AudioManager.instance.StopCopterBeat();
		}
	}

	public void Resume () {
		Time.timeScale = 1;
		Debug.Log(currentUIView.name);

		loadGameScreen();
	}

	public void GainGem () {
		StartCoroutine(FadeMessage());
	}

	public void StreakMessage (int points, string word) {
		StartCoroutine(FadeMessage(points, word));
		StartCoroutine(TranslateMessage());
	}

	void SessionFinished () {
		// duration is ending minus beginning, and ending is set in ReviveTimer when the game-over
		// screen opens.
		Calmevia.Analytics.LogEvent("game_played", new Parameter[] {
			new Parameter (FirebaseAnalytics.ParameterScore, GameManager.instance.score),
			new Parameter ("gems_collected", gemsCollected),
			new Parameter ("duration", ending-GameManager.instance.beginning),
			new Parameter ("score_at_revival", scoreRevived),
			new Parameter ("rings_outer", outerRingCount),
			new Parameter ("rings_inner", innerRingCount),
			new Parameter ("revived", revived ? 1 : 0),
			new Parameter ("died_on", diedOn),
			new Parameter ("muted", AudioManager.instance.mute ? 1 : 0),
			new Parameter ("skin", GameManager.instance.GetCustomizeInfo(true)),
			new Parameter ("trail", GameManager.instance.GetCustomizeInfo(false))
		});
	}

	public void StoreIntialized () {
		// Called once the store is ready; the No Ads button is shown only while ads have not been
		// removed. main must already exist.
		main.NoAdsVisible(!ThirdPartyHelper.instance.no_ads);
	}

	void OnApplicationPause (bool pauseStatus) {
		Calmevia.Analytics.OnPause(pauseStatus);
		if(pauseStatus) {
			paused = DateTime.Now;
			// Going to the background pauses the run the same way the back button does, but only
			// while the player is in the Playing state.
			BackButtonPressed();
		}
		else {
			// Returning after more than five minutes in the background restarts the session clock,
			// so the rate prompt waits out its delay again.
			if(paused.AddMinutes(5) < DateTime.Now)
				sessionDelay = Time.time;
		}
	}

	IEnumerator WaitForAnimation(UIType newUI, float seconds) {
		// WaitForSeconds uses scaled time, so this wait stalls while timeScale is 0.
		yield return new WaitForSeconds (seconds);

		currentUI = newUI;
	}

	#region Messages

	/// <summary>
	/// Shows the streak message, holds it for 0.25 s, then fades it out in 0.025 steps: 40 steps.
	/// Each wait is shorter than a frame, so each step takes about one frame.
	/// </summary>
	public IEnumerator FadeMessage (int numbers=2, string words="AWESOME") {
		messageWords.text = words;
		messageNumbers.text = "+" + numbers.ToString();

		message.alpha = 1;

		yield return new WaitForSeconds (0.25f);

		while (message.alpha > 0) {
			message.alpha -= 0.025f;
			yield return new WaitForSeconds (0.00005f);

			if (message == null) yield break;
		}
	}

	public IEnumerator FadeMessage () {
		bool special = GameManager.instance.CheckGemType();

		// A special gem shows +3 and a normal gem +1.
		gemAdded.GetComponent<TextMeshProUGUI>().text = "+ " + (special ? "3" : "1");
		gemAdded.GetComponent<RectTransform>().anchoredPosition = new Vector2(-130, -230);
		gemAdded.alpha = 1;

		yield return new WaitForSeconds (0.05f);

		// Fades out over 100 steps while rising 1.5 units per step, 150 units in all. The gems are
		// banked only after the fade finishes.
		while (gemAdded.alpha > 0) {
			gemAdded.alpha -= 0.01f;
			gemAdded.GetComponent<RectTransform>().anchoredPosition += Vector2.up * 1.5f;
			yield return new WaitForSeconds (0.0095f);

			if (gemAdded == null) yield break;
		}
		GameManager.instance.AddToBank(special ? 3 : 1);
	}

	/// <summary>
	/// Moves the streak message up 2 units per step while it is visible, then restores its starting
	/// position so the next message starts from the same place.
	/// </summary>
	public IEnumerator TranslateMessage () {
		RectTransform t = message.transform as RectTransform;
		Vector2 pos = t.anchoredPosition;

		while (message.alpha > 0) {
			t.anchoredPosition += new Vector2(0, 1) * 2;
			yield return new WaitForSeconds (0.00005f);

			if (message == null) yield break;
		}

		t.anchoredPosition = pos;
	}

	IEnumerator ReviveTimer (Image timer) {
		// The revive offer is skipped when the score is under 10, when the run was already
		// revived, or on device when no rewarded video is loaded and ads are on; in those cases
		// only gem doubling is offered.
		if(GameManager.instance.score < 10 || revived || (!Application.isEditor && !GameManager.instance.rewardedVideoLoaded && ! ThirdPartyHelper.instance.no_ads)) {
			timer.transform.parent.GetComponent<CanvasGroup>().alpha = 0;
			timer.transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = false;
			doubleGems.SetActive(gemsCollected > 0);

			// Both branches record the end time, so SessionFinished has a duration whether or not
			// a revive is offered.
			ending = Time.time;

			yield break;
		}

		ending = Time.time;

		CanvasGroup revive = timer.transform.parent.GetComponent<CanvasGroup>();
		revive.alpha = 1;
		revive.blocksRaycasts = true;
		timer.fillAmount = 1;

		yield return new WaitForSeconds (0.08f);

		AudioManager.instance.PlaySoundFX(AudioManager.instance.reviveEffect);

		// 1 / 0.003321 is about 301.1, so the countdown takes 302 steps of at least one frame
		// each. It stops early once the game-over screen is hidden, for example after a revive.
		while (timer.fillAmount > 0) {
			timer.fillAmount -= 0.003321f;
			yield return new WaitForSeconds (0.004f);

			if (timer == null || !gameover.Visibility()) yield break;
		}

		revive.blocksRaycasts = false;

		AudioManager.instance.StopSoundFX();
		AudioManager.instance.PlayMusic();

		// After the countdown, the revive panel fades out in 0.02 steps (50 steps), and then the
		// gem-doubling offer appears if any gems were collected.
		while(revive.alpha > 0) {
			revive.alpha -= 0.02f;
			yield return new WaitForSeconds (0.0005f);

			if (revive == null || !gameover.Visibility()) yield break;
		}

		doubleGems.SetActive(gemsCollected > 0);
	}
	#endregion
}
