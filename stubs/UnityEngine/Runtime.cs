// Stand-in for Unity's runtime services: Time (a fixed 30 frames a second), Input (the console's
// touch and keys), Application (a phone by default, the editor by a setting), Screen, Debug (the
// console), PlayerPrefs (a readable JSON file that a setting names), Resources (assets registered by
// the start under their paths) and JsonUtility (System.Text.Json over public fields).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {
  public static class Time {
    internal const float step = 1f / 30;
    static float scaledTime, frameDelta;
    internal static float realtime;

    public static float time { get { return scaledTime; } }
    public static float deltaTime { get { return frameDelta; } }
    public static float unscaledDeltaTime { get { return step; } }
    public static float timeScale { get; set; } = 1;

    internal static void Advance() {
      frameDelta = step * timeScale;
      scaledTime += frameDelta;
      realtime += step;
    }
  }

  public enum KeyCode { None, Space, Escape, P, O }

  public static class Input {
    internal static bool touching;
    internal static KeyCode pressed;

    public static int touchCount { get { return touching && !Application.isEditor ? 1 : 0; } }
    public static bool GetMouseButton(int button) { return button == 0 && touching && Application.isEditor; }
    public static bool GetKey(KeyCode key) { return key == KeyCode.Space && touching && Application.isEditor; }
    public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == pressed; }
  }

  public enum RuntimePlatform { Android, IPhonePlayer }
  public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

  public static class Application {
    public static bool isEditor { get { return ConsolePlayer.settings.editor; } }
    public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

    public static NetworkReachability internetReachability {
      get { return ConsolePlayer.settings.online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
    }

    public static void OpenURL(string url) { Console.WriteLine("[url] opens " + url); }
  }

  public static class Screen {
    public static int width { get { return 1920; } }
    public static int height { get { return 1080; } }
  }

  public static class Debug {
    public static void Log(object message) { Console.WriteLine("[log] " + message); }
    public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
    public static void LogError(object message) { Console.WriteLine("[error] " + message); }

    static HashSet<string> shown = new HashSet<string>();

    /// <summary>Like the console's collapse: an exception thrown again from the same place is shown once.</summary>
    internal static void LogException(Exception e) {
      string line = "[exception] " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim();
      if (shown.Add(line)) Console.WriteLine(line);
    }
  }

  public static class PlayerPrefs {
    static Dictionary<string, object> values;

    static Dictionary<string, object> Values {
      get {
        if (values != null) return values;
        values = new Dictionary<string, object>();
        foreach (var pair in Stored.Read<Dictionary<string, JsonElement>>(""))
          values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
        return values;
      }
    }

    static void Set(string key, object value) {
      Values[key] = value;
      Stored.Write("", values);
    }

    public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
    public static void SetInt(string key, int value) { Set(key, value); }
    public static string GetString(string key) { return GetString(key, string.Empty); }
    public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    public static void SetString(string key, string value) { Set(key, value); }
  }

  /// <summary>
  /// The phone's files: the preferences file that the launch names and, beside it under a suffix,
  /// the services' stores, as readable JSON. Without a preferences file nothing is read or written.
  /// </summary>
  internal static class Stored {
    static readonly JsonSerializerOptions readable = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static string Path(string suffix) { return ConsolePlayer.settings.prefsFile == null ? null : ConsolePlayer.settings.prefsFile + suffix; }

    /// <summary>What the file holds; a missing or empty file holds nothing yet, as on a new phone.</summary>
    internal static T Read<T>(string suffix) where T : new() {
      string file = Path(suffix);
      return file != null && File.Exists(file) && new FileInfo(file).Length > 0 ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : new T();
    }

    internal static void Write(string suffix, object value) {
      if (Path(suffix) != null) File.WriteAllText(Path(suffix), JsonSerializer.Serialize(value, readable));
    }
  }

  public static class Resources {
    static Dictionary<string, Object> assets = new Dictionary<string, Object>();

    /// <summary>
    /// The stand-in's asset database: the start registers each asset under the path the code
    /// loads it by. A GameObject becomes a prefab: it leaves the scene and gets no messages.
    /// </summary>
    public static void Register(string path, Object asset) {
      if (asset is GameObject prefab) {
        Scene.roots.Remove(prefab);
        foreach (GameObject go in Scene.Walk(prefab)) go.isAsset = true;
      }
      if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
      assets[path] = asset;
    }

    public static Object Load(string path) { return assets.TryGetValue(path, out Object asset) ? asset : null; }
    public static Object Load(string path, Type type) { Object asset = Load(path); return type.IsInstanceOfType(asset) ? asset : null; }
    public static T Load<T>(string path) where T : Object { return Load(path) as T; }

    public static T[] LoadAll<T>(string path) where T : Object {
      return assets.Where(a => a.Key.StartsWith(path + "/") && a.Value is T).OrderBy(a => a.Key).Select(a => (T)a.Value).ToArray();
    }
  }

  public static class JsonUtility {
    static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static string ToJson(object obj) { return obj is null ? string.Empty : JsonSerializer.Serialize(obj, obj.GetType(), options); }
    public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
  }
}
