using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test's player: launches the start's scene on the stand-in with fresh preferences (or the
/// same ones, for a relaunch), drives it as a player does and reads what the screen and the
/// stand-ins print.
/// </summary>
public sealed class Play : IDisposable
{
    static readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    public readonly string prefs;
    public readonly ConsolePlayer player;

    /// <summary>Launches the game's scene, the showroom's, or with scene false an empty one, for library calls.</summary>
    public Play(string prefs = null, bool editor = false, bool online = true, string notification = null, bool showroom = false, bool scene = true)
    {
        this.prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Console.SetOut(output);
        LaunchSettings settings = new LaunchSettings { prefsFile = this.prefs, editor = editor, online = online, notification = notification };
        player = ConsolePlayer.Launch(settings, typeof(GameManager).Assembly, () => { if (scene) SceneBuilder.Build(showroom); });
        player.Frame();
    }

    /// <summary>Quits and starts the game again with the same preferences and stores.</summary>
    public Play Relaunch(string notification = null, bool editor = false)
    {
        player.Quit();
        return new Play(prefs, editor, true, notification);
    }

    public string Output { get { return output.ToString(); } }
    public int Count(string text) { return Output.Split('\n').Count(l => l.Contains(text)); }
    public string Screen { get { return player.Show(); } }
    public static GameManager Game { get { return GameManager.instance; } }

    public void Wait(float seconds) { player.Wait(seconds); }

    public void Press(string name) { Assert.True(player.Press(name), name + " is not on the screen"); }

    /// <summary>The screen line of a UI element: its name, its text and whether it can be pressed.</summary>
    public string Line(string name)
    {
        return Screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l == name || new[] { " \"", " [", " fill", " value" }.Any(s => l.StartsWith(name + s)));
    }

    /// <summary>How far the menu's preview copter moves in a frame: one wiggle moves it 0.0024.</summary>
    public float PreviewStep()
    {
        float y = Game.previewCopter.localPosition.y;
        player.Frame();
        return Math.Abs(Game.previewCopter.localPosition.y - y);
    }

    /// <summary>Taps to play and, on a first run, gets past the tutorial.</summary>
    public void StartRun()
    {
        Press("Play");
        if (Line("Got It") != null)
            Press("Got It");
    }

    /// <summary>
    /// Flies for the given seconds the way a player steers: holds the finger down while the copter
    /// is below where it should go (the middle of the next ring plus offset, else the middle of the
    /// corridor ahead) and lifts it while above.
    /// </summary>
    public void Fly(float seconds, float ringOffset = 0)
    {
        for (int frame = 0; frame < seconds * 30 && Game.playing; frame++)
        {
            PlayerController copter = Game.playerController;
            // Where the copter would stop: rising it coasts against gravity, falling it brakes by holding.
            float v = copter.yVel, stop = copter.transform.position.y + (v > 0 ? v * v / .02f : -v * v / .03f);
            player.Hold(stop < Target(copter.transform.position.x, ringOffset));
            player.Frame();
        }
        player.Hold(false);
    }

    /// <summary>Flies until the copter has passed the next ring, through its middle or offset towards the corridor's.</summary>
    public RingController FlyThroughRing(float offset = 0)
    {
        RingController ring = null;
        while (Game.playing && (ring = NextRing(Game.playerController.transform.position.x)) == null)
            Fly(1f / 30);
        if (!Game.playing)
            return null;
        if (ring.transform.position.y > Middle(ring.transform.position.x - 2))
            offset = -offset;
        while (Game.playing && Game.playerController.transform.position.x < ring.transform.position.x + 2.5f)
            Fly(1f / 30, offset);
        return ring;
    }

    public static RingController NextRing(float x)
    {
        return Scene.AllLive().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<RingController>())
            .Where(r => r != null && r.transform.position.x > x - .3f).OrderBy(r => r.transform.position.x).FirstOrDefault();
    }

    /// <summary>The next ring's middle plus offset, else the corridor's, kept clear of the walls next to the copter.</summary>
    float Target(float x, float ringOffset)
    {
        RingController ring = NextRing(x);
        float target = ring != null && ring.transform.position.x < x + 8 ? ring.transform.position.y + ringOffset : Middle(x);
        float top = float.MaxValue, bottom = float.MinValue;
        Transform stage = Game.stageManager.stageGameObject.transform;
        for (int i = 0; i < stage.childCount; i++)
        {
            Transform piece = stage.GetChild(i);
            if (piece.position.x < x - 1 || piece.position.x > x + 2)
                continue;
            top = Math.Min(top, piece.Find("Top").position.y - 15);
            bottom = Math.Max(bottom, piece.Find("Bottom").position.y + 15);
        }
        return Mathf.Clamp(target, bottom + .8f, top - .8f);
    }

    /// <summary>The middle of the corridor two units ahead of x.</summary>
    static float Middle(float x)
    {
        Transform stage = Game.stageManager.stageGameObject.transform;
        for (int i = 0; i < stage.childCount; i++)
        {
            Transform piece = stage.GetChild(i);
            if (piece.position.x >= x + 2)
                return (piece.Find("Top").position.y + piece.Find("Bottom").position.y) / 2;
        }
        return 0;
    }

    /// <summary>Lets the copter fall into the wall and waits for the game-over screen.</summary>
    public void Crash()
    {
        player.Hold(false);
        for (int frame = 0; frame < 300 && Line("Game Over(Clone)") == null; frame++)
            player.Frame();
        Assert.NotNull(Line("Game Over(Clone)"));
    }

    public void Dispose()
    {
        Console.SetOut(console);
        foreach (string file in new[] { prefs, prefs + ".notifications", prefs + ".purchases" })
            File.Delete(file);
    }
}
