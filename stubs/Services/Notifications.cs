// Stand-in for the Simple Android Notifications plugin: the phone keeps each scheduled notification
// in a readable JSON file beside the preferences (in memory without one), and a launch setting that
// names a kept notification that is due opens the program as if it was tapped.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Data;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications.Enums {
  public enum NotificationIcon { Bell, Copter }
}

namespace Assets.SimpleAndroidNotifications {
  public static class NotificationManager {
    class Scheduled {
      public int id { get; set; }
      public double delay { get; set; }
      /// <summary>When the phone delivers it: the time it was scheduled plus its delay.</summary>
      public DateTime due { get; set; }
      public string title { get; set; }
      public string message { get; set; }
      public string data { get; set; }
    }

    static List<Scheduled> kept;
    static NotificationCallback tapped;

    /// <summary>
    /// The phone's notifications, read on the first call of a launch. The one the launch setting
    /// names is taken as tapped then, before the game's first CancelAll empties the store; one
    /// that is not due yet has not been delivered, so it cannot be tapped.
    /// </summary>
    static List<Scheduled> Load() {
      if (kept != null) return kept;
      kept = Stored.Read<List<Scheduled>>(".notifications");
      Scheduled opened = kept.Find(n => n.id.ToString() == ConsolePlayer.settings.notification);
      if (opened != null && opened.due > DateTime.Now) Console.WriteLine("[notifications] #" + opened.id + " has not been delivered yet (due " + opened.due + ")");
      else if (opened != null) tapped = new NotificationCallback { Id = opened.id, Data = opened.data };
      return kept;
    }

    public static int SendWithAppIcon(TimeSpan delay, string title, string message, string data, Color color, NotificationIcon icon, bool sound) {
      int id = 1;
      foreach (Scheduled n in Load()) id = Math.Max(id, n.id + 1);
      kept.Add(new Scheduled { id = id, delay = delay.TotalSeconds, due = DateTime.Now + delay, title = title, message = message, data = data });
      Stored.Write(".notifications", kept);
      Console.WriteLine("[notifications] scheduled #" + id + " in " + (long)delay.TotalSeconds + "s \"" + title + "\": " + message + " data " + data);
      return id;
    }

    public static NotificationCallback GetNotificationCallback() {
      Load();
      Console.WriteLine(tapped != null ? "[notifications] opened from #" + tapped.Id + " data " + tapped.Data : "[notifications] not opened from a notification");
      return tapped;
    }

    public static void CancelAll() {
      Console.WriteLine("[notifications] cancel all: " + Load().Count + " removed");
      kept.Clear();
      Stored.Write(".notifications", kept);
    }
  }
}
