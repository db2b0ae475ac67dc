/*
 * Fades a TextMeshPro label's alpha along a curve, playing the curve forward and then backward,
 * over and over.
 */
using UnityEngine;
using TMPro;

public class PulseText : MonoBehaviour {
    public AnimationCurve opacityCurve;
    public float animationTime;

    float currentTime;
    TextMeshProUGUI text;
    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>(); 
    }

    private void Update()
    {
        // Advances a fixed 0.016 per frame rather than real elapsed time, so the pulse speed
        // follows the frame rate.
        currentTime += 0.016f;
        float time = currentTime % animationTime;
        // Every other cycle mirrors the curve by sampling animationTime - time.
        bool up = (Mathf.FloorToInt(currentTime / animationTime)) % 2 == 0;
        // Example: with animationTime 1 and currentTime 1.3, the cycle index is 1 (odd), so the
        // curve is sampled at 0.7.
        time = up ? time : animationTime - time;
        float opacity = opacityCurve.Evaluate(time);
        Color color = text.color;
        color.a = opacity;
        text.color = color;
    }
}
