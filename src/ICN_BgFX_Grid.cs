/*
 * Turns the grid sprite at a speed and direction picked in StartFX and fades its opacity with
 * Fade: to 0.3 + 0.7*intensity on start, to 0 over 2 s on stop and 0.5 s on kill.
 */
using UnityEngine;
using System.Collections;

public class ICN_BgFX_Grid : ICN_EffectFile {
  public dfTextureSprite GridSprite;

  public const float MAX_ROTATION_SPEED = 1;
  public const float MIN_ROTATION_SPEED = 0.08f;
  public bool rotateClockwise;
  public float rotationSpeed;

  // Use this for initialization
  void Start() {
    GridSprite = GetComponent<dfTextureSprite>();
  }

  IEnumerator Fade(float duration, float target = 0) {
    float curOpacity = GridSprite.Opacity;
    float opacityOffset = target - curOpacity;

    float startTime = Time.time;

    while (startTime + duration > Time.time) {
      // t is taken before the frame wait, so each frame applies the previous frame's fraction and
      // the last line sets the exact target.
      float t = (Time.time - startTime) / duration;
      yield return new WaitForEndOfFrame();

      GridSprite.Opacity = curOpacity + opacityOffset * t;
    }

    GridSprite.Opacity = target;
  }

  /// <summary>
  /// isStarted stays true here, so the grid keeps turning while it fades.
  /// </summary>
  public override void StopFX() {
    StartCoroutine(Fade(2f));
  }

  public override void StartFX(float intensity) {
    GridSprite.IsVisible = true;

    rotateClockwise = Random.Range(0, 2) == 1;
    isStarted = true;

    // Intensity 0.5 gives 0.58, times 60 per second in Update: about 34.8 degrees per second,
    // signed by direction.
    rotationSpeed = (rotateClockwise ? -1 : 1) * (MIN_ROTATION_SPEED + intensity * MAX_ROTATION_SPEED);

    StartCoroutine(Fade(2f, .3f + intensity * .7f));
  }

  public override void KillFX() {
    // Stops a fade that is still running, so it cannot end after this one.
    StopAllCoroutines();
    StartCoroutine(Fade(.5f));
    isStarted = false;
  }

  // Update is called once per frame
  public void Update() {
    if (isStarted) GridSprite.transform.Rotate(new Vector3(0, 0, rotationSpeed * 60 * Time.deltaTime));
  }
}
