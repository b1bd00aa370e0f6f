/*
 * Handles the shared button actions that screens raise through the screen manager. It subscribes
 * in Start, then opens external pages, toggles mute or opens the Credits screen, and keeps the
 * mute flag that screens read when shown.
 */
using UnityEngine;

public class BMF_GenericButtonHandlers : MonoBehaviour
{
    public GT_ScreenManager ScreenMan;
	
	public GT_MatrixAudioManager AudioMan;
	
	/// <summary>
	/// Static so every screen can read it through isMuted; only AudioMuteToggle changes it.
	/// </summary>
	private static bool t_isMuted = false;
	
    public void Start()
    {
        ScreenMan.OnButtonClick += OnButtonClick;
    }

    public void OnButtonClick(GT_ScreenManager.GenericButtonActions action, dfControl sender, dfMouseEventArgs args)
    {
        switch (action)
        {
            case GT_ScreenManager.GenericButtonActions.Facebook:
                OnFacebookClick();
                break;
            case GT_ScreenManager.GenericButtonActions.Twitter:
                OnTwitterClick();
                break;
			case GT_ScreenManager.GenericButtonActions.MusicMuteToggle:
				AudioMuteToggle(sender as dfButton);
				break;
			case GT_ScreenManager.GenericButtonActions.Credits:
				ScreenMan.OpenScreen("Credits");
				break;
            // Actions not handled here return without consuming the event, so other listeners can
            // still act on it.
            default: return;
        }

        args.Use();
    }  
	
	public void OnFacebookClick()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudioGames/");
    }

    public void OnTwitterClick()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }
	
	public static bool isMuted
	{
		get
		{
			return t_isMuted;
		}
	}
	
	public void AudioMuteToggle(dfButton sender)
	{
		t_isMuted = AudioMan.Mute();
        sender.BackgroundSprite = t_isMuted ? "Incan_MainMenu_AudioOffButton" : "Incan_MainMenu_AudioOnButton";
	}
}
