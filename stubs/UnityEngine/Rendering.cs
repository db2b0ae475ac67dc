// Stand-in for Unity's rendering: textures, materials (their properties kept by name), shaders'
// global values, cameras, renderers, Graphics.Blit (recorded, no pixels), RenderSettings,
// SystemInfo, the canvas and canvas group, and the immediate-mode GUI label (shown by the console's screen).
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public enum HideFlags { None, HideAndDontSave }
  public enum RenderTextureFormat { ARGBHalf }
  public enum RenderTextureReadWrite { sRGB }
  public enum TextAnchor { UpperLeft }

  public class Texture : Object { }
  public class Texture2D : Texture { }
  public class Sprite : Object { }

  public class RenderTexture : Texture {
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) {
      this.width = width;
      this.height = height;
      this.format = format;
    }

    public int width { get; }
    public int height { get; }
    public RenderTextureFormat format { get; set; }

    public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) {
      return new RenderTexture(width, height, depth, format, RenderTextureReadWrite.sRGB);
    }

    /// <summary>
    /// A released texture is marked destroyed here, so it then compares equal to null. Unity
    /// instead returns it to a pool that later GetTemporary calls may reuse.
    /// </summary>
    public static void ReleaseTemporary(RenderTexture temp) { temp.destroyed = true; }
  }

  public class Shader : Object {
    internal static Dictionary<string, object> globals = new Dictionary<string, object>();
    public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
    public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
  }

  public class Material : Object {
    internal Shader shader;
    internal Dictionary<string, object> properties = new Dictionary<string, object>();

    public Material(Shader shader) { this.shader = shader; }

    public Material(Material source) {
      name = source.name;
      shader = source.shader;
      properties = new Dictionary<string, object>(source.properties);
    }

    T Get<T>(string property) { return properties.TryGetValue(property, out object v) ? (T)v : default(T); }

    public Color color { get { return Get<Color>("_Color"); } set { properties["_Color"] = value; } }
    public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { properties["_MainTex"] = value; } }
    public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
    public void SetFloat(string name, float value) { properties[name] = value; }
    public void SetTexture(string name, Texture value) { properties[name] = value; }
    public void SetColor(string name, Color value) { properties[name] = value; }
    public void SetVector(string name, Vector4 value) { properties[name] = value; }
    public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST"] = value; }
    public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "_ST"); }
  }

  public static class Graphics {
    internal static List<(Material material, int pass)> blits = new List<(Material, int)>();
    public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }
    public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { blits.Add((mat, pass)); }
  }

  public static class RenderSettings {
    public static Color fogColor { get; set; }
  }

  public static class SystemInfo {
    /// <summary>
    /// This stub always returns true, whereas Unity answers according to the running hardware.
    /// </summary>
    public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
  }

  public class Camera : Behaviour {
    public Color backgroundColor { get; set; }
    public RenderTexture targetTexture { get; set; }
    public float fieldOfView { get; set; } = 60;
    public float orthographicSize { get; set; } = 5;

    public static Camera main {
      get {
        foreach (GameObject go in Scene.AllLive())
          if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
        return null;
      }
    }
  }

  public class Renderer : Component {
    Material instance;
    public bool enabled { get; set; } = true;
    public Material[] sharedMaterials { get; set; } = new Material[0];

    public Material sharedMaterial {
      get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
      set { sharedMaterials = new[] { value }; instance = null; }
    }

    /// <summary>The renderer's own copy of its material, made on first use, as in Unity.</summary>
    public Material material {
      get {
        if (instance is null) {
          instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
          Material[] copies = (Material[])sharedMaterials.Clone();
          copies[0] = instance;
          sharedMaterials = copies;
        }
        return instance;
      }
    }
  }

  public class MeshRenderer : Renderer { }
  public class ParticleSystemRenderer : Renderer { }

  public class Canvas : Behaviour { }

  public class CanvasGroup : Behaviour {
    public float alpha { get; set; } = 1;
    public bool blocksRaycasts { get; set; } = true;
  }

  public class GUIStyleState {
    public Color textColor { get; set; }
  }

  public class GUIStyle {
    public TextAnchor alignment { get; set; }
    public int fontSize { get; set; }
    public GUIStyleState normal { get; } = new GUIStyleState();
  }

  public static class GUI {
    internal static List<string> labels = new List<string>();
    /// <summary>
    /// Only the text is recorded here, and position and style are ignored, whereas Unity draws the
    /// label at that rectangle in that style.
    /// </summary>
    public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
  }
}
