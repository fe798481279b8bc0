/// <summary>
/// Represents a selectable prism: a local 2D polygon, rotated by an angle, placed at the zone
/// position and extruded upward by a height. Init either builds the polygon from message keys or
/// copies a given one, then passes a radius from CalcRadioEnglobaPoly3D to the integer Init.
/// GetPoly2dMapa projects one horizontal slice of the prism. GetPoly2dContorno joins the bottom and
/// top slices into one silhouette, which the point test, rectangle test and GetTraza all use. The
/// contour and GenerateOutline share the static s_Poly_Contorno_Temp1 and s_Poly_Contorno_Temp2 and
/// end both before returning.
/// </summary>
public class CZonaSelPoly3d : CZonaSeleccion
{
    
    
    private TAngulo m_Angulo;
    
    
    private float m_fAltura;
    
    
    /// <summary>
    /// Local footprint; each world point is a vertex rotated by m_Angulo and then offset by m_Pos.
    /// </summary>
    private CPolygon2 m_Poligono = new CPolygon2();
    
    
    public CZonaSelPoly3d()
    {
    }
    
    
    /// <summary>
    /// Height defaults to 50 when ALTURA is absent. A RECT key yields a rectangle centred on the
    /// origin. Otherwise the polygon comes from the message itself, and Init fails with 1 if it
    /// cannot be made convex counter-clockwise. On success, Init_PosFija runs on the same message
    /// and supplies the result.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        
        this.End();
        
        this.BorraVars();
        
        this.m_Angulo.SetZero();
        
        this.m_fAltura = pMsb.FindKeyedFloat("ALTURA", 50f);
        
        int result = 0;
        
        CMsb cMsb = pMsb.FindKey("RECT");
        
        if (cMsb != null)
        {
            float mitadAnchura = cMsb.FindKeyedFloat("ANCHURA", 0f) * 0.5f;
            
            float mitadLongitud = cMsb.FindKeyedFloat("LONGITUD", 0f) * 0.5f;
            
            // A non-positive width or length turns the rectangle into a 2 by 2 square. Otherwise
            // ANCHURA 40 and LONGITUD 100 give (-50,-20), (50,-20), (50,20), (-50,20):
            // counter-clockwise, with length along x.
            if (mitadAnchura <= 0f || mitadLongitud <= 0f)
            {
                mitadAnchura = 1f;
                
                mitadLongitud = 1f;
            }
            this.m_Poligono.Init(4u);
            
            this.m_Poligono.SetVertex(0u, new TVector2(-mitadLongitud, -mitadAnchura));
            
            this.m_Poligono.SetVertex(1u, new TVector2(mitadLongitud, -mitadAnchura));
            
            this.m_Poligono.SetVertex(2u, new TVector2(mitadLongitud, mitadAnchura));
            
            this.m_Poligono.SetVertex(3u, new TVector2(-mitadLongitud, mitadAnchura));
        }
        if (cMsb == null)
        {
            pMsb.GetPolygon2(ref this.m_Poligono);
            
            // A false result from ForceConvexoAntiHorario sets result 1, which skips the integer
            // Init.
            if (!CPolygon2.ForceConvexoAntiHorario(this.m_Poligono))
            {
                result = 1;
            }
        }
        if (result != 1)
        {
            result = this.Init(CZonaSeleccion.CalcRadioEnglobaPoly3D(this.m_Poligono, this.m_fAltura));
            
            if (result == 0)
            {
                result = this.Init_PosFija(pMsb);
            }
        }
        
