/*
 * Models a selectable upright cylinder, with radius m_fRadio and height m_fAltura standing on
 * m_Pos, and turns it into screen-space shapes for hit tests and tracing. Both Init overloads
 * store the size and give the base the cylinder's half-diagonal from CalcRadioContiene as its
 * whole-number radius. SetRadio and SetAltura refresh that radius later. The hit tests and
 * GetTraza share GetPoligono2D. It builds a four-corner quad from the two points a radius away
 * along the camera turn direction, with both ends padded by the radius times the inclination sine.
 * GetRect uses the same corners for a pixel rectangle, and GetTrazaSilueta instead samples ten
 * points per ring and stitches the bottom and top rings into one silhouette.
 */
using Unity.Mathematics;

public class CZonaSelCilindro : CZonaSeleccion
{
    #region Variables

    /// <summary>
    /// Zeroed by both Init overloads, replaced by SetAng and read or written by Serialise.
    /// </summary>
    private TAngulo m_Angulo;
    private float m_fRadio;
    private float m_fAltura;

    #endregion

    #region MiembroPublico

    public CZonaSelCilindro()
    {

    }

    public override int Init(CMsb pMsb)
    {
        End();

        BorraVars();

        m_Angulo.SetZero();

        m_fRadio = pMsb.FindKeyedFloat("RADIO", 10);

        m_fAltura = pMsb.FindKeyedFloat("ALTURA", 50.0f);

        // With RADIO 10 and ALTURA 50 this is sqrt(100 + 625) ≈ 26.93, and the cast hands 26 to
        // the base Init: the fraction is dropped, not rounded.
        float fRadioContiene = CalcRadioContiene();

        Init((int)fRadioContiene);

        // The base Init result is not checked; the method returns whatever Init_PosFija returns.
        return (Init_PosFija(pMsb));
    }

    /// <summary>
    /// Same setup as the CMsb overload but with caller-given sizes and no Init_PosFija step, so the
    /// result is that of the base Init.
    /// </summary>
    public virtual int Init(float fRadio, float fAltura)
    {
        End();

        BorraVars();

        m_Angulo.SetZero();

        m_fRadio = fRadio;

        m_fAltura = fAltura;

        float fRadioContiene = CalcRadioContiene();


        return (Init((int) fRadioContiene));
    }

