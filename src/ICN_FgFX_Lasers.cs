/*
 * Shows up to four lasers over a plane that grows to full scale, with intensity choosing how many,
 * and reverses this when stopped. StopFX shrinks the plane and turns the lasers off one at a time.
 * KillFX turns them all off at once and shrinks the plane in half the time.
 */
using System.Collections;
using UnityEngine;

public class ICN_FgFX_Lasers : ICN_EffectFile
{
    public GameObject LaserPlane;
    public ICN_LaserController[] Lasers;

    public override void StartFX(float intensity)
    {
        this.StartCoroutine(this.ScaleLaserPlane(1f, 1f));
        this.Lasers[0].gameObject.SetActive(true);
        // Laser 0 is always on. For example, intensity 0.4 also turns on lasers 1 and 2 but turns
        // off 3.
        if (intensity > 0.2f)
        {
            this.Lasers[1].gameObject.SetActive(true);
        }
        else
        {
            this.Lasers[1].gameObject.SetActive(false);
        }
        if (intensity > 0.35f)
        {
            this.Lasers[2].gameObject.SetActive(true);
        }
        else
        {
            this.Lasers[2].gameObject.SetActive(false);
        }
        if (intensity > 0.55f)
        {
            this.Lasers[3].gameObject.SetActive(true);
        }
        else
        {
            this.Lasers[3].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Scales linearly over duration seconds, so 0 to 1 over 1 s gives about 0.5 halfway through.
    /// The last line sets the exact target once the time is up.
    /// </summary>
    private IEnumerator ScaleLaserPlane(float target, float duration)
    {
        float curScale = this.LaserPlane.transform.localScale.x;
        float scaleOffset = target - curScale;
        float startTime = Time.time;

        while (startTime + duration > Time.time)
        {
            float t = (Time.time - startTime) / duration;

            yield return new WaitForEndOfFrame();

            this.LaserPlane.transform.localScale = new Vector3(curScale + scaleOffset * t, curScale + scaleOffset * t, curScale + scaleOffset * t);
        }
        this.LaserPlane.transform.localScale = new Vector3(target, target, target);
    }

    private IEnumerator ShutdownLasers()
    {
        // Walks down from index 4, skipping inactive lasers, and turns off one active laser every
        // half second. With lasers 0 to 2 on, 2 goes off first, then 1, then 0. Like KillFX, this
        // indexes up to 4, so the array needs five entries.
        for (int i = 4; i >= 0; i--)
        {
            while (i >= 0 && !this.Lasers[i].gameObject.activeSelf)
            {
                i--;
            }
            if (i < 0)
            {
                break;
            }
            this.Lasers[i].gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
        }
    }

    public override void StopFX()
    {
        this.StartCoroutine(this.ScaleLaserPlane(0f, 1f));
        this.StartCoroutine(this.ShutdownLasers());
    }

    public override void KillFX()
    {
        this.StartCoroutine(this.ScaleLaserPlane(0f, 0.5f));
        for (int i = 0; i < 5; i++)
        {
            this.Lasers[i].gameObject.SetActive(false);
        }
    }
}
