using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Opens one screen at a time by name, remembers the ones it left so that CloseCurrent goes back,
/// and forwards the shared button actions to whoever subscribes to OnButtonClick.
/// </summary>
public class GT_ScreenManager : MonoBehaviour
{
    public enum GenericButtonActions
    {
        Facebook,
        Twitter,
        MusicMuteToggle,
        Credits
    }

    public delegate void ButtonClickHandler(GenericButtonActions action, dfControl sender, dfMouseEventArgs args);

    public ButtonClickHandler OnButtonClick;

    public GT_Screen[] Screens;
    public string StartScreen = "Epilepsy";

    private Stack<GT_Screen> m_previous = new Stack<GT_Screen>();

    public GT_Screen Current { get; private set; }

    void Start()
    {
        Show(Find(StartScreen));
    }

    GT_Screen Find(string screenName)
    {
        foreach (GT_Screen screen in Screens)
        {
            if (screen.gameObject.name == screenName) return screen;
        }
        return null;
    }

    void Show(GT_Screen screen)
    {
        Current = screen;
        screen.Show();
    }

    public void OpenScreen(string screenName)
    {
        m_previous.Push(Current);
        Current.Hide();
        Show(Find(screenName));
    }

    public void CloseCurrent()
    {
        Current.Hide();
        Show(m_previous.Pop());
    }
}
