/*
 * Drives whole game scenes to check the effects: how the score sets hue, saturation and warning
 * messages, when background and foreground effects start, stop and fade after a run dies, and how
 * the music changes sections, filters and teardown. Each test starts a game with a chosen maximum
 * score and sets Scene.Tracker.Score or taps. It then advances time with Scene.Wait and inspects
 * the effects' state or the text that Scene.Show lists.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests : SceneTest
{
    [Fact]
    public void TheScoreDrivesTheColourAndTheMessages()
    {
        StartGame(maxScore: 200000);
        dfLabel message = Scene.FX.m_TapFasterWarning.GetComponent<dfLabel>();
        Scene.Tracker.Score = 5000;
        Assert.Equal(0.5f, Scene.FX.Saturation, 3);
        Assert.Equal(0.01f, Scene.FX.Hue, 3);

        Scene.Tracker.Score = 150000;
        Assert.Equal(0.3f, Scene.FX.Hue, 3);
        Assert.Contains(message.Text, new[] { "KEEP  GOING!", "AWESOME!", "INSANITY!", "INTENSE!", "EXTRAORDINARY!" });
        // Saturation rises above 2.5 one second after the score of 150000 and settles at 1.75 by
        // 4.8 seconds.
        Scene.Wait(1f);
        Assert.True(Scene.FX.Saturation > 2.5f);
        Scene.Wait(3.8f);
        Assert.Equal(1.75f, Scene.FX.Saturation, 3);

        // 250000 is above the maximum score of 200000 passed to StartGame.
        Scene.Tracker.Score = 250000;
        Assert.Equal("NEW  HI-SCORE", message.Text);
        Scene.Tracker.Score = 0;
        Scene.Wait(2f);
        // After the score is reset to 0, two taps 1.6 seconds apart bring up the tap-faster
        // warning.
        Tap(1);
        Scene.Wait(1.6f);
        Tap(2);
        Assert.Equal("TAP  FASTER", message.Text);
    }

    [Fact]
    public void EffectsAboveTheirThresholdsStartStopAfterTenSecondsAndDieWithTheRun()
    {
        StartGame(maxScore: 10000000);
        var grid = Scene.FX.BackgroundEffects.OfType<ICN_BgFX_Grid>().Single();
        var lasers = Scene.FX.ForegroundEffects.OfType<ICN_FgFX_Lasers>().Single();
        foreach (ICN_EffectFile effect in Scene.FX.BackgroundEffects.Concat(Scene.FX.ForegroundEffects))
            effect.ScoreThreshold = effect == grid || effect == lasers ? 0 : 10000000;
        Scene.Tracker.Score = 100;
        Scene.Wait(2.1f);
        Assert.True(grid.GridSprite.Opacity > 0.25f);
        Assert.False(lasers.Lasers[0].gameObject.activeSelf);
        Scene.Wait(3f);
        Assert.True(lasers.Lasers[0].gameObject.activeSelf);
        Assert.Contains("Laser0 x 1", Scene.Show());

        // By 12.3 seconds the grid has faded out; 3.5 seconds later the lasers are off and the
        // grid is back.
        Scene.Wait(7.2f);
        Assert.Equal(0f, grid.GridSprite.Opacity);
        Scene.Wait(3.5f);
        Assert.False(lasers.Lasers[0].gameObject.activeSelf);
        Assert.True(grid.GridSprite.Opacity > 0.25f);

        Tap(1, 2);
        Scene.Wait(2.7f);
        // Once the run dies after Tap(1, 2), 2.7 seconds take the grid to zero opacity.
        Assert.Equal(0f, grid.GridSprite.Opacity);

        Color32[] before = Scene.Fractal.Tex.GetPixels32();
        Scene.Wait(Scene.FrameTime);
        Assert.NotEqual(before, Scene.Fractal.Tex.GetPixels32());
        Assert.Same(Scene.Fractal.Tex, Scene.Fractal.texturePlane.Texture);

        // The copies that each effect makes are active where it puts them, so show lists them.
        foreach (string[] run in new[] {
            new[] { "Falling Stars", "Diagonals", @"Star\(Clone\) x \d+", @"Line (LtR|RtL)\(Clone\) x \d" },
            new[] { "Rising Objects", "Prisms", @"Shape\(Clone\) x 1", @"Prism Sprite\(Clone\) opacity" } })
        {
            StartGame(maxScore: 10000000);
            Scene.Wait(Scene.FrameTime);
            foreach (ICN_EffectFile effect in Scene.FX.BackgroundEffects.Concat(Scene.FX.ForegroundEffects))
                effect.ScoreThreshold = run.Contains(effect.name) ? 0 : 10000000;
            Scene.Tracker.Score = 100;
            Scene.Wait(5.1f);
            Assert.Matches(run[2], Scene.Show());
            Assert.Matches(run[3], Scene.Show());
        }

        // A shape that is a GUI sprite rises through its panel in pixels.
        StartGame(maxScore: 10000000);
        var rising = Scene.FX.BackgroundEffects.OfType<ICN_BgFX_GenericRisingObjects>().Single();
        rising.gameObject.AddComponent<dfPanel>().Height = 300;
        rising.ShapePrimitive.AddComponent<dfTextureSprite>().Size = new Vector2(20, 20);
        foreach (ICN_EffectFile effect in Scene.FX.BackgroundEffects)
            effect.ScoreThreshold = effect == rising ? 0 : 10000000;
        Scene.Tracker.Score = 100;
        Scene.Wait(6f);
        dfTextureSprite shape = rising.transform.Cast<Transform>().Single().GetComponent<dfTextureSprite>();
        // With the 20 by 20 size set on the primitive, the bound works out to -300 + 20 + 10 =
        // -270, and the shape must pass it within 6 seconds.
        Assert.True(shape.Position.y > -300 + shape.Height + 10);

        // A fade-in still running when the run dies does not bring the effect back.
        foreach (string[] faded in new[] { new[] { "Grid", "Grid" }, new[] { "Poly Background", "Poly Texture" } })
        {
            StartGame(maxScore: 10000000);
            foreach (ICN_EffectFile effect in Scene.FX.BackgroundEffects)
                effect.ScoreThreshold = effect.name == faded[0] ? 40000 : 10000000;
            // The 40000 threshold lies below the 50000 passed to Drum.
            Drum(50000);
            Tap(2, 1);
            Scene.Wait(2.5f);
            Assert.Contains("  " + faded[1] + " opacity 0.00", Scene.Show());
        }
    }

    [Fact]
    public void MusicSwapsSectionsFollowsTheScoreAndTearsDownOnClear()
    {
        StartGame(maxScore: 10000000);
        AudioSource[] tracks = Scene.Audio.transform.Cast<Transform>().Select(t => t.GetComponent<AudioSource>()).ToArray();
        Assert.Equal(3, Scene.Audio.Stages.Count);
        Assert.True(tracks[0].isPlaying && !tracks[2].isPlaying);
        Scene.Wait(2.1f);
        Assert.True(tracks[2].isPlaying);

        Scene.Tracker.Score = 25000;
        Assert.Equal(3562.5f, tracks[0].GetComponent<AudioLowPassFilter>().cutoffFrequency, 1);
        Scene.Wait(2f);
        Assert.Equal(1, Scene.Audio.Timestep);
        Assert.True(tracks[0].timeSamples >= 16000);

        Tap(1, 2);
        // The teardown sound plays at once after Back. All filter cutoffs reach 0 by 0.6 seconds,
        // and the music plays again at timestep 0 by 1.1 seconds.
        Scene.Click("Back");
        Scene.Wait(Scene.FrameTime);
        Assert.True(Scene.Audio.TearDownFX.isPlaying);
        Scene.Wait(0.6f);
        Assert.All(tracks, t => Assert.Equal(0f, t.GetComponent<AudioLowPassFilter>().cutoffFrequency));
        Scene.Wait(0.5f);
        Assert.True(Scene.Audio.Playing);
        Assert.Equal(0, Scene.Audio.Timestep);

        // More clips than sections in a clip start without an error.
        Engine.Reset();
        Scene = new Scene();
        Scene.Audio.LayerCount = 2;
        Scene.Audio.LayerDuration = 32000;
        Scene.Wait(Scene.FrameTime);
        // Engine's Call and Step catch exceptions thrown in Start, Update and coroutine steps and
        // print them through Debug.LogException with an "Exception:" prefix. The test therefore
        // looks for that word in Output rather than expecting a throw.
        Assert.DoesNotContain("Exception", Output.ToString());
    }
}
