/*
 * Draws the smoothed frame time and frame rate in the top-left corner using immediate-mode GUI.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime;

    void Update()
    {
        // Exponential moving average that moves 10% of the way to each new unscaled frame time.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int width = Screen.width;
        int height = Screen.height;

        GUIStyle style = new GUIStyle();
        // The label is 2% of the screen height, using integer division; 1080 pixels gives 21.
        Rect rect = new Rect(0, 0, width, height * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = height * 2 / 100;
        style.normal.textColor = new Color(1f, 1f, 1f, 1f);

        float milliseconds = deltaTime * 1000f;
        float fps = 1f / deltaTime;
        // Example: a smoothed deltaTime of 0.0167 shows "16.7 ms (60 fps)".
        string label = string.Format("{0:0.0} ms ({1:0.} fps)", milliseconds, fps);
        GUI.Label(rect, label, style);
    }
}
