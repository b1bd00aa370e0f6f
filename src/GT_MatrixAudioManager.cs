/*
 * Layers music clips by score. Each clip in Levels gets its own child AudioSource with a low-pass
 * filter, and a stage table read from XML decides which tracks play and from where. Update calls
 * AudioUpdate, which calls TriggerSwap when a playing track reaches the end of its segment, so
 * layer changes land on segment boundaries. UpdateMatrix takes the score, flags a stage advance
 * for the next swap and sweeps filter cutoffs. Levels, AudioSources, LayerPlaying and the inner
 * index of each stage's Details share one track index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GT_MatrixAudioManager : MonoBehaviour {

  private bool isValid;

  public AudioClip[] Levels;
  private int _CurrentLevel;

  private bool LevelChanged;
	
  [Range(1, 5)]
  public int LayerCount;
  /// <summary>
  /// LayerDuration counts samples: the segment for level L covers samples (L-1)*LayerDuration up to
  /// L*LayerDuration of a clip.
  /// </summary>
  public int LayerDuration;

  [Range(1, 10)]
  public int Timesteps;
  public GameObject prism;
  List<AudioSource> AudioSources;
  public List<AudioStage> Stages;
  public TextAsset AudioSettings;

  /// <summary>
  /// Stage index whose Details choose which tracks play; it moves only in TriggerSwap, so an
  /// advance waits for the next segment boundary.
  /// </summary>
  public int Timestep;
  float previousTime;
  /// <summary>
  /// Stage whose filter settings apply; UpdateMatrix moves it with the score right away, apart from
  /// Timestep.
  /// </summary>
  public int frequencyStep;

  public bool AutoAdjust = true;

  public bool Autoplay;
  public bool Playing;
  bool[] LayerPlaying;
  public AudioSource TearDownFX;
  public bool AdvanceTimestep;
  public bool ResetTimestep;
  /// <summary>
  /// Row of the current stage's Details used to pick playing tracks; it cycles through the rows on
  /// each swap and goes back to 0 when the stage changes.
  /// </summary>
  public int trackInStep;
  public void Start() {
    TearDownFX = GetComponent<AudioSource>();

    var file = new System.IO.MemoryStream(AudioSettings.bytes);

    var xml = new System.Xml.Serialization.XmlSerializer(typeof(List<AudioStage>));

    // The stage table is an XML-serialized List<AudioStage> held in the AudioSettings asset.
    Stages = xml.Deserialize(file) as List<AudioStage>;
    file.Close();

    // The inspector value is replaced by the stage count; TriggerSwap wraps Timestep by it.
    Timesteps = Stages.Count;
    // Each failed check returns before AudioSources is built or isValid is set.
    if (Levels == null || Levels.Length == 0) {
      Debug.LogError("No AudioClips provided -  AudioManager can't proceed");
      return;
    }
    if (LayerCount == 0) {
      Debug.LogError("0 Audio Layers set - AudioManager can't proceed");
      return;
    }
    if (LayerDuration == 0) {
      Debug.LogError("Audio Layer Duration set to 0 - AudioManager can't proceed");
      return;
    }
    if (Timesteps == 0) {
      Debug.LogError("0 Timesteps set - AudioManager can't proceed");
      return;
    }

    foreach (AudioClip level in Levels) {
      // A clip is expected to hold LayerCount segments of LayerDuration samples; 3 layers of 44100
      // samples expect 132300, and any other length only logs a warning.
      if (level.samples < LayerDuration * LayerCount) {
        Debug.LogWarning("Audio Clip is insufficient length - some samples may be cropped");
      } else if (level.samples > LayerDuration * LayerCount) {
        Debug.LogWarning("Audio Clip is longer than necessary - some audio data will be unused");
      }
    }

    AudioSources = new List<AudioSource>(LayerCount);
    for (int i = 0; i < Levels.Length; i++) {
      // One child object per clip, each with its own low-pass filter, so cutoffs can differ per
      // track.
      GameObject go = new GameObject("AudioSource" + i, typeof(AudioSource), typeof(AudioLowPassFilter));


      go.GetComponent<AudioSource>().clip = Levels[i];
      go.GetComponent<AudioSource>().Pause();

      go.GetComponent<AudioLowPassFilter>().enabled = false;
      go.GetComponent<AudioLowPassFilter>().cutoffFrequency = 22000f;

      go.GetComponent<AudioSource>().velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
      go.transform.parent = this.transform;

      AudioSources.Add(go.GetComponent<AudioSource>());
    }

    LayerPlaying = new bool[Levels.Length];

    isValid = true;
    if (Autoplay) {
      Playing = true;

      // Whether a filter is on comes from Stages[frequencyStep], while its starting cutoff always
      // comes from stage 0.
      for (int track = 0; track < Levels.Length; track++) {
        if (Stages[frequencyStep].Details[0][track].FilterOn) {
          AudioLowPassFilter filter = AudioSources[track].GetComponent<AudioLowPassFilter>();
          filter.enabled = true;
          filter.cutoffFrequency = Stages[0].Details[0][track].FilterStart;
        } else {
          AudioLowPassFilter filter = AudioSources[track].GetComponent<AudioLowPassFilter>();
          filter.enabled = false;
          filter.cutoffFrequency = Stages[0].Details[0][track].FilterStart;
        }
      }

      TriggerSwap();
    }
    // Timestep goes back to 0 after the autoplay swap, whatever that swap did to it.
    Timestep = 0;

  }
  void Update() {
    if (!Playing) return;

    AudioUpdate();

    float[] samples = new float[48];
    float max = 0;

    float prismTarget = Time.time % 11;
    if (prismTarget > 5)
      prismTarget = 11 - prismTarget;

    // Reads 48 output samples of channel 0 from the first track; the mean of ln(sample)+10 drives
    // the prism scale.
    if(AudioSources[0].isPlaying)
    {
      AudioSources[0].GetOutputData(samples, 0);

      for (int x = 0; x < samples.Length; x++) {
        float log = Mathf.Log(samples[x]) + 10;
        max += log;
      }

      max /= samples.Length;
    }
    // Zero or negative samples give -Infinity or NaN from the log, which spreads through the sum,
    // so such averages count as 0.
    if (float.IsNaN(max)) max = 0;
    else if (float.IsInfinity(max)) max = 0;

    // An average of 10, from samples of 1, gives a target of 0.3 + 10/200 = 0.35.
    max = 0.3f + max / 200f;

    float newScale = prism.transform.localScale.x;
    // The prism jumps up to a higher target at once but shrinks by only 0.001 per frame and holds
    // at 0.3, so peaks decay slowly.
    if (newScale > max) {
      if (newScale > .3f)
        newScale -= 0.001f;
      else
        newScale = 0.3f;
    } else
      newScale = max;

    prism.transform.localScale = new Vector3(newScale, newScale, newScale);
  }

  void AudioUpdate() {
    float currentTime = Mathf.FloorToInt(Time.time / (LayerDuration / Levels[0].frequency));
    float delta = Time.time % (LayerDuration / Levels[0].frequency);

    previousTime = currentTime;

    for (int i = 0; i < Levels.Length; i++) {
      // A swap fires when any playing track comes within 50 samples of the end of its segment;
      // Level 2 with LayerDuration 44100 fires at sample 88150. Returning keeps it to one swap per
      // frame.
      if (AudioSources[i].timeSamples >= Stages[Timestep].Details[0][i].Level * LayerDuration - 50 && AudioSources[i].isPlaying) {
        TriggerSwap();
        return;
      }
    }
  }

  public void TriggerSwap() {
    if (!AutoAdjust)
      return;

    bool decoupled = LevelChanged;

    // Select next Timestep
    if (AdvanceTimestep) {
      // An advance flagged by UpdateMatrix takes effect here, at a segment boundary; without one,
      // the next row is used, wrapping to 0 after the last.
      Timestep = (Timestep + 1) % Timesteps;
      AdvanceTimestep = false;
      // Setup next music section
      trackInStep = 0;
    } else {
      // Increase soundtrack Layering
      trackInStep = (trackInStep + 1) % Stages[Timestep].Details.Length;
    }

    // A reset request overrides any advance made above and also rewinds the filter stage.
    if (ResetTimestep) {
      Timestep = 0;
      frequencyStep = 0;
      trackInStep = 0;
      ResetTimestep = false;
    }

    for (int i = 0; i < Levels.Length; i++) {
      // A track plays if its Level in the chosen row is positive, seeking to
      // (Level-1)*LayerDuration from the row 0 Level; Level 3 with 44100-sample layers seeks to
      // 88200. Other tracks are paused.
      if (Stages[Timestep].Details[trackInStep][i].Level > 0) {
        AudioSources[i].timeSamples = Mathf.RoundToInt((Stages[Timestep].Details[0][i].Level - 1) * LayerDuration);
        AudioSources[i].Play();
        LayerPlaying[i] = true;
      } else {
        AudioSources[i].Pause();
        LayerPlaying[i] = false;
      }
    }

    if (decoupled) {
      LevelChanged = false;
    }
  }

  public void UpdateMatrix(float Score) {
    if (!AutoAdjust || Stages == null) return;

    // Reaching the next stage's threshold only sets the flag; Timestep moves at the next swap.
    if (Timestep + 1 < Stages.Count) {
      // Watch for Timestep advances - we want these to be on the beat
      if (Score >= Stages[Timestep + 1].ScoreThreshold) {
        AdvanceTimestep = true;
      }
    }

    // Calculate new frequency cutoff step first
    while (frequencyStep + 1 < Stages.Count) {
      // Climbs past every stage whose threshold the score strictly exceeds; nothing here moves it
      // back down.
      if (Score > Stages[frequencyStep + 1].ScoreThreshold) {
        frequencyStep++;
      } else {
        break;
      }
    }

    float subLevel;
    if (frequencyStep + 1 < Stages.Count) {
      // The score's 0..1 position between this threshold and the next; thresholds 100 and 200 with
      // score 150 give 0.5. At the last stage it is 1.
      subLevel = Mathf.Clamp01((Score - Stages[frequencyStep].ScoreThreshold) / (Stages[frequencyStep + 1].ScoreThreshold - Stages[frequencyStep].ScoreThreshold));
    } else {
      subLevel = 1;
    }

    frequencyStep = Mathf.Clamp(frequencyStep, 0, Stages.Count - 1);

    for (int track = 0; track < Levels.Length; track++) {
      if (Stages[frequencyStep].Details[0][track].FilterOn) {
        AudioLowPassFilter filter = AudioSources[track].GetComponent<AudioLowPassFilter>();
        // Cutoff moves linearly from FilterStart to FilterFinish; 1000 and 5000 at 0.5 give 3000
        // Hz. This only sets the cutoff; Start, Play and TearDown enable filters.
        filter.cutoffFrequency = (Stages[frequencyStep].Details[0][track].FilterFinish - Stages[frequencyStep].Details[0][track].FilterStart) * subLevel + Stages[frequencyStep].Details[0][track].FilterStart;
      } else {
        AudioLowPassFilter filter = AudioSources[track].GetComponent<AudioLowPassFilter>();
        filter.enabled = false;
      }
    }
  }

  bool mute;
  public void Play() {

    // While muted Play does nothing, which is why Mute flips the flag before calling it.
    if (mute) return;
    Playing = true;

    for (int track = 0; track < Levels.Length; track++) {
      if (Stages[frequencyStep].Details[0][track].FilterOn) {
        AudioLowPassFilter filter = AudioSources[track].GetComponent<AudioLowPassFilter>();
        filter.enabled = true;
        filter.cutoffFrequency = Stages[0].Details[0][track].FilterStart;
      } else {
        AudioLowPassFilter filter = AudioSources[track].GetComponent<AudioLowPassFilter>();
        filter.enabled = false;
        filter.cutoffFrequency = Stages[0].Details[0][track].FilterStart;
      }
    }

    TriggerSwap();
  }

  /// <summary>
  /// Toggles muting and returns the new state: true means muted and stopped.
  /// </summary>
  public bool Mute() {
    mute = !mute;

    if (mute) {
      Stop();
    } else {
      Play();
    }

    return mute;
  }

  public void Stop() {
    // Clearing Playing also halts Update's swap checks and prism animation.
    Playing = false;

    foreach (AudioSource source in AudioSources) {
      source.Stop();
    }
  }

  public IEnumerator TearDown() {
    // Reset to base track
    frequencyStep = 0;
    // With AutoAdjust off, TriggerSwap and UpdateMatrix return at once during the fade.
    AutoAdjust = false;

    TearDownFX.Play();

    float endTime = Time.time + TearDownFX.clip.length;

    for (int i = 0; i < Levels.Length; i++) {
      AudioLowPassFilter filter = AudioSources[i].GetComponent<AudioLowPassFilter>();
      filter.enabled = true;
    }

    while (Time.time < endTime) {
      for (int i = 0; i < Levels.Length; i++) {
        AudioLowPassFilter filter = AudioSources[i].GetComponent<AudioLowPassFilter>();
        // Removing cutoff/remaining time each second makes the cutoff fall in a straight line to 0
        // at endTime; 4000 Hz with 2 s left drops 2000 Hz per second.
        float t = filter.cutoffFrequency / (endTime - Time.time);
        filter.cutoffFrequency -= t * Time.deltaTime;
      }

      yield return new WaitForEndOfFrame();
    }

    for (int i = 0; i < Levels.Length; i++) {
      AudioLowPassFilter filter = AudioSources[i].GetComponent<AudioLowPassFilter>();
      filter.cutoffFrequency = 0;

    }

    Timestep = 0;
    AdvanceTimestep = false;
    // After a half-second pause swaps are allowed again, then every track stops.
    yield return new WaitForSeconds(0.5f);

    AutoAdjust = true;

    Stop();
  }

  public void Restart() {
    // Needs AutoAdjust, which TearDown clears, so Restart during a running teardown starts
    // nothing.
    if (AutoAdjust && Playing) {
      StartCoroutine(TearDown());
    }
  }
}
