/*
 * Scrolls the main texture of this renderer's material by a constant rate per second.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
    public Vector2 scrolling;
    private Material mat;

    private void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so other objects
        // sharing the asset do not scroll.
        mat = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // The offset builds up over time. Example: scrolling (0.5, 0) moves x by 0.5 per second.
        mat.SetTextureOffset("_MainTex", mat.GetTextureOffset("_MainTex") + scrolling * Time.deltaTime);
    }
}
