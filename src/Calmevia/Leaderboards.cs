/*
 * Static leaderboard calls over CloudOnce, sharing CloudOnceBase's one-time initialization with
 * Achievements. IDs are mapped to platform IDs before showing the overlay or submitting a score.
 */
using System;

namespace Calmevia {
    public class Leaderboards : CloudOnceBase {
        public static void Init(Action onComplete = null) {
            InitCloud(onComplete);
        }

        public static void ShowDialog(string leaderboardID = "") {
            string platformID = CloudOnce.Leaderboards.GetPlatformID(leaderboardID);
            CloudOnce.Cloud.Leaderboards.ShowOverlay(platformID);
        }

        public static void SetScore(string leaderboardID, long score, Action<bool> onComplete = null) {
            string platformID = CloudOnce.Leaderboards.GetPlatformID(leaderboardID);

            // onComplete is optional; when given, it receives the submission's bool result.
            CloudOnce.Cloud.Leaderboards.SubmitScore(platformID, score, result => {
                if(onComplete != null) {
                    onComplete(result.Result);
                }
            });
        }
    }
}
