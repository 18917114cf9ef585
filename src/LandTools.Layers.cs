using UnityEngine;

public partial class LandTools
{
    private static GameObject m_g;
    private static GameObject m_g2;

    /// <summary>
    /// The front layer of the level's blocks.
    /// </summary>
    public static GameObject _g
    {
        get
        {
            if (m_g == null)
            {
                m_g = new GameObject("_g");
            }
            return m_g;
        }
    }

    /// <summary>
    /// The back layer, holding the blocks' shadows.
    /// </summary>
    public static GameObject _g2
    {
        get
        {
            if (m_g2 == null)
            {
                m_g2 = new GameObject("_g2");
            }
            return m_g2;
        }
    }
}
