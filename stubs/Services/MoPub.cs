// Stand-in for the MoPub ads SDK: a test network that fills every request for an ad unit and fails
// one without. Loads and the SDK's start answer on a later frame; a shown ad plays through at once.
using System;
using UnityEngine;

// Expiry, click, failure-to-play and leaving events are subscribed to by the game but never raised here.
#pragma warning disable CS0067

public class MoPubManager {
  public static event Action<string> OnSdkInitalizedEvent;
  public static event Action<string> OnInterstitialLoadedEvent;
  public static event Action<string, string> OnInterstitialFailedEvent;
  public static event Action<string> OnInterstitialDismissedEvent;
  public static event Action<string> OnInterstitialExpiredEvent;
  public static event Action<string> OnInterstitialShownEvent;
  public static event Action<string> OnInterstitialClickedEvent;
  public static event Action<string> OnRewardedVideoLoadedEvent;
  public static event Action<string, string> OnRewardedVideoFailedEvent;
  public static event Action<string> OnRewardedVideoExpiredEvent;
  public static event Action<string> OnRewardedVideoShownEvent;
  public static event Action<string> OnRewardedVideoClickedEvent;
  public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
  public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
  public static event Action<string> OnRewardedVideoClosedEvent;
  public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

  internal static void SdkInitalized(string adUnit) { OnSdkInitalizedEvent?.Invoke(adUnit); }
  internal static void InterstitialLoaded(string adUnit) { OnInterstitialLoadedEvent?.Invoke(adUnit); }
  internal static void InterstitialFailed(string adUnit, string error) { OnInterstitialFailedEvent?.Invoke(adUnit, error); }
  internal static void RewardedVideoFailed(string adUnit, string error) { OnRewardedVideoFailedEvent?.Invoke(adUnit, error); }
  internal static void InterstitialShown(string adUnit) { OnInterstitialShownEvent?.Invoke(adUnit); }
  internal static void InterstitialDismissed(string adUnit) { OnInterstitialDismissedEvent?.Invoke(adUnit); }
  internal static void RewardedVideoLoaded(string adUnit) { OnRewardedVideoLoadedEvent?.Invoke(adUnit); }
  internal static void RewardedVideoShown(string adUnit) { OnRewardedVideoShownEvent?.Invoke(adUnit); }
  internal static void RewardedVideoReceivedReward(string adUnit, string label, float amount) { OnRewardedVideoReceivedRewardEvent?.Invoke(adUnit, label, amount); }
  internal static void RewardedVideoClosed(string adUnit) { OnRewardedVideoClosedEvent?.Invoke(adUnit); }
}

#pragma warning restore CS0067

public class MoPubBase {
  public struct SdkConfiguration {
    public string AdUnitId;
    public RewardedNetwork[] NetworksToInit;
  }

  public class RewardedNetwork {
    public static readonly RewardedNetwork AdColony = new RewardedNetwork("AdColony");
    public static readonly RewardedNetwork AdMob = new RewardedNetwork("AdMob");
    public static readonly RewardedNetwork Vungle = new RewardedNetwork("Vungle");
    public static readonly RewardedNetwork Facebook = new RewardedNetwork("Facebook");

    readonly string name;

    RewardedNetwork(string name) { this.name = name; }

    public override string ToString() { return name; }
  }
}

public class MoPubAndroid : MoPubBase {
  public static void InitializeSdk(SdkConfiguration configuration) {
    Console.WriteLine("[ads] initialize sdk with " + configuration.AdUnitId + " and networks " + string.Join(", ", (object[])configuration.NetworksToInit));
    // The networks are only printed. The init event fires on the next frame with the
    // configuration's ad unit, without contacting any ad network.
    ConsolePlayer.Later(() => MoPubManager.SdkInitalized(configuration.AdUnitId));
  }

  public static void LoadInterstitialPluginsForAdUnits(string[] adUnits) {
    // This only prints; no plugins are loaded.
    Console.WriteLine("[ads] load interstitial plugins for " + string.Join(", ", adUnits ?? new string[0]));
  }

  public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnits) {
    Console.WriteLine("[ads] load rewarded video plugins for " + string.Join(", ", adUnits ?? new string[0]));
  }

  public static void RequestInterstitialAd(string adUnit) {
    Request("interstitial", adUnit, MoPubManager.InterstitialLoaded, MoPubManager.InterstitialFailed);
  }

  public static void RequestRewardedVideo(string adUnit) {
    Request("rewarded video", adUnit, MoPubManager.RewardedVideoLoaded, MoPubManager.RewardedVideoFailed);
  }

  /// <summary>A request fills on the next frame, and fails then when it names no ad unit.</summary>
  static void Request(string format, string adUnit, Action<string> loaded, Action<string, string> failed) {
    Console.WriteLine("[ads] request " + format + " " + adUnit + (adUnit == "" ? ": no ad unit, fails next frame" : ": loads next frame"));
    // Only an empty string fails; any other ad unit loads, whereas the MoPub SDK depends on
    // network fill.
    ConsolePlayer.Later(() => { if (adUnit == "") failed(adUnit, "no ad unit"); else loaded(adUnit); });
  }

  public static void ShowInterstitialAd(string adUnit) {
    // Shown and dismissed are raised one after the other inside this call, with no ad displayed
    // and no wait for the user.
    Console.WriteLine("[ads] show interstitial " + adUnit + ": shown, dismissed");
    MoPubManager.InterstitialShown(adUnit);
    MoPubManager.InterstitialDismissed(adUnit);
  }

  public static void ShowRewardedVideo(string adUnit) {
    Console.WriteLine("[ads] show rewarded video " + adUnit + ": shown, rewarded, closed");
    MoPubManager.RewardedVideoShown(adUnit);
    // Every rewarded video pays the fixed label "reward" with amount 1, not a reward configured
    // for the ad unit.
    MoPubManager.RewardedVideoReceivedReward(adUnit, "reward", 1);
    MoPubManager.RewardedVideoClosed(adUnit);
  }
}
