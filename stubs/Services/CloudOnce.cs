// Stand-in for the CloudOnce game services (leaderboards and achievements): signed in on the next frame, it
// keeps each board's best score and each achievement's state for the launch and prints its overlays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;
using CloudOnce.Internal.Providers;

namespace CloudOnce {
  public static class Cloud {
    static GenericAchievementsWrapper achievements = new GenericAchievementsWrapper();
    static GenericLeaderboardsWrapper leaderboards = new GenericLeaderboardsWrapper();

    public static event UnityAction OnInitializeComplete;

    public static GenericAchievementsWrapper Achievements { get { return achievements; } }
    public static GenericLeaderboardsWrapper Leaderboards { get { return leaderboards; } }

    public static void Initialize(bool cloudSaveEnabled, bool autoSignIn, bool autoCloudLoad) {
      Console.WriteLine("[games] initialize (cloud save " + (cloudSaveEnabled ? "on" : "off") + ", auto sign-in " + (autoSignIn ? "on" : "off") + ", cloud load " + (autoCloudLoad ? "on" : "off") + "): signs in next frame");
      // The three flags are only printed; no sign-in or cloud load takes place, and
      // OnInitializeComplete fires on the next frame regardless.
      UnityEngine.ConsolePlayer.Later(() => OnInitializeComplete?.Invoke());
    }
  }

  public class CloudRequestResult<T> {
    internal CloudRequestResult(T result) { Result = result; }

    public T Result { get; private set; }
  }

  public static class Achievements {
    public static string GetPlatformID(string internalID) { return "achievement_" + internalID; }
  }

  public static class Leaderboards {
    /// <summary>The empty id stays empty, which the overlay takes as every board.</summary>
    public static string GetPlatformID(string internalID) { return internalID.Length == 0 ? internalID : "leaderboard_" + internalID; }
  }
}

namespace CloudOnce.Internal.Providers {
  public class GenericAchievementsWrapper {
    /// <summary>Each achievement's state by platform id: "revealed", "unlocked" or progress "current/goal".</summary>
    SortedDictionary<string, string> states = new SortedDictionary<string, string>(StringComparer.Ordinal);

    public void ShowOverlay() {
      string shown = states.Count == 0 ? "none" : string.Join(", ", states.Select(s => s.Key + " " + s.Value));
      Console.WriteLine("[games] achievements: " + shown);
    }

    public void RevealAchievement(string id, Action<CloudRequestResult<bool>> onComplete = null) {
      if (!states.ContainsKey(id)) states[id] = "revealed";
      Console.WriteLine("[games] reveal achievement " + id + ": " + states[id]);
      // Every request reports success at once, without any platform call that could fail or delay.
      onComplete?.Invoke(new CloudRequestResult<bool>(true));
    }

    public void UnlockAchievement(string id, Action<CloudRequestResult<bool>> onComplete = null) {
      states[id] = "unlocked";
      Console.WriteLine("[games] unlock achievement " + id + ": unlocked");
      onComplete?.Invoke(new CloudRequestResult<bool>(true));
    }

    public void IncrementAchievement(string id, double currentProgress, double targetProgress, Action<CloudRequestResult<bool>> onComplete) {
      if (!states.TryGetValue(id, out string state) || state != "unlocked")
        states[id] = currentProgress >= targetProgress ? "unlocked" : currentProgress.ToString(CultureInfo.InvariantCulture) + "/" + targetProgress.ToString(CultureInfo.InvariantCulture);
      Console.WriteLine("[games] increment achievement " + id + " to " + currentProgress.ToString(CultureInfo.InvariantCulture) + "/" + targetProgress.ToString(CultureInfo.InvariantCulture) + ": " + states[id]);
      onComplete(new CloudRequestResult<bool>(true));
    }
  }

  public class GenericLeaderboardsWrapper {
    /// <summary>Each board's best score by platform id.</summary>
    SortedDictionary<string, long> best = new SortedDictionary<string, long>(StringComparer.Ordinal);

    public void ShowOverlay(string id) {
      IEnumerable<string> boards = id.Length == 0 ? best.Keys : new[] { id };
      string shown = string.Join(", ", boards.Select(b => b + " " + (best.TryGetValue(b, out long score) ? "best " + score : "no scores")));
      Console.WriteLine("[games] leaderboard " + (shown.Length == 0 ? "none" : shown));
    }

    public void SubmitScore(string id, long score, Action<CloudRequestResult<bool>> onComplete) {
      if (!best.TryGetValue(id, out long kept) || score > kept) best[id] = score;
      Console.WriteLine("[games] submit score " + score + " to " + id + ": best " + best[id]);
      onComplete(new CloudRequestResult<bool>(true));
    }
  }
}
