using UnityEngine;

/// <summary>
/// Sets the hue of the sprite on its GameObject from Value, 0 to 1 round the colour wheel.
/// </summary>
public class ARY_BackgroundCycler : MonoBehaviour
{
    private float m_value;

    public float Value
    {
        get { return m_value; }
        set
        {
            m_value = value;
            GetComponent<SpriteRenderer>().color = Color.HSVToRGB(value, 1f, 1f);
        }
    }
}
