using UnityEngine;

/// <summary>
/// Base of every screen the screen manager opens; showing a screen activates its GameObject and
/// calls OnShow, hiding calls OnHide and deactivates it.
/// </summary>
public abstract class GT_Screen : MonoBehaviour
{
    public GT_ScreenManager ScreenMan;

    protected abstract void OnShow();

    protected abstract void OnHide();

    public void Show()
    {
        gameObject.SetActive(true);
        OnShow();
    }

    public void Hide()
    {
        OnHide();
        gameObject.SetActive(false);
    }
}
