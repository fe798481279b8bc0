using UnityEngine;

public class CVolColisionPoligonal : CVolColision {
    //funcion para pasarle un poligono
    public int Init (float fAltura, CPolygon2 pPoly)
    {
        // Resetting the cached radii to -1 marks them as not yet computed, so the next radius
        // query recalculates from the new vertices.
        End();
	    m_pauFlags = null;
	    m_fMaxRadio2DCached		= -1f;
	    m_fMaxRadio22DCached    = -1f;
	    GlobalMembers.SetVector(ref m_PosCached,1.0e8f,1.0e8f,1.0e8f);

        int iError = 1;
        // Vertices are copied one by one, so later changes to pPoly do not alter this volume's own
        // polygon.
        if (pPoly.IsOk() && Init((uint)FormaVolumen.FORMAVOL_POLIGONAL, fAltura)==0) {
            iError = m_Poly.Init(pPoly.GetNVertices ());
            if (iError == 0) {
                for (uint i=0;i<pPoly.GetNVertices();++i) {
                    m_Poly.SetVertex(i,pPoly.GetVertex(i));
                }
            }
            if (iError != 0)
                base.End();
        }
        return iError;
    }

	//Aquí hay otra manera de inicializarlo, pasando directamente la lista de vertices y el num de vertices
    //la diferencia de la funcion anterior es el que no se ha comprobado en ningun momento cuales son la caras
    //m_pauFlags, para que arrasquean el personaje!!!
	public int Init (float fAltura, int iNumVertices, TVector2 [] pArray)
    {
          End();
	      m_pauFlags = null;
	      m_fMaxRadio2DCached		= -1f;
	      m_fMaxRadio22DCached      = -1f;
	      GlobalMembers.SetVector(ref m_PosCached,1.0e8f,1.0e8f,1.0e8f);
        
        int iError = 1;
        if (Init((uint)FormaVolumen.FORMAVOL_POLIGONAL, fAltura)==0) {
            // pArray must hold at least iNumVertices entries, or the loop runs past its end.
            iError = m_Poly.Init((uint)iNumVertices);
            if (iError == 0) {
                for (int i=0;i<iNumVertices;++i) 
                    m_Poly.SetVertex((uint)i,pArray[i]);
            }
            if (iError != 0)
                base.End();
        }
        return iError;
    }

    /// <summary>
    /// Reads VERTICES, forces the polygon convex and clockwise, then marks the faces listed as
    /// non-scraping. An empty or missing vertex list leaves iError at 0.
    /// </summary>
    public override int Init (CMsb pMsb){
    	End();
        m_pauFlags = null;
	    m_fMaxRadio2DCached		= -1f;
	    m_fMaxRadio22DCached   = -1f;
	    
        int iError = 1;
        if (InitBase(pMsb,(uint)FormaVolumen.FORMAVOL_POLIGONAL)==0) {
            iError = 0;
            CMsb pVertices = pMsb.FindKey("VERTICES");
            if (pVertices != null){
                uint iNumVertices = (uint)pVertices.GetNumIndexed();
                if (iNumVertices>0){

                    iError = m_Poly.Init(iNumVertices);
                    if (iError == 0) {
						m_pauFlags = new uint[iNumVertices];
						// The loop stops at the first missing vertex entry; flags are zeroed so
						// every face scrapes unless listed.
						for (uint i = 0; i < iNumVertices && iError == 0; ++i){
							CMsb pcMsb = pVertices.GetByIndex((int) i);
							if (pcMsb != null){
                                TVector2 tVertice = new TVector2();
                                pcMsb.GetVector2(ref tVertice);
								m_Poly.SetVertex(i, tVertice);
							}else{
								iError = 1;
							}
							m_pauFlags[i] = 0;
						}
						//comprueba que el poligono es convexo y orientado como se necesita
						if (iError == 0) {
                            TVector2 tPrimerVertice = m_Poly.GetVertex(0);
							if (!CPolygon2.ForceConvexoHorario(m_Poly)){
								iError = 1;
							}else{
								// If ForceConvexoHorario changed the first vertex, the order was
								// reversed, so indices given in the file must be mirrored.
								bool bCambiado = tPrimerVertice.x != m_Poly.GetVertex(0).x || tPrimerVertice.y != m_Poly.GetVertex(0).y;
							
								//comprueba que hay caras del poligono que arrascan y por tanto las marco
								CMsb pArrascaClockwise = pMsb.FindKey("VERTICES_CLOCKWISE_NOARRASCAR");
								if (pArrascaClockwise != null){
									for (uint i = 0, iMax = (uint)pArrascaClockwise.GetNumIndexed(); i < iMax; ++i){
										uint iIndice = (uint) pArrascaClockwise.GetByIndex((int)i).GetInt();
										if (bCambiado) {
											// Mirrors the index for the reversed order, e.g. with
											// 5 vertices, index 1 becomes 5 - 1 - 1 = 3.
											iIndice = iNumVertices - iIndice - 1;
										}
										// Bit 1 marks the face as not scraping clockwise; bit 2
										// does the same for anticlockwise.
										m_pauFlags[iIndice] |= 1u;
									}
								}
								CMsb pArrascaAntiClockwise = pMsb.FindKey("VERTICES_ANTICLOCKWISE_NOARRASCAR");
								if (pArrascaAntiClockwise != null){
									for (uint i = 0, iMax = (uint)pArrascaAntiClockwise.GetNumIndexed(); i < iMax; ++i){
										uint iIndice = (uint) pArrascaAntiClockwise.GetByIndex((int)i).GetInt();
										if (bCambiado) {
											iIndice = iNumVertices - iIndice - 1;
										}
										m_pauFlags[iIndice] |= 2u;
									}
								}	
							}
						}
                        if (iError != 0 && m_pauFlags != null){
                            m_pauFlags = null;
                        }
                        
                    } //fin del Init del poligono
                }
            }//fin del if que vale si hay vertices
            // An unreachable cached position makes the first GetPolyMundo call always rebuild the
            // world polygon.
            GlobalMembers.SetVector(ref m_PosCached,1.0e8f,1.0e8f,1.0e8f);
            if (iError != 0)
                base.End();
        }//fin del if que vale cuando ha podido cargar el poligono
        return iError;
    }

