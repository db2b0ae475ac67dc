// Stand-in for the Unity player on a phone: it loads the scene that the start builds, runs its
// frame loop (messages, triggers, coroutines, rendering, GUI) and takes the player's typed
// commands from the console, which is its screen and touch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
  /// <summary>The device the player stands for, read by Application, PlayerPrefs and the services.</summary>
  public class LaunchSettings {
    /// <summary>The preferences file; null keeps them in memory. Stores of the services sit beside it.</summary>
    public string prefsFile;
    /// <summary>True runs as the editor: mouse and keys instead of touch and the back key.</summary>
    public bool editor;
    public bool online = true;
    /// <summary>The id of a kept notification that the app is opened from, as if it was tapped.</summary>
    public string notification;
  }

  public class ConsolePlayer {
    public static LaunchSettings settings = new LaunchSettings();
    static List<Action> later = new List<Action>();
    static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
    static RenderTexture screen = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB);

    /// <summary>Runs the action at the start of the next frame, as an answer that arrives later.</summary>
    internal static void Later(Action action) { later.Add(action); }

    /// <summary>
    /// Loads a fresh copy of the game, as Unity's domain reload does: the static state of the
    /// scripts and of the stand-ins is set back, the start builds the scene and the Resources,
    /// then every active object wakes in the order it was built.
    /// </summary>
    public static ConsolePlayer Launch(LaunchSettings launch, Assembly scripts, Action buildScene) {
      foreach (Assembly assembly in new[] { typeof(ConsolePlayer).Assembly, scripts }) Reload(assembly);
      settings = launch;
      buildScene();
      Scene.live = true;
      foreach (GameObject root in Scene.roots.ToArray())
        if (!root.isAsset && root.activeInHierarchy) Scene.AwakeHierarchy(root);
      return new ConsolePlayer();
    }

    static unsafe void Reload(Assembly assembly) {
      foreach (Type type in assembly.GetTypes()) {
        if (type.ContainsGenericParameters) continue;
        FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
        if (fields.Length == 0) continue;
        foreach (FieldInfo f in fields) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        // Reflection will not run a static constructor twice; its code is called directly instead.
        if (type.TypeInitializer != null) ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
      }
    }

    /// <summary>One frame of the player loop.</summary>
    public void Frame() {
      Time.Advance();
      Action[] due = later.ToArray();
      later.Clear();
      foreach (Action action in due) MainThread.Run(action);

      List<MonoBehaviour> behaviours = Running();
      foreach (MonoBehaviour b in behaviours)
        if (Alive(b) && b.enabled && !b.started) { b.started = true; Messages.Send(b, "Start"); }
      Physics();
      foreach (MonoBehaviour b in Running())
        if (Alive(b) && b.enabled && b.started) Messages.Send(b, "Update");
      foreach (MonoBehaviour b in Running()) if (Alive(b)) b.StepCoroutines();

      Graphics.blits.Clear();
      foreach (GameObject go in Scene.AllLive())
        if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera cam && cam.enabled)
          foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            if (Alive(b) && b.enabled) Messages.Send(b, "OnRenderImage", screen, screen);
      GUI.labels.Clear();
      foreach (MonoBehaviour b in Running())
        if (Alive(b) && b.enabled && b.started) Messages.Send(b, "OnGUI");

      Scene.DestroyPending();
      Input.pressed = KeyCode.None;
    }

    static List<MonoBehaviour> Running() {
      return Scene.AllLive().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
    }

    static bool Alive(MonoBehaviour b) { return !b.destroyed && b.awoken && b.gameObject.activeInHierarchy; }

    /// <summary>Moves the free bodies, then reports each pair of colliders that starts to overlap.</summary>
    static void Physics() {
      List<GameObject> active = Scene.AllLive().Where(go => go.activeInHierarchy).ToList();
      foreach (Rigidbody body in active.SelectMany(go => go.components.OfType<Rigidbody>()))
        if (!body.isKinematic) {
          if (body.useGravity) body.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
          body.transform.position += body.velocity * Time.deltaTime;
        }
      // Each collider with the body it moves with, looked up once a frame rather than for every pair.
      var colliders = active.SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed)
        .Select(c => (collider: c, body: c.attachedRigidbody)).ToList();
      var now = new HashSet<(Collider, Collider)>();
      foreach (var a in colliders.Where(c => c.body != null))
        foreach (var b in colliders)
          if (a.collider != b.collider && a.body != b.body && !now.Contains((b.collider, a.collider)) && a.collider.Overlaps(b.collider))
            now.Add((a.collider, b.collider));
      foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) {
        Enter(pair.Item1, pair.Item2);
        Enter(pair.Item2, pair.Item1);
      }
      touching = now;
    }

    static void Enter(Collider self, Collider other) {
      if (self.destroyed || other.destroyed || !self.enabled || !other.enabled) return;
      var receivers = new List<GameObject> { self.gameObject };
      Rigidbody body = self.attachedRigidbody;
      if (body != null && body.gameObject != self.gameObject) receivers.Add(body.gameObject);
      foreach (GameObject go in receivers)
        foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
          if (!b.destroyed && b.awoken) Messages.Send(b, "OnTriggerEnter", other);
    }

    /// <summary>Runs frames for the given seconds of play (30 a second, at least one).</summary>
    public void Wait(float seconds) {
      for (int i = Math.Max(1, (int)Math.Round(seconds / Time.step)); i > 0; i--) Frame();
    }

    /// <summary>Holds a finger on the screen (the mouse button in the editor) for the given seconds.</summary>
    public void Touch(float seconds) {
      Input.touching = true;
      try { Wait(seconds); } finally { Input.touching = false; }
    }

    public void Hold(bool down) { Input.touching = down; }

    public void Key(KeyCode key) {
      Input.pressed = key;
      Frame();
    }

    /// <summary>
    /// Presses the topmost visible element of that name: the nearest enabled and interactable
    /// Button or click handler from it upwards, as Unity's event system does.
    /// </summary>
    public bool Press(string name) {
      GameObject element = Elements().LastOrDefault(e => !e.blocked && Named(e.go, name)).go;
      if (element is null) {
        Console.WriteLine("[player] nothing to press named " + name);
        return false;
      }
      for (Transform t = element.transform; t != null; t = t.parent) {
        Button button = t.gameObject.GetComponent<Button>();
        IPointerClickHandler handler = t.gameObject.GetComponent<IPointerClickHandler>();
        if (button != null && button.enabled && button.interactable) {
          MainThread.Run(button.onClick.Invoke);
          break;
        }
        if (handler != null) {
          MainThread.Run(() => handler.OnPointerClick(new PointerEventData { pointerEnter = element }));
          break;
        }
      }
      Frame();
      return true;
    }

    public bool Slide(string name, float value) {
      Slider slider = Elements().LastOrDefault(e => !e.blocked && Named(e.go, name)).go?.GetComponent<Slider>();
      if (slider is null) {
        Console.WriteLine("[player] no slider named " + name);
        return false;
      }
      MainThread.Run(() => slider.value = value);
      Frame();
      return true;
    }

    public void Background() { SendAll("OnApplicationPause", true); }
    public void Resume() { SendAll("OnApplicationPause", false); }
    public void Quit() { SendAll("OnApplicationQuit"); }

    static void SendAll(string message, params object[] args) {
      foreach (MonoBehaviour b in Running()) if (Alive(b)) Messages.Send(b, message, args);
    }

    /// <summary>An element is named by its path or the end of it, "(Clone)" or not, or by the text it shows.</summary>
    static bool Named(GameObject go, string name) {
      string path = go.name;
      for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
      path = path.Replace("(Clone)", "");
      return path == name || path.EndsWith("/" + name) || (go.GetComponent<TMPro.TextMeshProUGUI>()?.text ?? go.GetComponent<Text>()?.text) == name;
    }

    /// <summary>The visible UI elements in drawing order, with their depth and whether raycasts reach them.</summary>
    static List<(GameObject go, int depth, bool blocked)> Elements() {
      var found = new List<(GameObject, int, bool)>();
      foreach (GameObject root in Scene.AllLive().Where(go => go.GetComponent<Canvas>() != null && go.activeInHierarchy))
        foreach (Transform child in root.transform.children) Collect(child.gameObject, 0, false, found);
      return found;
    }

    static void Collect(GameObject go, int depth, bool blocked, List<(GameObject, int, bool)> found) {
      if (!go.activeInHierarchy) return;
      CanvasGroup group = go.GetComponent<CanvasGroup>();
      if (group != null && group.alpha <= 0) return;
      blocked |= group != null && !group.blocksRaycasts;
      found.Add((go, depth, blocked));
      foreach (Transform child in go.transform.children) Collect(child.gameObject, depth + 1, blocked, found);
    }

    /// <summary>The screen: each visible UI element, the GUI labels and the colliders around the main camera.</summary>
    public string Show() {
      var text = new StringBuilder("[screen]\n");
      foreach (var (go, depth, blocked) in Elements()) {
        string line = new string(' ', 2 * depth + 2) + go.name;
        string words = go.GetComponent<TMPro.TextMeshProUGUI>()?.text ?? go.GetComponent<Text>()?.text ?? go.GetComponent<InputField>()?.text;
        if (!string.IsNullOrEmpty(words)) line += " \"" + words + "\"";
        Image image = go.GetComponent<Image>();
        if (image != null && image.fillAmount < 1) line += " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) line += " value " + slider.value.ToString("0.###", CultureInfo.InvariantCulture);
        Button button = go.GetComponent<Button>();
        if (!blocked && button != null) line += button.enabled && button.interactable ? " [button]" : " [disabled]";
        else if (!blocked && go.GetComponent<IPointerClickHandler>() != null) line += " [tap]";
        text.AppendLine(line);
      }
      foreach (string label in GUI.labels) text.AppendLine("  gui \"" + label + "\"");
      World(text);
      return text.ToString();
    }

    static void World(StringBuilder text) {
      Camera cam = Camera.main;
      if (cam is null) return;
      Vector3 c = cam.transform.position;
      int left = Mathf.FloorToInt(c.x) - 12, columns = 48, rows = 33;
      float top = Mathf.Floor(c.y) + 8;
      var grid = new char[rows, columns];
      bool any = false;
      var colliders = Scene.AllLive().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Collider>())
        .Where(col => col.enabled).OrderBy(col => col.tag == "Obstacle" ? 0 : col.tag == "Ring" ? 1 : 2);
      foreach (Collider col in colliders) {
        col.Bounds(out Vector3 mid, out Vector3 half);
        char mark = col.tag == "Obstacle" ? '#' : col.tag == "Ring" ? 'o' : '@';
        for (int row = 0; row < rows; row++)
          for (int column = 0; column < columns; column++)
            if (Math.Abs(left + column - mid.x) < half.x + 0.5f && Math.Abs(top - row * 0.5f - mid.y) < half.y + 0.25f) {
              grid[row, column] = mark;
              any = true;
            }
      }
      if (!any) return;
      text.AppendLine(string.Format(CultureInfo.InvariantCulture, "  world x {0}..{1}, y {2}..{3} ('@' body, '#' wall, 'o' ring)", left, left + columns, top - (rows - 1) * 0.5f, top));
      for (int row = 0; row < rows; row++) {
        var line = new StringBuilder("  |");
        for (int column = 0; column < columns; column++) line.Append(grid[row, column] == '\0' ? ' ' : grid[row, column]);
        text.AppendLine(line.Append('|').ToString());
      }
    }

    /// <summary>Reads the player's commands, one a line, until quit or the end of the input.</summary>
    public void Run(TextReader input) {
      Frame();
      Console.Write(Show());
      string line;
      while ((line = input.ReadLine()) != null) {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) continue;
        Console.WriteLine("> " + line.Trim());
        string argument = words.Length > 1 ? words[1].Trim() : null;
        switch (words[0].ToLowerInvariant()) {
          case "touch": Touch(Number(argument, 0.2f)); break;
          case "wait": Wait(Number(argument, 1)); break;
          case "press": Press(argument ?? string.Empty); break;
          case "slide":
            int split = (argument ?? string.Empty).LastIndexOf(' ');
            if (split > 0) Slide(argument.Substring(0, split), Number(argument.Substring(split + 1), 0));
            break;
          case "back": Key(KeyCode.Escape); break;
          case "key":
            if (Enum.TryParse(argument, true, out KeyCode key)) Key(key);
            else Console.WriteLine("[player] keys: escape, p, o, space");
            break;
          case "background": Background(); break;
          case "resume": Resume(); Frame(); break;
          case "show": Console.Write(Show()); break;
          case "quit": Quit(); return;
          default: Console.WriteLine("[player] commands: touch [s], wait [s], press NAME, slide NAME VALUE, back, key K, background, resume, show, quit"); break;
        }
      }
      Quit();
    }

    static float Number(string text, float fallback) {
      return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : fallback;
    }
  }
}
