/*
 * Renders this camera into an off-screen, screen-sized half-float texture and publishes it to all
 * shaders as _BackgroundTexture. A global flag is cleared while the customize screen is open and
 * set otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RenderPreviewHelper : MonoBehaviour
{
    Camera backgroundCamera;
    RenderTexture backgroundTexture;

    private void Awake()
    {
        // The size is fixed from the screen at Awake, with a 16-bit depth buffer.
        backgroundTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB);
        backgroundCamera = GetComponent<Camera>();
        backgroundCamera.targetTexture = backgroundTexture;
    }

    private void Start()
    {
        // Copies the main camera's clear colour so the background texture matches the visible
        // scene.
        backgroundCamera.backgroundColor = Camera.main.backgroundColor;
    }

    private void Update()
    {
        Shader.SetGlobalTexture("_BackgroundTexture", backgroundTexture);
        if(GameManager.instance.uiManager.currentUI == UIManager.UIType.Customize)
        {
            Shader.SetGlobalFloat("_BackgroundColorEnabled", 0);
        }
        else
        {
            Shader.SetGlobalFloat("_BackgroundColorEnabled", 1);
        }
        
    }
}
