/*
 * Flickers the mountain texture's opacity between random targets while started and passes each
 * start, stop and kill to Lightning. Stop and kill set a target of 0 reached in 2 s or 0.5 s,
 * since the easing step below runs whether started or not.
 */
using UnityEngine;

public class ICN_BgFX_PolyMountains : ICN_EffectFile {
  public dfTextureSprite MountainTexture;
  float targetOpacity;
  float targetTime;
  float Intensity;
  
  // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
  void Update() {
    if (isStarted) {
      // A new target is chosen once opacity matches it to two decimals or its deadline passes;
      // intensity 1 puts deadlines 0.5 to 1.5 s away.
      if (Mathf.RoundToInt(MountainTexture.Opacity * 100) == Mathf.RoundToInt(targetOpacity * 100) || targetTime < Time.time) {
        float diff = 1.5f - Intensity * .5f;
        targetTime = Time.time + Random.Range(-.5f, .5f) + diff;

        float lastOpacity = targetOpacity;
        // The new target, 0.7 to 1, must differ from the last by at least 0.15.
        while (Mathf.Abs(targetOpacity - lastOpacity) < .15f)
          targetOpacity = Random.Range(.7f, 1f);
      }
    }

    if (targetTime > Time.time) {
      float needDelta = targetOpacity - MountainTexture.Opacity;
      float timeRem = targetTime - Time.time;
      float modRate = needDelta / timeRem;

      MountainTexture.Opacity += modRate * Time.deltaTime;
    }
  }

  public override void StartFX(float intensity) {
    isStarted = true;
    Intensity = intensity;
    Lightning.StartFX(intensity);
  }

  public override void StopFX() {
    isStarted = false;
    targetOpacity = 0;
    targetTime = Time.time + 2f;
    Lightning.StopFX();
  }

  public override void KillFX() {
    isStarted = false;
    targetOpacity = 0;
    targetTime = Time.time + .5f;
    Lightning.KillFX();
  }

  public ICN_RrFX_Lightning Lightning;
}
