using UnityEngine;

/// <summary>
/// Rear effect behind the mountains: while started the sprite flashes at random times, more often
/// at higher intensity, and each flash fades away; StopFX lets the last flash fade, KillFX puts it
/// out at once.
/// </summary>
public class ICN_RrFX_Lightning : ICN_EffectFile {

  public dfTextureSprite LightningSprite;
  public float FadeRate = 3f;

  float Intensity;
  float nextFlash;

  void Update() {
    if (isStarted && Time.time > nextFlash) {
      LightningSprite.Opacity = 1f;
      // Intensity 0 waits 1.5 to 4 seconds between flashes, intensity 1 only 0.5 to 1.
      nextFlash = Time.time + Random.Range(1.5f - Intensity, 4f - 3f * Intensity);
    } else {
      LightningSprite.Opacity = Mathf.Max(0f, LightningSprite.Opacity - FadeRate * Time.deltaTime);
    }
  }

  public override void StartFX(float intensity) {
    isStarted = true;
    Intensity = intensity;
    nextFlash = Time.time + Random.Range(0f, 1f);
  }

  public override void StopFX() {
    isStarted = false;
  }

  public override void KillFX() {
    isStarted = false;
    LightningSprite.Opacity = 0f;
  }
}
