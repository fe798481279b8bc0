/*
 * Scenario volume: a cylinder or polygon shape placed at a position, plus one comparable per
 * camera slot that is built on demand. Each Init clears the eight slots, sets the position and
 * delegates the shape setup to CGraphicVolume. GenerarComparableSiNoEstaGenerado builds a slot's
 * comparable from the volume, position and camera info on first use, and LiberarComparable or End
 * clears it.
 */
using UnityEngine;

public class CVolumenEscenario
{
    private CGraphicVolume m_volume = new CGraphicVolume();

    private TVector3 m_vPos;
    private uint m_TraceColor;
    /// <summary>
    /// Indexed by camera number 0 to 7. A higher nCamara in the methods below throws
    /// IndexOutOfRangeException.
    /// </summary>
    private CComparableVolume[] m_apComparableVolumes = new CComparableVolume[8];

    public CVolumenEscenario()
    {

    }

    public int InitCylinder(TVector3 vPos, float fRadius, float fHeight)
    {
        InitVars();
        m_vPos = vPos;
        return m_volume.InitCylinder(fRadius, fHeight);
    }

    public int InitPolygon(TVector3 vPos, uint nSides, TPlane3 pPlane)
    {
        InitVars();
        m_vPos = vPos;
        return m_volume.InitPolygon(nSides, pPlane);
    }

    public void End()
    {
        // The volume is ended but the same instance is kept, so InitCylinder or InitPolygon can
        // set it up again.
        m_volume.End();
        LiberaVars();
    }
	
    public bool IsOk()
    {
		return m_volume.IsOk();
    }

    public TVector3 GetPos()
    {
	    return m_vPos;
    }

    public uint GetTraceColor()
    {
	    return m_TraceColor;
    }

    public CGraphicVolume GetVolume()
    {
	    return m_volume;
    }

    public CComparableVolume GetComparableVolume(uint nCamara)
    {
	    return m_apComparableVolumes[nCamara];
    }

    public void GenerarComparableSiNoEstaGenerado(uint nCamara, GE_TInfoCamaraEscenarioVisual info)
    {
        if (m_apComparableVolumes[nCamara] == null)
            GenerarComparable(info, nCamara);
    }

    public void LiberarComparable(uint nCamara)
    {
        m_apComparableVolumes[nCamara] = null;
    }

    public void SetPos(TVector3 vPos)
    {
	    m_vPos = vPos;
    }

    public void SetTraceColor(uint color)
    {
	    m_TraceColor = color;
    }

    public int GenerarComparable(GE_TInfoCamaraEscenarioVisual info, uint nCamara)
    {
        TAngulo aAngulo;
		aAngulo = default(TAngulo);
        // The comparable is always built with a zero angle.
        aAngulo.SetZero();
	    // Any existing comparable for this camera is replaced, unlike in
	    // GenerarComparableSiNoEstaGenerado.
	    m_apComparableVolumes[nCamara] = new CComparableVolume();
	    return m_volume.SetupComparable(m_apComparableVolumes[nCamara], m_vPos, aAngulo, info);
    }

    public void DrawTraza(CRenderContext rc, CComparableVolume pComparable, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor)
    {
    }

    private void InitVars()
    {
	    //Limpiamos el comparable
        for (int i = 0; i < 8; i++)
        {
            m_apComparableVolumes[i] = null;
        }
    }

    private void LiberaVars()
    {
	    //Limpiamos el comparable
        for (int i = 0; i < 8; i++)
        {
            m_apComparableVolumes[i] = null;
        }
    }
}
