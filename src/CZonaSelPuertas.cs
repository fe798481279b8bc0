/*
 * Defines a selection zone for a door with one leaf, or with two when m_bDoble is set. Each leaf
 * is an upright rectangle that starts at m_Pos1 or m_Pos2, runs m_fAncho along the x-y direction
 * of m_Ang1 or m_Ang2, and rises m_fAltura on z. GetPoly2dMapa projects a leaf onto the map for
 * the hit tests and for GetTraza. Init takes the width as the distance from P1 to P2, and
 * CalcularRadio derives the centre used by CalcPosMapaSel and the radius passed to the inherited
 * Init(int). The leaf angles are not read from the CMsb; BorraVars zeroes them, and they change
 * only through SetAng1, SetAng2 or Serialise.
 */
using UnityEngine;

public class CZonaSelPuertas : CZonaSeleccion
{
    private bool m_bDoble;

    private TVector3 m_Pos1;

    private TVector3 m_Pos2;

    private TVector3 m_PosCentro;

    private TAngulo m_Ang1;

    private TAngulo m_Ang2;

    private bool m_bOcultarCuandoInvertido;

    private float m_fAncho;

    private float m_fAltura;

    public CZonaSelPuertas()
    {
    }

    /// <summary>
    /// Returns 0 on success. ALTURA, P1 and P2 are required and are read in that order, each only
    /// when the previous key was found. OCULTAR_INVERTIDO and DOBLE default to false. A zero width
    /// gives 1, which includes the case where both points are left at zero. For example, P1 (0,0,0)
    /// and P2 (3,4,0) give m_fAncho 5.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        int result = 0;
        End();
        BorraVars();
        if (result == 0)
        {
            CMsb cMsbAltura = pMsb.FindKey("ALTURA");
            if (cMsbAltura != null)
            {
                m_fAltura = cMsbAltura.GetFloat();
            }
            else
            {
                m_fAltura = 0f;
            }

            if (cMsbAltura == null)
            {
                result = 1;
            }
        }

        if (result == 0)
        {
            CMsb cMsbP1 = pMsb.FindKey("P1");
            if (cMsbP1 != null)
            {
                cMsbP1.GetVector3(ref m_Pos1);
            }
            else
            {
                m_Pos1 = TVector3.Zero;
            }

            if (cMsbP1 == null)
            {
                result = 1;
            }
        }

        if (result == 0)
        {
            CMsb cMsbP2 = pMsb.FindKey("P2");
            if (cMsbP2 != null)
            {
                cMsbP2.GetVector3(ref m_Pos2);
            }
            else
            {
                m_Pos2 = TVector3.Zero;
            }

            if (cMsbP2 == null)
            {
                result = 1;
            }
        }

        if (result == 0)
        {
            CMsb cMsbOcultarInvertido = pMsb.FindKey("OCULTAR_INVERTIDO");
            if (cMsbOcultarInvertido != null)
            {
                m_bOcultarCuandoInvertido = cMsbOcultarInvertido.GetBool();
            }
            else
            {
                m_bOcultarCuandoInvertido = false;
            }
        }

        if (result == 0)
        {
            CMsb cMsbDoble = pMsb.FindKey("DOBLE");
            if (cMsbDoble != null)
            {
                m_bDoble = cMsbDoble.GetBool();
            }
            else
            {
                m_bDoble = false;
            }
        }

        m_fAncho = GlobalMembers.DistVector(m_Pos1, m_Pos2);
        if (m_fAncho == 0f)
        {
            result = 1;
        }

        // CalcularRadio also sets m_PosCentro, so it runs only when the input is complete.
        if (result == 0)
        {
            result = Init(CalcularRadio());
        }

