/*
 * Contract for a notification backend: setup, delayed scheduling, reading callback data and
 * cancelling all.
 */
namespace Calmevia {
  using UnityEngine;

  public interface INotificationSender {
    void Init();
    void Send(string title, string message, float delay, Color color, NotificationData data,  Assets.SimpleAndroidNotifications.Enums.NotificationIcon icon);
    NotificationData Callback();
    void CancelAll();
  }
}