    public override void End ()
    {
        if (IsOk()){
            m_pauFlags = null;
            base.End ();
        }
    }

    public uint GetNumPuntos() {
		return m_Poly.GetNVertices();
	}
	public TVector2 [] GetPuntos() {
		return m_Poly.GetVertices();
	}

	public CPolygon2 GetPoly() {
		return m_Poly;
	}

	//machaca la anterior implementacion FUNCIÓN PELIGROSA
	public int SetVertex(uint uIdVertex, TVector2 vCoord) {
		m_Poly.SetVertex(uIdVertex, vCoord);
		m_fMaxRadio2DCached = -1f;
		m_fMaxRadio22DCached = -1f;
		GetRadioMaximo2DVolumen();		//Cachea en el objeto los valores de los máximos radios respecto a él
		return 0;
	}

	/// <summary>
	/// Rebuilds the world polygon only when the position or angle differs from the cached pair, or
	/// when a rebuild was forced. Each vertex is rotated by the angle and then moved by Pos.
	/// </summary>
	public CPolygonRegion2 GetPolyMundo(TVector3 Pos, TAngulo Angulo) {
		if (m_bCalculaDeTodasFormas || Pos.x != m_PosCached.x || Pos.y != m_PosCached.y || Pos.z != m_PosCached.z || !Angulo.EsIgual(m_AnguloCached)) {
			m_bCalculaDeTodasFormas = false;
			float fCos;
			float fSen;
			m_PolyCached.Init(GetNumPuntos());
			Angulo.SinCos(out fSen, out fCos);
			TVector2[] aVerticesPoligono = GetPuntos();
			int id = 0;
			for (uint i = 0; i < GetNumPuntos(); ++i) {
				TVector2 v2Min = new TVector2();

				// Standard 2D rotation: x' = x*cos - y*sin, y' = x*sin + y*cos. E.g. (1,0) at 90
				// degrees becomes (0,1), plus Pos.
				v2Min.x = aVerticesPoligono[id].x * fCos - aVerticesPoligono[id].y * fSen + Pos.x;
				v2Min.y = aVerticesPoligono[id].x * fSen + aVerticesPoligono[id].y * fCos + Pos.y;

				m_PolyCached.SetVertex(i, v2Min);
                ++id;
			}
			// Normals are recomputed after all vertices are set, because they depend on the final
			// edges.
			m_PolyCached.CalcNormals();
			m_PosCached = Pos;
			m_AnguloCached.Set(Angulo);
		}
		return m_PolyCached;
	}

	/// <summary>
	/// Forces the next GetPolyMundo call to rebuild even if the position and angle are unchanged;
	/// the flag clears after that rebuild.
	/// </summary>
	public void SetCalculaAunqueEsteCacheado() {
		m_bCalculaDeTodasFormas = true;
	}

    public bool VerticeArrascaClockwise (uint u)
    {	// Devuelve si (u) un vertice arrasca no (0 arrasca)
		// Returns false for out-of-range indices. A clear bit means the face scrapes.
		return u < m_Poly.GetNVertices () && (m_pauFlags == null || (m_pauFlags [u] & 1u) == 0);
	}

	public bool VerticeArrascaAntiClockwise (uint u)
    {	// Devuelve si (u) un vertice arrasca no (0 arrasca)
		return u < m_Poly.GetNVertices () && (m_pauFlags == null || (m_pauFlags [u] & 2u) == 0);
	}