        return result;
    }

    public override void End()
    {
        if (IsOk())
        {
            base.End();
        }
    }

    /// <summary>
    /// Tests the first leaf. The second leaf is tested only when the first misses and the door is
    /// double. Both shared static polygons are ended before returning.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto,
        TVectorI2 PosMapaSel)
    {
        bool result = false;
        TVector2 pnt = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
        GetPoly2dMapa(pTrans, s_Poly_Temp1, m_Pos1, m_Ang1);
        result = s_Poly_Temp1.IsInside(pnt);
        if (!result && m_bDoble)
        {
            GetPoly2dMapa(pTrans, s_Poly_Temp2, m_Pos2, m_Ang2);
            result = s_Poly_Temp2.IsInside(pnt);
        }

        s_Poly_Temp1.End();
        s_Poly_Temp2.End();
        return result;
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
    {
        bool result = false;
        GetPoly2dMapa(pTrans, s_Poly_Temp1, m_Pos1, m_Ang1);
        result = Intersecciones.IntersecaBoxPoly(RectSeleccion, s_Poly_Temp1);
        if (!result && m_bDoble)
        {
            // The first leaf's polygon is no longer needed, so s_Poly_Temp1 is rebuilt for the
            // second leaf.
            GetPoly2dMapa(pTrans, s_Poly_Temp1, m_Pos2, m_Ang2);
            result = Intersecciones.IntersecaBoxPoly(RectSeleccion, s_Poly_Temp1);
        }

        s_Poly_Temp1.End();
        return result;
    }

    /// <summary>
    /// Only the first leaf is traced, even for a double door.
    /// </summary>
    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        return GetPoly2dMapa(pTrans, pPoly, m_Pos1, m_Ang1);
    }

    /// <summary>
    /// The corners go in the order start, far end, far end raised, start raised, so the four
    /// vertices walk round the rectangle. With angle 0, width 5 and height 2, they are _vpos plus
    /// (0,0,0), (5,0,0), (5,0,2) and (0,0,2). Always returns true.
    /// </summary>
    public bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly, TVector3 _vpos, TAngulo _ang)
    {
        TVector3[] aEsquinas = new TVector3[4];
        TVector2 pntMapa = default(TVector2);
        aEsquinas[0].x = _vpos.x;
        aEsquinas[0].y = _vpos.y;
        aEsquinas[0].z = _vpos.z;
        _ang.SinCos(out var sen, out var cs);
        aEsquinas[1].x = _vpos.x + cs * m_fAncho;
        aEsquinas[1].y = _vpos.y + sen * m_fAncho;
        aEsquinas[1].z = _vpos.z;
        aEsquinas[2].x = aEsquinas[1].x;
        aEsquinas[2].y = aEsquinas[1].y;
        aEsquinas[2].z = aEsquinas[1].z + m_fAltura;
        aEsquinas[3].x = aEsquinas[0].x;
        aEsquinas[3].y = aEsquinas[0].y;
        aEsquinas[3].z = aEsquinas[0].z + m_fAltura;
        pPoly.Init(4u);
        for (uint i = 0u; i < 4; i++)
        {
            PuntoDelanteNearPlane(pTrans, aEsquinas[i], ref pntMapa);
            pPoly.SetVertex(i, pntMapa);
        }

        return true;
    }

    public void SetDoble(bool bdoble)
    {
        m_bDoble = bdoble;
    }

    /// <summary>
    /// Setting a position does not recompute m_fAncho, m_PosCentro or the radius; those keep the
    /// values from Init or Serialise.
    /// </summary>
    public void SetPos1(TVector3 p1)
    {
        m_Pos1 = p1;
    }

    public void SetPos2(TVector3 p2)
    {
        m_Pos2 = p2;
    }

    public void SetAng1(TAngulo a1)
    {
        m_Ang1 = a1;
    }

    public void SetAng2(TAngulo a2)
    {
        m_Ang2 = a2;
    }

    /// <summary>
    /// Projects the stored centre onto the map and truncates it to integer coordinates.
    /// </summary>
    protected override TVectorI2 CalcPosMapaSel(CTransformacionMundo pTrans)
    {
        TVector2 pntMapa = default(TVector2);
        pTrans.MundoAMapa(ref pntMapa, m_PosCentro);
        return new TVectorI2((int)pntMapa.x, (int)pntMapa.y);
    }

    /// <summary>
    /// Fields follow the base data and are handled only when the base succeeded. They must keep the
    /// same order for reading and writing.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int result = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        result = base.Serialise(_pRW);
        if (IsOk() && result == 0)
        {
            m_bDoble = _pRW.savType(m_bDoble);
            m_Pos1 = _pRW.savType(m_Pos1);
            m_Pos2 = _pRW.savType(m_Pos2);
            m_PosCentro = _pRW.savType(m_PosCentro);
            m_Ang1 = _pRW.savType(m_Ang1);
            m_Ang2 = _pRW.savType(m_Ang2);
            m_bOcultarCuandoInvertido = _pRW.savType(m_bOcultarCuandoInvertido);
            m_fAncho = _pRW.savType(m_fAncho);
            m_fAltura = _pRW.savType(m_fAltura);
        }

        return result;
    }

    private void BorraVars()
    {
        m_Pos1 = TVector3.Zero;
        m_Pos2 = TVector3.Zero;
        m_PosCentro = TVector3.Zero;
        m_Ang1.SetZero();
        m_Ang2.SetZero();
        m_bDoble = false;
        m_bOcultarCuandoInvertido = false;
        m_fAltura = 0f;
        m_fAncho = 0f;
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// Builds six points. The first two are P1 and P2. The third is P1 moved by the P1-to-P2
    /// direction, turned 90 degrees in x-y and scaled to the width. The last three are those points
    /// raised by m_fAltura. The centre of their bounding box goes into m_PosCentro, and the
    /// truncated distance from that centre to P1 is the radius. With P1 (0,0,0), P2 (4,0,0) and
    /// height 2, the third point is (0,4,0), the centre is (2,2,1) and the radius is 3.
    /// </summary>
    private int CalcularRadio()
    {
        TVector3[] aVertices = new TVector3[6];
        TVector3 v = default(TVector3);
        aVertices[0] = m_Pos1;
        aVertices[1] = m_Pos2;
        GlobalMembers.SubVector(ref v, m_Pos2, m_Pos1);
        GlobalMembers.NormalizeVector(ref v);
        float x = v.x;
        v.x = 0f - v.y;
        v.y = x;
        GlobalMembers.ScaleVector(ref v, v, m_fAncho);
        GlobalMembers.AddVector(ref aVertices[2], aVertices[0], v);
        aVertices[3] = aVertices[0];
        aVertices[3].z += m_fAltura;
        aVertices[4] = aVertices[1];
        aVertices[4].z += m_fAltura;
        aVertices[5] = aVertices[2];
        aVertices[5].z += m_fAltura;
        m_PosCentro = CalcularCentro(aVertices);
        return (int)GlobalMembers.DistVector(m_PosCentro, aVertices[0]);
    }

    /// <summary>
    /// Returns the midpoint of the axis-aligned bounds of the first six entries. The bounds start
    /// at plus and minus 9999, so the result is the true midpoint only while the coordinates lie
    /// inside that range.
    /// </summary>
    private TVector3 CalcularCentro(TVector3[] _ppoly)
    {
        float minX = 9999f;
        float maxX = -9999f;
        float minY = 9999f;
        float maxY = -9999f;
        float minZ = 9999f;
        float maxZ = -9999f;
        for (uint i = 0u; i < 6; i++)
        {
            TVector3 vertice = _ppoly[i];
            if (vertice.x > maxX)
            {
                maxX = vertice.x;
            }

            if (vertice.x < minX)
            {
                minX = vertice.x;
            }

            if (vertice.y > maxY)
            {
                maxY = vertice.y;
            }

            if (vertice.y < minY)
            {
                minY = vertice.y;
            }

            if (vertice.z > maxZ)
            {
                maxZ = vertice.z;
            }

            if (vertice.z < minZ)
            {
                minZ = vertice.z;
            }
        }

        return new TVector3((maxX + minX) / 2f, (maxY + minY) / 2f, (maxZ + minZ) / 2f);
    }
}
