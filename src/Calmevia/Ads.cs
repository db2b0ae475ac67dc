/*
 * Wraps the MoPub Android plugin behind static preload and show calls for interstitials and
 * rewarded videos. Init stores the ad configuration, subscribes handlers to the MoPub events and
 * starts the SDK, and every preload or show call then checks the initialization flag before
 * touching MoPub. A preload stores one pending callback per ad type, and the loaded or failed
 * handlers answer it and set that type's ready flag. A show checks the flag and stores a show
 * callback, which the shown, closed, reward or failure handlers answer. Overloads without an ad
 * unit resolve index 0, or the given index, through AdConfiguration.
 */
using System;

namespace Calmevia {
  public class Ads {
    /// <summary>
    /// Set only at the end of a successful Init and read through CheckForInitalization.
    /// </summary>
    private static bool initalized = false;
    private static AdConfiguration configuration = new AdConfiguration();

    /// <summary>
    /// Init must run before any preload or show. If the configuration has no interstitial and no
    /// rewarded units, Init returns before subscribing or starting the SDK, so the flag stays false
    /// and callback is not called.
    /// </summary>
    public static void Init(AdConfiguration configuration, Action<bool> callback = null) {
      Ads.configuration = configuration;
      initSDKCallback = callback;

      // True here means stop, not that the configuration is valid.
      if (CheckForAdUnitConfigs()) {
        return;
      } else {
        MoPubManager.OnSdkInitalizedEvent += OnSdkInitalized;
        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoaded;
        MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailed;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
        MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpired;
        MoPubManager.OnInterstitialShownEvent += OnInterstitialShown;
        MoPubManager.OnInterstitialClickedEvent += OnInterstitialClicked;
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
        MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpired;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
        MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClicked;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplication;

        // The SDK starts with one unit from GetAnyAdUnit: the first interstitial unit if any
        // exist, otherwise the first rewarded unit.
        var config = new MoPubBase.SdkConfiguration {
          AdUnitId = Ads.configuration.GetAnyAdUnit(),
          NetworksToInit = new MoPubBase.RewardedNetwork[]{
            MoPubBase.RewardedNetwork.AdColony, MoPubBase.RewardedNetwork.AdMob,
            MoPubBase.RewardedNetwork.Vungle, MoPubBase.RewardedNetwork.Facebook
          }
        };

        MoPubAndroid.InitializeSdk(config);
        // Both lists come from the configuration's Android arrays, whatever the running platform.
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(Ads.configuration.interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(Ads.configuration.rewardedVideoAdUnits);

        // This is set right after the start calls, without waiting for OnSdkInitalized, so
        // preloads are accepted at once.
        initalized = true;
      }
    }

    public static void PreloadInterstitial(Action<Preload> callback = null) {
      PreloadInterstitial(configuration.GetInterstitialAdUnit(0), callback);
    }

    /// <summary>
    /// An index outside the list gives an empty ad unit and a logged error, and that empty unit is
    /// still requested; for example, index 2 with two interstitial units.
    /// </summary>
    public static void PreloadInterstitial(int index, Action<Preload> callback = null) {
      PreloadInterstitial(configuration.GetInterstitialAdUnit(index), callback);
    }

    public static void PreloadInterstitial(string adUnit, Action<Preload> callback = null) {
      if (CheckForInitalization()) return;

      // The callback has a single slot. A second preload before the first answers replaces the
      // earlier callback, and the answer to either request goes to the latest one.
      MoPubAndroid.RequestInterstitialAd(adUnit);
      preloadInterstitialCallback = callback;
    }

    public static void PreloadRewardedVideo(Action<Preload> callback = null) {
      PreloadRewardedVideo(configuration.GetRewardedVideoAdUnit(0), callback);
    }

    public static void PreloadRewardedVideo(int index, Action<Preload> callback = null) {
      PreloadRewardedVideo(configuration.GetRewardedVideoAdUnit(index), callback);
    }

    public static void PreloadRewardedVideo(string adUnit, Action<Preload> callback = null) {
      if (CheckForInitalization()) return;

      MoPubAndroid.RequestRewardedVideo(adUnit);
      preloadRewardedVideoCallback = callback;
    }

    public static void ShowInterstitial(Action<Show> callback = null) {
      ShowInterstitial(configuration.GetInterstitialAdUnit(0), callback);
    }

    public static void ShowInterstitial(int index, Action<Show> callback = null) {
      ShowInterstitial(configuration.GetInterstitialAdUnit(index), callback);
    }

    public static void ShowInterstitial(string adUnit, Action<Show> callback = null) {
      if (CheckForInitalization()) return;

      // One flag covers all interstitial units, so a load on any unit lets a show on another unit
      // go through.
      if (interstitialReady) {
        showInterstitialCallback = callback;
        MoPubAndroid.ShowInterstitialAd(adUnit);
      } else {
        // NotReady is reported at once, without contacting MoPub and without storing the callback.
        callback.SafeInvoke(Show.NotReady);
      }
    }

    public static void ShowRewardedVideo(Action<Show> callback = null) {
      ShowRewardedVideo(configuration.GetRewardedVideoAdUnit(0), callback);
    }

    public static void ShowRewardedVideo(int index, Action<Show> callback = null) {
      ShowRewardedVideo(configuration.GetRewardedVideoAdUnit(index), callback);
    }

    public static void ShowRewardedVideo(string adUnit, Action<Show> callback = null) {
      if (CheckForInitalization()) return;

      // This is a separate flag with the same rule, kept for rewarded videos.
      if (rewardedVideoReady) {
        showRewardedVideoCallback = callback;
        MoPubAndroid.ShowRewardedVideo(adUnit);
      } else {
        callback.SafeInvoke(Show.NotReady);
      }
    }

    /// <summary>
    /// Returns true when Init has not completed, so callers treat true as a signal to stop.
    /// </summary>
    private static bool CheckForInitalization() {
      if (!initalized) {
        Log.CalmeviaError($"Not initalized. Run Calmevia.Ads.Init() first.");
      }

      return !initalized;
    }

    /// <summary>
    /// Warns about each missing list, including the iOS ones. It returns true, which aborts Init,
    /// only when both run-time lists are empty; with interstitials set and rewarded empty it logs
    /// one warning and lets Init continue.
    /// </summary>
    private static bool CheckForAdUnitConfigs() {
      if (configuration.androidInterstitialAdUnits.IsNullOrEmpty() ||
          configuration.androidRewardedVideoAdUnits.IsNullOrEmpty() ||
          configuration.iosInterstitialAdUnits.IsNullOrEmpty() ||
          configuration.iosRewardedVideoAdUnits.IsNullOrEmpty()) {
        Log.CalmeviaWarning($"Ad units not filled in for all platforms.");
      }

      if (configuration.interstitialAdUnits.IsNullOrEmpty()) {
        Log.CalmeviaWarning($"No ad unit for interstitials.");
      }

      if (configuration.rewardedVideoAdUnits.IsNullOrEmpty()) {
        Log.CalmeviaWarning($"No ad unit for rewarded video.");
      }

      if (configuration.interstitialAdUnits.IsNullOrEmpty() && configuration.rewardedVideoAdUnits.IsNullOrEmpty()) {
        Log.CalmeviaError($"No ad units set.  At least one is required for MoPub initalization.");
        return true;
      }

      return false;
    }

    // Callback
    public enum Preload {
      Successful,
      Failed
    }

    // Callback
    public enum Show {
      Completed,
      Dismissed,
      /// <summary>
      /// Show methods return this synchronously when the ready flag is false.
      /// </summary>
      NotReady
    }

    /// <summary>
    /// Stored by Init and invoked only from OnSdkInitalized, always with true.
    /// </summary>
    private static Action<bool> initSDKCallback;

    private static Action<Preload> preloadInterstitialCallback;
    private static Action<Show> showInterstitialCallback;
    /// <summary>
    /// Set by a load and cleared by failure, expiry, showing or dismissal; the Show methods read
    /// it.
    /// </summary>
    private static bool interstitialReady = false;

    private static Action<Preload> preloadRewardedVideoCallback;
    private static Action<Show> showRewardedVideoCallback;
    private static bool rewardedVideoReady = false;

    // Callbacks
    private static void OnSdkInitalized(string adUnit) {
      // The ad unit argument is ignored; success is the only outcome reported.
      initSDKCallback.SafeInvoke(true);
    }

    // Callbacks - Interstitial
    private static void OnInterstitialLoaded(string adUnitId) {
      // Readiness is set before notifying, so the preload callback can call ShowInterstitial
      // straight away.
      interstitialReady = true;
      preloadInterstitialCallback.SafeInvoke(Preload.Successful);
    }

    private static void OnInterstitialFailed(string adUnitId, string errorCode) {
      interstitialReady = false;
      preloadInterstitialCallback.SafeInvoke(Preload.Failed);
    }

    /// <summary>
    /// One interstitial show can reach the show callback twice: Completed from OnInterstitialShown
    /// and Dismissed here.
    /// </summary>
    private static void OnInterstitialDismissed(string adUnitId) {
      interstitialReady = false;
      showInterstitialCallback.SafeInvoke(Show.Dismissed);
    }

    private static void OnInterstitialExpired(string adUnitId) {
      // Expiry clears readiness without calling anyone, so the next show reports NotReady until
      // another preload succeeds.
      interstitialReady = false;
    }

    private static void OnInterstitialShown(string adUnitId) {
      interstitialReady = false;
      showInterstitialCallback.SafeInvoke(Show.Completed);
    }

    private static void OnInterstitialClicked(string adUnitId) {}

    // Callbacks - Video
    private static void OnRewardedVideoLoaded(string adUnitId) {
      // As with interstitials, readiness is set before the preload callback runs.
      rewardedVideoReady = true;
      preloadRewardedVideoCallback.SafeInvoke(Preload.Successful);
    }

    private static void OnRewardedVideoFailed(string adUnitId, string errorMsg) {
      rewardedVideoReady = false;
      preloadRewardedVideoCallback.SafeInvoke(Preload.Failed);
    }

    private static void OnRewardedVideoExpired(string adUnitId) {
      rewardedVideoReady = false;
    }

    /// <summary>
    /// Rewarded videos report Completed only when the reward arrives, and Dismissed when closed or
    /// when they fail to play.
    /// </summary>
    private static void OnRewardedVideoShown(string adUnitId) {
      // Clearing readiness here blocks a second show of the same loaded video.
      rewardedVideoReady = false;
    }

    private static void OnRewardedVideoClicked(string adUnitId) {}

    private static void OnRewardedVideoFailedToPlay(string adUnitId, string errorMsg) {
      rewardedVideoReady = false;
      showRewardedVideoCallback.SafeInvoke(Show.Dismissed);
    }

    private static void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount) {
      rewardedVideoReady = false;
      // A rewarded show callback can get Completed here and then Dismissed from
      // OnRewardedVideoClosed.
      showRewardedVideoCallback.SafeInvoke(Show.Completed);
    }

    private static void OnRewardedVideoClosed(string adUnitId) {
      rewardedVideoReady = false;
      showRewardedVideoCallback.SafeInvoke(Show.Dismissed);
    }

    private static void OnRewardedVideoLeavingApplication(string adUnitId) {
      // Leaving the app clears readiness but reports nothing to the show callback.
      rewardedVideoReady = false;
    }
  }
}
