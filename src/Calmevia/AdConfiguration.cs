using System.Collections.Generic;
using System.Linq;

namespace Calmevia {
  /**
   * Stores a collection of ad unit identifers by type.  Can prepopulate by
   * platform to check at run time or store a configuration at build time.
   */
  public class AdConfiguration {
    // Just strings so they're assignable in editor.
    public string[] androidInterstitialAdUnits;
    public string[] androidRewardedVideoAdUnits;
    public string[] iosInterstitialAdUnits;
    public string[] iosRewardedVideoAdUnits;

    /// <summary>
    /// Both getters return only the Android lists, even though iOS lists exist.
    /// </summary>
    public string[] interstitialAdUnits {
      get { return androidInterstitialAdUnits; }
    }
    public string[] rewardedVideoAdUnits {
      get { return androidRewardedVideoAdUnits; }
    }

    /// <summary>
    /// With no units of either type, First throws on the empty sequence.
    /// </summary>
    public string GetAnyAdUnit() {
      IEnumerable<string> allAdUnits = new string[]{};

      if (!interstitialAdUnits.IsNullOrEmpty()) {
        allAdUnits = allAdUnits.Concat(interstitialAdUnits);
      }

      if (!rewardedVideoAdUnits.IsNullOrEmpty()) {
        allAdUnits = allAdUnits.Concat(rewardedVideoAdUnits);
      }

      return allAdUnits.First();
    }

    public string GetInterstitialAdUnit(int index) {
      return GetAdUnitAtIndex(interstitialAdUnits, index);
    }

    public string GetRewardedVideoAdUnit(int index) {
      return GetAdUnitAtIndex(rewardedVideoAdUnits, index);
    }

    /// <summary>
    /// Out of range or missing units give an empty string after logging, not an exception; index 2
    /// with two units is out of range.
    /// </summary>
    private string GetAdUnitAtIndex(string[] adUnits, int index) {
      if (adUnits.IsNullOrEmpty() || index < 0 || index >= adUnits.Length) {
        var invalidErrorString = "Ad unit missing for index {0}.  Make sure all platform ad units are populated.";
        Log.CalmeviaError($"Calmevia.Ads: {string.Format(invalidErrorString, index)}");

        return string.Empty;
      }

      return adUnits[index];
    }
  }
}
