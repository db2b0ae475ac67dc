/*
 * Static achievement calls over CloudOnce, sharing CloudOnceBase's one-time initialization with
 * Leaderboards. Each call first maps the game-side achievement ID to a platform ID through
 * CloudOnce, then shows the overlay, reveals, unlocks or reports progress.
 */
using System;

namespace Calmevia {
    public class Achievements : CloudOnceBase {
        public static void Init(Action onComplete = null) {
            InitCloud(onComplete);
        }

        public static void ShowDialog() {
            CloudOnce.Cloud.Achievements.ShowOverlay();
        }

        public static void Reveal(string achievementID) {
            string platformID = CloudOnce.Achievements.GetPlatformID(achievementID);
            CloudOnce.Cloud.Achievements.RevealAchievement(platformID);
        }

        public static void Unlock(string achievementID) {
            string platformID = CloudOnce.Achievements.GetPlatformID(achievementID);
            CloudOnce.Cloud.Achievements.UnlockAchievement(platformID);
        }

        /// <summary>
        /// The current and goal values are passed to CloudOnce together, and onComplete receives
        /// only the bool result of the request.
        /// </summary>
        public static void SetProgress(string achievementID, double current, double goal, Action<bool> onComplete) {
            string platformID = CloudOnce.Achievements.GetPlatformID(achievementID);

            CloudOnce.Cloud.Achievements.IncrementAchievement(platformID, current, goal, result => {
                onComplete(result.Result);
            });
        }
    }
}
