/*
 * Drives the menus with named clicks and timed waits, then checks which screen ScreenManager
 * reports, the button sprites, the high-score label, the music state and the printed URLs. Each
 * test builds a fresh scene through Launch or StartGame, so saved preferences start from the
 * values passed in.
 */
using Xunit;

public class ScreenTests : SceneTest
{
    [Fact]
    public void WarningOpensTheMainMenuAfterItsFadesOrAtOnceOnAClick()
    {
        Launch();
        Assert.Same(Scene.Epilepsy, Scene.ScreenManager.Current);
        // At 7.8 seconds the warning text has almost faded out, yet the screen has not changed;
        // 0.4 seconds later the main menu is current.
        Scene.Wait(7.8f);
        Assert.Same(Scene.Epilepsy, Scene.ScreenManager.Current);
        Assert.True(Scene.Epilepsy.text.Opacity < 0.01f);
        Scene.Wait(0.4f);
        Assert.Same(Scene.MainMenu, Scene.ScreenManager.Current);

        Relaunch();
        // A click skips the fades and deactivates the warning object.
        Assert.True(Scene.Click("Warning"));
        Assert.Same(Scene.MainMenu, Scene.ScreenManager.Current);
        Assert.False(Scene.Epilepsy.gameObject.activeSelf);
    }

    [Fact]
    public void MainMenuShowsTheSavedHighScoreAndTheMuteState()
    {
        Launch(maxScore: 12345);
        Scene.Click("Warning");
        // 12345 is shown zero-padded to seven digits with group separators.
        Assert.Equal("HIGH  SCORE: 0,012,345", Scene.MainMenu.Highscore.Text);
        Assert.Equal("Incan_MainMenu_AudioOnButton", Scene.MainMenu.AudioButton.BackgroundSprite);
        // A mute set on the menu survives a trip to Credits and Back.
        Scene.Click("Audio");
        Scene.Click("Credits");
        Scene.Click("Back");
        Assert.Equal("Incan_MainMenu_AudioOffButton", Scene.MainMenu.AudioButton.BackgroundSprite);
        Scene.Click("Audio");
        Assert.Equal("Incan_MainMenu_AudioOnButton", Scene.MainMenu.AudioButton.BackgroundSprite);
    }

    [Fact]
    public void PlayOpensTheGameAndBackReturnsToTheMenu()
    {
        StartGame();
        Assert.Same(Scene.Game, Scene.ScreenManager.Current);
        Assert.True(Scene.Tracker.m_active);
        // Opening the game stops the menu's particles.
        Assert.False(Scene.MainMenu.particles.isPlaying);
        Scene.Click("Back");
        Assert.Same(Scene.MainMenu, Scene.ScreenManager.Current);
        Assert.False(Scene.Tracker.m_active);
    }

    [Fact]
    public void MuteTogglesTheMusicAndBothAudioButtonsFollow()
    {
        StartGame();
        Assert.True(Scene.Audio.Playing);
        // Muting from the game's button also changes the menu's button, and unmuting on the menu
        // shows on the game's button after Play.
        Scene.Click("Audio");
        Assert.False(Scene.Audio.Playing);
        Assert.Equal("Incan_MainMenu_AudioOffButton", Scene.Game.AudioButton.BackgroundSprite);
        Scene.Click("Back");
        Assert.Equal("Incan_MainMenu_AudioOffButton", Scene.MainMenu.AudioButton.BackgroundSprite);
        Scene.Click("Audio");
        Assert.True(Scene.Audio.Playing);
        Scene.Click("Play");
        Assert.Equal("Incan_MainMenu_AudioOnButton", Scene.Game.AudioButton.BackgroundSprite);
    }

    [Fact]
    public void SocialButtonsOpenTheStudiosPages()
    {
        Launch();
        Scene.Click("Warning");
        Scene.Click("Facebook");
        Scene.Click("Twitter");
        // The clicks need no waits between them; both URLs are read from printed output.
        Assert.Contains("Open URL: https://www.facebook.com/ExampleStudioGames/", Output.ToString());
        Assert.Contains("Open URL: https://twitter.com/ExampleStudio", Output.ToString());
    }

    [Fact]
    public void CreditsOpenAndCloseAndTheGamesCreditsButtonRestartsTheTutorial()
    {
        Launch();
        Scene.Click("Warning");
        Scene.Click("Credits");
        Assert.Same(Scene.Credits, Scene.ScreenManager.Current);
        Assert.True(Scene.Credits.panel.IsVisible);
        Scene.Click("Back");
        Assert.Same(Scene.MainMenu, Scene.ScreenManager.Current);

        Scene.Click("Play");
        // Launch saved the tutorial flag as off; the game screen's Credits button turns it on,
        // resets the tutorial stage and saves the flag.
        Assert.False(Scene.Tracker.tutorialMode);
        Scene.Click("Credits");
        Assert.True(Scene.Tracker.tutorialMode);
        Assert.Equal(FX_Controller.TutorialStages.SHOW_RHYTHM_PROMPT, Scene.FX.TutStage);
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("TutorialMode"));
    }
}