    /// <summary>
    /// The base End runs only while IsOk holds; both Init overloads call End first so any earlier
    /// setup is torn down before the new one.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            base.End();
        }
    }

    public override int GetTipoZonaSeleccion()
    {
        return (7);
    }

    /// <summary>
    /// Projects the cylinder to the quad of GetPoligono2D and tests the map point against it;
    /// PosMapaSel plays no part.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
    {
        TVector2 PosMapaPunto = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);

        CPolygon2_Static poly = new CPolygon2_Static();

        GetPoligono2D(pTrans, poly);

        return (poly.IsInside(PosMapaPunto));
    }

    /// <summary>
    /// Same quad, tested for overlap with the selection rectangle; GetPoligono2D returns true in
    /// every case, so the quad is always tested.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
    {
        CPolygon2_Static poly = new CPolygon2_Static();

        if (GetPoligono2D(pTrans, poly))
            return (poly.IntersecaRect(RectSeleccion));

        return (false);
    }

    /// <summary>
    /// Looks for a corner of the cylinder's screen rectangle that lies both inside pPoly and inside
    /// RectSeleccion. After the overlap test the corners are tried in the order (x, y), (x+w, y),
    /// (x, y+h), (x+w, y+h), returning true at the first match; no match, or rectangles that don't
    /// meet, give false.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel, CPolygon2 pPoly)
    {
        TRect r_sel = GetRect(pTrans);

        if (GlobalMembers.Intersect(r_sel, RectSeleccion))
        {
            TVector2 vPuntoMapa = new TVector2(r_sel.x, r_sel.y);

            if (pPoly.IsInside(vPuntoMapa))
            {
                if (GlobalMembers.RectContains(RectSeleccion, r_sel.x, r_sel.y))
                    return (true);
            }

            vPuntoMapa.x = r_sel.x + r_sel.w;
            vPuntoMapa.y = r_sel.y;

            if (pPoly.IsInside(vPuntoMapa))
            {
                if (GlobalMembers.RectContains(RectSeleccion, r_sel.x + r_sel.w, r_sel.y))
                    return (true);
            }

            vPuntoMapa.x = r_sel.x;
            vPuntoMapa.y = r_sel.y + r_sel.h;

            if (pPoly.IsInside(vPuntoMapa))
            {
                if (GlobalMembers.RectContains(RectSeleccion, r_sel.x, r_sel.y + r_sel.h))
                    return (true);
            }

            // y still holds r_sel.y + r_sel.h from the previous corner, so only x changes for the
            // last one.
            vPuntoMapa.x = r_sel.x + r_sel.w;

            if (pPoly.IsInside(vPuntoMapa))
            {
                if (GlobalMembers.RectContains(RectSeleccion, r_sel.x + r_sel.w, r_sel.y + r_sel.h))
                    return (true);
            }
        }

        return (false);
    }

    public float GetRadio()
    {
        return (m_fRadio);
    }

    public float GetAltura()
    {
        return (m_fAltura);
    }

    public TAngulo GetAng()
    {
        return (m_Angulo);
    }

    /// <summary>
    /// Builds the same four world corners as GetPoligono2D but projects them with MundoAMapa, then
    /// spans a whole-pixel rectangle from vertex 2 to vertex 0. The near corner is floored and the
    /// far one ceiled: vertex 2 at (3.6, 7.2) and vertex 0 at (20.1, 40.5) give x=3, y=7,
    /// w=21-3=18, h=41-7=34.
    /// </summary>
    public TRect GetRect(CTransformacionMundo pTrans)
    {
        TRect r_sel;

        r_sel = default(TRect);
        TVector2[] r_vertex = new TVector2[4];

        TVector3[] v3_vertex = new TVector3[4];

        // Pads the bottom down and the top up by the radius times the inclination sine, the same
        // padding GetPoligono2D, GetTrazaSilueta and RellenaListaPuntosOcluiblesPorSectores apply.
        float fRadioIncMenos = m_fRadio * pTrans.GetSinInclinacion();

        v3_vertex[0].x = m_Pos.x + pTrans.GetCosGiro() * m_fRadio;
        v3_vertex[0].y = m_Pos.y + pTrans.GetSinGiro() * m_fRadio;
        v3_vertex[0].z = m_Pos.z - fRadioIncMenos;

        v3_vertex[1].x = m_Pos.x + -pTrans.GetCosGiro() * m_fRadio;
        v3_vertex[1].y = m_Pos.y + -pTrans.GetSinGiro() * m_fRadio;
        v3_vertex[1].z = m_Pos.z - fRadioIncMenos;

        v3_vertex[2].x = m_Pos.x + -pTrans.GetCosGiro() * m_fRadio;
        v3_vertex[2].y = m_Pos.y + -pTrans.GetSinGiro() * m_fRadio;
        v3_vertex[2].z = m_Pos.z + fRadioIncMenos + m_fAltura;

        v3_vertex[3].x = m_Pos.x + pTrans.GetCosGiro() * m_fRadio;
        v3_vertex[3].y = m_Pos.y + pTrans.GetSinGiro() * m_fRadio;
        v3_vertex[3].z = m_Pos.z + fRadioIncMenos + m_fAltura;

        for (byte i = 0; i < 4; i++)
        {
            pTrans.MundoAMapa(ref r_vertex[i], v3_vertex[i]);
        }

        //Creamos el rectangulo a partir de los 4 puntos en la pantalla
        r_sel.x = (int)math.floor(r_vertex[2].x);
        r_sel.y = (int)math.floor(r_vertex[2].y);
        r_sel.w = (int)math.ceil(r_vertex[0].x) - r_sel.x;
        r_sel.h = (int)math.ceil(r_vertex[0].y) - r_sel.y;

        return (r_sel);
    }

    /// <summary>
    /// Samples ten points 36 degrees apart on the bottom ring into s_Poly_Contorno_Temp1 and on the
    /// top ring into s_Poly_Contorno_Temp2, projected with MundoAMapa. It then finds the
    /// bottom-ring vertices with the smallest and largest screen x. pPoly gets the bottom ring
    /// walked by rising index from the min vertex to the max vertex, followed by the top ring
    /// walked from the max index on to the min index, each run wrapping past index 9.
    /// </summary>
    public override void GetTrazaSilueta(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {

        float fRadioIncMenos = m_fRadio * pTrans.GetSinInclinacion();

        // The two static polygons are scratch space: sized here and released with End before
        // returning, so nothing is kept in them between calls.
        s_Poly_Contorno_Temp1.Init(10);
        s_Poly_Contorno_Temp2.Init(10);

        for (int i = 0; i < 10; i++)
        {

            TAngulo Ang = TAngulo.MakeAnguloGrados(36.0f * i);

            float Sin;
            float Cos;
            TVector2 MapaPos_min;
            MapaPos_min = default(TVector2);
            TVector2 MapaPos_max;
            MapaPos_max = default(TVector2);
            TVector3 MundoPos_min;
            MundoPos_min = default(TVector3);
            TVector3 MundoPos_max;
            MundoPos_max = default(TVector3);

            Ang.SinCos(out Sin, out Cos);


            MundoPos_min = new TVector3(m_Pos.x + Cos * GetRadio(), m_Pos.y + Sin * GetRadio(), m_Pos.z - fRadioIncMenos);
            MundoPos_max = new TVector3(m_Pos.x + Cos * GetRadio(), m_Pos.y + Sin * GetRadio(), m_Pos.z + fRadioIncMenos + m_fAltura);

            pTrans.MundoAMapa(ref MapaPos_min, MundoPos_min);
            pTrans.MundoAMapa(ref MapaPos_max, MundoPos_max);

            //Guardar las alturas en el poligono
            s_Poly_Contorno_Temp1.SetVertex((uint)i, MapaPos_min);
            s_Poly_Contorno_Temp2.SetVertex((uint)i, MapaPos_max);


        }

        int iCant = (int)s_Poly_Contorno_Temp1.GetNVertices();
        if (iCant != 0)
        {
            TVector2 vMaxX = s_Poly_Contorno_Temp1.GetVertex(0);
            TVector2 vMinX = s_Poly_Contorno_Temp1.GetVertex(0);

            int iAux_MaxX = 0;
            int iAux_MinX = 0;

            for (int i = 1; i < iCant; i++)
            {
                TVector2 vAux = s_Poly_Contorno_Temp1.GetVertex((uint)i);

                // Ties on x keep the vertex with the larger y, for the maximum and the minimum
                // alike.
                if ((vAux.x == vMaxX.x ? vAux.y > vMaxX.y : vAux.x > vMaxX.x))
                {
                    vMaxX = vAux;
                    iAux_MaxX = i;
                }

                if ((vAux.x == vMinX.x ? vAux.y > vMinX.y : vAux.x < vMinX.x))
                {
                    vMinX = vAux;
                    iAux_MinX = i;
                }
            }

            // Each run counts both of its end vertices. With ten vertices, min at 7 and max at 2,
            // the bottom run is 10-7+2+1=6 (7,8,9,0,1,2) and the top run 7-2+1=6 (2..7), so pPoly
            // is sized for 12.
            int iNewCant = 0;

            if (iAux_MinX < iAux_MaxX)
                iNewCant += (iAux_MaxX - iAux_MinX + 1);
            else
                iNewCant += (iCant - iAux_MinX + (iAux_MaxX + 1));

            if (iAux_MaxX < iAux_MinX)
                iNewCant += (iAux_MinX - iAux_MaxX + 1);
            else
                iNewCant += (iCant - iAux_MaxX + (iAux_MinX + 1));

            int iPuntuador = 0;

            pPoly.Init((uint)iNewCant);

            //Copiar el primer tramo
            if (iAux_MinX < iAux_MaxX)
            {
                for (int i = iAux_MinX; i <= iAux_MaxX; i++)
                {
                    TVector2 vAux = s_Poly_Contorno_Temp1.GetVertex((uint)i);

                    pPoly.SetVertex((uint)iPuntuador++, vAux);
                }
            }
            else
            {
                // Wrapped case: from the min index to the end of the ring, then from index 0 up to
                // and including the max index.
                for (int i = iAux_MinX; i < iCant; i++)
                {
                    TVector2 vAux = s_Poly_Contorno_Temp1.GetVertex((uint)i);

                    pPoly.SetVertex((uint)iPuntuador++, vAux);
                }
                for (int i = 0; i <= iAux_MaxX; i++)
                {
                    TVector2 vAux = s_Poly_Contorno_Temp1.GetVertex((uint)i);

                    pPoly.SetVertex((uint)iPuntuador++, vAux);
                }
            }


            // The second run reads the top ring by the same wrap rule, from max back round to min,
            // so the outline returns above where the first run began.
            if (iAux_MaxX < iAux_MinX)
            {
                for (int i = iAux_MaxX; i <= iAux_MinX; i++)
                {
                    TVector2 vAux = s_Poly_Contorno_Temp2.GetVertex((uint)i);

                    pPoly.SetVertex((uint)iPuntuador++, vAux);
                }
            }

            else
            {
                for (int i = iAux_MaxX; i < iCant; i++)
                {
                    TVector2 vAux = s_Poly_Contorno_Temp2.GetVertex((uint)i);

                    pPoly.SetVertex((uint)iPuntuador++, vAux);
                }
                for (int i = 0; i <= iAux_MinX; i++)
                {
                    TVector2 vAux = s_Poly_Contorno_Temp2.GetVertex((uint)i);

                    pPoly.SetVertex((uint)iPuntuador++, vAux);
                }
            }
        }
        // Released whether or not any vertices were copied.
        s_Poly_Contorno_Temp1.End();
        s_Poly_Contorno_Temp2.End();
    }

    /// <summary>
    /// The trace is the four-corner quad, not the ten-point silhouette of GetTrazaSilueta.
    /// </summary>
    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        return (GetPoligono2D(pTrans, pPoly));
    }


    public override void SetAng(TAngulo ang)
    {
        m_Angulo = ang;
    }

    /// <summary>
    /// Only the bounding radius in m_iRadio is refreshed, truncated as in Init; the zone is not
    /// re-initialised.
    /// </summary>
    public virtual void SetAltura(float fAltura)
    {
        m_fAltura = fAltura;

        m_iRadio = (int)CalcRadioContiene();
    }

    public void SetRadio(float fRadio)
    {
        m_fRadio = fRadio;

        m_iRadio = (int)CalcRadioContiene();
    }

    #endregion

    #region Miembro Protegido

    /// <summary>
    /// Matches the six entries RellenaListaPuntosOcluiblesPorSectores writes, so pTabla needs at
    /// least this many slots.
    /// </summary>
    protected uint GetCantPuntosOcluiblesPorSectores() { return (6); }

    /// <summary>
    /// Writes three points on the top ring (entries 0 to 2) and three on the bottom ring (entries 3
    /// to 5). The top run starts at the camera turn angle, the bottom run at the opposite
    /// direction, and each step adds TAngulo.c_90_Ang.
    /// </summary>
    protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
    {
        float Sin;
        float Cos;
        TAngulo ang;
        ang = default(TAngulo);
        
        float RadioIncMenos = m_fRadio * pTrans.GetSinInclinacion();

        ang.SetAtan2(pTrans.GetSinGiro(), pTrans.GetCosGiro());

        //Ponemos 3 puntos por cara como montamos el array de puntos para que cuando venga esa función en el poliedro y el 
        //cono lo rellene, lo haga de forma correcta, de esta forma será más modular el tema
        for (int i = 0; i < 3; i++)
        {
            ang.SinCos(out Sin, out Cos);

            pTabla[i].x = m_Pos.x + m_fRadio * Cos;
            pTabla[i].y = m_Pos.y + m_fRadio * Sin;
            pTabla[i].z = m_Pos.z + RadioIncMenos + m_fAltura;

            ang.SetSuma(ang, TAngulo.c_90_Ang);
        }

        ang.SetAtan2(-pTrans.GetSinGiro(), -pTrans.GetCosGiro());

        for (int i = 3; i < 6; i++)
        {
            ang.SinCos(out Sin, out Cos);

            pTabla[i].x = m_Pos.x + m_fRadio * Cos;
            pTabla[i].y = m_Pos.y + m_fRadio * Sin;
            pTabla[i].z = m_Pos.z - RadioIncMenos;

            ang.SetSuma(ang, TAngulo.c_90_Ang);
        }
    }

    protected float GetFactorSalvarZonasSelTrasPared() { return (0.0f); }

    /// <summary>
    /// Corners are ordered bottom at +radius, bottom at -radius, top at -radius, top at +radius, so
    /// consecutive vertices follow the quad's edges instead of crossing it. Each one goes through
    /// PuntoDelanteNearPlane rather than MundoAMapa; the result is true in every case.
    /// </summary>
    protected bool GetPoligono2D(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        TVector3[] v3_vertex = new TVector3[4];

        TVector2 pPoint;
        pPoint = default(TVector2);

        float fRadioIncMenos = m_fRadio * pTrans.GetSinInclinacion();
        float CosRadio = pTrans.GetCosGiro() * m_fRadio;
        float SinRadio = pTrans.GetSinGiro() * m_fRadio;

        v3_vertex[0].x = v3_vertex[3].x = m_Pos.x + CosRadio;
        v3_vertex[0].y = v3_vertex[3].y = m_Pos.y + SinRadio;
        v3_vertex[0].z = v3_vertex[1].z = m_Pos.z - fRadioIncMenos;

        v3_vertex[1].x = v3_vertex[2].x = m_Pos.x - CosRadio;
        v3_vertex[1].y = v3_vertex[2].y = m_Pos.y - SinRadio;
        v3_vertex[2].z = v3_vertex[3].z = m_Pos.z + m_fAltura + fRadioIncMenos;

        pPoly.Init(4);

        for (uint i = 0; i < 4; i++)
        {
            PuntoDelanteNearPlane(pTrans, v3_vertex[i], ref pPoint);

            pPoly.SetVertex(i, pPoint);
        }

        return (true);
    }

    #endregion

    #region Privada e Interna

    private void BorraVars() { }

    private void LiberaVars() { }

    /// <summary>
    /// Half the height puts the selection point at the cylinder's middle, the same centre
    /// CalcRadioContiene measures from.
    /// </summary>
    protected override float GetDespZPosSel() { return (m_fAltura * 0.5f); }

    /// <summary>
    /// Distance from the cylinder's middle to a rim point at either end, so a sphere of this radius
    /// encloses the whole cylinder.
    /// </summary>
    private float CalcRadioContiene()
    {
        float Mitad = (m_fAltura * 0.5f);

        return ((float)math.sqrt(m_fRadio * m_fRadio + Mitad * Mitad));
    }

    /// <summary>
    /// Shifts each 2D vertex of Poligono by Pos, lifts it to Pos.z + fAlturaZ and projects it with
    /// PuntoDelanteNearPlane into pPoly, which is sized to the same vertex count; returns true in
    /// every case.
    /// </summary>
    private bool GetPoly2dMapa(CPolygon2_Static Poligono, TVector3 Pos, CTransformacionMundo pTrans, CPolygon2_Static pPoly, float fAlturaZ)
    {
        int iCant = (int)Poligono.GetNVertices();

        TVector2 pPoint;
        pPoint = default(TVector2);

        pPoly.Init((uint)iCant);
        
        for (int i = 0; i < iCant; i++)
        {
            TVector2 vertex = Poligono.GetVertex((uint) i);
            TVector3 v3Vertex;
            v3Vertex = default(TVector3);
            v3Vertex.x = Pos.x + vertex.x;
            v3Vertex.y = Pos.y + vertex.y;
            v3Vertex.z = Pos.z + fAlturaZ;

            PuntoDelanteNearPlane(pTrans, v3Vertex, ref pPoint);
            pPoly.SetVertex((uint) i, pPoint);
        }

        return (true);
    }
    #endregion

    #region Miembros Públicos Nuevos

    /// <summary>
    /// Own fields follow the base data in a fixed order (angle, radius, height), and loading relies
    /// on the same order as saving; they are handled only while IsOk holds.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_Angulo = _pRW.savType(m_Angulo);

            m_fRadio = _pRW.savType(m_fRadio);
            m_fAltura = _pRW.savType(m_fAltura);
        }

        return (0);
    }

    //Virtual, se rellena en las derivadas
    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        // Builds a six-point profile in the local XY plane with z = 0: a point a radius below the
        // base, the base corners at ±radius, the top corners at the height, and a point a radius
        // above the top. Sizes use both the world and the outline scale, while the position uses
        // only the world scale.
        float fScale = OriginalGame.Instance().m_worldScale;
        float fOutlineScale = OriginalGame.Instance().m_outlineScale;
        //Generamos un cilindro minimo interior
        UnityEngine.Vector3[] vertexPos = new UnityEngine.Vector3[6];
        float fRadio = m_fRadio * fScale * fOutlineScale;          // Radio
        float fAltura = m_fAltura * fScale * fOutlineScale;        // Altura

        // Set changes the array element in place, since an element of a Vector3 array is a
        // variable and not a copy.
        vertexPos[0].Set(fRadio, 0.0f, 0.0f);
        vertexPos[1].Set(0.0f, -fRadio, 0.0f);

        vertexPos[2].Set(-fRadio, 0.0f, 0.0f);
        vertexPos[3].Set(-fRadio, fAltura, 0.0f);

        vertexPos[4].Set(0.0f, fAltura + fRadio, 0.0f);
        vertexPos[5].Set(fRadio, fAltura, 0.0f);
        

        // m_Pos is passed as (x, z, y), so the zone's z becomes Unity's vertical axis.
        UnityEngine.Vector3 v3Position = new UnityEngine.Vector3(m_Pos.x, m_Pos.z, m_Pos.y) * fScale;    // Posición
        anOutline.Init(v3Position, vertexPos, 2.0f);
    }
    #endregion
}
