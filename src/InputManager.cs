/*
 * Polls input each frame, turning a held mouse button, Space or any touch into the static onClick
 * event and Escape into the UI back action; in the editor, P and O pause and resume time.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{

    public delegate void OnClickAction();
    /// <summary>
    /// Static, so listeners subscribe without a reference to this component; it is null when nobody
    /// listens.
    /// </summary>
    public static event OnClickAction onClick;

    // Update is called once per frame
    void Update()
    {
        // base controls for editor environment
        if (Application.isEditor)
        {
            // Fires on every frame the input is held, not once per press; the else-if chain checks
            // Escape, P and O only on frames with no click.
            if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space)) {
                if (onClick != null)
                    onClick();
            }
            else if (Input.GetKeyDown(KeyCode.Escape)) {
                GameManager.instance.uiManager.BackButtonPressed();
            } else if (Input.GetKeyDown(KeyCode.P))
            {
                Time.timeScale = 0.0f;
            }
            else if (Input.GetKeyDown(KeyCode.O))
            {
                Time.timeScale = 1.0f;
            }
        }


        // mobile environment controls 
        else if (Application.platform == RuntimePlatform.Android 
              || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Any touch, new or held, fires onClick each frame, while Escape, the Android back
            // button, is checked separately.
            if (Input.touchCount > 0) {
                if (onClick != null) onClick();
            }
            if (Input.GetKeyDown(KeyCode.Escape)) {
                GameManager.instance.uiManager.BackButtonPressed();
            }
        }
    }
}
