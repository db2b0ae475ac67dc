// An example of the Calmevia calls that the game itself does not make: achievements, ads by index
// and by ad unit id, and the leaderboards' init callback. It launches the engine stand-in with an
// empty scene, lets frames pass so the answers arrive, and prints what each callback receives.
using System;
using Calmevia;
using UnityEngine;

public static class Example
{
    public static void Main()
    {
        ConsolePlayer player = ConsolePlayer.Launch(new LaunchSettings(), typeof(Ads).Assembly, () => { });

        Leaderboards.Init(() => Console.WriteLine("Leaderboards.Init: signed in"));
        player.Frame();

        Achievements.Reveal("explorer");
        Achievements.Unlock("first_flight");
        Achievements.SetProgress("ring_master", 3, 5, done => Console.WriteLine("Achievements.SetProgress: " + done));
        Achievements.ShowDialog();

        AdConfiguration units = new AdConfiguration
        {
            androidInterstitialAdUnits = new[] { "interstitial-0", "interstitial-1" },
            androidRewardedVideoAdUnits = new[] { "video-0" },
        };
        Ads.Init(units, ready => Console.WriteLine("Ads.Init: " + ready));
        player.Frame();

        Ads.PreloadInterstitial(1, result => Console.WriteLine("Ads.PreloadInterstitial(1): " + result));
        player.Frame();
        Ads.ShowInterstitial(1, result => Console.WriteLine("Ads.ShowInterstitial(1): " + result));

        Ads.PreloadRewardedVideo("video-0", result => Console.WriteLine("Ads.PreloadRewardedVideo(\"video-0\"): " + result));
        player.Frame();
        Ads.ShowRewardedVideo("video-0", result => Console.WriteLine("Ads.ShowRewardedVideo(\"video-0\"): " + result));

        Ads.PreloadInterstitial(5, result => Console.WriteLine("Ads.PreloadInterstitial(5): " + result));
        player.Frame();
    }
}