	//Esta cacheatoooo.
	public override float GetRadioMaximo2DVolumen() {
		float fDistMax;
		if ((m_fMaxRadio2DCached == -1f)||(m_fMaxRadio22DCached == -1f)) {
			fDistMax = 0.0f;
            uint uNumVertices;
            float fDist;
			CPolygon2 poly = GetPoly ();
			TVector2[] pVertices = poly.GetVertices();
			int id = 0;
			for (uNumVertices=0;uNumVertices < poly.GetNVertices();++uNumVertices)
			{
				//ModVector es el cuadrado del módulo del vector.
				//GetVertex devuelve un struct que está en la cache del poligono, por eso no es conveniente hacer
				//poly.GetVertex(uNumVertices).ModVector()...
				fDist = GlobalMembers.Mod2Vector(pVertices[id]);
                id++;
				if (fDist > fDistMax)
					fDistMax = fDist;
			}

			//lo hago para que sea más optimo
			//supongo que el profiler marcará el player poligonal, como siendo el mas caretiero.
			
			fDistMax = Mathf.Sqrt(fDistMax);
			m_fMaxRadio2DCached = fDistMax;
			m_fMaxRadio22DCached = fDistMax*fDistMax;
		}else{
			fDistMax = m_fMaxRadio2DCached;
		}
		return fDistMax;
		
	}

	/// <summary>
	/// Same computation as GetRadioMaximo2DVolumen, but this returns the squared value, e.g. 25 for
	/// a farthest vertex at (3,4).
	/// </summary>
	public override float GetRadio2Maximo2DVolumen() {
		float fDistMax;
		if ((m_fMaxRadio2DCached == -1f)||(m_fMaxRadio22DCached == -1f)) {
			fDistMax = 0.0f;
            uint uNumVertices;
            float fDist;
			CPolygon2 poly = GetPoly();
			TVector2[] pVertices = poly.GetVertices();
			int id = 0;
			for (uNumVertices=0;uNumVertices < poly.GetNVertices();++uNumVertices) {
				//ModVector es el cuadrado del módulo del vector.
				//GetVertex devuelve un struct que está en la cache del poligono, por eso no es conveniente hacer
				//poly.GetVertex(uNumVertices).ModVector()...
				fDist = GlobalMembers.Mod2Vector(pVertices[id]);
                ++id;
				if (fDist > fDistMax)
					fDistMax = fDist;
			}

			//lo hago para que sea más optimo
			//supongo que el profiler marcará el player poligonal, como siendo el mas caretiero.
			fDistMax = Mathf.Sqrt(fDistMax);
			m_fMaxRadio2DCached = fDistMax;
			m_fMaxRadio22DCached = fDistMax * fDistMax;
			fDistMax = m_fMaxRadio22DCached;
		}else{
			fDistMax = m_fMaxRadio22DCached;
		}
		return fDistMax;
	}

	/// <summary>
	/// When loading, the world polygon is rebuilt from the saved position and angle, so the cached
	/// polygon is not stored in the save.
	/// </summary>
	public int MiSav(ISavRW _pRW) {
		if(_pRW.IsReading()) {				//La idea es que si se está cargando y era una situación cacheada, se recalcule su situación en el momento de cargar...
			InitPolyMundo(m_PolyCached, this, m_PosCached, m_AnguloCached);
		}
		return 0;
	}

	/// <summary>
	/// The field order here must match between writing and reading. MiSav must come last, because
	/// it uses the position and angle just read.
	/// </summary>
	public override int Serialise(ISavRW _pRW) {
		int iError = 0;
		if(_pRW.IsReading()) BorraVars();
		iError = base.Serialise(_pRW);
		if(IsOk() && iError == 0) {
			m_Poly.Serialise(_pRW);
			m_pauFlags = _pRW.savStandardSerialise(m_pauFlags);
			m_PosCached = _pRW.savType(m_PosCached);
			m_AnguloCached = _pRW.savType(m_AnguloCached);
			m_bCalculaDeTodasFormas = _pRW.savType(m_bCalculaDeTodasFormas);
			m_fMaxRadio2DCached = _pRW.savType(m_fMaxRadio2DCached);
			m_fMaxRadio22DCached = _pRW.savType(m_fMaxRadio22DCached);
			MiSav(_pRW);
		}
		return iError;
	}

	//Funciones de inicializacao
	private void BorraVars ()
	{
		m_pauFlags = null;
		m_bCalculaDeTodasFormas = false;
	}

	private void LiberaVars ()
	{
		m_pauFlags = null;
	}

	private CPolygon2 m_Poly = new CPolygon2();
	private CPolygonRegion2 m_PolyCached = new CPolygonRegion2();
    private uint[] m_pauFlags;

    private TVector3 m_PosCached;
    private TAngulo m_AnguloCached;
	private bool m_bCalculaDeTodasFormas;
	float m_fMaxRadio2DCached;                                                         //Radio maximo del poligono.
	float m_fMaxRadio22DCached;
}
