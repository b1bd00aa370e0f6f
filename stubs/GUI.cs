// Stand-in for the GUI library (the df* types): controls keep their text, sprite, opacity,
// visibility, size and position; nothing is drawn. Tweens move the opacity of the control on
// their GameObject from StartValue to EndValue over Length seconds.
using System.Linq;
using UnityEngine;

public class dfControl : MonoBehaviour
{
    public float Opacity = 1f;
    public bool IsVisible = true;
    public float Width, Height;
    public Vector3 Position;

    public Vector2 Size
    {
        get { return new Vector2(Width, Height); }
        set { Width = value.x; Height = value.y; }
    }

    public void Show() { IsVisible = true; }
    public void Hide() { IsVisible = false; }
}

public class dfLabel : dfControl
{
    public string Text = "";
}

public class dfButton : dfControl
{
    public string BackgroundSprite = "";
}

public class dfPanel : dfControl
{
}

public class dfTextureSprite : dfControl
{
    public Texture2D Texture;
}

public class dfMouseEventArgs
{
    public bool Used { get; private set; }

    public void Use() { Used = true; }
}

public class dfTweenFloat : MonoBehaviour
{
    public float StartValue, EndValue;
    public float Length = 1f;
    bool playing;
    float startTime;

    public bool IsPlaying { get { return playing && Time.time - startTime < Length; } }

    public void Play()
    {
        playing = true;
        startTime = Time.time;
        Apply();
    }

    public void Stop() { playing = false; }

    void Update()
    {
        if (playing) Apply();
    }

    void Apply()
    {
        float t = Length > 0 ? Mathf.Clamp01((Time.time - startTime) / Length) : 1f;
        GetComponent<dfControl>().Opacity = StartValue + (EndValue - StartValue) * t;
        if (t >= 1f) playing = false;
    }
}

/// <summary>
/// The library's Vector3 tween animates a Vector3 value. In this stub it is the float tween under
/// another name, so StartValue and EndValue are single numbers applied to opacity.
/// </summary>
public class dfTweenVector3 : dfTweenFloat
{
}

/// <summary>Plays its tweens one after another.</summary>
public class dfTweenGroup : MonoBehaviour
{
    public dfTweenFloat[] Tweens = new dfTweenFloat[0];
    int current = -1;
    float startTime;

    public bool IsPlaying { get { return current >= 0 && Time.time - startTime < Tweens.Sum(t => t.Length); } }

    public void Play()
    {
        Stop();
        startTime = Time.time;
        current = 0;
        Tweens[0].Play();
    }

    public void Stop()
    {
        if (current >= 0) Tweens[current].Stop();
        current = -1;
    }

    void Update()
    {
        while (current >= 0 && !Tweens[current].IsPlaying)
        {
            if (++current == Tweens.Length) current = -1;
            else Tweens[current].Play();
        }
    }
}
