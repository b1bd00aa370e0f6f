/*
 * Game-screen view that turns finger tracking on while shown and off while hidden, and sends its
 * audio button through the screen manager so the mute state is kept in one place.
 */
using UnityEngine;

public class BMF_GameScreen : GT_Screen
{
	public FingerTracker Tracker;
    public dfButton AudioButton;
	
	protected override void OnShow()
	{
		Tracker.m_active = true;
        AudioButton.BackgroundSprite = BMF_GenericButtonHandlers.isMuted ? "Incan_MainMenu_AudioOffButton" : "Incan_MainMenu_AudioOnButton";
	}

	protected override void OnHide()
	{
		Tracker.m_active = false;
	}

    public void OnAudioMuteButton(dfControl control, dfMouseEventArgs args)
    {
        ScreenMan.OnButtonClick(GT_ScreenManager.GenericButtonActions.MusicMuteToggle, control, args);
    }

    public void OnCreditsButton(dfControl control, dfMouseEventArgs args)
    {
        Tracker.tutorialMode = true;
    }

	public void OnBackClick(dfControl control, dfMouseEventArgs args)
	{
		// Marks the click as used before closing, so it is not handled a second time.
		args.Use();
		ScreenMan.CloseCurrent();
	}
}
