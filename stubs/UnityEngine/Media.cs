// Stand-in for Unity's audio and particles: an AudioSource prints what it plays by the clip's
// name and plays for the clip's length; a ParticleSystem plays, pauses and stops, and a
// one-shot system stops once its duration has passed.
using System;

namespace UnityEngine {
  public class AudioClip : Object {
    /// <summary>
    /// Every clip is one second long in this stub, while Unity reports the clip's real duration.
    /// </summary>
    public float length { get; } = 1;
  }

  public class AudioSource : Behaviour {
    float startedAt;
    bool playing;

    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1;
    public bool loop { get; set; }
    public bool isPlaying { get { return playing && clip != null && (loop || Time.realtime < startedAt + clip.length); } }

    public void Play() {
      playing = true;
      startedAt = Time.realtime;
      Console.WriteLine("[sound] " + name + " plays " + (clip is null ? "nothing" : clip.name) + (loop ? " (loop)" : ""));
    }

    public void Stop() { playing = false; }

    /// <summary>
    /// The volumeScale argument is ignored here, and this call does not change isPlaying.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale) {
      Console.WriteLine("[sound] " + name + " plays " + (clip is null ? "nothing" : clip.name));
    }
  }

  public class ParticleSystem : Component {
    public bool loop = true;
    internal float duration = 1;
    bool playing = true, paused;
    float startedAt;
    internal Color startColor;
    internal MeshRenderer shapeMesh;
    internal float velocityX, velocityY;

    public bool isStopped { get { return !playing || (!loop && !paused && Time.time >= startedAt + duration); } }
    internal bool isPaused { get { return paused; } }

    public void Play() { playing = true; paused = false; startedAt = Time.time; }
    public void Stop() { playing = false; paused = false; }
    public void Pause() { paused = true; }

    public MainModule main { get { return new MainModule(this); } }
    public ShapeModule shape { get { return new ShapeModule(this); } }
    public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

    public struct MinMaxCurve {
      internal float constant;
      public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constant = constant }; }
    }

    public struct MinMaxGradient {
      internal Color color;
      public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
    }

    public struct MainModule {
      readonly ParticleSystem system;
      internal MainModule(ParticleSystem system) { this.system = system; }
      public MinMaxGradient startColor { set { system.startColor = value.color; } }
    }

    public struct ShapeModule {
      readonly ParticleSystem system;
      internal ShapeModule(ParticleSystem system) { this.system = system; }
      public MeshRenderer meshRenderer { set { system.shapeMesh = value; } }
    }

    public struct VelocityOverLifetimeModule {
      readonly ParticleSystem system;
      internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }
      public MinMaxCurve x { set { system.velocityX = value.constant; } }
      public MinMaxCurve y { set { system.velocityY = value.constant; } }
    }
  }
}
