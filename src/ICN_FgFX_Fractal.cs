/*
 * Redraws a 512 by 256 texture each frame with a pattern whose alpha comes from the bitwise AND of
 * scaled, shifted x and y, and shows it on texturePlane. scale and shift grow with time, so the
 * pattern zooms and drifts.
 */
using UnityEngine;

public class ICN_FgFX_Fractal : MonoBehaviour {

  public Texture2D Tex;
  Color32[] Pixels;
  public float scale;
  public float shift;

  public dfTextureSprite texturePlane;

	// Use this for initialization
	void Start () {
    Tex = new Texture2D(512, 256, TextureFormat.ARGB32, false, false);
	}

  /// <summary>
  /// Draws an outline stroke pixels wide into Pixels, skipping the interior, mapping each pixel
  /// through the optional matrix and dropping any off the texture; Pixels must already be loaded,
  /// as Update does.
  /// </summary>
  void DrawRectangle(Rect rectangle, int stroke, Color32 colour, Matrix4x4? transform = null) {
    for (float i = rectangle.yMin; i < rectangle.yMax; i++) {
      for (float j = rectangle.xMin; j < rectangle.xMax; j++) {
        int x = Mathf.FloorToInt(j);
        int y = Mathf.FloorToInt(i);

        if (x > rectangle.xMin + stroke && x < rectangle.xMax - stroke && y > rectangle.yMin + stroke && y < rectangle.yMax - stroke) continue;

        if(transform!= null) {
          Vector3 point = new Vector3(x,y);
          point = transform.Value * point;
          x = Mathf.FloorToInt(point.x);
          y = Mathf.FloorToInt(point.y);
        }

        if (x >= Tex.width || x < 0 ||
            y >= Tex.height || y < 0)
          continue;

        Pixels[y * Tex.width + x] = colour;
      }
    }
  }

	// Update is called once per frame
	void Update () {
    scale += .35f * Time.deltaTime;
    shift += 20 * Time.deltaTime;

    Pixels = Tex.GetPixels32();

    for (int y = 0; y < Tex.height; y++) {
      for (int x = 0; x < Tex.width; x++) {
        // With scale 1 and shift 0, x 506 and y 250 give 6 AND 150 = 6, so alpha 249; the clamp
        // keeps the value in byte range.
        byte alpha = (byte)Mathf.Clamp(255 - (Mathf.RoundToInt((512 - x + shift) * scale) & Mathf.RoundToInt((400 - y + shift) * scale)), 0, 255);


        Pixels[y * Tex.width + x] = new Color32((byte)(alpha/2f), 0, 255, alpha);
      }
    }

    Tex.SetPixels32(Pixels);
    Tex.Apply();
    texturePlane.Texture = Tex;
	}
}
