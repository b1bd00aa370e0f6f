/*
 * Plays the game by tapping finger keys one frame apart and waiting simulated seconds, then checks
 * the score, the lit guides, how runs end, how a best is saved and shared, tutorial tips, extra
 * chances and ad timing. Each test calls StartGame first, which saves the chosen best and tutorial
 * flag and clicks through the warning and the menu, so the tracker is live before the first tap.
 * Results are read from the tracker, effects and audio objects and from printed Output, so one
 * test clears Output just before the step it checks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : SceneTest
{
    [Fact]
    public void FourFingersAndBackScoreACycleAndLightTheNextGuide()
    {
        StartGame();
        Tap(1, 2, 3, 4);
        // A sweep from finger 1 to 4 already scores; the return to finger 1 then closes the cycle
        // and adds more.
        int taps = Scene.Tracker.Score;
        Assert.True(taps > 0);
        Tap(1);
        Assert.True(Scene.Tracker.Score > taps);
        // After the return to finger 1, only finger 2, the next in order, is lit.
        Assert.True(Lit(2) && !Lit(1) && !Lit(4));
        Assert.True(Scene.Tracker.FingerGuides.All(g => g.GetComponent<dfTextureSprite>().IsVisible));
        // The labels are read one frame later; the score label uses thousands separators.
        Scene.Wait(Scene.FrameTime);
        Assert.Equal(Scene.Tracker.Score.ToString("#,##0"), Scene.Tracker.ScoreLabel.Text);
        // The first five characters of the BPM label are dropped before parsing, and the value is
        // compared rounded to a whole number.
        Assert.Equal(450f, float.Parse(Scene.Tracker.BPMCounter.Text.Substring(5)), 0);
    }

    [Fact]
    public void ThreeFingersAndBackHideTheFourthGuide()
    {
        StartGame();
        // Going back to finger 1 after finger 3 hides the fourth guide, and the cycle still goes
        // on to finger 2.
        Tap(1, 2, 3, 1);
        Assert.False(Scene.Tracker.FingerGuides[3].GetComponent<dfTextureSprite>().IsVisible);
        Assert.True(Lit(2));
    }

    [Fact]
    public void AGapOfOverTwoSecondsEndsARunThatIsNotABest()
    {
        // A saved best far above anything these taps reach keeps this run from being a best.
        StartGame(maxScore: 1000000);
        // The count is taken before the run, so the later check shows that the death adds exactly
        // one session, holding the run's final score.
        int sessions = ICN_ProtoAnalyticsBase.Instance.Sessions.Count;
        Tap(1, 2, 3);
        int score = Scene.Tracker.Score;
        // 2.1 seconds is just past the two-second gap.
        Scene.Wait(2.1f);
        Assert.Equal(0, Scene.Tracker.Score);
        Assert.Contains("Playing Too Slow", Output.ToString());
        Assert.True(Scene.FX.DeathParticles.Particles[0].isPlaying);
        Assert.True(Scene.Audio.TearDownFX.isPlaying);
        Assert.False(Scene.Tracker.enabled);
        Assert.Equal(score, ICN_ProtoAnalyticsBase.Instance.Sessions.Last().Score);
        Assert.Equal(sessions + 1, ICN_ProtoAnalyticsBase.Instance.Sessions.Count);
        // Taps straight after the death score nothing; after a further 2.7 seconds, taps score
        // again.
        Tap(1, 2);
        Assert.Equal(0, Scene.Tracker.Score);
        Scene.Wait(2.7f);
        Tap(1, 2);
        Assert.True(Scene.Tracker.Score > 0);
    }

    [Fact]
    public void ANewBestIsSavedSharedAndContinued()
    {
        // With no saved best, any score here is a new best.
        StartGame();
        Tap(1, 2);
        int best = Scene.Tracker.Score;
        Scene.Wait(2.1f);
        // The run stops, but its score stays shown while the share panel fades in over the next
        // 0.8 seconds.
        Assert.False(Scene.Tracker.m_active);
        Assert.Equal(best, Scene.Tracker.Score);
        Assert.Equal(best, PlayerPrefs.GetInt("MaxScore"));
        Scene.Wait(0.8f);
        Assert.Equal(1f, Scene.Tracker.HighScoreSharePanel.Opacity);
        Assert.True(Scene.Click("ShareTwitter"));
        Assert.Contains("Open URL: https://twitter.com/home?status=I%20just%20scored%20" + best + "%20on", Output.ToString());
        Scene.Wait(0.8f);
        // After the share, the panel hides and a new run starts from zero.
        Assert.False(Scene.Tracker.HighScoreSharePanel.IsVisible);
        Assert.Equal(0, Scene.Tracker.Score);
        Assert.True(Scene.Tracker.m_active);

        Scene.Wait(2.7f);
        Tap(1, 2, 3, 4, 1);
        // 2.9 seconds covers the gap and the panel's fade-in, so the Facebook button can be
        // clicked.
        Scene.Wait(2.9f);
        Assert.True(Scene.Click("ShareFacebook"));
        Assert.Contains("Facebook: signed in", Output.ToString());
        Assert.Contains("I just got my best ever score of " + PlayerPrefs.GetInt("MaxScore").ToString("#,##0"), Output.ToString());

        // Relaunch keeps saved preferences, so the menu shows the new best zero-padded to seven
        // digits.
        Relaunch();
        Scene.Click("Warning");
        Assert.Equal("HIGH  SCORE: " + PlayerPrefs.GetInt("MaxScore").ToString("0,000,000"), Scene.MainMenu.Highscore.Text);
    }

    [Fact]
    public void TutorialTipsShowAtTheirScoresAndOnTheNextDeaths()
    {
        StartGame(tutorial: true);
        // Drum keeps tapping until the score passes each threshold, so each tip is checked just
        // after its score is reached.
        Drum(15000);
        Assert.Equal("KEEP IN RHYTHM, AND GET QUICKER!", Scene.FX.tipBox.Text);
        Drum(40000);
        Assert.Equal(FX_Controller.TutorialStages.SHOW_234_PROMPT, Scene.FX.TutStage);
        Assert.True(Scene.Tracker.tutorialMode);
        Drum(52000);
        Assert.False(Scene.Tracker.tutorialMode);

        // The wait ends the run; Continue then brings the two-or-three-finger tip, and the death
        // after that brings the left-to-right tip and completes the tutorial.
        Scene.Wait(2.9f);
        Scene.Click("Continue");
        Assert.Equal("YOU CAN ALSO PLAY USING ONLY 2 OR 3 FINGERS", Scene.FX.tipBox.Text);
        Scene.Wait(2.7f);
        Tap(1, 2);
        Scene.Wait(2.1f);
        Assert.Equal("YOU CAN GO LEFT TO RIGHT INSTEAD", Scene.FX.tipBox.Text);
        Assert.Equal(FX_Controller.TutorialStages.COMPLETE, Scene.FX.TutStage);
    }

    [Fact]
    public void AWrongReversalCostsAMistakeAndRoundsTheComboDown()
    {
        StartGame(maxScore: 10000000);
        // Going 1, 2 and back to 1 in the middle of a cycle keeps the score and lights finger 2.
        Tap(1, 2, 3, 4, 1, 2, 1);
        Assert.True(Lit(2) && !Lit(4));
        Assert.True(Scene.Tracker.Score > 0);

        // Drum ends on finger 1, so 2 then 1 reverses in the middle of the cycle; with no runs
        // since the last best, this ends the run.
        Drum(50000);
        ReverseOffTheCycle();
        Assert.Equal(0, Scene.Tracker.Score);
    }

    void ReverseOffTheCycle()
    {
        Tap(2, 1);
        // One more frame lets the tracker act on the last tap before the score is read.
        Scene.Wait(Scene.FrameTime);
    }

    [Fact]
    public void ExtraChancesGrowWithRunsSinceTheLastBest()
    {
        StartGame(maxScore: 10000000);
        // These are five short runs, each ended by the gap; 4.9 seconds also covers the wait
        // before taps score again.
        for (int run = 0; run < 5; run++)
        {
            Tap(1, 2);
            Scene.Wait(4.9f);
        }
        Drum(50000);
        // The first reversal uses up a chance and the score survives; the second ends the run.
        ReverseOffTheCycle();
        Assert.True(Scene.Tracker.Score > 50000);
        ReverseOffTheCycle();
        Assert.Equal(0, Scene.Tracker.Score);

        // A late tap costs one chance, not one a frame.
        Scene.Wait(2.7f);
        Drum(50000);
        // Waiting 0.1 seconds past the allowed tap time spans several frames, yet the score stays.
        Scene.Wait(Scene.Tracker.CurrentMaxTapTime + 0.1f);
        Assert.True(Scene.Tracker.Score > 50000);
    }

    [Fact]
    public void AnAdShowsOnceOver400000PointsHaveBuiltUp()
    {
        StartGame(maxScore: 10000000);
        // This short run leaves the built-up total under the threshold; the longer run that
        // follows crosses it.
        Scene.Tracker.ChartboostTriggerScore = 399500;
        Tap(1, 2);
        Scene.Wait(2.1f);
        Assert.DoesNotContain("Ads: interstitial ad shown", Output.ToString());
        Scene.Wait(2.7f);
        Tap(1, 2, 3, 4, 1, 2, 3, 4, 1);
        Scene.Wait(2.1f);
        Assert.Contains("Ads: interstitial ad shown", Output.ToString());
        // Showing the ad resets the built-up total to zero.
        Assert.Equal(0, Scene.Tracker.ChartboostTriggerScore);

        // With no saved best this run is a best, so the ad waits for the Continue click; Output is
        // cleared first so only that click's output is searched.
        StartGame();
        Scene.Tracker.ChartboostTriggerScore = 399990;
        Tap(1, 2);
        Scene.Wait(2.9f);
        Output.GetStringBuilder().Clear();
        Scene.Click("Continue");
        Assert.Contains("Ads: interstitial ad shown", Output.ToString());
    }
}
