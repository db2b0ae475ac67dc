/*
 * Animates the preview helicopter on the menu. Each frame it drives the preview skin's spinners.
 * On the main screen it runs a bobbing and tilting loop, and opening the customize screen stops
 * that loop and resets the pose. It is a singleton and finds its "Quad" sibling through the parent
 * transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreviewCarousel : MonoBehaviour
{
    public static PreviewCarousel instance;
    public float lightStart;

    Transform quad;
    SkinBehaviour skin;

    float modTime = 12f;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
        // Requires the parent to have a direct child named "Quad"; the two screen calls rescale
        // it.
        quad = transform.parent.Find("Quad");
    }

    // Update is called once per frame
    void Update()
    {
        if(skin != null)
        {
            skin.OnUpdate();
        }
        else
        {
            // Fetches the skin lazily. If the cached skin is destroyed, Unity's null check treats
            // it as null, so the next frame fetches the current one.
            skin = GameManager.instance.previewCopter.GetComponent<SkinBehaviour>();
        }
    }

    public void CustomizeOpened()
    {
        // Stops Wiggle before zeroing the pose, so the loop cannot move the copter again.
        StopAllCoroutines();
        GameManager.instance.previewCopter.localEulerAngles = new Vector3(0, 0, 0);
        GameManager.instance.previewCopter.localPosition = new Vector3(0, 0, 0);
        quad.localScale = new Vector3(10, 2.5f, 1);
    }

    public void MainOpened()
    {
        // Starts from wherever the copter currently sits; only the rotation is reset.
        StartCoroutine(Wiggle());
        GameManager.instance.previewCopter.localEulerAngles = new Vector3(0, 0, 0);
        quad.localScale = new Vector3(10, 10, 1);
    }

    private IEnumerator Wiggle()
    {
        Transform copter = GameManager.instance.previewCopter;
        // Visibility is checked only between full cycles, so a cycle already under way finishes
        // its bob.
        while (GameManager.instance.uiManager.main.Visibility())
        {
            // Each step moves 0.0002 × 12 = 0.0024 units, and the 0.001 s wait lasts at least one
            // frame. Rising from 0 to 0.25 therefore takes about 104 frames.
            while (copter.localPosition.y <= 0.25f)
            {
                copter.localPosition += Vector3.up * 0.0002f * modTime;
                if (copter.localPosition.y >= 0)
                {
                    // Tilt per step is 0.0528 degrees above y = 0 and 0.00528 below it, so most of
                    // the lean happens in the upper half.
                    copter.localEulerAngles -= Vector3.forward * 0.004f * 1.1f * modTime;
                }
                else
                {
                    copter.localEulerAngles -= Vector3.forward * 0.0004f * 1.1f * modTime;
                }
                yield return new WaitForSeconds(0.001f);
                // Ends the loop if the preview copter was destroyed during the wait.
                if (copter == null) yield break;
            }
            while (copter.localPosition.y <= 0.5f)
            {
                copter.localPosition += Vector3.up * 0.0002f * modTime;
                // Reverses the tilt at 0.0792 degrees per step while climbing to the top at 0.5.
                copter.localEulerAngles += Vector3.forward * 0.006f * 1.1f * modTime;
                yield return new WaitForSeconds(0.001f);
                if (copter == null) yield break;
            }
            // The descent mirrors the climb, tilting strongly below 0 and only slightly above it.
            while (copter.localPosition.y >= -0.25f)
            {
                copter.localPosition -= Vector3.up * 0.0002f * modTime;
                if (copter.localPosition.y <= 0)
                {
                    copter.localEulerAngles += Vector3.forward * 0.004f * 1.1f * modTime;
                }
                else
                {
                    copter.localEulerAngles += Vector3.forward * 0.0004f * 1.1f * modTime;
                }
                yield return new WaitForSeconds(0.001f);
                if (copter == null) yield break;
            }
            while (copter.localPosition.y >= -0.5f)
            {
                copter.localPosition -= Vector3.up * 0.0002f * modTime;
                copter.localEulerAngles -= Vector3.forward * 0.006f * 1.1f * modTime;
                yield return new WaitForSeconds(0.001f);
                if (copter == null) yield break;
            }
        }
    }
}