        return result;
    }
    
    
    /// <summary>
    /// Copies each vertex of _pPoly into the own polygon and zeroes the angle. A null polygon
    /// returns 1 after the zone has already been ended and cleared.
    /// </summary>
    public virtual int Init(CPolygon2 _pPoly, float _fAltura)
    {
        
        int result = 1;
        
        this.End();
        
        this.BorraVars();
        
        if (_pPoly != null)
        {
            this.m_Angulo.SetZero();
            
            this.m_fAltura = _fAltura;
            
            uint nVertices = _pPoly.GetNVertices();
            
            this.m_Poligono.Init(nVertices);
            
            for (uint i = 0u; i < nVertices; i += 1u)
            {
                this.m_Poligono.SetVertex(i, _pPoly.GetVertex(i));
            }
            result = this.Init(CZonaSeleccion.CalcRadioEnglobaPoly3D(this.m_Poligono, this.m_fAltura));
        }
        
        return result;
    }
    
    
    /// <summary>
    /// The own polygon is ended along with the base, and only when IsOk is true; every Init calls
    /// End first.
    /// </summary>
    public override void End()
    {
        
        if (this.IsOk())
        {
            this.m_Poligono.End();
            
            base.End();
        }
    }
    
    
    public override int GetTipoZonaSeleccion()
    {
        
        return 3;
    }
    
    
    /// <summary>
    /// Tests against the silhouette of the bottom and top slices, so any point inside the projected
    /// prism outline counts.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
    {
        
        bool hayContorno = this.GetPoly2dContorno(pTrans, CZonaSeleccion.s_Poly_Temp1);
        
        TVector2 u = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
        
        bool result = hayContorno && CZonaSeleccion.s_Poly_Temp1.IsInside(u);
        
        CZonaSeleccion.s_Poly_Temp1.End();
        
        return result;
    }
    
    
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
    {
        
        bool result = this.GetPoly2dContorno(pTrans, CZonaSeleccion.s_Poly_Temp1) && Intersecciones.IntersecaBoxPoly(RectSeleccion, CZonaSeleccion.s_Poly_Temp1);
        
        CZonaSeleccion.s_Poly_Temp1.End();
        
        return result;
    }
    
    
    public CPolygon2 GetPoligono()
    {
        return this.m_Poligono;
    }
    
    
    public TAngulo GetAng()
    {
        return this.m_Angulo;
    }
    
    
    public float GetAltura()
    {
        return this.m_fAltura;
    }
    
    
    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        return this.GetPoly2dContorno(pTrans, pPoly);
    }
    
    
    public override void SetAng(TAngulo ang)
    {
        this.m_Angulo = ang;
    }
    
    
    /// <summary>
    /// Projects the polygon at fAlturaZ above m_Pos. Each local vertex is rotated by the standard
    /// 2D rotation and translated, so vertex (10,0) at 90 degrees lands at m_Pos plus (0,10). pPoly
    /// gets one vertex per polygon vertex in the same order; it always returns true.
    /// </summary>
    public bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly, float fAlturaZ)
    {
        int nVertices = (int)this.m_Poligono.GetNVertices();
        
        pPoly.Init((uint)nVertices);
        
        float seno;
        
        float coseno;
        
        this.m_Angulo.SinCos(out seno, out coseno);
        
        for (int i = 0; i < nVertices; i++)
        {
            TVector2 vertex = this.m_Poligono.GetVertex((uint)i);
            
            TVector3 tVector = default(TVector3);
            tVector.x = vertex.x * coseno - vertex.y * seno + this.m_Pos.x;
            
            tVector.y = vertex.x * seno + vertex.y * coseno + this.m_Pos.y;
            
            tVector.z = this.m_Pos.z + fAlturaZ;
            
            TVector2 u = default(TVector2);
            this.PuntoDelanteNearPlane(pTrans, tVector, ref u);
            
            pPoly.SetVertex((uint)i, u);
        }
        
        return true;
    }
    
    
    /// <summary>
    /// Builds a silhouette from the projected bottom and top slices. The leftmost and rightmost
    /// bottom vertices split the ring into two chains, and the output is the bottom chain from left
    /// to right followed by the top chain from right back to left. Both slices come from the same
    /// polygon, so one index names the same corner in each.
    /// </summary>
    public bool GetPoly2dContorno(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        
        bool result = false;
        
        if (this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Contorno_Temp1, 0f) && this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Contorno_Temp2, this.m_fAltura))
        {
            result = true;
            
            int nVertices = (int)CZonaSeleccion.s_Poly_Contorno_Temp1.GetNVertices();
            
            // With no vertices the result is still true and pPoly is not initialised here.
            if (nVertices != 0)
            {
                TVector2 masDerecho = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex(0u);
                
                TVector2 masIzquierdo = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex(0u);
                
                int indiceDerecho = 0;
                
                int indiceIzquierdo = 0;
                
                // Rightmost means largest map x and leftmost smallest x; on equal x both prefer
                // the larger y. Only the bottom slice decides the two indices.
                for (int i = 1; i < nVertices; i++)
                {
                    TVector2 candidato = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex((uint)i);
                    
                    if ((candidato.x == masDerecho.x && candidato.y > masDerecho.y) || candidato.x > masDerecho.x)
                    {
                        masDerecho = candidato;
                        
                        indiceDerecho = i;
                    }
                    
                    if ((candidato.x == masIzquierdo.x && candidato.y > masIzquierdo.y) || candidato.x < masIzquierdo.x)
                    {
                        masIzquierdo = candidato;
                        
                        indiceIzquierdo = i;
                    }
                }
                // Each term counts one chain, both ends included, wrapping past the last index
                // when needed. A square with left index 0 and right index 2 gives 3 for the top
                // chain 2,3,0 and 3 for the bottom chain 0,1,2, so six points; when the indices
                // coincide, each chain holds nVertices plus 1.
                int nPuntos = 0;
                
                if (indiceDerecho < indiceIzquierdo)
                {
                    nPuntos += indiceIzquierdo - indiceDerecho + 1;
                }
                else
                {
                    nPuntos += nVertices - indiceDerecho + indiceIzquierdo + 1;
                }
                if (indiceIzquierdo < indiceDerecho)
                {
                    nPuntos += indiceDerecho - indiceIzquierdo + 1;
                }
                else
                {
                    nPuntos += nVertices - indiceIzquierdo + (indiceDerecho + 1);
                }
                pPoly.Init((uint)nPuntos);
                
                int indicePunto = 0;
                
                // Bottom chain, walked forward from the leftmost index to the rightmost, wrapping
                // through index 0 when the left index is the larger.
                if (indiceIzquierdo < indiceDerecho)
                {
                    for (int j = indiceIzquierdo; j <= indiceDerecho; j++)
                    {
                        TVector2 vertice = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex((uint)j);
                        
                        pPoly.SetVertex((uint)(indicePunto++), vertice);
                    }
                }
                else
                {
                    for (int k = indiceIzquierdo; k < nVertices; k++)
                    {
                        TVector2 vertice = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex((uint)k);
                        
                        pPoly.SetVertex((uint)(indicePunto++), vertice);
                    }
                    for (int l = 0; l <= indiceDerecho; l++)
                    {
                        TVector2 vertice = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex((uint)l);
                        
                        pPoly.SetVertex((uint)(indicePunto++), vertice);
                    }
                }
                // Top chain, walked forward from the rightmost index round to the leftmost, so the
                // joined points close the loop.
                if (indiceDerecho < indiceIzquierdo)
                {
                    for (int m = indiceDerecho; m <= indiceIzquierdo; m++)
                    {
                        TVector2 vertice = CZonaSeleccion.s_Poly_Contorno_Temp2.GetVertex((uint)m);
                        
                        pPoly.SetVertex((uint)(indicePunto++), vertice);
                    }
                }
                else
                {
                    for (int n = indiceDerecho; n < nVertices; n++)
                    {
                        TVector2 vertice = CZonaSeleccion.s_Poly_Contorno_Temp2.GetVertex((uint)n);
                        
                        pPoly.SetVertex((uint)(indicePunto++), vertice);
                    }
                    for (int j = 0; j <= indiceIzquierdo; j++)
                    {
                        TVector2 vertice = CZonaSeleccion.s_Poly_Contorno_Temp2.GetVertex((uint)j);
                        
                        pPoly.SetVertex((uint)(indicePunto++), vertice);
                    }
                }
            }
        }
        // Both contour temps are ended on every path, including the empty case.
        CZonaSeleccion.s_Poly_Contorno_Temp1.End();
        
        CZonaSeleccion.s_Poly_Contorno_Temp2.End();
        
        return result;
    }
    
    
    /// <summary>
    /// Bottom vertices, top vertices and one centre point: a square gives 9.
    /// </summary>
    protected uint GetCantPuntosOcluiblesPorSectores()
    {
        return this.m_Poligono.GetNVertices() * 2u + 1u;
    }
    
    
    /// <summary>
    /// Writes the bottom points to 0..n-1, the matching top points to n..2n-1, and the top-face
    /// centre (m_Pos raised by the height) to 2n. pTabla needs 2n+1 slots, and pTrans is not used.
    /// </summary>
    protected void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
    {
        int nVertices = (int)this.m_Poligono.GetNVertices();
        
        float seno;
        
        float coseno;
        
        TVector3 tVector = default(TVector3);
        
        TVector2 vertex = default(TVector2);
        
        this.m_Angulo.SinCos(out seno, out coseno);
        
        for (int i = 0; i < nVertices; i++)
        {
            vertex = this.m_Poligono.GetVertex((uint)i);
            
            tVector.x = vertex.x * coseno - vertex.y * seno + this.m_Pos.x;
            
            tVector.y = vertex.x * seno + vertex.y * coseno + this.m_Pos.y;
            
            tVector.z = this.m_Pos.z;
            
            pTabla[i] = tVector;
            
            pTabla[i + nVertices] = new TVector3(tVector.x, tVector.y, tVector.z + this.m_fAltura);
        }
        pTabla[2 * nVertices].x = this.m_Pos.x;
        
        pTabla[2 * nVertices].y = this.m_Pos.y;
        
        pTabla[2 * nVertices].z = this.m_Pos.z + this.m_fAltura;
    }
    
    
    /// <summary>
    /// Unlike the other zone classes here, the base result is returned, and the own fields are
    /// handled only when it is 0; the order is angle, height, then polygon.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        
        int result = 0;
        
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        result = base.Serialise(_pRW);
        
        if (this.IsOk() && result == 0)
        {
            this.m_Angulo = _pRW.savType(this.m_Angulo);
            
            this.m_fAltura = _pRW.savType(this.m_fAltura);
            
            this.m_Poligono.Serialise(_pRW);
        }
        return result;
    }
    
    
    /// <summary>
    /// Only the height is cleared here; the angle is zeroed separately inside Init.
    /// </summary>
    private void BorraVars()
    {
        this.m_fAltura = 0f;
    }
    
    
    private void LiberaVars()
    {
    }
    
    
    /// <summary>
    /// Takes the projection from the currently selected world viewer and picks the left and right
    /// indices from the projected bottom slice, as GetPoly2dContorno does. The points, however,
    /// come from the local polygon rotated by m_Angulo without m_Pos: the bottom chain at z 0, then
    /// the top chain at the height, in Unity's y-up order, scaled by worldScale times outlineScale.
    /// </summary>
    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        CTransformacionMundo transformacionMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetTransformacionMundo();

        if (this.GetPoly2dMapa(transformacionMundo, CZonaSeleccion.s_Poly_Contorno_Temp1, 0f) && this.GetPoly2dMapa(transformacionMundo, CZonaSeleccion.s_Poly_Contorno_Temp2, this.m_fAltura))
        {
            int nVertices = (int)CZonaSeleccion.s_Poly_Contorno_Temp1.GetNVertices();
            // With no vertices anOutline is never initialised, though the temps are still ended
            // below.
            if (nVertices != 0)
            {
                TVector2 masDerecho = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex(0u);
                TVector2 masIzquierdo = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex(0u);
                int indiceDerecho = 0;
                int indiceIzquierdo = 0;
                for (int i = 1; i < nVertices; i++)
                {
                    TVector2 candidato = CZonaSeleccion.s_Poly_Contorno_Temp1.GetVertex((uint)i);
                    if ((candidato.x == masDerecho.x && candidato.y > masDerecho.y) || candidato.x > masDerecho.x)
                    {
                        masDerecho = candidato;
                        indiceDerecho = i;
                    }
                    if ((candidato.x == masIzquierdo.x && candidato.y > masIzquierdo.y) || candidato.x < masIzquierdo.x)
                    {
                        masIzquierdo = candidato;
                        indiceIzquierdo = i;
                    }
                }
                int nPuntos = 0;
                if (indiceDerecho < indiceIzquierdo)
                {
                    nPuntos += indiceIzquierdo - indiceDerecho + 1;
                }
                else
                {
                    nPuntos += nVertices - indiceDerecho + indiceIzquierdo + 1;
                }
                if (indiceIzquierdo < indiceDerecho)
                {
                    nPuntos += indiceDerecho - indiceIzquierdo + 1;
                }
                else
                {
                    nPuntos += nVertices - indiceIzquierdo + (indiceDerecho + 1);
                }
                UnityEngine.Vector3[] puntos = new UnityEngine.Vector3[nPuntos];
                int indicePunto = 0;
                float seno;
                float coseno;
                this.m_Angulo.SinCos(out seno, out coseno);
                TVector2 vertice;
                TVector3 tVector = default(TVector3);
                float worldScale = OriginalGame.Instance().m_worldScale;
                float outlineScale = OriginalGame.Instance().m_outlineScale;
                if (indiceIzquierdo < indiceDerecho)
                {
                    for (int j = indiceIzquierdo; j <= indiceDerecho; j++)
                    {
                        vertice = this.m_Poligono.GetVertex((uint)j);
                        tVector.x = vertice.x * coseno - vertice.y * seno;
                        tVector.y = vertice.x * seno + vertice.y * coseno;
                        tVector.z = 0f;
                        puntos[indicePunto].Set(tVector.x, tVector.z, tVector.y);
                        puntos[indicePunto] *= worldScale * outlineScale;
                        indicePunto++;
                    }
                }
                else
                {
                    for (int k = indiceIzquierdo; k < nVertices; k++)
                    {
                        vertice = this.m_Poligono.GetVertex((uint)k);
                        tVector.x = vertice.x * coseno - vertice.y * seno;
                        tVector.y = vertice.x * seno + vertice.y * coseno;
                        tVector.z = 0f;
                        puntos[indicePunto].Set(tVector.x, tVector.z, tVector.y);
                        puntos[indicePunto] *= worldScale * outlineScale;
                        indicePunto++;
                    }
                    for (int l = 0; l <= indiceDerecho; l++)
                    {
                        vertice = this.m_Poligono.GetVertex((uint)l);
                        tVector.x = vertice.x * coseno - vertice.y * seno;
                        tVector.y = vertice.x * seno + vertice.y * coseno;
                        tVector.z = 0f;
                        puntos[indicePunto].Set(tVector.x, tVector.z, tVector.y);
                        puntos[indicePunto] *= worldScale * outlineScale;
                        indicePunto++;
                    }
                }
                if (indiceDerecho < indiceIzquierdo)
                {
                    for (int m = indiceDerecho; m <= indiceIzquierdo; m++)
                    {
                        vertice = this.m_Poligono.GetVertex((uint)m);
                        tVector.x = vertice.x * coseno - vertice.y * seno;
                        tVector.y = vertice.x * seno + vertice.y * coseno;
                        tVector.z = this.m_fAltura;
                        puntos[indicePunto].Set(tVector.x, tVector.z, tVector.y);
                        puntos[indicePunto] *= worldScale * outlineScale;
                        indicePunto++;
                    }
                }
                else
                {
                    for (int n = indiceDerecho; n < nVertices; n++)
                    {
                        vertice = this.m_Poligono.GetVertex((uint)n);
                        tVector.x = vertice.x * coseno - vertice.y * seno;
                        tVector.y = vertice.x * seno + vertice.y * coseno;
                        tVector.z = this.m_fAltura;
                        puntos[indicePunto].Set(tVector.x, tVector.z, tVector.y);
                        puntos[indicePunto] *= worldScale * outlineScale;
                        indicePunto++;
                    }
                    for (int j = 0; j <= indiceIzquierdo; j++)
                    {
                        vertice = this.m_Poligono.GetVertex((uint)j);
                        tVector.x = vertice.x * coseno - vertice.y * seno;
                        tVector.y = vertice.x * seno + vertice.y * coseno;
                        tVector.z = this.m_fAltura;
                        puntos[indicePunto].Set(tVector.x, tVector.z, tVector.y);
                        puntos[indicePunto] *= worldScale * outlineScale;
                        indicePunto++;
                    }
                }
                // The anchor is m_Pos in the same swapped axis order, scaled by worldScale only.
                UnityEngine.Vector3 btmCenterPos = new UnityEngine.Vector3(this.m_Pos.x, this.m_Pos.z, this.m_Pos.y) * worldScale;
                anOutline.Init(btmCenterPos, puntos, 0.75f);
            }
        }
        CZonaSeleccion.s_Poly_Contorno_Temp1.End();
        CZonaSeleccion.s_Poly_Contorno_Temp2.End();
    }
}
