/*
 * Sends this camera's rendered image through the assigned material as one full-screen pass, in
 * edit mode and the Scene view too.
 */
using UnityEngine;

[ExecuteInEditMode]
[ImageEffectAllowedInSceneView]
public class ApplyImageEffect : MonoBehaviour {

	public Material effectMaterial;

	void OnRenderImage (RenderTexture src, RenderTexture dst) {
		if(effectMaterial != null)
			Graphics.Blit(src, dst, effectMaterial);
	}
}
