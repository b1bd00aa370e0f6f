using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns shapes at the bottom and moves them upward until they pass the top, then destroys them.
/// </summary>
public class ICN_BgFX_GenericRisingObjects : ICN_EffectFile {

  public GameObject ShapePrimitive;
  public bool Translate = true;
  public bool Scale = true;
  public bool Rotate;
  public bool RandomSpeed = true;

  float Intensity;

  public float spawnFrequency = 5;
  float lastSpawn;
  float spawnDelay;

  void Start() {

  }

  IEnumerator SpawnBlock() {
    var newBlock = Object.Instantiate(ShapePrimitive) as GameObject;
    // A dfTextureSprite uses GUI pixel coordinates; otherwise the shape is placed in local units
    // under the else branch.
    var sprite = newBlock.GetComponent<dfTextureSprite>();

    var spriteMode = newBlock.GetComponent<SpriteRenderer>();
    newBlock.transform.parent = transform;

    if (sprite != null) {
      // Setup starting location and scale for movement
      if (Scale) {
        sprite.Size *= Random.Range(.5f, 1.3f);
      }

      if (Translate) {
        // The x range keeps the sprite inside the panel width; the start y is one panel height
        // below the origin.
        sprite.Position = new Vector3(Random.Range(0, GetComponent<dfPanel>().Width - sprite.Width), -GetComponent<dfPanel>().Height + sprite.Height, 0);
      } else {
        sprite.Position = new Vector3(0, -GetComponent<dfPanel>().Height + sprite.Height, 0);
      }
    } else {
      // Setup starting location and scale for movement
      if (Scale) {
        newBlock.transform.localScale *= Random.Range(.25f, 1.1f);
      }

      if (Translate) {
        newBlock.transform.localPosition = new Vector3(Random.Range(0f, 3.5f), -1.6f, 0);
      } else {
        newBlock.transform.localPosition = new Vector3(1.8f, -1.6f, 0);
      }
    }

    // Now move it up over time and linear scaling
    float speed = RandomSpeed ? Random.Range(0.1f, 0.2f) : 0.35f;

    // Intensity 0 gives rotation up to ±0.5, intensity 1 up to ±3.0, per 1/60 second.
    float maxSpeed = 0.5f + 2.5f * Intensity;
    float angularSpeed = Random.Range(-maxSpeed, maxSpeed);

    if (sprite != null) {
      while (sprite.Position.y < sprite.Height) {
        if (Rotate) sprite.transform.eulerAngles += new Vector3(0, 0, angularSpeed * Time.deltaTime * 60);
        // Speed is in the world units below, so the sprite crosses its panel's height in the time
        // that a shape takes to rise from -1.6 to .55.
        sprite.Position += new Vector3(0, speed * GetComponent<dfPanel>().Height / 2.15f * Time.deltaTime, 0);
        yield return new WaitForEndOfFrame();
      }
    } else {
      while (newBlock.transform.localPosition.y < .55f) {
        if (Rotate) newBlock.transform.eulerAngles += new Vector3(0, 0, angularSpeed * Time.deltaTime * 60);
        newBlock.transform.localPosition += new Vector3(0, speed * Time.deltaTime, 0);
        yield return new WaitForEndOfFrame();
      }
    }

    Destroy(newBlock);
  }

  void Update() {
    // Spawns once per spawnDelay seconds, which StartFX sets from the intensity.
    if (isStarted && Time.time - lastSpawn > spawnDelay) {
      StartCoroutine(SpawnBlock());
      lastSpawn = Time.time;
    }
  }

  public override void StartFX(float intensity) {
    spawnDelay = 5 - 4 * intensity;
    isStarted = true;
    Intensity = intensity;
  }

  public override void StopFX() {
    // Stopping only halts new spawns; shapes already rising finish their paths.
    isStarted = false;
  }

  public override void KillFX() {
    isStarted = false;
  }
}
