/*
 * One falling star: Trigger shows it and arms a delay, after which it moves along its up axis at
 * Speed per second until its local y drops below minY, then returns to its start position and
 * hides.
 */
using UnityEngine;

public class ICN_FallingStar : MonoBehaviour {

  const float minY = -1.2f;
  Vector3 StartPosition;

  public bool Live;
  public bool Falling;
  float TriggerTime;
  float Speed;

	// Use this for initialization
	void Start () {
    StartPosition = transform.position;
    // Start runs once, so this hides only the first activation; Trigger re-enables the object so
    // Update can count the delay.
    gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
    if (!Live && !Falling) return;

    if (Live && Time.time > TriggerTime) {
      Falling = true;
      Live = false;
    }

    if(Falling) {
      transform.position += transform.up * Speed * Time.deltaTime;

      if(transform.localPosition.y < minY) {

        transform.position = StartPosition;
        Falling = false;
        gameObject.SetActive(false);
      }
    }
	}

  public void Trigger(float speed, float triggerTime = 0) {
    TriggerTime = Time.time + triggerTime;
    Speed = speed;
    Live = true;
    gameObject.SetActive(true);
  }
}
