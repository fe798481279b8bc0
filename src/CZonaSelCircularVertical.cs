/*
 * Defines a selection zone shaped as a circle of radius m_iRadioZona around m_Pos. The circle
 * stands in the x-z plane and is turned about the z axis by m_angAnguloZona. Init reads RADIO and
 * ANGULO from a CMsb, while Init(int, TAngulo) takes them directly; both finish in the inherited
 * Init(int) with that radius. The hit tests and GetTraza share GetPoly2dMapa, which samples the
 * circle at 20 points and projects each one onto the map.
 */
using Unity.Mathematics;
using UnityEngine;

public class CZonaSelCircularVertical : CZonaSeleccion
{
    private int m_iRadioZona;

    private TAngulo m_angAnguloZona;

    private const uint NUM_PUNTOS_OCLUIBLES_POR_SECTOR_CIRCULAR_VERTICAL = 4u;

    public CZonaSelCircularVertical()
    {
    }

    /// <summary>
    /// Returns 0 on success. RADIO is read first, and ANGULO is read only when RADIO was found; a
    /// missing key sets result to 1 and leaves its value at 0.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        int result = 0;
        End();
        BorraVars();
        float gradosZona = 0f;
        if (result == 0)
        {
            CMsb cMsb = pMsb.FindKey("RADIO");
            if (cMsb != null)
            {
                m_iRadioZona = cMsb.GetInt();
            }
            else
            {
                m_iRadioZona = 0;
            }

            if (cMsb == null)
            {
                result = 1;
            }
        }

        if (result == 0)
        {
            CMsb cMsb2 = pMsb.FindKey("ANGULO");
            if (cMsb2 != null)
            {
                gradosZona = cMsb2.GetFloat();
            }
            else
            {
                gradosZona = 0f;
            }

            if (cMsb2 == null)
            {
                result = 1;
            }
        }

        // gradosZona stays 0 when ANGULO was not read, which gives a zero angle.
        m_angAnguloZona = TAngulo.MakeAnguloGrados(gradosZona);
        // The radius read above goes to the inherited Init(int), and is 0 when RADIO is absent.
        // Its return value becomes the result, and Init_PosFija runs only when that value is 0.
        result = Init(m_iRadioZona);
        if (result == 0)
        {
            result = Init_PosFija(pMsb);
        }

        return result;
    }

    public int Init(int _iRadio, TAngulo _Angulo)
    {
        End();
        BorraVars();
        m_angAnguloZona = _Angulo;
        m_iRadioZona = _iRadio;
        return Init(m_iRadioZona);
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override int GetTipoZonaSeleccion()
    {
        return 16;
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto,
        TVectorI2 PosMapaSel)
    {
        CPolygon2_Static cPolygon2_Static = new CPolygon2_Static();
        bool poly2dMapa = GetPoly2dMapa(pTrans, cPolygon2_Static);
        TVector2 pnt = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
        return poly2dMapa && cPolygon2_Static.IsInside(pnt);
    }

    /// <summary>
    /// The answer depends only on whether PosMapaSel falls inside RectSeleccion. The polygon built
    /// into the shared s_Poly_Temp1 is ended again before returning.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
    {
        GetPoly2dMapa(pTrans, s_Poly_Temp1);
        bool result = GlobalMembers.RectContains(RectSeleccion, PosMapaSel.x, PosMapaSel.y);
        s_Poly_Temp1.End();
        return result;
    }

    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        return GetPoly2dMapa(pTrans, pPoly);
    }

    public int GetRadio()
    {
        return m_iRadioZona;
    }

    public void SetRadio(int iR)
    {
        m_iRadioZona = iR;
    }

    public TAngulo GetAngulo()
    {
        return m_angAnguloZona;
    }

    public void SetAngulo(TAngulo ang)
    {
        m_angAnguloZona = ang;
    }

    protected uint GetCantPuntosOcluiblesPorSectores()
    {
        return 4u;
    }

    /// <summary>
    /// Fills four points on the circle, at 0, 90, 180 and 270 degrees. x is scaled by the cosine of
    /// the zone angle and y is kept at 0. With angle 0 and radius 10, the points are m_Pos plus
    /// about (10,0,0), (0,0,10), (-10,0,0) and (0,0,-10). pTabla needs at least four entries.
    /// </summary>
    protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
    {
        TVector3 v = default(TVector3);
        TAngulo angulo = default(TAngulo);
        m_angAnguloZona.SinCos(out var sen, out var cs);
        for (int i = 0; i < 4; i++)
        {
            angulo.SetGrados(90f * i);
            angulo.SinCos(out var sen2, out var cs2);
            v.x = cs2 * m_iRadioZona * cs;
            v.y = 0f;
            v.z = sen2 * m_iRadioZona;
            GlobalMembers.AddVector(ref v, v, m_Pos);
            pTabla[i] = v;
        }
    }

    protected float GetDespZPosSel()
    {
        return 0f;
    }

    protected float GetFactorSalvarZonasSelTrasPared()
    {
        return 0f;
    }

    private void BorraVars()
    {
        m_iRadioZona = 0;
        m_angAnguloZona = TAngulo.c_ZeroAng;
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// Builds a 20-vertex map polygon, with one vertex every 18 degrees. Each point starts as (r
    /// cos a, 0, r sin a). It is then turned about z by the zone angle, so x becomes x cos and y
    /// becomes x sin, and finally moved by m_Pos. With angle 90 and radius 10, the 0-degree point
    /// lands at about m_Pos plus (0,10,0). Always returns true.
    /// </summary>
    private bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        m_angAnguloZona.SinCos(out var sen, out var cs);
        pPoly.Init(20u);
        for (int i = 0; i < 20; i++)
        {
            TAngulo angulo = default(TAngulo);
            angulo.SetGrados(18f * i);
            angulo.SinCos(out var sen2, out var cs2);
            TVector3 vector = default(TVector3);
            vector.x = m_iRadioZona * cs2;
            vector.y = 0f;
            vector.z = m_iRadioZona * sen2;
            float x = vector.x;
            vector.x = x * cs - vector.y * sen;
            vector.y = x * sen + vector.y * cs;
            GlobalMembers.AddVector(ref vector, vector, m_Pos);
            TVector2 pntMapa = default(TVector2);
            PuntoDelanteNearPlane(pTrans, vector, ref pntMapa);
            pPoly.SetVertex((uint)i, pntMapa);
        }

        return true;
    }

    /// <summary>
    /// Clears the fields before reading so that stale values do not survive a load. Radius and
    /// angle follow the base data in the same order both ways, and are handled only when the base
    /// succeeded.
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
            m_iRadioZona = _pRW.savType(m_iRadioZona);
            m_angAnguloZona = _pRW.savType(m_angAnguloZona);
        }

        return result;
    }

    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        Debug.LogError("OUTLINE NOT IMPLEMENTED");
        base.GenerateOutline(anOutline);
    }
}
