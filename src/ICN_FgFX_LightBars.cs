/*
 * Plays particle systems while fading in a base line and then cross-fading a series of images
 * across two alternating sprites. StartFX launches the LightFX sequence. StopFX and KillFX both
 * set the shared stop flag, which the sequence reads only between images, so the current
 * cross-fade finishes before every sprite fades out.
 */
using System.Collections;
using UnityEngine;

public class ICN_FgFX_LightBars : ICN_EffectFile
{
    public dfTextureSprite BaseLine;
    public ParticleSystem[] particleFX;
    public dfTextureSprite[] Fades;
    public Texture2D[] Images;
    private int currentFade;
    private float Intensity;
    private bool stop;

    private void Start()
    {
    }

    public override void StartFX(float intensity)
    {
        // An earlier sequence is stopped and the flag cleared, so a restart after StopFX or KillFX
        // runs the image sequence again, alone.
        this.StopAllCoroutines();
        this.stop = false;
        this.Intensity = intensity;
        this.StartCoroutine(this.LightFX());
        for (int i = 0; i < this.particleFX.Length; i++)
        {
            this.particleFX[i].Play();
        }
    }

    public override void KillFX()
    {
        this.stop = true;
        for (int i = 0; i < this.particleFX.Length; i++)
        {
            this.particleFX[i].Stop();
        }
    }

    public override void StopFX()
    {
        this.stop = true;
        for (int i = 0; i < this.particleFX.Length; i++)
        {
            this.particleFX[i].Stop();
        }
    }

    private IEnumerator LightFX()
    {
        // The base line's opacity maps intensity 0 to 0.5 and intensity 1 to 1.
        yield return this.StartCoroutine(this.Fade(this.BaseLine, Mathf.Clamp01((this.Intensity / 2f) + 0.5f), 2f));
        this.currentFade = 0;
        foreach (Texture2D img in this.Images)
        {
            if (this.stop)
            {
                break;
            }
            // Modulo 2 alternates between Fades[0] and Fades[1]. The new image fades in on one
            // sprite while SyncFade keeps the other at its complement, so their opacities sum to
            // about one.
            dfTextureSprite ActiveFade = this.Fades[this.currentFade];
            this.Fades[this.currentFade].Texture = img;
            this.StartCoroutine(this.Fade(this.Fades[this.currentFade], 1f, 2f));
            this.currentFade = (this.currentFade + 1) % 2;
            yield return this.StartCoroutine(this.SyncFade(this.Fades[this.currentFade], ActiveFade, 2f));
        }
        foreach (dfTextureSprite fadeImage in this.Fades)
        {
            this.StartCoroutine(this.Fade(fadeImage, 0f, 2f));
        }

        yield return this.StartCoroutine(this.Fade(this.BaseLine, 0f, 2f));
    }

    private IEnumerator Fade(dfTextureSprite target, float goal, float time)
    {
        // Each frame moves opacity by the remaining difference divided by the remaining time, so
        // it reaches the goal as time runs out. For example, 0 to 1 over 2 s with 0.02 s frames
        // first adds 0.01. The last line then sets the goal exactly.
        float finalTime = Time.time + time;
        while (finalTime > Time.time)
        {
            float timeDiff = finalTime - Time.time;
            float goalDiff = goal - target.Opacity;
            float step = goalDiff / timeDiff;

            target.Opacity += step * Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }
        target.Opacity = goal;
    }

    private IEnumerator SyncFade(dfTextureSprite target, dfTextureSprite syncTarget, float time)
    {
        float finalTime = Time.time + time;
        while (finalTime > Time.time)
        {
            target.Opacity = 1f - syncTarget.Opacity;
            // Polls every 0.1 s, so the mirrored opacity updates in tenth-second steps rather than
            // every frame.
            yield return new WaitForSeconds(0.1f);
        }
        target.Opacity = 1f - syncTarget.Opacity;
    }

    private void Update()
    {
    }
}
