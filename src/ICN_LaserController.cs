using UnityEngine;

/// <summary>
/// One laser beam that sweeps to and fro about its own angle while its GameObject is active.
/// </summary>
public class ICN_LaserController : MonoBehaviour {

  public float SweepAngle = 30f;
  public float SweepPeriod = 2f;
  public float BaseAngle;

  void Update() {
    transform.eulerAngles = new Vector3(0, 0, BaseAngle + SweepAngle * Mathf.Sin(2 * Mathf.PI * Time.time / SweepPeriod));
  }
}
