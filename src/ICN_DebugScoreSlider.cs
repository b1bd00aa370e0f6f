/*
 * Passes a slider's value, rounded to an int, to the FingerTracker as its score, marks it active,
 * disables its reset and calls OnValidate to apply it.
 */
using UnityEngine;

public class ICN_DebugScoreSlider : MonoBehaviour {

  public FingerTracker FingerTrack;

	// Use this for initialization
	void Start () {
	
	}

  public void OnValueChanged(dfControl control, float value) {
    FingerTrack.t_score = Mathf.RoundToInt(value);
    FingerTrack.m_active = true;
    FingerTrack.disableReset = true;
    FingerTrack.OnValidate();
  }

  void Update() {
  }
}
