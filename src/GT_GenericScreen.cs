using UnityEngine;

/// <summary>
/// A screen that is only its panel: shown and hidden with the screen.
/// </summary>
public class GT_GenericScreen : GT_Screen
{
    public dfPanel panel;

    protected override void OnShow()
    {
        panel.Show();
    }

    protected override void OnHide()
    {
        panel.Hide();
    }
}
