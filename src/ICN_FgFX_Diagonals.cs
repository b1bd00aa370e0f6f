/*
 * Sends diagonal lines across the effect for 8 s after StartFX, at most three alive at once.
 * SpawnLine clones one of two primitives, places it by direction, moves it each frame until its
 * local y drops below -3, then removes and destroys it, freeing a slot. StopFX and KillFX only end
 * new spawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ICN_FgFX_Diagonals : ICN_EffectFile {

  public GameObject LtRPrimitive;
  public GameObject RtLPrimitive;

  public List<GameObject> Lines;
  public float nextSpawn;
  public float Intensity;
  public float endTime;

  public bool LtRLast = false;

  // Use this for initialization
	void Start () {
	
	}

  public override void StartFX(float intensity) {
    isStarted = true;
    endTime = Time.time + 8f;
  }

  public override void StopFX() {
    isStarted = false;
  }

  public override void KillFX() {
    isStarted = false;
  }
	
	// Update is called once per frame
  void Update() {
    if (isStarted && Lines.Count < 3 && Time.time > nextSpawn && Time.time < endTime) {
      // The next spawn comes 1.5 to 2 s later, less Intensity seconds.
      nextSpawn = Time.time + Random.Range(1.5f, 2f) - 1 * Intensity;
      StartCoroutine(SpawnLine());
    }
  }

  IEnumerator SpawnLine() {
    // If not favoring one-direction, randomize direction choice
    bool LtR = Random.Range(0, 3) == 0 ? LtRLast : !LtRLast;
    LtRLast = LtR;

    GameObject nextLine = Object.Instantiate(LtR ? LtRPrimitive : RtLPrimitive) as GameObject;
    Debug.Log("Spawning new Line");

    Lines.Add(nextLine);

    nextLine.transform.parent = transform;

    if (LtR) {
      nextLine.transform.localPosition = new Vector3(Random.Range(-1f, 1f), .45f);
    } else {
      nextLine.transform.localPosition = new Vector3(Random.Range(2.5f, 4.5f), .45f);
    }

    float baseVel = Random.Range(.5f, 1) + 1 * Intensity;
    Vector3 velocity;

    if (LtR) {
      // Left-to-right lines head down-right at -45 degrees and the others down-left at 225
      // degrees; a speed of 1 gives about 0.707 units per second on each axis.
      velocity = new Vector3(Mathf.Cos(-45 * Mathf.Deg2Rad) * baseVel, Mathf.Sin(-45 * Mathf.Deg2Rad) * baseVel, 0);
    } else {
      velocity = new Vector3(Mathf.Cos(45 * 5 * Mathf.Deg2Rad) * baseVel, Mathf.Sin(45 * 5 * Mathf.Deg2Rad) * baseVel, 0);
    }

    while (nextLine.transform.localPosition.y > -3) {
      nextLine.transform.localPosition += velocity * Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }

    Lines.Remove(nextLine);
    Destroy(nextLine);
  }
}
