/*
 * Spawns copies of a prism sprite at a fixed point in front of the UI camera and grows each copy
 * every frame. Once a copy passes a width set by intensity, it is destroyed, and its colour and
 * opacity can optionally shade with its growth. StartFX starts the loop, and StopFX ends spawning
 * so existing prisms finish growing. KillFX ends the loop and destroys the remaining prisms one
 * every 0.1 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ICN_FgFX_Prisms : ICN_EffectFile
{
    public SpriteRenderer basePrism;
    public MeshRenderer basePrismMesh;
    private Coroutine Running;
    private bool spawningPrisms = false;
    private bool killPrisms = false;
    public bool VaryColour;
    public bool VaryOpacity;
    public bool OneAtATime;
    public Camera UICamera;
    public Vector3 SpawnPoint;

    public float speed = 1.005f;
    public float spawnRate = 2.5f;
    public float baseWidth = 0.35f;
    public float widthVaries = 0.65f;

    private Vector3 position = new Vector3(388, 168, 0f);
    public float YOffset = 0.3f;

    private void Start()
    {
        // The point lies 1.72 units along the ray through the screen's horizontal centre, at
        // YOffset of its height. OnValidate repeats this so that editing YOffset moves the point.
        SpawnPoint = UICamera.ScreenPointToRay(new Vector3((Screen.width / 2), (Screen.height * YOffset))).GetPoint(1.72f);
    }

    private void OnValidate()
    {
        SpawnPoint = UICamera.ScreenPointToRay(new Vector3((Screen.width / 2), (Screen.height * YOffset))).GetPoint(1.72f);
    }

    private void Update()
    {
    }

    private IEnumerator PrismsExpanding(float intensity)
    {
        List<GameObject> sprites = new List<GameObject>();
        GameObject newSprite = UnityEngine.Object.Instantiate(this.basePrism.gameObject) as GameObject;
        newSprite.transform.parent = this.transform;
        newSprite.transform.position = SpawnPoint;
        newSprite.transform.localScale = this.basePrism.transform.localScale;
        newSprite.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);
        sprites.Add(newSprite);
        float lastSpawnTime = Time.time;
        // For example, intensity 0.5 gives a maximum width of 0.675, and prisms are removed once
        // their x scale exceeds 1.1 times that.
        float maxWidth = this.baseWidth + (this.widthVaries * intensity);
        bool ending = false;
        while ((sprites.Count > 0 || !ending) && !killPrisms)
        {
            // Once spawning is off, ending stays true, and the loop lasts only until every prism
            // has grown out.
            if (!spawningPrisms) ending = true;
            // The interval shrinks with intensity, so 2.5 minus 0.5 gives a new prism every 2
            // seconds.
            if ((Time.time - lastSpawnTime > this.spawnRate - (1 * intensity)) && !ending)
            {
                if (!OneAtATime || sprites.Count == 0)
                {
                    GameObject nextSprite = UnityEngine.Object.Instantiate(this.basePrism.gameObject) as GameObject;
                    nextSprite.transform.parent = this.transform;
                    nextSprite.transform.localScale = this.basePrism.transform.localScale;
                    nextSprite.transform.position = SpawnPoint;
                    nextSprite.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);
                    sprites.Add(nextSprite);
                    lastSpawnTime = Time.time;
                }
            }
            for (int i = 0; i < sprites.Count; i++)
            {
                GameObject s = sprites[i];
                // Scale grows by the speed factor per frame rather than per second, so growth
                // depends on frame rate.
                s.transform.localScale *= speed;
                if (s.transform.localScale.x > maxWidth * 1.1f)
                {
                    UnityEngine.Object.Destroy(sprites[i]);
                    sprites.RemoveAt(i);
                    i--;
                }
                // t runs from 0 at the base prism's scale to 1 at maxWidth. It drives colour,
                // opacity fading toward 0, and depth moving from -0.2 to -0.05.
                float t = (s.transform.localScale.x - basePrism.transform.localScale.x) / (maxWidth - basePrism.transform.localScale.x);
                if (VaryColour &&
                    Mathf.Abs(t - s.GetComponent<ARY_BackgroundCycler>().Value) > 0.025f)
                {
                    s.GetComponent<ARY_BackgroundCycler>().Value = t * 0.75f;
                }
                if (VaryOpacity)
                {
                    s.GetComponent<dfTextureSprite>().Opacity = (1f - t);
                }
                Vector3 tran = s.transform.localPosition;
                tran.z = -0.2f + (0.15f * t);
                s.transform.localPosition = tran;
            }
            yield return new WaitForEndOfFrame();
        }
        foreach (GameObject s in sprites)
        {
            UnityEngine.Object.Destroy(s);
            if (killPrisms)
                yield return new WaitForSeconds(0.1f);

        }
    }

    public override void StartFX(float intensity)
    {
        spawningPrisms = true;
        killPrisms = false;
        Running = StartCoroutine(PrismsExpanding(intensity));
    }

    public override void StopFX()
    {
        spawningPrisms = false;
    }

    public override void KillFX()
    {
        spawningPrisms = false;
        killPrisms = true;
    }
}
