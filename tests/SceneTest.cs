using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each test on a new scene, as the host builds it, with clean saved preferences; what the
/// game prints is kept in Output, and an exception logged by a frame fails the test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    static readonly KeyCode[] Fingers = { KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Keypad0 };
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();
    protected Scene Scene;

    protected SceneTest()
    {
        Console.SetOut(Output);
        Engine.Reset();
        PlayerPrefs.DeleteAll();
    }

    protected void Launch(int maxScore = 0, bool tutorial = false)
    {
        PlayerPrefs.SetInt("MaxScore", maxScore);
        PlayerPrefs.SetInt("TutorialMode", tutorial ? 1 : 0);
        PlayerPrefs.Save();
        Relaunch();
    }

    protected void Relaunch()
    {
        Engine.Reset();
        Scene = new Scene();
        Scene.Wait(Scene.FrameTime);
    }

    protected void StartGame(int maxScore = 0, bool tutorial = false)
    {
        Launch(maxScore, tutorial);
        Scene.Click("Warning");
        Scene.Click("Play");
    }

    /// <summary>Taps the fingers by number, 1 to 4 from the left, one a frame.</summary>
    protected void Tap(params int[] fingers)
    {
        foreach (int finger in fingers) Scene.Key(Fingers[finger - 1]);
    }

    /// <summary>Drums four fingers in rhythm, one a frame, until the score passes the target, ending on finger 1.</summary>
    protected void Drum(int target)
    {
        for (int i = 0; (Scene.Tracker.Score <= target || i % 4 != 1) && i < 2000; i++) Scene.Key(Fingers[i % 4]);
    }

    protected bool Lit(int finger)
    {
        return Scene.Tracker.FingerGuides[finger - 1].isSelected;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("Exception", Output.ToString());
    }
}
