using UnityEngine;

/// <summary>
/// Flashes the death sprite when a run ends; a new best fades in the score sharing panel, any
/// other death triggers the death effects.
/// </summary>
public class ICN_DeathAnimation : MonoBehaviour
{
    public FingerTracker Tracker;
    public FX_Controller FX;
    public dfTweenFloat Flash;

    public void Play(bool newHighScore)
    {
        Flash.GetComponent<dfControl>().Show();
        Flash.Play();
        if (newHighScore)
        {
            Tracker.StartCoroutine(Tracker.FadeScoreSharingPanel(true));
        }
        else
        {
            FX.TriggerDeath();
        }
    }

    public void Clear()
    {
        Flash.Stop();
        Flash.GetComponent<dfControl>().Hide();
    }
}
