/*
 * Schedules local notifications while the app is in the background and cancels them when it
 * returns, and logs analytics for any notification that opened the app. Awake clears leftover
 * alerts, restores two DateTime marks from PlayerPrefs and handles the launch notification.
 * Pausing or quitting runs SetAllNotifications, which may add a reminder, then adds eight score
 * challenges and four weekly reward alerts. Every alert goes through ScheduleNormal, which packs a
 * callback id into the payload that Callback reads back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using Calmevia;

public class NotificationHelper : MonoBehaviour {
    /// <summary>
    /// Earliest time another reminder may be scheduled; each time one is set, this moves 18 hours
    /// ahead.
    /// </summary>
    DateTime reminderAlert;
    /// <summary>
    /// 18:00 on the day the current weekly reward is due; it moves a week ahead once that day has
    /// passed or the reward was claimed on it.
    /// </summary>
    DateTime rewardAlert;

    string[] reminders    = {
        "Knock Knock! Get back to the game and see how far you can fly in Copter Cove",
        "How far can you travel in Copter Cove before crashing? Enter find out!",
        "Hey, you forgot to play! Come back to see how good you are in Copter Cove.",
        "You haven't played Copter Cove yet! Why not come and give it a shot, it won't take long!"
    };

    /// <summary>
    /// BeatRecordsMessage fills these placeholders; the "+" forms are raised targets rounded down
    /// to a multiple of 5.
    /// </summary>
    string[] highscore     = {
        "Can you beat your high score of [HIGHSCORE]?",
        "Your high score is [HIGHSCORE]. Can you raise that to [HIGHSCORE+]?",
        "Try to beat your high score of [HIGHSCORE]?",
        "Your high score is [HIGHSCORE], can you beat it?",
        "Don't give up! You can beat your high score of [HIGHSCORE]",
        "You scored [LAST_SCORE] last time you played. Do you think you can beat that?",
        "You achieved a score of [LAST_SCORE] last time. Can you score [LAST_SCORE+]?",
        "You collected [GEMS] gems last time you played. Can you collect [GEMS+] Gems this time?",
        "You collected [GEMS] gems last time you played. Do you have what it takes to collect [GEMS+] Gems?"
    };

    /// <summary>
    /// [REWARD] is replaced by the text RewardMessage picks for that week's reward code.
    /// </summary>
    string[] reward        = {
        "[REWARD]! Claim your reward now before it expires",
        "Your [REWARD] weekly bonus is here! Enter to claim it now",
        "WOW! There's [REWARD] waiting for you but it's only available TODAY",
    };

    string[] noHighscore   = {
        "How far can you travel in Copter Cove before crashing? Enter to find out!",
        "Knock knock! Start the game to see how far you can fly in Copter Cove",
        "Come back! You haven't given Copter Cove enough of a chance to see its charm!",
        "I bet you can't score 100 in Copter Cove without crashing!",
        "Did you know there is over 30 Skins and Trails waiting to be unlocked? Enter to play now.",
        "Come and play Copter Cove! I'm sure you'll love it.",
    };

    private void Awake() {
        // Clears the alerts set on the last pause or quit, so none fire while the game is open.
        CancelAll();

        // Both marks are stored as DateTime.ToBinary strings; "-1" marks a first run, where the
        // reminder mark becomes now, so a reminder is due at the first pause.
        long alert = Convert.ToInt64(PlayerPrefs.GetString("reminderAlert", "-1"));
        if(alert != -1) {
            reminderAlert = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("reminderAlert")));
        }
        else {
            reminderAlert = DateTime.Now;
            PlayerPrefs.SetString("reminderAlert", reminderAlert.ToBinary().ToString());
        }

        if(alert != -1) {
            rewardAlert = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("rewardAlert")));
        }
        else {
            // On a first run the weekly reward falls at 18:00, seven days from today.
            rewardAlert = DateTime.Now.Date.AddDays(7).AddHours(18);
            PlayerPrefs.SetString("rewardAlert", rewardAlert.ToBinary().ToString());
        }

        Callback();
    }

    // Callback received when user clicks on a notification
    void Callback() {
        // Reads the payload that ScheduleNormal built: "type" and "message" are always set there,
        // and "reward" only for weekly alerts.
        NotificationData data = Notifications.Callback();
        if(data != null) {
            if(data.data.ContainsKey("reward")) {
                Analytics.LogEvent("notification_opened", new Parameter("type", data.data["type"]), new Parameter("message", data.data["message"]), new Parameter("reward", data.data["reward"]));
            }
            else {
                Analytics.LogEvent("notification_opened", new Parameter("type", data.data["type"]), new Parameter("message", data.data["message"]));
            }

            // ScheduleNormal sets this key for every callback containing "reward", so opening a
            // weekly alert grants the reward.
            if(data.data.ContainsKey("give_reward")) {
                GameManager.instance.GiveReward();
            }
        }
    }

    /// <summary>
    /// Scheduling on pause and cancelling on resume keeps alerts pending only while the app is
    /// backgrounded.
    /// </summary>
    private void OnApplicationPause(bool paused) {
        if(paused) {
            SetAllNotifications();
        }
        else {
            CancelAll();
        }
    }

    private void OnApplicationQuit() {
        SetAllNotifications();
    }

    public void CancelAll() {
        Notifications.CancelAll();
    }

    public void ScheduleNormal(double seconds, string message, string callback, string title) {
        NotificationData data = new NotificationData();
        data.id = string.Empty;
        // A weekly id such as "weekly_reward_0*1" yields type "weekly_reward" (up to the last
        // '_'), message "weekly_reward_0" (up to '*') and reward "1"; an id such as "no_score_2"
        // yields type "no_score", and the whole id is the message. Every id must contain '_' so
        // that Remove gets a valid index.
        if(callback.Contains("weekly")) {
            data.data = new Dictionary<string, string> {
                { "type", callback.Remove(callback.LastIndexOf('_')) },
                { "message", callback.Remove(callback.LastIndexOf('*')) },
                { "reward", callback.Substring(callback.LastIndexOf('*') + 1) }
            };
        }
        else {
            data.data = new Dictionary<string, string> {
                { "type", callback.Remove(callback.LastIndexOf('_')) },
                { "message", callback }
            };
        }

        if(callback.Contains("reward")) {
            data.data.Add("give_reward", "1");
        }
        // The delay is truncated to whole seconds.
        Notifications.Schedule("Copter Cove", message, (int)seconds, new Color(.125f, .961f, .125f), data, "Copter");
    }

    void SetAllNotifications() {
        // Reminder alert
        if(reminderAlert < DateTime.Now && !GameManager.instance.played && Time.time > 2) {
            SetReminderAlert();
        }

        // Beat record alerts
        if(GameManager.instance.highscore >= 10) {
            SetBeatRecordsAlerts(highscore);
        }
        else {
            SetBeatRecordsAlerts(noHighscore);
        }

        // Reward notification
        SetRewardAlerts();
    }

    public void SetReminderAlert() {
        // No need to repeat this alert since once the user
        // plays the notifs will be placed in onPause and onQuit

        int i = UnityEngine.Random.Range(0, reminders.Length);
        string message = reminders[i];

        // Fires five minutes after backgrounding; the next reminder needs its mark to pass, 18
        // hours later.
        ScheduleNormal(300, message, "not_played_" + i, "not_played");
        reminderAlert = DateTime.Now.AddHours(18);
        PlayerPrefs.SetString("reminderAlert", reminderAlert.ToBinary().ToString());
    }

    public void SetBeatRecordsAlerts(string[] list) {
        string callback;
        string message = BeatRecordsMessage(list, out callback);

        // Eight alerts in all, each with a fresh message: one day out, then seven more two days
        // apart, landing on days 1, 3, 5 and so on up to 15.
        double s = 86400;
        // Repeat with a 2 day interval,
        // start from a day since the user just played or is still playing
        ScheduleNormal(s, message, callback, "score");

        for(int i = 0; i < 7; ++i) {
            message = BeatRecordsMessage(list, out callback);
            s += 172800;
            ScheduleNormal(s, message, callback, "score");
        }
    }

    // Builds a random notification message for beating records
    private string BeatRecordsMessage(string[] list, out string callback) {
        int i = UnityEngine.Random.Range(0, list.Length);

        // The prefix depends on reference equality with the highscore array, so any other array
        // yields "no_score_".
        callback = (list == highscore ? "score_" : "no_score_") + i;
        // Targets round down to a multiple of 5: a high score of 23 gives (33/5)*5 = 30, a last
        // score of 47 gives (67/5)*5 = 65, and 12 gems gives 20.
        return list[i].Replace("[HIGHSCORE]", GameManager.instance.highscore.ToString()).Replace("[HIGHSCORE+]", (((GameManager.instance.highscore + 10) / 5) * 5).ToString()).Replace("[LAST_SCORE]", PlayerPrefs.GetInt("LastMScore", 0).ToString()).Replace("[LAST_SCORE+]", (((PlayerPrefs.GetInt("LastMScore", 0) + 20) / 5) * 5).ToString()).Replace("[GEMS]", PlayerPrefs.GetInt("LastMGem", 0).ToString()).Replace("[GEMS+]", (((PlayerPrefs.GetInt("LastMGem", 0) + 10) / 5) * 5).ToString());
    }

    public void SetRewardAlerts() {
        // Starts a new weekly reward when the old date has passed or the reward was claimed on
        // its day (once: the new date is a week ahead), passing the whole days since that date.
        if(rewardAlert.Date < DateTime.Now.Date || (GameManager.instance.rewarded && rewardAlert.Date == DateTime.Now.Date)) {
            // Passes the whole days since the old date: a date three days ago passes 3, and a
            // claim on the day itself passes 0.
            GameManager.instance.NewWeekly((DateTime.Now.Date - rewardAlert.Date).Days);
            rewardAlert = DateTime.Now.Date.AddDays(7).AddHours(18);
            PlayerPrefs.SetString("rewardAlert", rewardAlert.ToBinary().ToString());
        }

        // First
        string callback;
        string message = RewardMessage(0, out callback);

        // Seconds until 18:00 on the reward day; three more alerts follow, each one week later.
        double rewardTime = (rewardAlert - DateTime.Now).TotalSeconds;
        ScheduleNormal(rewardTime, message, callback, "reward");

        for(int i = 0; i < 3; ++i) {
            message = RewardMessage(i + 1, out callback);
            rewardTime += 7 * 24 * 60 * 60;
            ScheduleNormal(rewardTime, message, callback, "reward");
        }
    }

    // Builds a random notification message for weekly rewards
    private string RewardMessage(int i, out string callback) {
        // Reads weeklys entries 0 to 3, so the array needs at least four. Code 0 means 30 gems and
        // 1 a free revive; any other code leaves the text empty.
        int weekly = GameManager.instance.weeklys[i];
        string r = string.Empty;
        switch(weekly) {
            case 0:
            r = "30 Gems";
            break;

            case 1:
            r = "Free Revive";
            break;
        }
        // The '*' separates the slot from the reward code, which ScheduleNormal splits apart.
        callback = "weekly_reward_" + i + "*" + weekly;
        return reward[UnityEngine.Random.Range(0, reward.Length)].Replace("[REWARD]", r);
    }
}
