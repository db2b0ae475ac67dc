/*
 * Builds a bloom image. It filters the source into a full-size texture, halves it repeatedly down
 * a chain of temporary textures, then blends back up the chain. The final pass combines the result
 * with the original source, or shows the bloom alone when debug is on. Textures are borrowed from
 * RenderTexture.GetTemporary and released as the chain unwinds.
 */
using UnityEngine;

[ExecuteInEditMode]
[ImageEffectAllowedInSceneView]
public class BloomEffect : MonoBehaviour {

    [Range(0, 16)]
    public int iterations;

    [Range(0, 16)]
    public float threshold = 1;
    public bool debug;
    Shader bloomShader;

    Material bloomMaterial;

    /// <summary>
    /// Holds at most 16 levels, matching the upper bound of iterations.
    /// </summary>
    RenderTexture[] textures = new RenderTexture[16];

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The shader and material are created lazily on the first rendered frame. The material is
        // hidden and not saved with the scene.
        if(bloomShader == null)
            bloomShader = Resources.Load<Shader>("Shaders/BloomEffect");
        if(bloomMaterial == null)
        {
            bloomMaterial = new Material(bloomShader);
            bloomMaterial.hideFlags = HideFlags.HideAndDontSave;
        }
        bloomMaterial.SetFloat("_Threshold", threshold);
        int width = source.width;
        int height = source.height;
        RenderTextureFormat format = source.format;
        RenderTexture currentDestination = textures[0] = RenderTexture.GetTemporary(width, height, 0, format);

        // Pass 0 writes the source into the full-size level 0 texture, with _Threshold already set
        // on the material.
        Graphics.Blit(source, currentDestination, bloomMaterial, 0);
        RenderTexture currentSource = currentDestination;

        int i = 1;
        for (; i < iterations; i++)
        {
            width /= 2;
            height /= 2;
            // Stops before any side would fall below 2 pixels. Example: 1920x1080 with iterations
            // 4 fills levels of 960x540, 480x270 and 240x135, leaving i at 4.
            if (height < 2 || width < 2)
            {
                break;
            }
            currentDestination = textures[i] = RenderTexture.GetTemporary(width, height, 0, format);
            Graphics.Blit(currentSource, currentDestination, bloomMaterial, 1);
            currentSource = currentDestination;
        }

        // Starts at the second-smallest level, i - 2. Each step blends the smaller level into the
        // next larger one with pass 2 and releases the smaller one, ending at level 0.
        for (i -= 2; i >= 0; i--)
        {
            currentDestination = textures[i];
            // Clears the slot so the array keeps no reference to a texture that will be released.
            textures[i] = null;
            Graphics.Blit(currentSource, currentDestination, bloomMaterial, 2);
            RenderTexture.ReleaseTemporary(currentSource);
            currentSource = currentDestination;
        }

        

        if (debug)
            Graphics.Blit(currentSource, destination, bloomMaterial, 4);
        else
        {
            // Pass 3 receives the untouched source as _SourceTex together with the blurred level 0
            // result.
            bloomMaterial.SetTexture("_SourceTex", source);
            Graphics.Blit(currentSource, destination, bloomMaterial, 3);
        }
        RenderTexture.ReleaseTemporary(currentSource);
    }
}
