/*
 * Tests the menus and the services behind them through the Play harness: shop, missions, settings,
 * purchases, rate-us prompt, weekly rewards, notifications, leaderboard, analytics and the
 * showroom. Setup that must hold at launch, such as old timestamps, is written to PlayerPrefs in a
 * first Play and read by a Relaunch. The notification test also edits the harness's saved
 * notification store on disk and starts a new Play on the same preferences path. Gem sums start
 * from the launch total of 20.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The jobs of the menus and services: shop, missions, settings, no ads, rate us, rewards, notifications.</summary>
public class MenuTests
{
    /// <summary>
    /// The id stored for the Slime trail in UnlockedTrails and CustomTrail.
    /// </summary>
    const string Slime = "3f2e1d0c9b8a47f6a5e4d3c2b1a09f8e";

    /// <summary>
    /// Waits 0.2 s because the menu buttons are not there at the very start of a launch.
    /// </summary>
    static Play OpenCustomize(bool online = true)
    {
        Play play = new Play(online: online);
        play.Wait(0.2f);
        play.Press("Customize");
        return play;
    }

    /// <summary>
    /// [Fact] Torch costs more than the 20 gems, so it plays lackingFunds and offers no Confirm.
    /// Slime is bought for 15, leaving 5, and its id is appended to UnlockedTrails. The owned Smoke
    /// is selected at no cost, and a rewarded video adds 10, giving 15. Offline, EarnGems is
    /// absent.
    /// </summary>
    [Fact]
    public void TheShopSelectsOwnedItemsAndSellsLockedOnesForGems()
    {
        using (Play play = OpenCustomize())
        {
            play.Press("TRAIL");
            play.Press("Torch");
            Assert.Contains("[sound] SoundFX plays lackingFunds", play.Output);
            Assert.Null(play.Line("Confirm"));
            play.Press("Slime");
            play.Press("Confirm");
            Assert.Equal(5, Play.Game.gems);
            Assert.EndsWith(Slime, PlayerPrefs.GetString("UnlockedTrails"));
            Assert.Equal(Slime, PlayerPrefs.GetString("CustomTrail"));
            Assert.StartsWith("Slime", Play.Game.previewTrail.name);
            play.Press("Smoke");
            Assert.StartsWith("Smoke", Play.Game.previewTrail.name);
            Assert.Equal("a72de15cc8ad6f245b90abf7e00a7ba5", PlayerPrefs.GetString("CustomTrail"));

            play.Press("EarnGems");
            Assert.Contains("[ads] show rewarded video", play.Output);
            Assert.Equal(15, Play.Game.gems);
            play.Press("Exit");
            Assert.NotNull(play.Line("Play"));
        }
        using (Play offline = OpenCustomize(online: false))
            Assert.Null(offline.Line("EarnGems"));
    }

    /// <summary>
    /// [Fact] Pressing mission 1 opens its statement and Cancel closes it. Accepting mission 0 and
    /// relaunching must raise the fraction from 0 / 3 to 1 / 3.
    /// </summary>
    [Fact]
    public void MissionsShowTheirStatementAndAnAcceptedOneCountsNextLaunch()
    {
        using (Play first = new Play())
        {
            first.Press("Missions");
            Assert.Equal("Fraction \"0 / 3\"", first.Line("Fraction"));
            first.Press("1");
            Assert.Equal("Statement \"Fly through the centre of 5 rings in a row.\"", first.Line("Statement"));
            first.Press("Cancel");
            Assert.Null(first.Line("Statement"));
            first.Press("0");
            first.Press("Accept Mission");
            Assert.NotNull(first.Line("Play"));
            using (Play play = first.Relaunch())
            {
                play.Press("Missions");
                Assert.Equal("Fraction \"1 / 3\"", play.Line("Fraction"));
                play.Press("Back");
                Assert.NotNull(play.Line("Play"));
                Assert.Equal(0.0024f, play.PreviewStep(), 4);
            }
        }
    }

    /// <summary>
    /// [Fact] While muted, opening Customize must log no [sound] line. Restore with nothing bought
    /// reports Nothing to restore. After a relaunch the game is still muted and silent, and the
    /// menu Mute turns music back on.
    /// </summary>
    [Fact]
    public void SettingsMuteIsSavedAndRestoreAsksTheStore()
    {
        using (Play first = new Play())
        {
            first.Wait(0.2f);
            first.Press("Settings");
            first.Press("Settings/Mute");
            Assert.True(AudioManager.instance.mute);
            int sounds = first.Count("[sound]");
            first.Press("Restore Purchases");
            first.Wait(0.1f);
            Assert.Contains("[store] restore transactions", first.Output);
            Assert.Equal("Message \"Nothing to restore\"", first.Line("Message"));
            first.Press("Close");
            Assert.Null(first.Line("Restore Purchases"));
            first.Press("Customize");
            Assert.Equal(sounds, first.Count("[sound]"));
            using (Play play = first.Relaunch())
            {
                play.Wait(0.2f);
                Assert.True(AudioManager.instance.mute);
                Assert.Equal(0, play.Count("[sound]"));
                play.Press("Main Menu/Mute");
                Assert.Contains("[sound] Constant plays music", play.Output);
                // The default of 1 makes the check fail unless 0 was actually written.
                Assert.Equal(0, PlayerPrefs.GetInt("Mute", 1));
            }
        }
    }

    /// <summary>
    /// [Fact] The store's purchase fails as unpaid and leaves No Ads up. Only CompletePurchase sets
    /// no_ads, hides the button and logs the analytics event, and the flag must survive a relaunch.
    /// </summary>
    [Fact]
    public void NoAdsIsUnpaidUntilAPurchaseCompletesThenAdsStayRemoved()
    {
        using (Play first = new Play())
        {
            first.Wait(0.2f);
            first.Press("No Ads");
            first.Wait(0.1f);
            Assert.Contains("[store] purchase no_ads: unpaid, fails", first.Output);
            Assert.False(ThirdPartyHelper.instance.no_ads);
            Assert.NotNull(first.Line("No Ads"));
            UnityPurchasing.CompletePurchase("no_ads");
            Assert.True(ThirdPartyHelper.instance.no_ads);
            Assert.Null(first.Line("No Ads"));
            Assert.Contains("[analytics] no_ads_purchased", first.Output);
            using (Play play = first.Relaunch())
            {
                play.Wait(0.2f);
                Assert.True(ThirdPartyHelper.instance.no_ads);
                Assert.Null(play.Line("No Ads"));
            }
        }
    }

    /// <summary>
    /// A half-second run ended by a crash and a tap on Game Over, which brings back the main menu.
    /// </summary>
    static void RunAndRestart(Play play)
    {
        play.StartRun();
        play.Fly(0.5f);
        play.Crash();
        play.Press("Game Over");
    }

    [Fact]
    public void RateUsShowsAfterARestartOnceDueAndAcceptOpensTheStore()
    {
        using (Play first = new Play())
        {
            // Backdates sysString two hours before the relaunch, so the relaunched game reads the
            // older stamp.
            PlayerPrefs.SetString("sysString", DateTime.Now.AddHours(-2).ToBinary().ToString());
            using (Play play = first.Relaunch())
            {
                // A 301 s wait lets the session run past five minutes before the restart that
                // brings up the prompt.
                play.Wait(301);
                RunAndRestart(play);
                Assert.Equal(1, PlayerPrefs.GetInt("RateShown", 0));
                play.Press("Accept");
                Assert.Contains("[url] opens https://play.google.com/store/apps/details?id=com.example.copter&hl=en", play.Output);
                Assert.Null(play.Line("Accept"));
                Assert.Equal(1, PlayerPrefs.GetInt("rated", 0));
                // Accepting must reset sysString to within a minute of now.
                Assert.True(DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("sysString"))) > DateTime.Now.AddMinutes(-1));
            }
        }
    }

    /// <summary>
    /// [Fact] Each loadRateUs is tried with one condition changed. With a session delay of 2, one
    /// waited second is not enough. The prompt is blocked when disabled, blocked for 3600 right
    /// after a decline, and blocked once timesShown reaches a limit of 2. After rateDismiss(true)
    /// it stays hidden even with room under a limit of 3. A decline alone leaves rated false.
    /// </summary>
    [Fact]
    public void RateUsWaitsForEachOfItsConditions()
    {
        using (Play first = new Play())
        {
            PlayerPrefs.SetString("sysString", DateTime.Now.AddHours(-2).ToBinary().ToString());
            using (Play play = first.Relaunch())
            {
                ParseHelper helper = ThirdPartyHelper.instance.parseHelper;
                UIManager ui = Play.Game.uiManager;
                play.Wait(1);
                helper.rateUsSessionDelay = 2;
                ui.loadRateUs();
                Assert.Null(play.Line("Decline"));
                helper.rateUsSessionDelay = 0;
                helper.rateUsEnabled = false;
                ui.loadRateUs();
                Assert.Null(play.Line("Decline"));
                helper.rateUsEnabled = true;
                ui.loadRateUs();
                play.Press("Decline");
                Assert.Null(play.Line("Decline"));
                Assert.False(ui.rated);
                helper.rateUsRepeatDelay = 3600;
                ui.loadRateUs();
                Assert.Null(play.Line("Decline"));
                helper.rateUsRepeatDelay = 0;
                helper.rateUsShowLimit = 2;
                ui.loadRateUs();
                Assert.Equal(2, ui.timesShown);
                play.Press("Decline");
                ui.loadRateUs();
                Assert.Null(play.Line("Decline"));
                helper.rateUsShowLimit = 3;
                ui.rateDismiss(true);
                ui.loadRateUs();
                Assert.Null(play.Line("Decline"));
            }
        }
    }

    [Fact]
    public void TheWeeklyRewardButtonGivesThisWeeksRewardOnTheRewardDay()
    {
        using (Play first = new Play())
        {
            // A reward stamp at 18:00 today and the slots 0 1 0 1 are written before the relaunch,
            // so the Reward button shows on launch.
            PlayerPrefs.SetString("rewardAlert", DateTime.Now.Date.AddHours(18).ToBinary().ToString());
            PlayerPrefs.SetString("WeeklyReward", "0 1 0 1");
            using (Play play = first.Relaunch())
            {
                Assert.Equal("Reward [button]", play.Line("Reward"));
                play.Press("Reward");
                // Slot value 0 pays 30 gems (20 to 50), and a second press pays nothing.
                Assert.Equal(50, Play.Game.gems);
                play.Press("Reward");
                Assert.Equal(50, Play.Game.gems);
                play.player.Background();
                // Going to the background must drop the spent first slot, so the list starts 1 0
                // 1. A second background after a resume must leave it unchanged.
                Assert.StartsWith("1 0 1 ", PlayerPrefs.GetString("WeeklyReward"));
                string week = PlayerPrefs.GetString("WeeklyReward");
                play.player.Resume();
                play.player.Background();
                Assert.Equal(week, PlayerPrefs.GetString("WeeklyReward"));
            }
        }
    }

    /// <summary>
    /// [Fact] On 0 1 0 1, NewWeekly(3) drops one slot and NewWeekly(10) drops two; on 0 0 0 1,
    /// NewWeekly(20) drops three. The result is saved space-separated.
    /// </summary>
    [Fact]
    public void WeeklySlotsShiftBySpentWeeksAreSavedAndPickedByWeeksSinceTheDate()
    {
        using (Play play = new Play())
        {
            GameManager game = Play.Game;
            game.weeklys = new[] { 0, 1, 0, 1 };
            game.NewWeekly(3);
            Assert.Equal(new[] { 1, 0, 1 }, game.weeklys.Take(3));
            Assert.Equal(string.Join(" ", game.weeklys), PlayerPrefs.GetString("WeeklyReward"));
            game.weeklys = new[] { 0, 1, 0, 1 };
            game.NewWeekly(10);
            Assert.Equal(new[] { 0, 1 }, game.weeklys.Take(2));
            game.weeklys = new[] { 0, 0, 0, 1 };
            game.NewWeekly(20);
            Assert.Equal(1, game.weeklys[0]);

            // A date nine days back must make GiveReward read slot 1, whose value 1 grants the
            // free revive and leaves the gems at 20.
            PlayerPrefs.SetString("rewardAlert", DateTime.Now.Date.AddDays(-9).ToBinary().ToString());
            game.weeklys = new[] { 0, 1, 0, 0 };
            game.GiveReward();
            Assert.True(game.freeRevive);
            Assert.Equal(20, game.gems);
        }
    }

    /// <summary>
    /// [Fact] The first background must schedule 13 notifications (1 not_played, 4 weekly_reward, 8
    /// no_score), and a resume cancels all 13. The regex captures the id and reward digit from the
    /// scheduled weekly_reward_0 line.
    /// </summary>
    [Fact]
    public void NotificationsAreScheduledInTheBackgroundAndATappedRewardGivesIt()
    {
        using (Play first = new Play())
        {
            first.Wait(2.5f);
            first.player.Background();
            Assert.Equal(13, first.Count("[notifications] scheduled"));
            Assert.Equal(1, first.Count("\"type\":\"not_played\""));
            Assert.Equal(4, first.Count("\"type\":\"weekly_reward\""));
            Assert.Equal(8, first.Count("\"type\":\"no_score\""));
            first.player.Resume();
            Assert.Contains("[notifications] cancel all: 13 removed", first.Output);
            first.player.Background();
            const string reward = "scheduled #(\\d+) [^\\n]*weekly_reward_0\",\"reward\":\"(\\d)\"";
            PlayerPrefs.SetString("rewardAlert", DateTime.Now.Date.AddHours(18).ToBinary().ToString());
            // With a highscore saved, the next background must schedule score notifications in
            // place of no_score ones.
            PlayerPrefs.SetInt("Highscore", 37);
            using (Play early = first.Relaunch(notification: Regex.Matches(first.Output, reward).Last().Groups[1].Value))
            {
                // Opening from a notification before it is due must be treated as not opened from
                // a notification.
                Assert.Contains("has not been delivered yet", early.Output);
                Assert.Contains("[notifications] not opened from a notification", early.Output);
                early.player.Background();
                Assert.Equal(8, early.Count("\"type\":\"score\""));
                early.player.Quit();
                Match weekly = Regex.Matches(early.Output, reward).Last();
                string store = first.prefs + ".notifications";
                // Rewrites every due time in the store file to a past one, so the next launch
                // finds the notification delivered.
                File.WriteAllText(store, Regex.Replace(File.ReadAllText(store), "\"due\": \"[^\"]*\"", "\"due\": \"2020-01-01T00:00:00\""));
                using (Play play = new Play(first.prefs, notification: weekly.Groups[1].Value))
                {
                    Assert.Contains("[analytics] notification_opened type=\"weekly_reward\" message=\"weekly_reward_0\" reward=\"" + weekly.Groups[2].Value + "\"", play.Output);
                    Assert.Contains("[notifications] cancel all", play.Output);
                    // Reward digit 0 is expected to pay gems, reaching 50, and any other digit the
                    // free revive.
                    Assert.True(weekly.Groups[2].Value == "0" ? Play.Game.gems == 50 : Play.Game.freeRevive);
                }
            }
        }
    }

    /// <summary>
    /// [Fact] After one run the leaderboard must show the best score as Play.Game.highscore.
    /// </summary>
    [Fact]
    public void TheLeaderboardShowsTheSubmittedBestScore()
    {
        using (Play play = new Play())
        {
            RunAndRestart(play);
            play.Press("Leaderboards");
            Assert.Contains("[games] leaderboard leaderboard_highscores best " + Play.Game.highscore, play.Output);
        }
    }

    /// <summary>
    /// [Fact] The activate-app line must appear at launch and again on each resume. The EarnGems
    /// gems then pay for Red Copter, and the unlock is logged to analytics.
    /// </summary>
    [Fact]
    public void AnalyticsGetsTheEventsAndFacebookIsActivatedOnEachResume()
    {
        using (Play play = OpenCustomize())
        {
            Assert.Equal(1, play.Count("[facebook] activate app"));
            play.player.Background();
            play.player.Resume();
            Assert.Equal(2, play.Count("[facebook] activate app"));
            play.Press("EarnGems");
            play.Press("Red Copter");
            play.Press("Confirm");
            Assert.Contains("[analytics] body_unlocked 5d0e3c1b2a4f48e6b7c9d8e1f2a3b4c5_Red Copter=0", play.Output);
        }
    }

    /// <summary>
    /// [Fact] The showroom opens on BODY with that tab disabled, time scale shown to three decimals
    /// and field of view to one. TRAIL narrows the preview camera to 30 and moves the pad forward,
    /// keeping the camera 5 to 7 units from the copter. Pressing Slime selects it with no Confirm
    /// press. The sliders set Time.timeScale and the camera's field of view.
    /// </summary>
    [Fact]
    public void TheShowroomSwitchesViewsSellsAndSetsItsSliders()
    {
        using (Play play = new Play(showroom: true))
        {
            play.Wait(0.1f);
            Assert.Equal("BODY [disabled]", play.Line("BODY"));
            Assert.Equal("Time Scale Value \"1.000\"", play.Line("Time Scale Value"));
            Assert.Equal("Field Of View Value \"60.0\"", play.Line("Field Of View Value"));
            Camera preview = GameObject.FindGameObjectWithTag("PreviewCamera").GetComponent<Camera>();
            Transform pad = GameObject.FindGameObjectWithTag("PreviewPad").transform;
            float z = pad.position.z;
            play.Press("TRAIL");
            Assert.Equal(30, preview.fieldOfView);
            play.Wait(1);
            Assert.True(pad.position.z > z);
            Vector3 away = preview.transform.position - Play.Game.previewCopter.position;
            // The distance is worked out by hand from the three components.
            Assert.InRange(Math.Sqrt(away.x * away.x + away.y * away.y + away.z * away.z), 5, 7);
            play.Press("Slime");
            Assert.Equal(Slime, PlayerPrefs.GetString("CustomTrail"));
            Assert.True(play.player.Slide("Time Scale", 0));
            Assert.Equal("Time Scale Value \"0.000\"", play.Line("Time Scale Value"));
            Assert.Equal(0f, Time.timeScale);
            Assert.True(play.player.Slide("Field Of View", 45));
            Assert.Equal("Field Of View Value \"45.0\"", play.Line("Field Of View Value"));
            Assert.Equal(45, preview.fieldOfView);
        }
    }

    /// <summary>
    /// [Fact] With 20 gems, CheckFunds accepts 20 and refuses 21. A refused VerifyPurchase leaves
    /// the gems as they were, and an accepted one spends them and saves 0.
    /// </summary>
    [Fact]
    public void APurchaseIsPaidOnlyWithEnoughGems()
    {
        using (Play play = new Play())
        {
            GameManager game = Play.Game;
            Assert.True(game.CheckFunds(20));
            Assert.False(game.CheckFunds(21));
            Assert.False(game.VerifyPurchase(21));
            Assert.Equal(20, game.gems);
            Assert.True(game.VerifyPurchase(20));
            // The default of -1 makes the check fail unless the new total was written.
            Assert.Equal(0, PlayerPrefs.GetInt("Gems", -1));
        }
    }
}
