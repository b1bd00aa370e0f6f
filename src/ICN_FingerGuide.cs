using UnityEngine;

/// <summary>
/// One finger's guide sprite: lit at full opacity while selected, dimmed otherwise; in the
/// tutorial an unselected guide is hidden entirely, so only the finger to tap shows.
/// </summary>
public class ICN_FingerGuide : MonoBehaviour
{
    public float DimmedOpacity = 0.3f;

    private bool m_isSelected;
    private bool m_tutorial;

    public bool isSelected
    {
        get { return m_isSelected; }
        set
        {
            m_isSelected = value;
            Refresh();
        }
    }

    public bool Tutorial
    {
        get { return m_tutorial; }
        set
        {
            m_tutorial = value;
            Refresh();
        }
    }

    void Refresh()
    {
        GetComponent<dfTextureSprite>().Opacity = m_isSelected ? 1f : (m_tutorial ? 0f : DimmedOpacity);
    }
}
