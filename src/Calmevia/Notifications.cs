/*
 * Static front for scheduling notifications through one INotificationSender, which Init creates as
 * the Android sender. Init must run first, since every other method uses that field.
 */
using UnityEngine;

namespace Calmevia {
  public class Notifications {
    static INotificationSender sender;

    public static void Init() {
      sender = new AndroidNotificationSender();
      sender.Init();
    }

    public static void Schedule(string title, string message, int delay, Color color, NotificationData data = null, string notificationIcon = "Bell") {
      // The icon name must match a NotificationIcon member exactly, because Enum.Parse throws for
      // an unknown name.
      Assets.SimpleAndroidNotifications.Enums.NotificationIcon icon = (Assets.SimpleAndroidNotifications.Enums.NotificationIcon)System.Enum.Parse(typeof(Assets.SimpleAndroidNotifications.Enums.NotificationIcon), notificationIcon);
      sender.Send(title, message, delay, color, data, icon);
    }

    public static NotificationData Callback() {
      return sender.Callback();
    }

    public static void CancelAll() {
      sender.CancelAll();
    }
  }

  /// <summary>
  /// Marked serializable so JsonUtility can convert it into the notification payload.
  /// </summary>
  [System.Serializable]
  public class NotificationData {
    public string id;
    public System.Collections.Generic.IDictionary<string, string> data;
  }
}
