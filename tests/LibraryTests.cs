/*
 * Calls the game's library wrappers for game services, ads, ad configuration, HTTP status, object
 * pooling and notifications, and checks callbacks and log lines. Scene-free tests pass scene:
 * false and step single frames with player.Frame, because asynchronous callbacks are expected only
 * after a frame. Log lines are matched by prefixes such as [games], [ads] and [error].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Calmevia;
using UnityEngine;
using Xunit;

/// <summary>Library calls and the rules under them, on an empty scene or the start's scene.</summary>
public class LibraryTests
{
    /// <summary>
    /// Sets only the Android unit lists; tests pass null or empty arrays to reach the missing-unit
    /// paths.
    /// </summary>
    static AdConfiguration Units(string[] interstitials, string[] videos)
    {
        return new AdConfiguration { androidInterstitialAdUnits = interstitials, androidRewardedVideoAdUnits = videos };
    }

    /// <summary>
    /// [Fact] Init callbacks must wait for a frame: 0 before, then 1 + 10 = 11 after it. A
    /// Leaderboards.Init after initialization runs its callback at once, giving 111. The services
    /// must be initialized only once in all, and ids are logged with an achievement_ prefix.
    /// </summary>
    [Fact]
    public void AchievementsReachTheGameServicesByPlatformId()
    {
        using (Play play = new Play(scene: false))
        {
            int inits = 0;
            bool? progress = null;
            Achievements.Init(() => inits++);
            Leaderboards.Init(() => inits += 10);
            Assert.Equal(0, inits);
            play.player.Frame();
            Assert.Equal(11, inits);
            Leaderboards.Init(() => inits += 100);
            Assert.Equal(111, inits);
            Achievements.Reveal("a");
            Achievements.Unlock("b");
            Achievements.SetProgress("c", 3, 5, result => progress = result);
            Achievements.ShowDialog();
            Assert.True(progress);
            Assert.Equal(1, play.Count("[games] initialize"));
            Assert.Contains("[games] increment achievement achievement_c to 3/5: 3/5", play.Output);
            Assert.Contains("[games] achievements: achievement_a revealed, achievement_b unlocked, achievement_c 3/5", play.Output);
        }
    }

    /// <summary>
    /// [Fact] Each call is followed by a frame. The parameterless overloads use unit 0 and the
    /// index overloads use that entry. A string unit such as i9 is requested even though it is not
    /// in the configuration. So twelve calls give six units, each with the results preload
    /// Successful, show Completed and show Dismissed, 18 results in all.
    /// </summary>
    [Fact]
    public void AdsInitPreloadAndShowCallBack()
    {
        using (Play play = new Play(scene: false))
        {
            List<string> results = new List<string>();
            Action<Ads.Preload> loaded = result => results.Add("preload " + result);
            Action<Ads.Show> shown = result => results.Add("show " + result);
            Ads.Init(Units(new[] { "i0", "i1" }, new[] { "r0", "r1" }), ok => results.Add("init " + ok));
            Assert.Empty(results);
            play.player.Frame();
            Assert.Equal(new[] { "init True" }, results);
            results.Clear();
            Action[] calls =
            {
                () => Ads.PreloadInterstitial(loaded), () => Ads.ShowInterstitial(shown),
                () => Ads.PreloadInterstitial(1, loaded), () => Ads.ShowInterstitial(1, shown),
                () => Ads.PreloadInterstitial("i9", loaded), () => Ads.ShowInterstitial("i9", shown),
                () => Ads.PreloadRewardedVideo(loaded), () => Ads.ShowRewardedVideo(shown),
                () => Ads.PreloadRewardedVideo(1, loaded), () => Ads.ShowRewardedVideo(1, shown),
                () => Ads.PreloadRewardedVideo("r9", loaded), () => Ads.ShowRewardedVideo("r9", shown),
            };
            foreach (Action call in calls)
            {
                call();
                play.player.Frame();
            }
            string[] perUnit = { "preload Successful", "show Completed", "show Dismissed" };
            Assert.Equal(Enumerable.Repeat(perUnit, 6).SelectMany(r => r), results);
            foreach (string unit in new[] { "interstitial i0", "interstitial i1", "interstitial i9", "rewarded video r0", "rewarded video r1", "rewarded video r9" })
            {
                Assert.Contains("[ads] request " + unit + ":", play.Output);
                Assert.Contains("[ads] show " + unit + ":", play.Output);
            }
            Assert.DoesNotContain("[error]", play.Output);
            results.Clear();
            // Index 5 is beyond both two-entry lists, so both preloads are expected to report
            // Failed.
            Ads.PreloadInterstitial(5, loaded);
            Ads.PreloadRewardedVideo(5, loaded);
            play.player.Frame();
            Assert.Equal(new[] { "preload Failed", "preload Failed" }, results);
        }
    }

    /// <summary>
    /// [Fact] Before Init, preload and show must log Not initalized (spelled as logged) and call
    /// back nothing. An Init with null and empty unit lists logs No ad units set and leaves the
    /// library uninitialized, giving a third such error and no [ads] line.
    /// </summary>
    [Fact]
    public void AdsRefuseBeforeInitWithoutUnitsAndWhenNothingIsLoaded()
    {
        using (Play play = new Play(scene: false))
        {
            List<string> results = new List<string>();
            Action<Ads.Show> shown = result => results.Add("show " + result);
            Ads.PreloadInterstitial(result => results.Add("preload " + result));
            Ads.ShowRewardedVideo(shown);
            play.player.Frame();
            Assert.Empty(results);
            Assert.Equal(2, play.Count("[error] Calmevia.Ads: Not initalized"));

            Ads.Init(Units(null, new string[0]), ok => results.Add("init " + ok));
            play.player.Frame();
            Assert.Contains("[error] Calmevia.Ads: No ad units set", play.Output);
            Ads.PreloadRewardedVideo(result => results.Add("preload " + result));
            play.player.Frame();
            Assert.Empty(results);
            Assert.Equal(3, play.Count("[error] Calmevia.Ads: Not initalized"));
            Assert.DoesNotContain("[ads]", play.Output);

            Ads.Init(Units(new[] { "i0" }, new[] { "r0" }));
            play.player.Frame();
            // Nothing was preloaded, so both shows must answer NotReady at once, with no frame
            // stepped.
            Ads.ShowInterstitial(shown);
            Ads.ShowRewardedVideo(shown);
            Assert.Equal(new[] { "show NotReady", "show NotReady" }, results);
            Assert.DoesNotContain("[ads] show", play.Output);
        }
    }

    /// <summary>
    /// [Fact] Out-of-range indexes 2 and -1, and a rewarded unit asked of a null list, must each
    /// return an empty string and log one error that names the index.
    /// </summary>
    [Fact]
    public void AdConfigurationLogsMissingUnitsAndPicksInterstitialsFirst()
    {
        using (Play play = new Play(scene: false))
        {
            AdConfiguration units = Units(new[] { "i0", "i1" }, null);
            var missing = new (Func<string> get, int index)[]
            {
                (() => units.GetInterstitialAdUnit(2), 2), (() => units.GetInterstitialAdUnit(-1), -1), (() => units.GetRewardedVideoAdUnit(0), 0),
            };
            foreach (var (get, index) in missing)
            {
                // Marking the output length first lets only the text printed by this call be
                // checked.
                int start = play.Output.Length;
                Assert.Equal(string.Empty, get());
                string printed = play.Output.Substring(start);
                Assert.StartsWith("[error] ", printed);
                Assert.Contains("Ad unit missing for index " + index + ".", printed);
            }
            Assert.Equal("i1", units.GetInterstitialAdUnit(1));
            Assert.Equal(3, play.Count("[error]"));

            // GetAnyAdUnit must prefer the first interstitial, fall back to the first rewarded
            // video, and throw InvalidOperationException when both are empty.
            Assert.Equal("i0", Units(new[] { "i0" }, new[] { "r0" }).GetAnyAdUnit());
            Assert.Equal("r0", Units(new string[0], new[] { "r0" }).GetAnyAdUnit());
            Assert.Throws<InvalidOperationException>(() => Units(null, new string[0]).GetAnyAdUnit());
        }
    }

    /// <summary>
    /// A response of a given status. Every base constructor is obsolete (the parameterless one as
    /// an error), so it is made without running one.
    /// </summary>
    sealed class Response : HttpWebResponse
    {
#pragma warning disable SYSLIB0051
        /// <summary>
        /// Exists only so the class compiles, since a derived constructor must chain to a base one;
        /// Of never runs it.
        /// </summary>
        Response() : base(null, default) { }
#pragma warning restore SYSLIB0051

        int code;

        public static Response Of(int code)
        {
            // GetUninitializedObject runs no constructor, so code is set directly and StatusCode
            // reads it back.
            Response response = (Response)RuntimeHelpers.GetUninitializedObject(typeof(Response));
            response.code = code;
            return response;
        }

        public override HttpStatusCode StatusCode { get { return (HttpStatusCode)code; } }
    }

    [Fact]
    public void IsSuccessStatusCodeOnlyFor2xx()
    {
        // The edge values on both sides of 200 and 299 show the expected range is 200 to 299
        // inclusive.
        int[] codes = { 199, 200, 299, 300, 404 };
        Assert.Equal(new[] { false, true, true, false, false }, codes.Select(code => Response.Of(code).IsSuccessStatusCode()));
    }

    /// <summary>
    /// [Fact] The pool is made with a capacity argument of 1, and the first Remove must create no
    /// gem, the second exactly one. Recall deactivates everything handed out. Adding a gem that is
    /// already pooled and recalling again must not list it twice: two Removes give distinct gems
    /// and the count stays at made + 1.
    /// </summary>
    [Fact]
    public void PoolHandsOutRecallsAndNeverPoolsTwice()
    {
        using (Play play = new Play())
        {
            Func<int> gems = () => Scene.AllLive().Count(go => go.GetComponent<GemController>() != null);
            Pool<GemController> pool = new Pool<GemController>(Resources.Load<GameObject>("Prefabs/Game/Gem").GetComponent<GemController>(), 1);
            int made = gems();
            GemController first = pool.Remove();
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(made, gems());
            GemController second = pool.Remove();
            Assert.NotSame(first, second);
            Assert.Equal(made + 1, gems());

            pool.Recall();
            Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);
            GemController again = pool.Remove();
            Assert.Contains(again, new[] { first, second });
            pool.Add(again);
            pool.Recall();
            Assert.NotSame(pool.Remove(), pool.Remove());
            Assert.Equal(made + 1, gems());
        }
    }

    [Fact]
    public void ScheduleNormalSplitsWeeklyAndPlainCallbacks()
    {
        using (Play play = new Play())
        {
            NotificationHelper helper = GameObject.Find("NotificationHelper").GetComponent<NotificationHelper>();
            // A message ending in *1 must come out as message weekly_reward_2 with reward=1 and
            // give_reward=1, while a plain message keeps its text.
            helper.ScheduleNormal(60, "weekly", "weekly_reward_2*1", "reward");
            helper.ScheduleNormal(60, "plain", "not_played_3", "not_played");
            Func<string, string> kept = message =>
            {
                // Takes the last scheduled line for the message and parses the JSON after " data
                // ", which is 6 characters long. Its data pairs are sorted ordinally so key order
                // does not matter.
                string line = play.Output.Split('\n').Last(l => l.StartsWith("[notifications] scheduled") && l.Contains(": " + message + " data "));
                JsonElement data = JsonDocument.Parse(line.Substring(line.IndexOf(" data ") + 6)).RootElement.GetProperty("data");
                return string.Join(", ", data.EnumerateObject().Select(p => p.Name + "=" + p.Value.GetString()).OrderBy(p => p, StringComparer.Ordinal));
            };
            Assert.Equal("give_reward=1, message=weekly_reward_2, reward=1, type=weekly_reward", kept("weekly"));
            Assert.Equal("message=not_played_3, type=not_played", kept("plain"));
        }
    }
}
