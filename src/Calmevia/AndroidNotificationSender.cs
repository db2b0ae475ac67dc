/*
 * Android backend for INotificationSender built on SimpleAndroidNotifications. It serializes
 * NotificationData to JSON when scheduling and parses it back from the notification callback the
 * library reports.
 */
using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Data;
using Assets.SimpleAndroidNotifications.Enums;
using System;
using UnityEngine;

namespace Calmevia {
  public class AndroidNotificationSender : INotificationSender {
    public void Init() {
    }

    public void Send(string title, string message, float delay, Color color, NotificationData data = null, NotificationIcon icon = NotificationIcon.Bell) {
      var dataString = JsonUtility.ToJson(data);

      // The delay is in seconds, and notifications use the app icon and play no sound.
      NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(delay), title, message, dataString, color, icon, sound: false);
    }

    public NotificationData Callback() {
      var notificationCallback = NotificationManager.GetNotificationCallback();

      if (notificationCallback != null) {
        // Returns null when there is no callback; otherwise the callback's Data string is read as
        // NotificationData JSON.
        return JsonUtility.FromJson<NotificationData>(notificationCallback.Data);
      }

      return null;
    }

    public void CancelAll() {
      NotificationManager.CancelAll();
    }
  }
}
