/*
 * Main menu view. On show it resumes the background particles, shows the stored best score and
 * matches the audio sprite to the shared mute flag. Its social, audio and credits buttons forward
 * to the screen manager's generic actions, and Play stops and clears the particles before opening
 * the Game screen.
 */
using UnityEngine;

public class BMF_MainMenuScreen : GT_Screen
{
    public ParticleSystem particles;
    public dfLabel Highscore;
    public dfButton AudioButton;

    protected override void OnShow()
    {
        if (!particles.isPlaying) particles.Play();
        // Reads MaxScore, or 0 if none is stored; the custom format pads to seven digits with
        // group separators, so 12345 shows as 0,012,345.
        Highscore.Text = "HIGH  SCORE: " + PlayerPrefs.GetInt("MaxScore", 0).ToString("0,000,000");
        AudioButton.BackgroundSprite = BMF_GenericButtonHandlers.isMuted ? "Incan_MainMenu_AudioOffButton" : "Incan_MainMenu_AudioOnButton";
    }

    protected override void OnHide()
    {
    }

    public void OnFacebookClick(dfControl control, dfMouseEventArgs args)
    {
        ScreenMan.OnButtonClick(GT_ScreenManager.GenericButtonActions.Facebook, control, args);
    }

    public void OnTwitterClick(dfControl control, dfMouseEventArgs args)
    {
        ScreenMan.OnButtonClick(GT_ScreenManager.GenericButtonActions.Twitter, control, args);
    }

    public void OnAudioMuteButton(dfControl control, dfMouseEventArgs args)
    {
        ScreenMan.OnButtonClick(GT_ScreenManager.GenericButtonActions.MusicMuteToggle, control, args);
    }

    public void OnCreditsButton(dfControl control, dfMouseEventArgs args)
    {
        ScreenMan.OnButtonClick(GT_ScreenManager.GenericButtonActions.Credits, control, args);
    }

    public void OnPlayButton(dfControl control, dfMouseEventArgs args)
    {
        particles.Stop();
        particles.Clear();
        ScreenMan.OpenScreen("Game");
    }
}
