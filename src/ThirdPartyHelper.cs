/*
 * Keeps one scene-wide instance holding the parse and store helpers and the no-ads state. That
 * state is loaded from and saved to a PlayerPrefs integer, where 1 means no ads.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class ThirdPartyHelper : MonoBehaviour {
  public static ThirdPartyHelper instance { get; private set; }
  public ParseHelper parseHelper { get; private set; }
  public MyStore myStore { get; private set; }
  public bool no_ads { get; private set; }

  private static UnityEngine.Events.UnityAction unityCallback;

  void Awake() {
    if (instance == null) {
      instance = this;
    } else {
      // Destroy is deferred to the end of the frame, so the rest of Awake still runs on the
      // duplicate.
      Destroy(gameObject);
    }

    parseHelper = GetComponent<ParseHelper>();
    myStore = GetComponent<MyStore>();

    no_ads = PlayerPrefs.GetInt("productID01998559", 0) == 1 ? true : false;
  }

  void Start() {
  }

  public void NoAdsPurchased(string purchase) {
    no_ads = true;

    PlayerPrefs.SetInt("productID01998559", 1);

    // The purchase string is sent as the parameter name, with a value of 0.
    Calmevia.Analytics.LogEvent("no_ads_purchased", purchase, 0);
  }

  public void NoAdsRenewed(bool owned) {
    no_ads = owned;

    PlayerPrefs.SetInt("productID01998559", owned ? 1 : 0);
  }
}
