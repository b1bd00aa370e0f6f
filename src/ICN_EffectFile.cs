/*
 * Base for the effects: each is started with an intensity, stopped or killed, and carries a score
 * threshold and a started flag.
 */
using UnityEngine;

public abstract class ICN_EffectFile : MonoBehaviour
{

  public int ScoreThreshold = 0;

  protected bool isStarted;

  protected const float duration = 10;

  abstract public void StartFX(float intensity);
  abstract public void KillFX();
  abstract public void StopFX();

}
