/// <summary>
/// Holds two run-over warning zones, one ahead and one behind. Each zone is a four-point polygon in
/// local coordinates with a world-space copy, plus two escape edges given as vertex-index pairs.
/// Init loads all of them from a CMsb and returns 1 unless each key exists with exactly four points
/// or two edges. A caller first moves a zone to world space with its Calcula...Mundo method, then
/// asks for an escape point. That point lies on the world polygon's escape edge nearest the
/// creature and is then traced against the map.
/// </summary>
public class CZonaAvisoAtropello : ISavRWSerialise {
    public CZonaAvisoAtropello() {
        m_bOk = false;
    }

    // funciones de inicialización y finalización del objeto
    public int Init (CMsb pMsb){
        int iError = 0;
        // Re-initialising releases the previous polygons first. Each later block runs only while
        // iError is still 0, so the first missing or malformed key skips the rest.
        if (IsOk())
            End();

        //Busqueda de key zonas delante.
        if (iError == 0){
	        CMsb pZonaDelante = pMsb.FindKey("ZONA_AVISO_ATROPELLO_DELANTE");
	        if (pZonaDelante != null){
                int iNumPuntos = pZonaDelante.GetNumIndexed();
                // Exactly four points are required; any other count fails Init without touching
                // these polygons.
                if (iNumPuntos == 4){
					m_ZonaDelante.Init((uint) iNumPuntos);
					// The world copy is only sized here; it gets its vertices from
					// CalculaZonaDelanteMundo.
					m_ZonaDelanteMundo.Init ((uint) iNumPuntos);
					
				    for (int i = 0; i < iNumPuntos; i++){
                        TVector2 tPuntoAux = new TVector2();
                        pZonaDelante.GetByIndex(i).GetVector2(ref tPuntoAux);
                        m_ZonaDelante.SetVertex((uint) i,tPuntoAux);
				    }
                 }else{
                    iError = 1;
                }
            }else{
                iError = 1;
            }
        }

        //Busqueda de key zonas detras.
        if (iError == 0){
	        CMsb pZonaDetras = pMsb.FindKey("ZONA_AVISO_ATROPELLO_DETRAS");
	        if (pZonaDetras != null){
	            int iNumPuntos = pZonaDetras.GetNumIndexed();
                if (iNumPuntos == 4){
					m_ZonaDetras.Init((uint) iNumPuntos);
					m_ZonaDetrasMundo.Init((uint) iNumPuntos);

				    for (int i = 0; i < iNumPuntos; i++){
                        TVector2 tPuntoAux = new TVector2();
                        pZonaDetras.GetByIndex(i).GetVector2(ref tPuntoAux);
                        m_ZonaDetras.SetVertex((uint) i, tPuntoAux);
				    }
                }else{
                    iError = 1;
                }
            }else{
                iError = 1;
            }
        }

        //Busqueda de key aristas de escape delante.
        if(iError == 0){
	        CMsb pAristasEscapeDelante = pMsb.FindKey("ARISTAS_ESCAPE_DELANTE");
	        if (pAristasEscapeDelante != null){
				int iNumAristas = pAristasEscapeDelante.GetNumIndexed();
                // Exactly two edges, matching GetNAristasDelante and the four-int array.
                if (iNumAristas == 2){
				    for(int i = 0; i < iNumAristas; ++i) {
                        TVectorI2 tArista = new TVectorI2();
                        pAristasEscapeDelante.GetByIndex(i).GetVectorI2(ref tArista);
						// Edge i is stored flat as vertices [i*2] and [i*2+1], so edges (0,1) and
						// (2,3) become {0,1,2,3}. CalculaPuntoEscape uses these directly as vertex
						// indices, so each must name a vertex of the four-point zone.
						m_AristasEscapeDelante[i*2] = tArista.x;
						m_AristasEscapeDelante[i*2+1] = tArista.y;
				    }
                }else{
                    iError = 1;
				}
            }else{
                iError = 1;
            }
        }

        //Busqueda de key aristas de escape detras.
        if (iError == 0){
	        CMsb pAristasEscapeDetras = pMsb.FindKey("ARISTAS_ESCAPE_DETRAS");
	        if (pAristasEscapeDetras != null){
	            int iNumAristas = pAristasEscapeDetras.GetNumIndexed();
                if (iNumAristas == 2){
				    for(int i = 0; i < iNumAristas; ++i) {
                        TVectorI2 tArista = new TVectorI2();
                        pAristasEscapeDetras.GetByIndex(i).GetVectorI2(ref tArista);
						m_AristasEscapeDetras[i*2] = tArista.x;
						m_AristasEscapeDetras[i*2+1] = tArista.y;
				    }
                }else{
                    iError = 1;
				}
            }else{
                iError = 1;
            }
        }

        //es ok
        m_bOk = true;

        // m_bOk is set just above so that End, which only acts when IsOk is true, ends the
        // polygons already initialised on any failure.
        if (iError == 1)
            End();

        return iError;
    }
    
