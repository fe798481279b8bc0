/*
 * Scales and shifts 2D points between map space and viewer space: map = viewer / zoom + offset and
 * viewer = zoom * (map - offset), so the two directions undo each other. SetZoom keeps the
 * reciprocal so that inverse conversions multiply instead of divide. Overloads that return integer
 * vectors truncate the result.
 */
using UnityEngine;

public class CTransformacionVisor
{
    private TVector2 m_vOffset;    // translacion
    private float m_fZoom;                                      // homotecia.
    /// <summary>
    /// Cached 1/m_fZoom, kept in step only through SetZoom.
    /// </summary>
    private float m_fInvZoom;
    
    // payos -                              constructores y destructores

    public CTransformacionVisor() {}

    public void Init(float fZoom, TVector2 vOffset) 
    {
        SetZoom(fZoom);
        SetOffset(vOffset);
    }

    public void End() { }
    
    // payos -                  lectura y escritura del vector de traslacin, y el zoom.

    public float GetZoom()
    {
        return m_fZoom;
    }

    public float GetInvZoom()
    {
        return m_fInvZoom;
    }

    public TVector2 GetOffset()
    {
        return m_vOffset;
    }

    public void SetZoom(float fZoom)
    {
        m_fZoom = fZoom;
        // A zoom of 0 makes this infinity in float arithmetic, and every viewer-to-map conversion
        // then multiplies by it.
        m_fInvZoom= 1f / fZoom;
    }

    public void SetOffset(TVector2 vOffset)
    {
        m_vOffset = vOffset;
    }

    // payos -                                 ESCALADO 2D

    public float ScaleMapaAVisor(float delta) => m_fZoom * delta;

    public float ScaleVisorAMapa(float delta) => m_fInvZoom * delta;
    
    public void ScaleMapaAVisor (ref TVector2 vDest, TVector2 vOrg)
    {
        GlobalMembers.SetVector(ref vDest, m_fZoom * vOrg.x, m_fZoom * vOrg.y);
    }

    public void ScaleMapaAVisor (ref TVectorI2 vDest, TVector2 vOrg)
    {
        // Each component is truncated toward zero after scaling.
        GlobalMembers.SetVector(ref vDest, (int)(m_fZoom * vOrg.x), (int)(m_fZoom * vOrg.y));
    }

    public void ScaleVisorAMapa(ref TVector2 vDest, TVector2 vOrg)
    {
        GlobalMembers.SetVector(ref vDest, m_fInvZoom * vOrg.x, m_fInvZoom * vOrg.y);
    }

    public void ScaleVisorAMapa (ref TVector2 vDest, TVectorI2 vOrg)
    {
        GlobalMembers.SetVector(ref vDest, m_fInvZoom * vOrg.x, m_fInvZoom * vOrg.y);
    }

    // payos -                             TRANSFORMACIONES 2D

    public void VisorAMapa(ref TVector2 vDest, TVector2 vPos)
    {
        // Example: zoom 2 and offset (10, 5) turn viewer point (8, 8) into map point (14, 9).
        GlobalMembers.SetVector(ref vDest, m_fInvZoom * vPos.x + m_vOffset.x, 
                        m_fInvZoom * vPos.y + m_vOffset.y);
    }

    public void VisorAMapa(ref TVector2 vDest, TVectorI2 vPos)
    {
        GlobalMembers.SetVector(ref vDest, m_fInvZoom * vPos.x + m_vOffset.x,
                        m_fInvZoom * vPos.y + m_vOffset.y);
    }

    /// <summary>
    /// Inverse of VisorAMapa: the same zoom and offset map (14, 9) back to (8, 8).
    /// </summary>
    public void MapaAVisor(ref TVector2 vDest, TVector2 vPos)
    {                    
        // m_fZoom > 0
        GlobalMembers.SetVector(ref vDest, m_fZoom * (vPos.x - m_vOffset.x),
                         m_fZoom * (vPos.y - m_vOffset.y));
    }

    /// <summary>
    /// The int cast truncates toward zero rather than rounding, so 3.9 becomes 3 and -3.9 becomes
    /// -3.
    /// </summary>
    public void MapaAVisor(ref TVectorI2 vDest, TVector2 vPos)
    {                    
        // m_fZoom > 0
        GlobalMembers.SetVector(ref vDest, (int)(m_fZoom * (vPos.x - m_vOffset.x)),
                         (int)(m_fZoom * (vPos.y - m_vOffset.y)));
    }
}
