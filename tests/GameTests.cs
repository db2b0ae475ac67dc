/*
 * Plays whole runs through the Play harness and checks them only from outside: the text Line
 * reports for a named UI element, the log lines gathered in Output, PlayerPrefs, Time.timeScale
 * and fields of Play.Game. Each test owns its Play in a using block. Tests about persistence
 * relaunch from the first Play while it is still open and expect saved state to reach the second
 * launch. Game time moves on only through Wait, Fly, Frame and the like, so each before and after
 * pair compares simulated time.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of a run: launch, flying, rings, crash, revive, double gems, restart, pause.</summary>
public class GameTests
{
    /// <summary>
    /// GetTempFileName creates a new, empty file whose path is handed to Play. The No Ads line is
    /// null right at launch and present after half a second, so the menu is expected to appear only
    /// once time passes. The starting gem total of 20 is the base for the sums in the other tests.
    /// </summary>
    [Fact]
    public void LaunchShowsTheMainMenu()
    {
        using (Play play = new Play(System.IO.Path.GetTempFileName()))
        {
            Assert.Null(play.Line("No Ads"));
            // Read before the wait so the later NotEqual shows the idle preview copter moves on
            // its own.
            float y = Play.Game.previewCopter.localPosition.y;
            play.Wait(0.5f);
            Assert.Equal("Highscore \"0\"", play.Line("Highscore"));
            Assert.Equal("Gem Total \"20\"", play.Line("Gem Total"));
            Assert.Contains("[sound] Constant plays music (loop)", play.Output);
            Assert.Equal("No Ads [button]", play.Line("No Ads"));
            Assert.Null(play.Line("Reward"));
            Assert.NotEqual(y, Play.Game.previewCopter.localPosition.y);
        }
    }

    /// <summary>
    /// [Fact] The first run stops on the tutorial with time frozen and the copter at x 0. A 0.3 s
    /// touch must give an upward yVel, and half a second without one a downward yVel. The relaunch
    /// then expects no tutorial and normal time.
    /// </summary>
    [Fact]
    public void ARunShowsTheTutorialOnceAndFliesTheCorridor()
    {
        using (Play first = new Play())
        {
            first.Press("Play");
            first.Wait(1);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(0, Play.Game.playerController.transform.position.x);
            first.Press("Got It");
            PlayerController copter = Play.Game.playerController;
            first.player.Touch(0.3f);
            Assert.True(copter.yVel > 0);
            first.Wait(0.5f);
            Assert.True(copter.yVel < 0);
            // The colour is copied before flying, so the NotEqual further down shows the stage
            // fade colour changes during a run.
            Color colour = ((Material)Resources.Load("Materials/Stage/GreenFade")).color;
            first.Fly(6);
            Assert.True(Play.Game.score >= 6);
            Assert.Equal("Score \"" + Play.Game.score + "\"", first.Line("Score"));
            float x = copter.transform.position.x;
            Transform stage = Play.Game.stageManager.stageGameObject.transform;
            // Expects the stage to span from 12 to 14 units behind the copter to 11 to 13 units
            // ahead of it, with the camera 3 to 4 units ahead.
            Assert.InRange(stage.GetChild(0).position.x, x - 14, x - 12);
            Assert.InRange(stage.GetChild(stage.childCount - 1).position.x, x + 11, x + 13);
            Assert.InRange(Camera.main.transform.position.x, x + 3, x + 4);
            Assert.NotEqual(colour, ((Material)Resources.Load("Materials/Stage/GreenFade")).color);
            first.Crash();

            using (Play play = first.Relaunch())
            {
                play.Press("Play");
                Assert.Null(play.Line("Got It"));
                Assert.Equal(1, Time.timeScale);
            }
        }
    }

    /// <summary>
    /// [Fact] FlyThroughRing with no argument is expected to count as a centre pass: streak 1, a +2
    /// label and one of three words. With 1.2 it counts as an outer pass that resets the streak,
    /// and with 2.3 the ring is still marked collided but the streak is reset all the same.
    /// </summary>
    [Fact]
    public void RingsScoreThroughTheCentreAndEndTheStreakOutside()
    {
        using (Play play = new Play())
        {
            play.StartRun();
            play.FlyThroughRing();
            Assert.Equal(1, Play.Game.streak);
            Assert.Equal("Number \"+2\"", play.Line("Number"));
            Assert.Contains(play.Line("Word"), new[] { "Word \"NICE\"", "Word \"GOOD\"", "Word \"SWEET\"" });
            Assert.Contains("[sound] SoundFX plays ringInner", play.Output);

            play.FlyThroughRing(1.2f);
            Assert.Equal(0, Play.Game.streak);
            Assert.Equal(1, Play.Game.uiManager.outerRingCount);
            Assert.Contains("[sound] SoundFX plays ringOuter", play.Output);

            play.FlyThroughRing();
            Assert.Equal(1, Play.Game.streak);
            RingController missed = play.FlyThroughRing(2.3f);
            Assert.True(missed.collided);
            Assert.Equal(0, Play.Game.streak);
        }
    }

    /// <summary>
    /// [Fact] After the crash the shown score, the best score and the saved Highscore all equal
    /// Play.Game.score. The revive timer's fill must change within one second and read 0.00 after
    /// eleven, shown with two decimals.
    /// </summary>
    [Fact]
    public void HittingTheWallEndsTheRunWithTheGameOverScreen()
    {
        using (Play play = new Play())
        {
            play.StartRun();
            play.Fly(11);
            play.Crash();
            int score = Play.Game.score;
            Assert.Contains("[sound] SoundFX plays death", play.Output);
            Assert.Equal("Score \"" + score + "\"", play.Line("Score"));
            Assert.Equal("Best Score \"Best: " + score + "\"", play.Line("Best Score"));
            Assert.Equal("Count \"" + Play.Game.uiManager.gemsCollected + "\"", play.Line("Count"));
            Assert.Equal(score, PlayerPrefs.GetInt("Highscore", 0));
            Assert.Equal("Revive Button [button]", play.Line("Revive Button"));
            string fill = play.Line("Timer");
            play.Wait(1);
            Assert.NotEqual(fill, play.Line("Timer"));
            play.Wait(10);
            Assert.Equal("Timer fill 0.00", play.Line("Timer"));
        }
    }

    /// <summary>
    /// [Fact] Reviving five seconds into the countdown shows a rewarded video, freezes time and
    /// puts the copter back at playerDeathPos.x. After the tap the score may have grown by at most
    /// 2 but was not reset.
    /// </summary>
    [Fact]
    public void ReviveByVideoKeepsTheScoreOncePerRun()
    {
        using (Play play = new Play())
        {
            play.StartRun();
            play.Fly(11);
            play.Crash();
            int score = Play.Game.score;
            play.Wait(5);
            play.Press("Revive Button");
            Assert.Contains("[ads] show rewarded video", play.Output);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(Play.Game.playerDeathPos.x, Play.Game.playerController.transform.position.x);
            play.Press("Tap To Continue");
            play.Wait(0.2f);
            Assert.InRange(Play.Game.score, score, score + 2);

            play.Crash();
            // The second crash of the same run offers no revive.
            Assert.Null(play.Line("Revive Button"));
            play.Press("Game Over");
            // The trailing space stops a score of 5 from also matching a logged 57.
            Assert.Contains("score_at_revival=" + score + " ", play.Output);
        }
    }

    /// <summary>
    /// [Fact] Completing the no_ads purchase turns the revive icon into the heart sprite, and
    /// reviving then logs no rewarded video. In the second run nothing is pressed for three
    /// seconds. The test expects the run to end in that time and the free weekly revive to be spent
    /// instead of Game Over, so Tap To Continue resumes a run that keeps scoring.
    /// </summary>
    [Fact]
    public void ReviveWithoutAdsOrByTheFreeWeeklyReviveNeedsNoVideo()
    {
        using (Play play = new Play())
        {
            play.Wait(0.2f);
            UnityPurchasing.CompletePurchase("no_ads");
            play.StartRun();
            play.Fly(11);
            play.Crash();
            Assert.Equal("heart", GameObject.Find("Revive").transform.Find("Icon").GetComponent<Image>().sprite.name);
            play.Press("Revive Button");
            Assert.DoesNotContain("[ads] show rewarded video", play.Output);
            play.Press("Tap To Continue");
            play.Crash();
            play.Press("Game Over");

            Play.Game.freeRevive = true;
            play.StartRun();
            play.Fly(1);
            play.Wait(3);
            Assert.False(Play.Game.freeRevive);
            play.Press("Tap To Continue");
            int score = Play.Game.score;
            play.Fly(2);
            Assert.True(Play.Game.playing);
            Assert.True(Play.Game.score > score);
        }
    }

    /// <summary>
    /// [Fact] Rings are tried at most twelve times until a gem is collected, which keeps the loop
    /// finite. Waiting 13 s outlasts the 11 s revive countdown, so the DoubleGems choice is on
    /// screen. With, say, 23 gems and 3 collected in the run, the press must leave 26, and the
    /// button must then be gone so it works once.
    /// </summary>
    [Fact]
    public void DoubleGemsAddsTheRunsGemsAgainAfterAVideo()
    {
        using (Play play = new Play())
        {
            play.StartRun();
            for (int tries = 0; tries < 12 && Play.Game.uiManager.gemsCollected == 0; tries++)
            {
                play.FlyThroughRing();
                play.Fly(1);
            }
            play.Crash();
            play.Wait(13);
            int gems = Play.Game.gems, collected = Play.Game.uiManager.gemsCollected;
            Assert.True(collected > 0);
            play.Press("DoubleGems");
            Assert.Contains("[ads] show rewarded video", play.Output);
            Assert.Equal(gems + collected, Play.Game.gems);
            Assert.Null(play.Line("DoubleGems"));
        }
    }

    [Fact]
    public void ATapOnGameOverRestartsToTheMenuWithScoreEventAndInterstitial()
    {
        using (Play first = new Play())
        {
            // The key is spelled as the game stores it. A stamp one minute old is written before
            // the relaunch, which reads it, so an interstitial is expected at the restart.
            PlayerPrefs.SetString("interstitalStamp", DateTime.Now.AddMinutes(-1).ToBinary().ToString());
            using (Play play = first.Relaunch())
            {
                play.Wait(0.2f);
                play.StartRun();
                play.Fly(1);
                play.Crash();
                int score = Play.Game.score;
                play.Press("Game Over");
                Assert.NotNull(play.Line("Play"));
                // Compared to four decimals. MenuTests expects the same value after returning from
                // Missions.
                Assert.Equal(0.0024f, play.PreviewStep(), 4);
                Assert.Contains("[games] submit score " + score + " to leaderboard_highscores", play.Output);
                // The trailing space keeps the score from matching only the start of a longer
                // number.
                Assert.Contains("[analytics] game_played score=" + score + " ", play.Output);
                Assert.Contains("[ads] show interstitial", play.Output);
            }
        }
    }

    /// <summary>
    /// [Fact] Escape must freeze time, so the copter's x stays fixed through a waited second, and
    /// Resume must let it move forward again.
    /// </summary>
    [Fact]
    public void TheBackKeyPausesTheRunUntilResumed()
    {
        using (Play play = new Play())
        {
            play.StartRun();
            play.Fly(1);
            play.player.Key(KeyCode.Escape);
            Assert.Equal(0, Time.timeScale);
            Transform copter = Play.Game.playerController.transform;
            float x = copter.position.x;
            play.Wait(1);
            Assert.Equal(x, copter.position.x);
            play.Press("Resume");
            play.Fly(0.5f);
            Assert.True(copter.position.x > x);
        }
    }

    /// <summary>
    /// [Fact] Rings switches ring spawning off, the Start Time slider moves the run's start to 1.5
    /// s, and seven presses of the menu Mute add 1000000 gems to the starting 20. After five
    /// seconds of flying, NextRing(-1000) must still find no ring. A Play made with editor set uses
    /// P and O to stop and restart time.
    /// </summary>
    [Fact]
    public void DebugControlsToggleRingsStartLaterGrantGemsAndFreezeTime()
    {
        using (Play play = new Play())
        {
            play.Press("Rings");
            Assert.NotNull(play.Line("No Rings"));
            Assert.True(play.player.Slide("Start Time", 1.5f));
            Assert.Equal("StartTimeDisplay \"1.5\"", play.Line("StartTimeDisplay"));
            for (int i = 0; i < 7; i++)
                play.Press("Main Menu/Mute");
            Assert.Equal(1000020, Play.Game.gems);
            play.StartRun();
            Assert.InRange(Play.Game.stageManager.GetPlayTime(), 1.5f, 1.6f);
            play.Fly(5);
            Assert.Null(Play.NextRing(-1000));
        }
        using (Play editor = new Play(editor: true))
        {
            editor.player.Key(KeyCode.P);
            Assert.Equal(0, Time.timeScale);
            editor.player.Key(KeyCode.O);
            Assert.Equal(1, Time.timeScale);
        }
    }

    /// <summary>
    /// [Fact] With rings off, eight centre passes of 2 points must add 2, 3, 4, 5 and then stay at
    /// 5, leaving specialStreak at 5. Five seconds of flying must then bring the gems to 27, and
    /// adding a single point resets both streaks.
    /// </summary>
    [Fact]
    public void CentrePassesRaiseTheStreakToThreeThenBankGemsAndRingsCarryThem()
    {
        using (Play play = new Play())
        {
            play.Press("Rings");
            play.StartRun();
            GameManager game = Play.Game;
            int[] points = new int[8];
            for (int i = 0; i < points.Length; i++)
            {
                int before = game.score;
                game.AddToScore(2);
                points[i] = game.score - before;
            }
            Assert.Equal(new[] { 2, 3, 4, 5, 5, 5, 5, 5 }, points);
            Assert.Equal(5, game.specialStreak);
            play.Fly(5);
            Assert.Equal(20 + 1 + 1 + 1 + 1 + 3, game.gems);
            game.AddToScore(1);
            Assert.Equal(0, game.streak);
            Assert.Equal(0, game.specialStreak);
        }
        // The second Play starts with a streak from three centre passes and watches the next ring
        // in 1/30 s steps, so the moment it is collided is caught. At that moment the streak reads
        // 3 and the ring's gem is deactivated.
        using (Play play = new Play())
        {
            play.StartRun();
            for (int i = 0; i < 3; i++)
                Play.Game.AddToScore(2);
            play.FlyThroughRing();
            RingController ring;
            while ((ring = Play.NextRing(Play.Game.playerController.transform.position.x)) == null)
                play.Fly(1f / 30);
            GemController gem = ring.gem;
            Assert.True(gem.gameObject.activeSelf);
            while (!ring.collided)
                play.Fly(1f / 30);
            Assert.Equal(3, Play.Game.streak);
            Assert.False(gem.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// [Fact] Apart from the image effect's own blit, the passes must run in the order 0, 1, 1, 1,
    /// 2, 2, 2, 3. The background colour flag is 1 on the menu and 0 in Customize. The cloud
    /// texture offset must grow and the Play text's alpha must change within 0.3 s.
    /// </summary>
    [Fact]
    public void MenuVisualsBlitTheEffectsScrollPulseAndLoopThePreview()
    {
        using (Play play = new Play())
        {
            play.Wait(0.5f);
            Material effect = Camera.main.GetComponent<ApplyImageEffect>().effectMaterial;
            Assert.Contains(Graphics.blits, b => b.material == effect);
            Assert.Equal(new[] { 0, 1, 1, 1, 2, 2, 2, 3 }, Graphics.blits.Where(b => b.material != effect).Select(b => b.pass));
            Assert.Contains("  gui \"", play.Screen);
            Assert.Equal(1f, Shader.globals["_BackgroundColorEnabled"]);
            Material clouds = GameObject.Find("Clouds").GetComponent<Renderer>().material;
            float offset = clouds.GetTextureOffset("_MainTex").x;
            TMPro.TextMeshProUGUI pulse = GameObject.Find("Play").GetComponent<TMPro.TextMeshProUGUI>();
            float alpha = pulse.color.a;
            play.Wait(0.3f);
            Assert.True(clouds.GetTextureOffset("_MainTex").x > offset);
            Assert.NotEqual(alpha, pulse.color.a);

            Transform rig = GameObject.Find("Preview").transform;
            // Moved far out, the preview rig is expected after one frame to have x back between 0
            // and 1 and z set to -300.
            rig.position = new Vector3(300.1f, -100, 0);
            play.player.Frame();
            Assert.InRange(rig.position.x, 0, 1);
            Assert.Equal(-300, rig.position.z);

            Play.Game.ChangeTrail(Play.Game.customTrails.First(t => t.displayName == "Slime"));
            play.player.Frame();
            Transform slime = Play.Game.previewTrail.GetComponentInChildren<SlimeHelper>().transform;
            // The slime material's emission vector must trail the particle object's x by at most
            // 0.2.
            float emission = ((Vector4)slime.GetComponent<ParticleSystemRenderer>().sharedMaterial.properties["_ParticleEmissionVector"]).x;
            Assert.InRange(emission, slime.position.x - .2f, slime.position.x);

            play.Press("Customize");
            Assert.Equal(0f, Shader.globals["_BackgroundColorEnabled"]);
            Vector3 still = Play.Game.previewCopter.localPosition;
            play.Wait(0.5f);
            // Customize stops the preview copter: its local position is unchanged after half a
            // second.
            Assert.Equal(still, Play.Game.previewCopter.localPosition);
        }
    }

    /// <summary>
    /// [Fact] During a run the rotor's local rotation changes, the background follows the camera's
    /// x with a negative texture offset and takes the GreenFade colour. The copter body starts
    /// white.
    /// </summary>
    [Fact]
    public void RunVisualsSpinScrollColourAndExplodeOnDeath()
    {
        using (Play play = new Play())
        {
            play.StartRun();
            PlayerController copter = Play.Game.playerController;
            Transform rotor = copter.GetComponentInChildren<SpinBehaviour>().transform;
            Quaternion turn = rotor.localRotation;
            Assert.Equal(Color.white, ((Material)Resources.Load("Materials/HelicopterBody")).color);
            play.Fly(1);
            Assert.NotEqual(turn, rotor.localRotation);
            Material background = TextureWrap.instance.GetComponent<MeshRenderer>().material;
            Assert.Equal(Camera.main.transform.position.x, TextureWrap.instance.transform.position.x);
            Assert.True(background.mainTextureOffset.x < 0);
            Assert.Equal(((Material)Resources.Load("Materials/Stage/GreenFade")).color, background.properties["_Color"]);

            ParticleSystem[] trail = copter.GetComponentsInChildren<ParticleSystem>();
            MeshRenderer body = copter.transform.GetChild(0).Find("Body").GetComponent<MeshRenderer>();
            // Frames are stepped one by one until the copter leaves the Playing state. At that
            // point the trail particles must be stopped, the body hidden and the explosion clone
            // present, and the clone must be gone 1.5 s later.
            while (copter.playerState == PlayerController.PlayerState.Playing)
                play.player.Frame();
            Assert.All(trail, particles => Assert.True(particles.isStopped));
            Assert.False(body.enabled);
            Assert.NotNull(GameObject.Find("Explode 2(Clone)"));
            play.Wait(1.5f);
            Assert.Null(GameObject.Find("Explode 2(Clone)"));
        }
    }
}
