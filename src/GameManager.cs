/*
 * Central singleton that loads customization and mission assets at startup, keeps saved progress
 * (gems, highscore, unlocks, selected skin and trail, weekly rewards) in PlayerPrefs, and runs
 * each play session. StartGame, Revive, GameOver and RestartGame call the UI, stage, camera and
 * audio managers in a fixed order, while AddToScore turns ring hits into points, streak bonuses
 * and gems. ChangeBody and ChangeTrail save the selection, can charge for an unlock, and rebuild
 * the preview model on the preview pad. A coroutine cycles the stage colours through a gradient
 * during play, and ad preload and show callbacks hold interstitials back until a saved time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Set by the first Awake; other scripts reach the manager through it, and code here also
    /// writes instance.playerController and instance.timeStampInterstitial through it.
    /// </summary>
    public static GameManager instance;

    #endregion

    #region Scene Managers

    [Header("Scene Managers")]
    public CameraManager cameraManager;
    public StageManager stageManager;
    public UIManager uiManager;

    #endregion

    #region Scene Controllers

    [Header("Scene Controllers")]
    public PlayerController playerController;
    public AnimationCurve speedCurve;

    #endregion

    #region Global Settings

    [Header("Global Settings")]
    [Range(0f, 1f)] public float timeScale = 1f;
    public float gravity = 0.009f;
    public float minSpeed = 0.05f; // temp quick-start speed
    public float maxSpeed = 1; // temp max speed after players drops multiple rings
    public string unlock = "Unlocked";

    /// <summary>
    /// A value of -1 means no body is chosen yet; Awake searches for the saved ID only while this
    /// is negative, so a non-negative inspector value skips that search (customTrail works the same
    /// way).
    /// </summary>
    public int customBody = -1;
    public int customTrail = -1;
    #endregion


    public int               score { get; private set; }

    public int          highscore { get; private set; }

    public int               gems { get; private set; }

    public bool            playing { get; private set; }

    /// <summary>
    /// Bonus-ring counter used by AddToScore; it is clamped to 3 after each ring, so the bonus
    /// stops growing at +3.
    /// </summary>
    public int             streak { get; private set; }

    public Skin[]     customBodies { get; private set; }

    public Trail[]    customTrails { get; private set; }

    private GameObject playerObject;

    public string[]   unlockedBodies { get; private set; }

    public string[]   unlockedTrails { get; private set; }

    public bool                muted;

    public PhysicMaterial       bounce { get; private set; }

    public Transform       previewPad { get; private set; }

    public Transform      previewCopter { get; private set; }

    public Transform       previewTrail { get; private set; }

    public RenderTexture      preview { get; private set; }

    /// <summary>
    /// Time of the last StartGame; unlike startTime it is not moved by Revive or by the time-based
    /// AddToScore.
    /// </summary>
    public float           beginning { get; private set; }

    private float          startTime;

    /// <summary>
    /// Set by code outside this class; Revive spawns the new helicopter at this position.
    /// </summary>
    public Vector3         playerDeathPos;

    private string         unlockedBodiesStr;

    private string         unlockedTrailsStr;

    public int             currentBodyType;

    public int             currentTrailType;
    

    private Material body;
    private Material windows;
    private Material blades;
    private Material landing;
    private Material backRotor;

    public WordBank[] wordVault;

    public bool            rewarded { get; private set; }

    /// <summary>
    /// Controller from the previous spawn, whose wreck is cleared before the next helicopter is
    /// created or the level restarts.
    /// </summary>
    private PlayerController cleanup;

    // Default colour values to use for helicopter material settings
    private Color bodyDefaultC;
    private Color windowDefaultC;
    private Color gearDefaultC;

    private Material lightPiece;
    private Material darkPiece;

    public Gradient    colours;
    public float       debugStart;
    private float      currentHue;


    [HideInInspector]
    public int             code;


    /// <summary>
    /// Counts rings scored while the streak was already capped; CheckGemType reads it and
    /// CancelStreak resets it.
    /// </summary>
    public int              specialStreak;


    public Mission[]        missions           { get; private set; }
    public string[]         completedMissions  { get; private set; }
    private string          completedMissionsStr;

    /// <summary>
    /// Earliest time an interstitial may be shown; saved as DateTime.ToBinary text under the key
    /// "interstitalStamp", which every read and write must spell the same way.
    /// </summary>
    public DateTime         timeStampInterstitial;

    public SkinBehaviour    skinPreview;
    public bool             played;
    /// <summary>
    /// Four weekly reward slots, each 0 (30 gems) or 1 (free revive) as GiveReward reads them,
    /// saved space-separated under "WeeklyReward".
    /// </summary>
    public int[]            weeklys;
    public bool             freeRevive;
    public bool             interstitialLoaded;
    public bool             rewardedVideoLoaded;

    #region Comparators

    /// <summary>
    /// Sorts purchasables by ascending price: prices 50 and 20 give 30, a positive result, so the
    /// 20-gem item comes first.
    /// </summary>
    private class PriceComparator : IComparer<IPurchaseable> {
        public PriceComparator() {}

        public int Compare(IPurchaseable x, IPurchaseable y){
            return x.GetPrice () - y.GetPrice ();
        }
    }

    /// <summary>
    /// Orders missions by ascending GetNumber, using the same subtraction as PriceComparator.
    /// </summary>
    private class NumberComparator : IComparer<IStatement>
    {
        public NumberComparator(){}

        public int Compare(IStatement x, IStatement y)
        {
            return x.GetNumber() - y.GetNumber();
        }
    }    

    #endregion

    /// <summary>
    /// Loads and filters assets, restores saved progress and selections, and builds the previews;
    /// the helper services are started last.
    /// </summary>
    private void Awake()
    {
        // check instances of game manager
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
        #region Load and organise prefabs by IComparable rankings (based on price for Customizations and Number for Missions)

        missions = Resources.LoadAll<Mission>("Missions");
        // Only assets whose enabled flag is true are kept, so disabled missions never reach the
        // sorted list or any index into it.
        missions = Array.FindAll(missions, c => (c.enabled == true));
        Array.Sort(missions, new NumberComparator());
                
        completedMissionsStr = PlayerPrefs.GetString("MissionsCompleted", String.Empty);
        // Each completion is appended with a leading space, so empty entries are dropped and a
        // fresh save gives no completed missions.
        string[] temp = completedMissionsStr.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        completedMissions = new string[temp.Length];

        for (int i = 0; i < temp.Length; i++)
        {
            completedMissions[i] = temp[i];
        }

        customBodies   = Resources.LoadAll<Skin>("Customizations/Skins");
        customTrails   = Resources.LoadAll<Trail>("Customizations/Trails");

        customBodies   = Array.FindAll(customBodies, c => (c.enabled == true));
        customTrails   = Array.FindAll(customTrails, c => (c.enabled == true));

        Array.Sort(customBodies, new PriceComparator());
        Array.Sort(customTrails, new PriceComparator());

        #endregion
        // A GameObject tagged PreviewPad must exist in the scene, because both previews are
        // parented to it.
        previewPad        = GameObject.FindGameObjectWithTag("PreviewPad").transform;

        ColorUtility.TryParseHtmlString("#FFFFFFFF", out bodyDefaultC);
        ColorUtility.TryParseHtmlString("#1E1E1EFF", out windowDefaultC);
        ColorUtility.TryParseHtmlString("#878787FF", out gearDefaultC);

        // The inspector timeScale, limited to 0 to 1, becomes the global time scale from the
        // start.
        Time.timeScale    = timeScale;
        score             = 0;

        // A fresh install starts with 20 gems and a highscore of 0.
        gems              = PlayerPrefs.GetInt("Gems", 20);
        highscore         = PlayerPrefs.GetInt("Highscore", 0);
       
        body              = (Material)Resources.Load("Materials/HelicopterBody");
        windows           = (Material)Resources.Load("Materials/HelicopterWindows");
        blades            = (Material)Resources.Load("Materials/HelicopterBlades");
        landing           = (Material)Resources.Load("Materials/HelicopterLanding");
        backRotor         = (Material)Resources.Load("Materials/HelicopterBackRotor");
        bounce            = (PhysicMaterial)Resources.Load("Materials/Bounce");
        lightPiece        = (Material)Resources.Load("Materials/Stage/GreenFade");
        darkPiece         = (Material)Resources.Load("Materials/Stage/DarkGreenFade");
        preview           = (RenderTexture)Resources.Load("RenderTextures/PreviewRender");

        // Falls back to ARGBHalf when the device cannot use the preview texture's stored format.
        if(!SystemInfo.SupportsRenderTextureFormat(preview.format))
        {
            preview.format = RenderTextureFormat.ARGBHalf;
        }

        // With no saved unlocks, only the default body and trail IDs count as unlocked; later
        // unlocks are appended with a leading space, so splitting on single spaces gives one ID
        // per entry.
        unlockedBodiesStr = PlayerPrefs.GetString("UnlockedBodies", "19af05cca00ef8a418008115108bb07b");
        unlockedTrailsStr = PlayerPrefs.GetString("UnlockedTrails", "a72de15cc8ad6f245b90abf7e00a7ba5");

        temp = unlockedBodiesStr.Split(' ');
        unlockedBodies = new string[temp.Length];

        for (int i = 0; i < temp.Length; i++)
        {
            unlockedBodies[i] = temp[i];
        }

        temp = unlockedTrailsStr.Split(' ');
        unlockedTrails = new string[temp.Length];

        for (int i = 0; i < temp.Length; i++)
        {
            unlockedTrails[i] = temp[i];
        }

        // setup helicopter base default

        int index = -1;
        // Walks the price-sorted skins until one has the saved ID, or the default ID when none is
        // saved; this relies on that ID belonging to an enabled skin, otherwise the index runs
        // past the array.
        while (customBody < 0)
        {
            index++;
            if (customBodies[index].ID.CompareTo(PlayerPrefs.GetString("CustomBody", "19af05cca00ef8a418008115108bb07b")) == 0)
                customBody = index;
        }

        index = -1;
        while (customTrail < 0)
        {
            index++;
            if (customTrails[index].ID.CompareTo(PlayerPrefs.GetString("CustomTrail", "a72de15cc8ad6f245b90abf7e00a7ba5")) == 0)
                customTrail = index;
        }
        
        //generate this weeks randomness
        if (PlayerPrefs.GetString("WeeklyReward", String.Empty).Length < 1)
        {
            // On first run four slots are rolled and saved as text such as "0 1 1 0"; later runs
            // parse that text back with int.Parse.
            weeklys = new int[4];
            for (int i = 0; i < weeklys.Length;i++) {
                weeklys[i] = Random.Range(0, 2);
            }
            PlayerPrefs.SetString("WeeklyReward", weeklys[0] + " " + weeklys[1] + " " + weeklys[2] + " " + weeklys[3]);
        }
        else {
            weeklys = Array.ConvertAll(PlayerPrefs.GetString("WeeklyReward", String.Empty).Split(' '), int.Parse);
        }

        // Body must come before trail: ChangeTrail's preview spawns the trail on the skin preview
        // that ChangeBody creates.
        ChangeBody(customBodies[customBody]);
        ChangeTrail(customTrails[customTrail]);

        // Player prefab that LoadHelicopter instantiates for each run and each revive.
        playerObject = (GameObject)Resources.Load("Prefabs/Player/HelicopterBase", typeof(GameObject));

        //ANALYTICS AND ACHIEVEMENTS & LEADERBOARDS
        // Analytics starts here, before NotificationHelper's Awake logs how the app was opened.
        Calmevia.Analytics.Init();
        Calmevia.Achievements.Init(null);
        Calmevia.Leaderboards.Init(null);
        Calmevia.Notifications.Init();
    }

    /// <summary>
    /// The ads init callback preloads both ad types whatever the init result is.
    /// </summary>
    private void Start(){

        // initialise ads and preload them once ready
        Calmevia.Ads.Init(new Calmevia.AdConfiguration() {
            androidInterstitialAdUnits = new [] { "ANDROID_INTERSTITIAL_AD_UNIT_ID" },
            androidRewardedVideoAdUnits = new [] { "ANDROID_REWARDED_VIDEO_AD_UNIT_ID" },
            iosInterstitialAdUnits = new [] { "IOS_INTERSTITIAL_AD_UNIT_ID" },
            iosRewardedVideoAdUnits = new [] { "IOS_REWARDED_VIDEO_AD_UNIT_ID" }
        }, result => {
            PreloadInterstitial();
            PreloadRewardedVideo();
        });

        //check if player preferences stored mute and mutes accordingly
        if (PlayerPrefs.GetInt("Mute", 0) == 1)
            AudioManager.instance.ToggleMute(!AudioManager.instance.mute);

        // Each session's stage colour starts at gradient position 0.4.
        currentHue = 0.4f;
        BlendStage();

        // "-1" marks a first launch: the first interstitial is then delayed by the remote initial
        // delay, and that time is saved so the wait carries over between launches.
        long stamp = Convert.ToInt64(PlayerPrefs.GetString("interstitalStamp", "-1"));

        if (stamp == -1) {
            timeStampInterstitial = DateTime.Now.AddSeconds(ThirdPartyHelper.instance.parseHelper.interstitialIntitialDelay);
            PlayerPrefs.SetString("interstitalStamp", timeStampInterstitial.ToBinary().ToString());
        } else {
            timeStampInterstitial = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("interstitalStamp")));
        }

    }

    /// <summary>
    /// Turns every colour key of the gradient white, keeping key times and alpha; the changed array
    /// is assigned back so the gradient actually uses it.
    /// </summary>
    public void ChangeStageColour() {
        GradientColorKey[] k = colours.colorKeys;
        for (int i = 0; i < k.Length;i++) {
            k[i].color = Color.white;
        }
        colours.colorKeys = k;
    }

    /// <summary>
    /// Samples the gradient at currentHue: full colour on the light pieces, half on the dark
    /// pieces, one sixth for background and fog. The hue advances 0.0025 per call, so from 0.4 it
    /// reaches 1 after 240 calls, 72 s at Blending's 0.3 s pace, and a full cycle takes about 400
    /// calls.
    /// </summary>
    public void BlendStage() {
        lightPiece.color            = colours.Evaluate(currentHue);
        darkPiece.color             = colours.Evaluate(currentHue) / 2;
        Camera.main.backgroundColor = colours.Evaluate(currentHue) / 6;
        RenderSettings.fogColor     = colours.Evaluate(currentHue) / 6;
        TextureWrap.instance.ChangeColour(colours.Evaluate(currentHue));
        // The wrap is checked before the step, so the sample at 1 is used once before the hue
        // restarts near 0.0025.
        if (currentHue >= 1) currentHue -= 1;
        currentHue                  += 0.0025f;
    }

    /// <summary>
    /// Shifts the weekly slots forward by the weeks elapsed and rolls new ones at the end. For days
    /// = 10, [a, b, c, d] becomes [c, d, new, new]; more than 21 days rerolls all four.
    /// </summary>
    public void NewWeekly(int days) {

        if (days <= 7) {
            weeklys[0] = weeklys[1];
            weeklys[1] = weeklys[2];
            weeklys[2] = weeklys[3];
            weeklys[3] = Random.Range(0, 2);
        } else if (days <= 14) {
            weeklys[0] = weeklys[2];
            weeklys[1] = weeklys[3];
            weeklys[2] = Random.Range(0, 2);
            weeklys[3] = Random.Range(0, 2);
        } else if (days <= 21) {
            weeklys[0] = weeklys[3];
            weeklys[1] = Random.Range(0, 2);
            weeklys[2] = Random.Range(0, 2);
            weeklys[3] = Random.Range(0, 2);
        } else {
            weeklys[0] = Random.Range(0, 2);
            weeklys[1] = Random.Range(0, 2);
            weeklys[2] = Random.Range(0, 2);
            weeklys[3] = Random.Range(0, 2);
        }
        PlayerPrefs.SetString("WeeklyReward", weeklys[0] + " " + weeklys[1] + " " + weeklys[2] + " " + weeklys[3]);
    }

    /// <summary>
    /// Gives at most one reward per session. The slot is picked from the whole days since the
    /// stored "rewardAlert" date, divided by 7. For example, 9 days picks weeklys[1]. A span of 28
    /// days or more is outside 0..3 and throws, and a missing key makes Convert.ToInt64 throw.
    /// </summary>
    public void GiveReward() {

        // rewarded is never cleared in this class, so the guard lasts for the whole session.
        if (rewarded)
            return;
        
        DateTime then = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("rewardAlert")));
        TimeSpan span = DateTime.Now.Date - then.Date;
        switch (weeklys[span.Days / 7]) {
            case 0:
                AddToBank(30);
                break;
            case 1:
                freeRevive = true;
                break;
        }

        rewarded = true;
    }

    /// <summary>
    /// Saves the selection and rebuilds the preview; with unlocking true it also appends the ID to
    /// the saved unlock list, charges the price and logs the unlock.
    /// </summary>
    public void ChangeBody(Skin custom, bool unlocking = false)
    {
        // Index among the sorted enabled skins, or -1 if custom is not among them.
        int typ = Array.IndexOf(customBodies, custom);
        PlayerPrefs.SetString("CustomBody", custom.ID);
        customBody = typ;

        if (unlocking)
        {
            unlockedBodiesStr = unlockedBodiesStr + " " + custom.ID;
            PlayerPrefs.SetString("UnlockedBodies", unlockedBodiesStr);
            VerifyPurchase(custom.price);
            Calmevia.Analytics.LogEvent("body_unlocked", custom.ID + "_" + custom.displayName, 0); 
        }

        // Must be set before LoadCopterPreview, which reads it to choose the model.
        currentBodyType = typ;

        LoadCopterPreview();
    }

    /// <summary>
    /// Mirrors ChangeBody for trails; the preview needs skinPreview from an earlier
    /// LoadCopterPreview.
    /// </summary>
    public void ChangeTrail(Trail custom, bool unlocking = false)
    {
        int typ = Array.IndexOf(customTrails, custom);
        PlayerPrefs.SetString("CustomTrail", custom.ID);
        customTrail = typ;

        if (unlocking)
        {
            unlockedTrailsStr = unlockedTrailsStr + " " + custom.ID;
            PlayerPrefs.SetString("UnlockedTrails", unlockedTrailsStr);
            VerifyPurchase(custom.price);
            Calmevia.Analytics.LogEvent("trail_unlocked", custom.ID + "_" + custom.displayName, 0);
        }

        currentTrailType = typ;

        LoadTrailPreview();
    }

    /// <summary>
    /// Replaces the preview model on the pad with the current skin at its local origin. A trail is
    /// spawned on the new skin only if a trail preview already existed, so the first call from
    /// Awake shows no trail until ChangeTrail runs.
    /// </summary>
    public void LoadCopterPreview()
    {
        if (previewCopter != null)
        {
            Destroy(previewCopter.gameObject);
        }
        Transform heli = Instantiate(customBodies[currentBodyType].skin, previewPad).transform;
        heli.localPosition = Vector3.zero;
        heli.localRotation = Quaternion.identity;
        skinPreview = heli.GetComponent<SkinBehaviour>();
        if (previewTrail != null)
        {
            previewTrail = skinPreview.SpawnTrail(customTrails[currentTrailType].trail);
            if (skinPreview.name.Contains("airplane") && previewTrail.name.Contains("Torch")) {
                // Torch trails on airplane skins are scaled down to 0.1475 of their size.
                previewTrail.localScale *= 0.1475f;
            }
        }
        previewCopter = heli; 
    }

    /// <summary>
    /// Destroys the old trail preview and spawns the current trail on skinPreview, applying the
    /// same airplane and Torch scaling.
    /// </summary>
    public void LoadTrailPreview()
    {
        if (previewTrail != null)
        {
            Destroy(previewTrail.gameObject);
        }
        previewTrail = skinPreview.SpawnTrail(customTrails[currentTrailType].trail);
        if (skinPreview.name.Contains("airplane") && previewTrail.name.Contains("Torch"))
        {
            previewTrail.localScale *= 0.1475f;
        }
    }

    // instantiate helicopter player with controls enabled and responsive systems
    public GameObject LoadHelicopter()
    {
        if (cleanup != null)
        {
            // removes unecessary gameobjects in the level 
            cleanup.CleanUpWreck();
        }
        
        // playerController is used right after the prefab is instantiated, so it must be non-null
        // by then; GameOver clears it.
        GameObject player   = Instantiate(playerObject);
        playerController.LoadCustomizations(customBodies[currentBodyType].skin, customTrails[customTrail].trail);
        cleanup = playerController;

        return player;
    }

    // begin the game
    public void StartGame()
    {
        // Starting is blocked while the remove-ads panel is shown.
        if (uiManager.main.removeAds.activeInHierarchy) return;
        AudioManager.instance.PlaySoundFX(AudioManager.instance.startSound);
        uiManager.StartGame();                      // UI behaviours begin
        stageManager.StartGame();                   // Level elements begin
        currentHue = 0.4f;
        StartCoroutine(Blending());
        score              = 0;                     // Reset scores and track values

        GameObject player  = LoadHelicopter();
        cameraManager.setTarget(player);            // set track target for camera
        AudioManager.instance.PlayCopter();         // start the player's rotor sound
        // startTime is the base for time scoring, while beginning keeps the run's start.
        startTime          = Time.time;
        beginning          = Time.time;
        playing            = true;
        played = true;

        // Any streak left from the previous run is cleared.
        CancelStreak();

        code = 10;
    }

    // the player is revived
    public void Revive()
    {
        // Score and beginning are kept; only startTime is reset, so time spent on the game-over
        // screen adds no points.
        GameObject player  = LoadHelicopter();
        player.transform.position = playerDeathPos;
        CancelStreak();
        stageManager.Revived();
        uiManager.StartGame();                      // UI behaviours begin
        StartCoroutine(Blending());
        cameraManager.setTarget(player);            // set track target for camera
        AudioManager.instance.PlayCopter();         // start the player's rotor sound
        startTime          = Time.time;
        playing            = true;
    }

    // called when player collides with a hazard
    public void GameOver()
    {
        stageManager.GameOver();                    // halt level elements
        instance.playerController = null;
        // This also ends the Blending coroutine started by StartGame or Revive.
        StopAllCoroutines();

        // This run's score and collected gems are saved under LastMScore and LastMGem.
        PlayerPrefs.SetInt("LastMScore", score);
        PlayerPrefs.SetInt("LastMGem", uiManager.gemsCollected);

        playing            = false;
        // Last, so that a free revive the UI starts at once is not undone by the reset above.
        uiManager.GameOver();                       // UI behaviours stop
    }

    // clean up game scene entities 
    public void RestartGame()
    {
        uiManager.RestartGame();                    // Restart UI elements for game
        stageManager.RestartGame();                 // recreate environment for next game
        // The stage colour is reset to 0.4 and applied once, since Blending stopped in GameOver.
        currentHue = 0.4f;
        BlendStage();

        if (cleanup != null)
        {
            // removes unecessary gameobjects in the level 
            cleanup.CleanUpWreck();
        }

        //Interstitial/Video
        if (!ThirdPartyHelper.instance.no_ads && ThirdPartyHelper.instance.parseHelper.interstitialEnabled && timeStampInterstitial < System.DateTime.Now && interstitialLoaded) {
            // An interstitial shows only when ads are not removed, interstitials are remotely
            // enabled, the stored time has passed and one is preloaded.
            ShowInterstitial();
        }

    }

    #region Scoring

    // Adding point values
    public void AddToScore(int points)
    {

        // Traced for points = 2 from a fresh streak: the first ring scores 2 (word bank 0), the
        // second 3 (bank 1), the third 4 (bank 1), the fourth 5 (bank 2, plus a gem). The streak
        // then clamps to 3, so each later ring scores 5, gives a gem and uses bank 2; wordVault
        // needs at least three banks.
        if (points > 1) {
            points += streak++;
            int index = streak-1;

            if (index > 1){//avoid exotic puns
                index--;
            }

            if (streak > 3) {
                uiManager.GainGem();
            }

            uiManager.StreakMessage(points, wordVault[index].words[Random.Range(0, wordVault[index].words.Length)]);
            uiManager.innerRingCount++;
            AudioManager.instance.Ring(streak);
            if (streak > 3) {
                streak = 3;
                specialStreak += 1;
            }
        }
        else {
            //1 point was added so no streak worth mentioning
            CancelStreak();
            // A ring worth 1 point or less breaks the streak and counts as an outer ring.
            uiManager.outerRingCount++;
            AudioManager.instance.PlaySoundFX(AudioManager.instance.ringOuter);
        }
        

        score              += points;               // add score

        uiManager.setScore(score);                  // Update UI score

        // The highscore is saved as soon as it is beaten, so no save is needed at the end of the
        // run.
        if (score > highscore)                      // Highscore update
        {
            highscore      = score;
            PlayerPrefs.SetInt("Highscore", highscore);
        }
    }

    // Adding point values through time collected
    public void AddToScore()
    {
        // Whole seconds since startTime are added and startTime moves by the same amount, so
        // fractions carry over: startTime 10 and Time.time 12.7 add 2 and move startTime to 12.
        score             += (int)Mathf.Floor(Time.time - startTime);
        startTime         += (int)Mathf.Floor(Time.time - startTime);

        uiManager.setScore(score);                  // Update UI score

        if (score > highscore)                      // Highscore update
        {
            highscore      = score;
            PlayerPrefs.SetInt("Highscore", highscore);
        }
    }

    public void CancelStreak() {
        streak = 0;
        specialStreak = 0;
    }

    #endregion

    #region Gem Manipulation

    /// <summary>
    /// The amount is added without limits and saved at once; the UI gets both the new total and the
    /// change.
    /// </summary>
    public void AddToBank(int amount)
    {
        gems              += amount;
        uiManager.setGems(gems, amount);
        PlayerPrefs.SetInt("Gems", gems);
    }

    /// <summary>
    /// Only tests the balance; VerifyPurchase is the call that deducts.
    /// </summary>
    public bool CheckFunds(int price)
    {
        return (gems >= price); 
    }

    /// <summary>
    /// Deducts and saves only when the gems cover the price; otherwise nothing changes and false is
    /// returned.
    /// </summary>
    public bool VerifyPurchase(int price)
    {
        if (gems >= price)
        {
            gems          -= price;
            uiManager.setGems(gems, 0);
            PlayerPrefs.SetInt("Gems", gems);
            return true;
        }

        return false;
    }

    #endregion

    #region Speed Controls

    public float GetSpeed()
    {
        // Returns minSpeed only; speed by position comes from the overload below.
        return minSpeed;
    }

    public float GetSpeed(float position)
    {
        // Samples speedCurve at the given position.
        return speedCurve.Evaluate(position);
    }

    #endregion

    #region Helpers

    // save state into string format
    public string GetCustomizeInfo(bool body)
    {
        // Builds "ID_displayName" for the selected body or trail, the same form the unlock
        // analytics events use.
        string id = string.Empty, name = string.Empty;

        if (body)
        {
            Skin skin   = customBodies[customBody];
            id          = skin.ID;
            name        = skin.displayName;
        }
        else
        {
            Trail trail = customTrails[customTrail];
            id          = trail.ID;
            name        = trail.displayName;
        }

        return id + "_" + name;
    }

    public bool CheckGemType()
    {
        // True when specialStreak is a positive multiple of 4, for example the 4th and 8th ring
        // scored after the streak has capped.
        return instance.specialStreak > 0 && instance.specialStreak % 4 == 0;
    }

    #endregion

    #region Calmevia Integration - Advertisement

    /// <summary>
    /// Sets interstitialLoaded only after a successful preload; a failure leaves the flag unchanged
    /// and nothing here retries.
    /// </summary>
    public void PreloadInterstitial(){
        Calmevia.Ads.PreloadInterstitial(preloadResult => {
            if (preloadResult == Calmevia.Ads.Preload.Successful) {
                interstitialLoaded = true;
            }
        });
    }

    public void PreloadRewardedVideo() {
        Calmevia.Ads.PreloadRewardedVideo(preloadResult => {
            if (preloadResult == Calmevia.Ads.Preload.Successful) {
                rewardedVideoLoaded = true;
            }
        });
    }

    /// <summary>
    /// Only a completed show moves the next allowed time forward by the remote interval, saves it
    /// and preloads the next ad.
    /// </summary>
    public void ShowInterstitial() {
        Calmevia.Ads.ShowInterstitial(showResult => {
            if (showResult == Calmevia.Ads.Show.Completed) {
                instance.timeStampInterstitial = System.DateTime.Now.AddSeconds(ThirdPartyHelper.instance.parseHelper.interstitialIntervalDelay);
                PlayerPrefs.SetString("interstitalStamp", instance.timeStampInterstitial.ToBinary().ToString());
                interstitialLoaded = false;
                PreloadInterstitial();
            }
        });
    }

    /// <summary>
    /// onCompleteCallback runs only when the video completes; any other result skips the reward and
    /// leaves rewardedVideoLoaded set.
    /// </summary>
    public void ShowRewardedVideo(Action onCompleteCallback) {
        Calmevia.Ads.ShowRewardedVideo(showResult => {
            if (showResult == Calmevia.Ads.Show.Completed) {
                onCompleteCallback();
                rewardedVideoLoaded = false;
                PreloadRewardedVideo();
            }
        });
    }

    public void CompleteMission() {
        // Appends the ID selected in the missions UI with a leading space, the format Awake
        // parses.
        completedMissionsStr = completedMissionsStr + " " + uiManager.missions.selectedID;
        PlayerPrefs.SetString("MissionsCompleted", completedMissionsStr);
    }

    #endregion

    // modify color of environment based on hue
    private IEnumerator Blending(){
        // Runs until StopAllCoroutines in GameOver; each 0.3 s step moves the hue on by 0.0025.
        while (true) {
            BlendStage();
            yield return new WaitForSeconds(0.3f);
        }
    }

    void OnApplicationQuit () {
    }
}

/// <summary>
/// One bank of words; AddToScore picks a random entry from the bank for the current streak step.
/// </summary>
[Serializable]
public class WordBank
{
    public string[] words;
}