    public void End () {
        if (IsOk ()){
            // LiberaVars checks IsOk as well, so it must run before m_bOk is cleared.
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk () {
        return m_bOk;
    }

    //Funciones que devuelven el num de aristas, que es bastante plano y es siempre el mismo.
    public int GetNAristasDelante() {
		return 2;
	}

	public int GetNAristasDetras() {
		return 2;
	}

	//Funciones básicas, get.

	public CPolygon2 GetZonaDelante() {
		return m_ZonaDelante;
	}

	public CPolygon2 GetZonaDetras() {
		return m_ZonaDetras;
	}

	public CPolygon2 GetZonaDelanteMundo() {
		return m_ZonaDelanteMundo;
	}

	public CPolygon2 GetZonaDetrasMundo() {
		return m_ZonaDetrasMundo;
	}

	public int[] GetAristasEscapeDelante() {
		return m_AristasEscapeDelante;
	}

	public int[] GetAristasEscapeDetras() {
		return m_AristasEscapeDetras;
	}

	//Calcula los poligonos en el espacio del mundo
	public void CalculaZonaDelanteMundo(TVector2 Pos, TAngulo Ang) {
		m_ZonaDelante.CalculaPoligonoMundo(m_ZonaDelanteMundo, Pos, Ang);
	}

	public void CalculaZonaDetrasMundo(TVector2 Pos, TAngulo Ang) {
		m_ZonaDetras.CalculaPoligonoMundo(m_ZonaDetrasMundo, Pos, Ang);
	}

	//Calcula punto de escape del bicho que se le pasa por parámetro
	public void CalculaPuntoEscapeDelante(CBicho pBicho, ref TVector3 pPosEscape) {
		// Uses the world polygon as left by the last CalculaZonaDelanteMundo, so that call must
		// come first for the current position and angle.
		CalculaPuntoEscape(m_ZonaDelanteMundo, m_AristasEscapeDelante, pBicho, ref pPosEscape);
	}

	public void CalculaPuntoEscapeDetras(CBicho pBicho, ref TVector3 pPosEscape) {
		CalculaPuntoEscape(m_ZonaDetrasMundo, m_AristasEscapeDetras, pBicho, ref pPosEscape);
	}

	//Serialize

	public virtual int Serialise(ISavRW _pRW) {
		// m_bOk goes first, and the other data is read or written only when it is true, so reading
		// depends on the same flag the writer saw.
		if(_pRW.IsReading()) BorraVars();
		m_bOk = _pRW.savType(m_bOk);
		if(m_bOk) {
			m_AristasEscapeDelante = _pRW.savStandardSerialise(m_AristasEscapeDelante);
			m_AristasEscapeDetras = _pRW.savStandardSerialise(m_AristasEscapeDetras);
			m_ZonaDelante.Serialise(_pRW);
			m_ZonaDetras.Serialise(_pRW);
			m_ZonaDelanteMundo.Serialise(_pRW);
			m_ZonaDetrasMundo.Serialise(_pRW);
		}
		return 0;
	}
	//Funciones de inicializacao
	private void BorraVars ()
	{}

	private void LiberaVars ()
	{
        if (IsOk()) { 
	        m_ZonaDelante.End();
	        m_ZonaDetras.End();
	        m_ZonaDelanteMundo.End();
	        m_ZonaDetrasMundo.End();
        }
	}
	//Curidades.
	private void CalculaPuntoEscape(CPolygon2 pPoligono, int[] paAristas, CBicho pBicho, ref TVector3 pPosEscape) {
		// -1 marks that no edge has been scored yet, so the first edge is always taken.
		float fMin = -1.0f;
		for(int i = 0; i < 2; i++) {
			float fDist2 = 0.0f;
			float fFactor = 0.0f;
			TVector2 tOrigenArista = new TVector2();
			TVector2 tVector = new TVector2();
			TVector2 tBicho = new TVector2();
			tOrigenArista.x = pPoligono.GetVertex((uint) paAristas[i*2]).x;
			tOrigenArista.y = pPoligono.GetVertex((uint) paAristas[i*2]).y;
			// tVector runs from the edge's first vertex to its second.
			tVector.x = pPoligono.GetVertex((uint) paAristas[i*2+1]).x - tOrigenArista.x; tVector.y = pPoligono.GetVertex((uint) paAristas[i*2+1]).y - tOrigenArista.y;
			tBicho.x = pBicho.GetPos().x; tBicho.y = pBicho.GetPos().y;
			Geometry.geom2d_project_point_on_line(tBicho.x, tBicho.y, tOrigenArista.x, tOrigenArista.y, tVector.x, tVector.y, ref fFactor, ref fDist2);
			// fFactor is clamped to [0.1, 0.9] and used below as the fraction of tVector, which
			// keeps the point off the edge's ends; e.g. 1.2 becomes 0.9, giving origin + 0.9 *
			// edge.
			if(fFactor < 0.1f) fFactor = 0.1f;
			else if(fFactor > 0.9f) fFactor = 0.9f;
			// The sign of fDist2 is dropped so the side of the edge the creature is on does not
			// change which edge counts as nearer.
			if(fDist2 < 0.0f) fDist2 = -fDist2;
			if(fDist2 < fMin || fMin == -1.0f) {
				fMin = fDist2;
				pPosEscape.x = tVector.x*fFactor + tOrigenArista.x;
				pPosEscape.y = tVector.y*fFactor + tOrigenArista.y;
				pPosEscape.z = 0.0f;
				TSector pSector = null;
				// TraceLineMove gets pPosEscape both as target and as ref output, so it may move
				// the point. Only when it returns true is z set from the sector it returns;
				// otherwise z stays 0.
				if(pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pPosEscape, pBicho.GetSector(), 10.0f, 10.0f, ref pSector, ref pPosEscape)) {
					pPosEscape.z = pSector.GetAltura(pPosEscape);
				}
			}
		}
	}

	//Casi todos son privados
	bool m_bOk;
    private CPolygon2 m_ZonaDelante = new CPolygon2();
    private CPolygon2 m_ZonaDetras = new CPolygon2();
    private CPolygon2 m_ZonaDelanteMundo = new CPolygon2();
    private CPolygon2 m_ZonaDetrasMundo = new CPolygon2();
    /// <summary>
    /// Four ints per zone: two escape edges as vertex-index pairs.
    /// </summary>
    private int[] m_AristasEscapeDelante = new int[4];
	private int[] m_AristasEscapeDetras = new int[4];
}
