/*
 * Drives the score-reactive visuals. UpdateScore maps the score to hue, saturation, intensity and
 * audio, moves the in-game tutorial tips forward and triggers praise text, while Update cycles
 * random background and foreground effects unlocked by the current score. TriggerDeath and Clear
 * mute effects, kill running effects and start Desaturate, which fades colour out and back to a
 * low level before unmuting. FlashSaturation sets the shared flashing flag and Desaturate clears
 * it, so a running flash stops at its next frame. All on-screen messages reuse one tween group and
 * its label.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class FX_Controller : MonoBehaviour
{
    public enum TutorialStages
    {
        SHOW_RHYTHM_PROMPT,
          HIDE_RHYTHM_PROMPT,
        SHOW_234_PROMPT,
        SHOW_LEFT_PROMPT,
        COMPLETE
    }

    public TutorialStages TutStage;

    public GT_MatrixAudioManager Audio;
    public dfTweenGroup m_TapFasterWarning;
    
    [Range(0,1)]
    public float _Intensity = 0f;

    public ICN_EffectFile[] RearEffects;
    public ICN_EffectFile[] BackgroundEffects;
    public ICN_EffectFile[] ForegroundEffects;

    private ICN_EffectFile CurrentRearFX;
    private ICN_EffectFile CurrentBgFX;
    private ICN_EffectFile CurrentFgFX;
    public float lastRearFxTriggerTime = 0f;
       public float lastBgFxTriggerTime = 0f;
    public float lastFgFxTriggerTime = 0f;

    public ICN_DeathParticleController DeathParticles;

    public bool MuteEffects = false;

    private bool m_warningActive = false;

    public float m_DistFromCamera = 10f;

    public int curScore = 0;

    /// <summary>
    /// Added on top of _Saturation by the getter; Update sets it to a pulse while effects are muted
    /// and to 0 otherwise.
    /// </summary>
    private float SaturationOffset = 0f;

    float _Hue = 0;
    float _Saturation = 0f;

    public float Hue
    {
        get
        {
            return _Hue;
        }
        set
        {
            _Hue = value;
        }
    }

    /// <summary>
    /// Reading returns the base value plus SaturationOffset, while writing sets only the base
    /// value.
    /// </summary>
    public float Saturation
    {
        get
        {
            return _Saturation + SaturationOffset;
        }
        set
        {
            _Saturation = value;
        }
    }

    public Material baseMaterial = null;
    Material _sharedMaterial = null;
    /// <summary>
    /// Copied from baseMaterial on first read and reused after that; HideAndDontSave keeps the copy
    /// out of the hierarchy and out of saved scenes.
    /// </summary>
    public Material sharedMaterial
    {
        get
        {
            if (_sharedMaterial == null)
            {
                _sharedMaterial = new Material(baseMaterial);
                _sharedMaterial.hideFlags = HideFlags.HideAndDontSave;
                _sharedMaterial.name = baseMaterial.name + " (Instance)";
            }
            return _sharedMaterial;
        }
    }

    Vector3 TranslateScreenLocationToWorld(Vector2 p_pos)
    {
        var ray = Camera.main.ScreenPointToRay(new Vector3(p_pos.x, p_pos.y, Camera.main.transform.position.z));

            return ray.GetPoint(m_DistFromCamera);
    }
   
    public void ShowTapFasterWarning()
    {
        if (!m_TapFasterWarning.IsPlaying)
        {
            var words = new string[] { "TAP  FASTER" };

            m_TapFasterWarning.Play(); 
            m_TapFasterWarning.GetComponent<dfLabel>().Text = words[UnityEngine.Random.Range(0,words.Length)];
        }
    }    
    
    /// <summary>
    /// Suppressed until the tutorial is COMPLETE unless forced; unlike the other messages, it
    /// restarts the tween even while one is playing.
    /// </summary>
    public void ShowTooSlow(bool force = false)
    {
        if (TutStage != TutorialStages.COMPLETE && !force) { Debug.Log("Cancelling Too Slow"); return; }

            var words = new string[] { "TOO  SLOW" };
            Debug.Log("Playing Too Slow");
            m_TapFasterWarning.Play();
            m_TapFasterWarning.GetComponent<dfLabel>().Text = words[UnityEngine.Random.Range(0, words.Length)];

    }

    public void ShowMotivational()
    {
        if (!m_TapFasterWarning.IsPlaying)
        {
            var words = new string[] { "KEEP  GOING!", "AWESOME!", "INSANITY!" , "INTENSE!" , "EXTRAORDINARY!" };

            m_TapFasterWarning.Play();
            m_TapFasterWarning.GetComponent<dfLabel>().Text = words[UnityEngine.Random.Range(0, words.Length)];
        }
    }

    bool flashing = false;
    /// <summary>
    /// Swings Saturation to twice the distance toward the target and back to the start, twice, with
    /// 1 s per swing, then eases to newSaturation over 0.5 s; from 1 toward 1.75 it swings between
    /// 1 and 2.5. Each frame adds the remaining gap divided by the remaining time, times the frame
    /// time, so the gap closes linearly by each deadline.
    /// </summary>
    public IEnumerator FlashSaturation(float newSaturation)
    {
        
        flashing = true;

        var oldSaturation = Saturation;
        float overshotSaturation = ((newSaturation - Saturation) * 2 + Saturation);
        var endTime = Time.time + 0.5f;

        for (var i = 0; i < 2; i++)
        {
            endTime = Time.time + 1f;

            while (endTime > Time.time)
            {
                float timeDiff = (endTime - Time.time);
                float SaturationDiff = overshotSaturation - Saturation;
                float deltas = SaturationDiff / timeDiff;

                Saturation += (deltas * Time.deltaTime);
                yield return false;
                // Exits as soon as Desaturate clears flashing, leaving Saturation to that routine.
                if (!flashing) break;
            }

            if (!flashing) break;

            Saturation = overshotSaturation;

            endTime = Time.time + 1f;

            while (endTime > Time.time)
            {
                float timeDiff = (endTime - Time.time);
                float SaturationDiff = oldSaturation - Saturation;
                float deltas = SaturationDiff / timeDiff;

                    Saturation += (deltas * Time.deltaTime);
                    yield return false;
                    if (!flashing) break;
            }

            if (!flashing) break;

            Saturation = oldSaturation;
        }

        //cooldown
        endTime = Time.time + 0.5f;
        while (flashing && endTime > Time.time)
        {
            float timeDiff = (endTime - Time.time);
            float SaturationDiff = newSaturation - Saturation;
            float deltas = SaturationDiff / timeDiff;
            Saturation += (deltas * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // Settles on the target only if no other routine has cleared the flag in the meantime.
        if(flashing) Saturation = newSaturation;

        flashing = false;


        yield break;
    }

    /// <summary>
    /// The score that triggers the next praise message. It doubles each time it is passed and is
    /// reset to 50000 by TriggerDeath and Clear. One call doubles it only once, so a jump from
    /// 40000 to 250000 shows one message and moves the mark to 100000.
    /// </summary>
    int lastMotivationalCue = 50000;
    public void UpdateScore(int Score)
    {
		
		// Hue cycles through 0..1 every 500000 points, so 750000 gives 0.25; a score of 0 keeps
		// the current hue.
		if(Score > 0) Hue = (Score % 500000) / 500000f;

        // Early tips follow the score: above 15000 the rhythm tip fades in, and above 40000 it
        // fades out, each moving TutStage one stage on.
        if (Score > 15000 && TutStage == TutorialStages.SHOW_RHYTHM_PROMPT)
        {
            m_TapFasterWarning.Stop(); m_TapFasterWarning.GetComponent<dfLabel>().Opacity = 0f;
                tipBox.Text = "KEEP IN RHYTHM, AND GET QUICKER!";
                tipBoxFadeIn.Play();
                TutStage += 1;
        }
        else if (Score > 40000 && TutStage == TutorialStages.HIDE_RHYTHM_PROMPT)
        {
                tipBoxFadeOut.Play();
                TutStage += 1;
        }


        // Target saturation rises linearly from 0 to 1 up to 10000 points and stays 1 until
        // 100000. It steps at 100000, 500000, 1000000 and 2000000, and above 3500000 adds 0.75 per
        // full million, so 5700000 gives 2*0.75+4.75 = 6.25.
        float val;

        if (Score >= 3500000)
        {
            val = Mathf.Floor((Score - 3500000) / 1000000f) * 0.75f + 4.75f;
        }
        else if (Score >= 2000000)
          {
              val = 4f;
          }
        else if (Score >= 1000000) 
        {
            val = 3.25f;
        }
        else if (Score >= 500000) 
        {
            val = 2.5f;
        }
        else if (Score >= 100000)
        {

            val = 1.75f;
        }
        else
        {
            val = Mathf.Min(Score, 10000) / 10000f;
        }

        if (Score > 0)
        {
            // Targets above 1 are reached by a flash, and a new flash starts only after the last
            // one ends, so a step passed mid-flash waits for a later call.
            if (val > 1f && val != Saturation)
            {//flash if not flashing
                if (!flashing)
                {
                    StartCoroutine(FlashSaturation(val));
                }
            }
            else
                if (!flashing)
            Saturation = Mathf.Clamp(val, 0, 8);
        }

        // Intensity reaches 1 at 10000000 points, so 2500000 gives 0.25; effects receive it when
        // they start.
        _Intensity = Mathf.Clamp01((Score / 10000000f));

        Audio.UpdateMatrix(Score);

        curScore = Score;

        if (curScore > lastMotivationalCue)
        {
            lastMotivationalCue *= 2;
            ShowMotivational();
        }
    }

    /// <summary>
    /// Plays the death particles, then fades Saturation linearly from its current value to 0 over 1
    /// s and resets the hue. Next it plays audio, rises to 0.1 over time seconds, and after a
    /// further 0.8 s stops the particles and lets effects run again.
    /// </summary>
    IEnumerator Desaturate(float time)
    {
        DeathParticles.Play();
        // Clearing flashing makes a running FlashSaturation exit its loops on its next frame
        // instead of competing with this fade.
        if (flashing)
        {
            StopCoroutine("FlashSaturation");
            flashing = false;
        }

        float initSaturation = Saturation;

        float startTime = Time.time;
        
        while(Time.time < startTime +1f)
        {
            float t = 1f - (Time.time - startTime);
            Saturation = t * initSaturation;
            yield return new WaitForEndOfFrame();
        }
        
        Saturation = 0;
        Hue = 0f;
        
        float endTime = Time.time + time;
        
        Audio.Play();
        while (Time.time < endTime)
        {
            float t = 1f - (endTime - Time.time) / time;
            Saturation = t * 0.1f;
            yield return new WaitForEndOfFrame();
        }
        
        yield return new WaitForSeconds(0.8f);
        DeathParticles.Stop();
        
        MuteEffects = false;
    }

    public dfLabel tipBox;
    public dfTweenFloat tipBoxFadeIn, tipBoxFadeOut;
    public dfTweenGroup tipBoxFadeInOut;

    /// <summary>
    /// Later tips come on deaths: in SHOW_234_PROMPT a death shows the fewer-fingers tip, and in
    /// SHOW_LEFT_PROMPT the left-to-right tip. Each moves one stage on, so the tutorial reaches
    /// COMPLETE after those two deaths.
    /// </summary>
    public void TriggerDeath()
    {
        MuteEffects = true;

        if (TutStage == TutorialStages.SHOW_234_PROMPT)
        {
                m_TapFasterWarning.Stop(); m_TapFasterWarning.GetComponent<dfLabel>().Opacity = 0f;
                tipBox.Text = "YOU CAN ALSO PLAY USING ONLY 2 OR 3 FINGERS";
                tipBoxFadeInOut.Play();
                TutStage += 1;
        }
        else if (TutStage == TutorialStages.SHOW_LEFT_PROMPT)
        {
                m_TapFasterWarning.Stop(); m_TapFasterWarning.GetComponent<dfLabel>().Opacity = 0f;
                tipBox.Text = "YOU CAN GO LEFT TO RIGHT INSTEAD";
                tipBoxFadeInOut.Play();
                TutStage += 1;
        }


        lastMotivationalCue = 50000;

        if(CurrentBgFX != null)CurrentBgFX.KillFX();
        if(CurrentFgFX != null)CurrentFgFX.KillFX();
        if(CurrentRearFX != null)CurrentRearFX.KillFX();

        StartCoroutine(Desaturate(1f));
    }

    public void ShowHighScore()
    {
        if (!m_TapFasterWarning.IsPlaying)
        {
            m_TapFasterWarning.Play();
            m_TapFasterWarning.GetComponent<dfLabel>().Text = "NEW  HI-SCORE";
        }
    }

    public void Update()
    {
        if (MuteEffects)
        {
            // While muted, saturation pulses by up to 0.75 either way with a 3 s period, at 120
            // degrees per second.
            SaturationOffset = (Mathf.Sin((Mathf.PI / 180) * Time.time * 120f) * 0.75f);
        }
        else
        {
            SaturationOffset = 0f;
        }

        // An effect is stopped 10 s after it started and a new one may start after 13 s, which
        // leaves a gap of about 3 s.
        if (Time.time - lastBgFxTriggerTime > 10f)
        {
            if (CurrentBgFX != null)
            {
                CurrentBgFX.StopFX();
                CurrentBgFX = null;
            }
        }

		if(lastBgFxTriggerTime == 0 || (Time.time - lastBgFxTriggerTime > 13f))
        {
            // Runs only if some effect has a ScoreThreshold below curScore; random picks then
            // repeat until one is not above curScore.
            if (BackgroundEffects.Where(s => s.ScoreThreshold < curScore).Count() > 0 && !MuteEffects)
            {
                CurrentBgFX = BackgroundEffects[UnityEngine.Random.Range(0, BackgroundEffects.Length)];
                while (CurrentBgFX.ScoreThreshold > curScore)
                {
                    CurrentBgFX = BackgroundEffects[UnityEngine.Random.Range(0, BackgroundEffects.Length)];
                }

                CurrentBgFX.StartFX(_Intensity);

                lastBgFxTriggerTime = Time.time;
            }
        }

        if (Time.time - lastFgFxTriggerTime > 10f)
        {
            if (CurrentFgFX != null)
            {
                CurrentFgFX.StopFX();
                CurrentFgFX = null;
            }
        }

		// The first foreground effect waits until 5 s of play time have passed, while the first
		// background one may start at once.
		if( (lastFgFxTriggerTime == 0 && Time.time > 5) || (Time.time - lastFgFxTriggerTime > 13f))
        {
            if (ForegroundEffects.Where(s => s.ScoreThreshold < curScore).Count() > 0 && !MuteEffects)
            {
                CurrentFgFX = ForegroundEffects[UnityEngine.Random.Range(0, ForegroundEffects.Length)];
                while (CurrentFgFX.ScoreThreshold > curScore)
                {
                    CurrentFgFX = ForegroundEffects[UnityEngine.Random.Range(0, ForegroundEffects.Length)];
                }

                CurrentFgFX.StartFX(_Intensity);

                lastFgFxTriggerTime = Time.time;
            }
        }
    }

    /// <summary>
    /// With desaturate false, it plays the death particles and leaves effects muted. Otherwise it
    /// flags the audio timestep reset, starts Desaturate and unmutes at once.
    /// </summary>
    public void Clear(bool desaturate = true)
    {
        Audio.Restart();
        MuteEffects = true;

        if (!desaturate)
        {
            DeathParticles.Play();
        }

        lastMotivationalCue = 50000;

        if (CurrentBgFX != null) CurrentBgFX.KillFX();

        if (CurrentFgFX != null) CurrentFgFX.KillFX();
        if (CurrentRearFX != null) CurrentRearFX.KillFX();

        if (desaturate)
        {
            Audio.ResetTimestep = true;
            StartCoroutine(Desaturate(1f));
            MuteEffects = false;
        }

    }
}
