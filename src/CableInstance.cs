using UnityEngine;

/// <summary>
/// The line of one cable segment (CVisualGraficoCable): two end points, a pattern texture and a
/// colour. It follows the active map view and shows while its visual is shown in the viewed
/// scenario.
/// </summary>
public class CableInstance : MonoBehaviour
{
    public LineRenderer m_lineRenderer;
    public float m_lineWidth = 0.75f;
    /// <summary>
    /// One texture per pattern, indexed by CVisualGraficoCable.PATTERN_UNIFORME / PATTERN_CUERDA.
    /// </summary>
    public Texture2D[] m_patternTextures;

    private CVisualGraficoCable m_visualGrafico;
    private TVector3 m_posA;
    private TVector3 m_posB;
    private uint m_pattern;
    private Color m_colour = Color.black;
    private bool m_isShadow;
    private bool m_visible = true;
    // The view index the points were last placed for; -2 forces a placement.
    private int m_placedViewIndex = -2;

    public void SetVisualGrafico(CVisualGraficoCable anObj)
    {
        m_visualGrafico = anObj;
    }

    /// <summary>
    /// Colours are game bytes, so 255 gives 1.0. A shadow cable keeps the scenario's shadow colour
    /// and is drawn half transparent.
    /// </summary>
    public void Init(TVector3 vA, TVector3 vB, uint uPattern, byte uR, byte uG, byte uB, bool bSombra)
    {
        m_posA = vA;
        m_posB = vB;
        m_pattern = uPattern;
        m_isShadow = bSombra;
        m_colour = new Color(uR / 255f, uG / 255f, uB / 255f, bSombra ? 0.5f : 1f);

        float width = m_lineWidth * OriginalGame.Instance().m_worldScale;
        m_lineRenderer.startWidth = width;
        m_lineRenderer.endWidth = width;
        m_lineRenderer.startColor = m_colour;
        m_lineRenderer.endColor = m_colour;
        m_lineRenderer.useWorldSpace = false;
        m_lineRenderer.positionCount = 2;
        if (m_patternTextures != null && m_pattern < m_patternTextures.Length && m_patternTextures[m_pattern] != null)
        {
            m_lineRenderer.material.mainTexture = m_patternTextures[m_pattern];
        }
        m_placedViewIndex = -2;
        PlacePoints();
    }


    /// <summary>
    /// In a 3D scenario the points are the real positions; on a 2D map they are flattened along
    /// the active view like the other map objects.
    /// </summary>
    private void PlacePoints()
    {
        int viewIndex = MapManager.Instance().GetActiveViewIndex();
        m_placedViewIndex = viewIndex;
        CVisualDinamico visual = m_visualGrafico != null ? m_visualGrafico.GetVisualDinamico() : null;
        bool is3D = visual != null && OriginalGame.IsScenario3D((int)visual.m_uEscenario);
        m_lineRenderer.SetPosition(0, ToUnity(m_posA, is3D));
        m_lineRenderer.SetPosition(1, ToUnity(m_posB, is3D));
    }

    private static Vector3 ToUnity(TVector3 aPos, bool anIs3D)
    {
        TVector3 pos = anIs3D ? aPos : GameToUnity.UpdateToBodgedPos(aPos);
        // Game y and z are swapped for Unity's y-up space.
        return new Vector3(pos.x, pos.z, pos.y) * OriginalGame.Instance().m_worldScale;
    }

    private void Update()
    {
        CVisualDinamico visual = m_visualGrafico != null ? m_visualGrafico.GetVisualDinamico() : null;
        bool visible = visual != null && !visual.IsHidden() && OriginalGame.IsScenarioVisibleSafe((int)visual.m_uEscenario);
        if (visible != m_visible)
        {
            m_visible = visible;
            m_lineRenderer.enabled = visible;
        }
        if (visible && (m_placedViewIndex != MapManager.Instance().GetActiveViewIndex() || OriginalGame.HasViewBeenInvalidated()))
        {
            PlacePoints();
        }
    }
}
