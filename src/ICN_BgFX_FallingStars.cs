/*
 * Fills a row of falling stars by cloning LinePrimitive every 0.08 units along x from its own x up
 * to endX, at one fixed height and depth, and starts them all in StartFX. StopFX and KillFX do
 * nothing, so triggered stars finish their fall.
 */
using UnityEngine;
using System.Collections.Generic;

public class ICN_BgFX_FallingStars : ICN_EffectFile {

  const float endX = 3.112991f;

  public ICN_FallingStar LinePrimitive;
  List<ICN_FallingStar> Lines = new List<ICN_FallingStar>();

  void Start() {
    float startX = LinePrimitive.transform.localPosition.x;
    // From a start x of 0 this makes 39 clones, the last at 3.04.
    for (float x = startX; x < endX; x += .08f) {
      var go = Object.Instantiate(LinePrimitive.gameObject) as GameObject;

      go.GetComponent<SpriteRenderer>().sharedMaterial = LinePrimitive.GetComponent<SpriteRenderer>().sharedMaterial;

      go.transform.parent = this.transform;
      go.transform.localPosition = new Vector3(x, 1.032906f, 0.1009345f);

      Lines.Add(go.GetComponent<ICN_FallingStar>());
    }
  }

  public override void StartFX(float intensity) {
    foreach (ICN_FallingStar line in Lines) {
      // Higher intensity falls faster; the delay of 0 to 8 seconds varies at random.
      line.Trigger(-.3f - .6f * intensity, Random.Range(0f, 8f));
    }
  }

  public override void StopFX() {
  }

  public override void KillFX() {
  }
}
