/*
 * Draws a polyline outline with a LineRenderer that Init places and shapes, then tints through
 * SetColor and SetIntensity, which both feed UpdateColor from the cached channel fields. The
 * object removes itself once the application leaves MODO_JUEGO mode.
 */
using UnityEngine;

public class ZoneOutlineInstance : MonoBehaviour {
    public LineRenderer m_lineRenderer;
    public float m_lineWidth = 0.1f;

    private CVisualGrafico m_visualDinamico;

    private float m_colR;
    private float m_colG;
    private float m_colB;
    private float m_colA = -1f;

    private void Start() {
        m_lineRenderer.material.mainTexture = Texture2D.whiteTexture;
        // Queue 4000 renders after lower queues, so the outline draws over them.
        m_lineRenderer.material.renderQueue = 4000;

        m_lineRenderer.widthCurve = AnimationCurve.Linear(0, m_lineWidth, 1, m_lineWidth);
    }
    public void Init(Vector3 aUnityPos, Vector3[] aLineSegmentList, float aWidth = 0.75f) {
        // Widths are multiplied by the world scale, e.g. 0.75 at scale 2 gives 1.5.
        float scale = OriginalGame.Instance().m_worldScale;

        transform.localPosition = aUnityPos;
        m_lineRenderer.startWidth = aWidth * scale;
        m_lineRenderer.endWidth = aWidth * scale;

        m_lineRenderer.positionCount = aLineSegmentList.Length;
        m_lineRenderer.SetPositions(aLineSegmentList);
        // Forcing both setters makes the outline start black and fully transparent, even when the
        // cached values already match.
        SetColor(0, 0, 0, true);
        SetIntensity(0, true);
    }

    public void SetVisualGrafico(CVisualGrafico anObj) {
        m_visualDinamico = anObj;
    }

    public void SetColor(float r, float g, float b, bool forceSetting = false) {
        if (r != m_colR || g != m_colG || b != m_colB || forceSetting) {
            m_colR = r;
            m_colG = g;
            m_colB = b;
            UpdateColor();
        }
    }

    public void SetIntensity(float intensity, bool forceSetting = false) {
        if (m_colA != intensity || forceSetting) {
            // The stored alpha is half the given intensity, so 1 yields 0.5.
            m_colA = intensity * 0.5f;
            UpdateColor();
        }
    }

    private void UpdateColor() {
        // Colour channels are doubled, e.g. 0.4 becomes 0.8.
        Color col = new Color(m_colR * 2f, m_colG * 2f, m_colB * 2f, m_colA);
        m_lineRenderer.startColor = col;
        m_lineRenderer.endColor = col;
    }

    private void Update() {
        // Checked every frame, and the whole GameObject is destroyed, not just this component.
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO) {
            Destroy(gameObject);
        }
    }
}
