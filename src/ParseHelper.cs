using UnityEngine;

/// <summary>
/// Remote-tunable values for the interstitial and the rate-us prompt; delays are in seconds.
/// </summary>
public class ParseHelper : MonoBehaviour
{
    public bool interstitialEnabled = true;
    public double interstitialIntitialDelay = 180;
    public double interstitialIntervalDelay = 120;

    public bool rateUsEnabled = true;
    public int rateUsShowLimit = 3;
    public float rateUsSessionDelay = 300;
    public double rateUsFirstDelay = 3600;
    public double rateUsRepeatDelay = 259200;

    public double SendRateUsDelay(bool first)
    {
        return first ? rateUsFirstDelay : rateUsRepeatDelay;
    }
}
