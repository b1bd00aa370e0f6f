/*
 * Eases the background panel's scale toward 1 by a deadline and fades its opacity with a linear
 * Fade: to 1 over 2 s on start, to 0 over 2 s on stop and 0.5 s on kill.
 */
using UnityEngine;
using System.Collections;

public class ICN_BgFX_PolyBackground : ICN_EffectFile {

  public dfPanel BackgroundTexture;

  float targetTime;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
  void Update() {
    if(targetTime > Time.time) {
      float needDelta = 1 - BackgroundTexture.transform.localScale.x;
      float timeRem = targetTime - Time.time;
      // Remaining change over remaining time, so the scale reaches 1 as targetTime arrives; after
      // that the step stops.
      float modRate = needDelta / timeRem;

      BackgroundTexture.transform.localScale += new Vector3(modRate * Time.deltaTime, modRate * Time.deltaTime, 0);
    }
	}

  IEnumerator Fade(float duration, float target = 0) {
    float curOpacity = BackgroundTexture.Opacity;
    float opacityOffset = target - curOpacity;

    float startTime = Time.time;

    while (startTime + duration > Time.time) {
      float t = (Time.time - startTime) / duration;
      yield return new WaitForEndOfFrame();

      BackgroundTexture.Opacity = curOpacity + opacityOffset * t;
    }

    BackgroundTexture.Opacity = target;
  }

  public override void StartFX(float intensity) {
    isStarted = true;
    // Higher intensity gives a shorter deadline: 0.5 gives 15 s, 1 gives 10 s.
    targetTime = Time.time + 20 - 10*intensity;
    BackgroundTexture.transform.localScale = new Vector3(1, 1, 0);

    StartCoroutine(Fade(2f, 1f));
  }

  public override void StopFX() {
    isStarted = false;
    StartCoroutine(Fade(2f));
  }

  public override void KillFX() {
    isStarted = false;
    // Stops a fade that is still running, so it cannot end after this one.
    StopAllCoroutines();
    StartCoroutine(Fade(.5f));
  }
}
