/*
 * Runs the level-reset sequence: it clears effects, then turns finger tracking off for the
 * configured reset time while the reset text animates in, holds and animates out.
 */
using UnityEngine;
using System.Collections;

public class BMF_Reset : MonoBehaviour {

    public dfTweenVector3 m_TextAnimateIn;
    public dfTweenVector3 m_TextAnimateOut;
    public FX_Controller m_FX;
    public FingerTracker m_FingerTracker;

    public void ClearLevel()
    {
        StartCoroutine(FailureEffect());
    }

    IEnumerator FailureEffect()
    {
        m_FX.Clear();
        m_FingerTracker.enabled = false;

        // Each phase gets a third of the total, so the default of 2 seconds gives about 0.67 s
        // each.
        float time = (BMF_Settings.Instance.m_settings.m_LevelResetTotalTime / 3f);

        m_TextAnimateIn.Length = time;
        m_TextAnimateIn.Play();
        yield return new WaitForSeconds(time);
        yield return new WaitForSeconds(time);
        m_TextAnimateOut.Length = time;
        m_TextAnimateOut.Play();
        yield return new WaitForSeconds(time);


        m_FingerTracker.enabled = true;
    }
}
