/*
 * Holds one map's sectors, vertices, walls and zones with its world bounds, and answers spatial
 * questions over them: which sector holds a point, how far a segment or ray gets before something
 * stops it, and where a screen cursor lands. Init stores the arrays, normal sectors first and
 * superposed ones after them in the same array, and builds the bounds and the two CHashBicho
 * hashes. PostInit must follow, because it builds the sector hash that FindSector*,
 * TraceLineVisible and the cursor search read. Most TraceLine* methods move a CTraceline from
 * sector to sector through walls and decide at each crossing whether to stop. The visibility and
 * cursor queries instead walk the hash grid cell by cell and run TrazaLineaVisionLista on each
 * cell's sectors. Visit stamps are shared by every map of the global world, and several scratch
 * objects are fields, so a nested call into those queries overwrites their state.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

public class CMapa {
	/// <summary>
	/// Pairs one face of the map box with the delegate that intersects a segment with the plane of
	/// that face. SeekInBoundingBox fills six of these, one per face, and walks them in order.
	/// </summary>
	private struct BoundCheck {
		public float                              fbound;
		public TypepfnHitTest                     pfnHitTest;
	}
	/// <summary>
	/// Half-height of the vertical cursor ray. SeekSaltaHuecosCursor projects the map point to
	/// world space at +2000 and at -2000, so the ray spans 4000 units of height whatever the map's
	/// own z range.
	/// </summary>
	public const float AMPLITUD_ALTURA_SALTAHUECOS = 2000.0f;
	//--------------------------------------------------------------------------
	bool m_bOk = false;
	/// <summary>
	/// Count of normal sectors. They occupy m_paSectores[0 .. m_uNumSectores-1] and the superposed
	/// sectors follow right after them, so every accessor that reaches a superposed sector adds
	/// this count as an offset.
	/// </summary>
	uint                   m_uNumSectores;
	TSector[]              m_paSectores;
	/// <summary>
	/// Count of superposed sectors stored after the normal ones. For example, with 10 normal and 3
	/// superposed sectors the array holds 13 entries, and superposed index 2 lives in slot 12.
	/// </summary>
	uint                   m_uNumSuperpuestos;
	bool                   m_paSuperpuestos;
	uint                   m_uNumVertices;
	TVertice[]             m_paVertices;
	uint                   m_uNumParedes;
	TPared[]               m_paParedes;
	/// <summary>
	/// Zone count and array. IncrementaCantZonas grows both, and the two counters below track how
	/// many slots already hold an initialised zone.
	/// </summary>
	uint                   m_uNumZonas;
	CZona[]                m_paZonas;
	/// <summary>
	/// After Init every zone counts as initialised. IncrementaCantZonas adds to the pending count,
	/// and each InitNuevaZona call moves one slot from that count to this one by filling slot
	/// m_uNumZonasInicializadas.
	/// </summary>
	uint                   m_uNumZonasInicializadas;
	uint                   m_uNumZonasSinInicializar;
	/// <summary>
	/// World bounds computed by CalculaLimitesMundo from every sector. The FindSector* lookups
	/// accept only x in [m_MinX, m_MaxX) and y in [m_MinY, m_MaxY). The cursor code uses m_MinZ and
	/// m_MaxZ as the vertical extent of the map.
	/// </summary>
	float                  m_MinX;
	float                  m_MinY;
	float                  m_MaxX;
	float                  m_MaxY;
	float                  m_MinZ;
	float                  m_MaxZ;
	/// <summary>
	/// Visit stamps, started at 1 by Init. Instead of clearing a mark on every sector, ResetVisita*
	/// raises the stamp on all maps of the world. The three counters are independent, so sector
	/// visits, extra visits and wall visits do not disturb one another.
	/// </summary>
	uint                   m_uNumeroVisita;
	uint                   m_uNumeroVisitaExtra;
	uint                   m_uNumeroVisitaParedes;
	string                 m_szNombre;
	string                 m_szNombreFichero;
	public int             m_mapIndex = -1;  // -1 si es un minimapa carcamal
	/// <summary>
	/// Scratch objects reused by TraceLineVisible, TraceLineMove, TraceLineMoveBuscaParedConcreta,
	/// TraceLineMoveConMovilidadYEsquivablesCriteria, ChocaRayo2DConEsquivablesEnSector and
	/// SeekSaltaHuecosCursor. Because they are fields, a nested or concurrent call into the same
	/// method on this map overwrites the outer call's state.
	/// </summary>
	TPeticionTrazaLinea     Peticion_TraceLineVisible = new TPeticionTrazaLinea();
	CTraceline              temp_T1 = new CTraceline();
	CTraceline              Tl_TraceLineMoveBuscaParedConcreta = new CTraceline();
	CTraceline              Tl_TraceLineMoveConMovilidadYEsquivablesCriteria = new CTraceline();
	TAlgoEsquivable         VolEsquivable_TraceLineMoveConMovilidadYEsquivablesCriteria = new TAlgoEsquivable();
	TAlgoEsquivable         VolChoque_TraceLineMoveConMovilidadYEsquivablesCriteria = new TAlgoEsquivable();
	TPathNode               DestNode_TraceLineMoveConMovilidadYEsquivablesCriteria = new TPathNode() ;
	CDynamicSetIterator<TAlgoEsquivable> m_TAlgoEsquivable_Set_Iter = new CDynamicSetIterator<TAlgoEsquivable>();
	TPeticionTrazaLinea     SeekSaltaHuecosCursor_Peticion = new TPeticionTrazaLinea();
	/// <summary>
	/// Spatial hashes over the map's xy bounds, built in Init with cell sizes 24 and 255. Init
	/// fails if either of them reports a non-zero result.
	/// </summary>
	protected CHashBicho         m_HashBichos = new CHashBicho();
	protected CHashBichoVisibles m_HashBichosVisibles = new CHashBichoVisibles();
	/// <summary>
	/// Per-zone presence maps, cleared on every Init and read through ZonaTieneAliados and
	/// ZonaTieneAlemanes. This class only clears, reads and exposes them.
	/// </summary>
	TMapaZonas              m_ZonasConAliados = new TMapaZonas(), m_ZonasConAlemanes = new TMapaZonas();
	/// <summary>
	/// Grid hash of sectors over the world bounds. It stays empty until PostInit fills it, so point
	/// lookups, TraceLineVisible and the cursor search depend on PostInit having run.
	/// </summary>
	public CHashSector           m_HashSectores = new CHashSector();
	//--------------------------------------------------------------------------
	//////////////////////////////////////////
	public CMapa(){
		// A new map starts not OK; only a successful Init sets m_bOk.
		m_bOk = false;
	}

	//////////////////////////////////////////
	public int Init(uint uNumVert, uint uNumSect, uint uNumSectSuperpuestos, uint uNumZonas, uint uNumParedes, TVertice[] pVertices, TSector[] pSectores, bool pSuperpuestos, CZona[] paZonas, TPared[] paParedes){
		// End drops the previous arrays only if the map was OK, and BorraVars then nulls them
		// unconditionally. As a result, a map whose previous Init failed is also cleared before
		// the new data is stored.
		End();
		BorraVars();

		//...........................................................
		m_uNumSectores = uNumSect;
		// A null array argument means allocate: the new sector array is sized for normal plus
		// superposed sectors, matching the layout every accessor expects. A non-null argument is
		// stored as given, so the caller and this map share the same array.
		if(pSectores == null){
			m_paSectores = Arrays.NewArray<TSector>(m_uNumSectores + uNumSectSuperpuestos);
		}else{
			m_paSectores = pSectores;
		}

		m_uNumSuperpuestos = uNumSectSuperpuestos;
		m_paSuperpuestos = pSuperpuestos;

		//...........................................................
		m_uNumVertices = uNumVert;
		// Zero vertices leave m_paVertices null. That keeps m_bOk false below and makes Init
		// return 1.
		if(uNumVert > 0){
			if(pVertices == null){
				m_paVertices = Arrays.NewArray<TVertice>(m_uNumVertices);
			}else{
				m_paVertices = pVertices;
			}
		}else{
			m_paVertices = null;
		}

		//...........................................................
		m_uNumZonas = uNumZonas;
		// Zones and walls follow the same rule as vertices: a count of zero leaves the array null,
		// a null argument allocates, and otherwise the caller's array is kept.
		if(uNumZonas != 0){
			if(paZonas == null){
				m_paZonas = Arrays.NewArray<CZona>(m_uNumZonas);
			}else{
				m_paZonas = paZonas;
			}
		}else{
			m_paZonas = null;
		}
		// Zones supplied to Init all count as initialised. EstanTodasLasZonasInicializadas
		// therefore holds until IncrementaCantZonas adds empty slots.
		m_uNumZonasInicializadas = m_uNumZonas;
		m_uNumZonasSinInicializar = 0;
		//...........................................................
		m_uNumParedes = (ushort)uNumParedes;
		if(uNumParedes != 0){
			if(paParedes == null){
				m_paParedes = Arrays.NewArray<TPared>(m_uNumParedes);
			}else{
				m_paParedes = paParedes;
			}
		}else{
			m_paParedes = null;
		}

		//...........................................................
		TMapaZonas.ClearMapaZonas(m_ZonasConAliados);
		TMapaZonas.ClearMapaZonas(m_ZonasConAlemanes);

		//...........................................................
		if(m_paSectores != null && m_paVertices != null){
			CalculaLimitesMundo();
			m_uNumeroVisita = 1;
			m_uNumeroVisitaExtra = 1;
			m_uNumeroVisitaParedes = 1;
			m_bOk = (m_HashBichos.Init(m_MinX, m_MinY, m_MaxX, m_MaxY, 24.0f) == 0) && (m_HashBichosVisibles.Init(m_MinX, m_MinY, m_MaxX, m_MaxY, 255.0f) == 0);
		}
		
		// Returns 0 on success and 1 on failure. On failure m_bOk is false, but the stored arrays
		// stay in place.
		if(!(IsOk())){
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Builds the sector hash once Init has set the bounds. The hash is filled only if it is not
	/// already OK, so a second PostInit call does not insert the sectors twice. For one specific
	/// mission file the hash is torn down first, so it is rebuilt every time.
	/// </summary>
	public void PostInit() {
		if (Base.strcmp(GetNombreFichero(), "DATA\\MISIONES\\CZ\\CZP00.SEC") == 0) {
			m_HashSectores.End();
		}
		if (!m_HashSectores.IsOk()) {
			// The hash's Init returns 0 on success, and sectors are inserted only then. The
			// superposed range (start m_uNumSectores, count m_uNumSuperpuestos) goes in before the
			// normal range (start 0, count m_uNumSectores).
			if (m_HashSectores.Init(m_MinX, m_MinY, m_MaxX, m_MaxY) == 0) {
				m_HashSectores.InsertaSectores(m_paSectores, m_uNumSectores, m_uNumSuperpuestos); // los superpuestos van primero
				m_HashSectores.InsertaSectores(m_paSectores, 0, m_uNumSectores); // los no superpuestos
			}
		}
	}

	//////////////////////////////////////////
	public void BorraVars(){
		// Drops the references only; m_bOk is left as it is. Init calls this right after End.
		m_paSectores =			null;
		m_paSuperpuestos =		false;
		m_paVertices =			null;
		m_paParedes =			null;
		m_paZonas =				null;
	}

	public CHashSector GetpHashSector() { return m_HashSectores; }

	//////////////////////////////////////////
	public void End(){
		// Nothing happens unless the map is OK. End on a failed or never-initialised map leaves
		// its fields untouched, and m_bOk stays false.
		if(IsOk()){
			if(m_paSectores != null){
				m_paSectores = null;
			}
			if(m_paVertices != null){
				m_paVertices = null;
			}
			if(m_paParedes != null){
				m_paParedes = null;
			}
			if(m_paZonas != null){
				m_paZonas = null;
			}
			m_bOk = false;
		}
	}

	//////////////////////////////////////////
	public bool IsOk() { return m_bOk; }

	//////////////////////////////////////////
	public void SetNombre(string pszNombre) { m_szNombre = pszNombre; }
	//////////////////////////////////////////
	public string GetNombre() { return m_szNombre; }
	//////////////////////////////////////////
	public void SetNombreFichero(string pszNombre) { m_szNombreFichero = pszNombre; }
	//////////////////////////////////////////
	public string GetNombreFichero() { return m_szNombreFichero; }

	//////////////////////////////////////////
	public float GetMinX() { return m_MinX; }
	//////////////////////////////////////////
	public float GetMinY() { return m_MinY; }
	//////////////////////////////////////////
	public float GetMinZ() { return m_MinZ; }
	//////////////////////////////////////////
	public float GetMaxX() { return m_MaxX; }
	//////////////////////////////////////////
	public float GetMaxY() { return m_MaxY; }
	//////////////////////////////////////////
	public float GetMaxZ() { return m_MaxZ; }

	//////////////////////////////////////////
	public void ResetVisitaSectores() {
		// While the stamp can still grow, every map's stamp is incremented, so any mark stored
		// with the old value stops matching. The loop runs over the global world's map list, so a
		// call on any one map resets visits on all maps.
		if (m_uNumeroVisita < UInt32.MaxValue) {
			for (uint i = 0; i < Globals.g_pMundo.GetMundoSectores().GetNumMapas(); i++) {
				Globals.g_pMundo.GetMundoSectores().GetMapa(i).m_uNumeroVisita++;
			}
		} else {
			// At UInt32.MaxValue the stamp cannot grow. Every sector of every map, normal and
			// superposed, then has its stored marks zeroed and the stamp restarts at 1, so a
			// zeroed mark differs from the new stamp.
			for (uint uNumMapaGlobal = 0; uNumMapaGlobal < Globals.g_pMundo.GetMundoSectores().GetNumMapas(); uNumMapaGlobal++)
			{
				CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uNumMapaGlobal);
				//Sectores no superpuestos
				for (uint i = 0; i < pMapa.GetNumSectores(); i++) {
					TSector pSector = pMapa.GetSector(i);
					ReseteaVisitaSector(pSector);
				}

				//Sectores superpuestos
				for (uint i = 0; i < pMapa.GetNumSuperpuestos(); i++) {
					TSector pSector = pMapa.GetSectorSuperpuesto(i);
					ReseteaVisitaSector(pSector);
				}
				pMapa.m_uNumeroVisita = 1;
			}
		}
	}

	//////////////////////////////////////////
	public void ReseteaVisitaSector(TSector pSector) {
		// Clears the sector's own visit mark and its walls' uNumVisitaEscala counters.
		// ResetVisitaSectores uses it for every sector when the stamp wraps around.
		pSector.m_uNumeroVisita = 0;
		if (pSector.m_pGruposTramos != null) {
			TInfoGrupoTramos pInfoGrupoTramos = pSector.m_pGruposTramos.GetpElem(0);
			for (uint j = 0; j < pSector.m_pGruposTramos.Cuenta(); j++) {
				pInfoGrupoTramos.uNumVisita = 0;
			}
		}

		if (pSector.m_pConectividadesPorValla != null) {
			TConectividadValla pConectividad = pSector.m_pConectividadesPorValla.GetpElem(0);
			for (uint j = 0; j < pSector.m_pConectividadesPorValla.Cuenta(); j++) {
				pConectividad.uNumVisita = 0;
			}
		}

		for (uint j = 0; j < pSector.GetNumParedes(); j++) {
			TPared pPared = pSector.GetPared(j);
			pPared.uNumVisitaEscala = 0;
		}
	}

	//////////////////////////////////////////
	public uint GetNumVisita() {
		return m_uNumeroVisita;
	}
	//////////////////////////////////////////
	public void ResetVisitaSectoresExtra() {
		// Same stamp scheme as ResetVisitaSectores, for the separate extra stamp. On wraparound,
		// only each sector's m_uNumeroVisitaExtra is cleared.
		if (m_uNumeroVisitaExtra < UInt32.MaxValue) {
			for (uint i = 0; i < Globals.g_pMundo.GetMundoSectores().GetNumMapas(); i++) {
				Globals.g_pMundo.GetMundoSectores().GetMapa(i).m_uNumeroVisitaExtra++;
			}
		} else {
			for (uint uNumMapaGlobal = 0; uNumMapaGlobal < Globals.g_pMundo.GetMundoSectores().GetNumMapas(); uNumMapaGlobal++)
			{
				CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uNumMapaGlobal);
				//Sectores no superpuestos
				for (uint i = 0; i < pMapa.GetNumSectores(); i++) {
					TSector pSector = pMapa.GetSector(i);
					ReseteaVisitaSectorExtra(pSector);
				}

				//Sectores superpuestos
				for (uint i = 0; i < pMapa.GetNumSuperpuestos(); i++) {
					TSector pSector = pMapa.GetSectorSuperpuesto(i);
					ReseteaVisitaSectorExtra(pSector);
				}
				pMapa.m_uNumeroVisitaExtra = 1;
			}
		}
	}

	//////////////////////////////////////////
	public void ReseteaVisitaSectorExtra(TSector pSector) {
		pSector.m_uNumeroVisitaExtra = 0;
	}

	//////////////////////////////////////////
	public uint GetNumVisitaExtra() {
		return m_uNumeroVisitaExtra;
	}
	//////////////////////////////////////////
	public void ResetVisitaParedes() {
		// Same stamp scheme for wall visits. On wraparound, each wall's uNumVisitaEscala is zeroed
		// in both normal and superposed sectors. CalculaGruposParedesSolidas calls this before it
		// starts grouping walls.
		if (m_uNumeroVisitaParedes < UInt32.MaxValue) {
			for (uint i = 0; i < Globals.g_pMundo.GetMundoSectores().GetNumMapas(); i++) {
				Globals.g_pMundo.GetMundoSectores().GetMapa(i).m_uNumeroVisitaParedes++;
			}
		} else {
			for (uint uNumMapaGlobal = 0; uNumMapaGlobal < Globals.g_pMundo.GetMundoSectores().GetNumMapas(); uNumMapaGlobal++)
			{
				CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uNumMapaGlobal);
				//Sectores no superpuestos
				for (uint i = 0; i < pMapa.GetNumSectores(); i++) {
					TSector pSector = pMapa.GetSector(i);
					for (uint j = 0; j < pSector.GetNumParedes(); j++) {
						TPared pPared = pSector.GetPared(j);
						pPared.uNumVisitaEscala = 0;
					}
				}

				//Sectores superpuestos
				for (uint i = 0; i < pMapa.GetNumSuperpuestos(); i++) {
					TSector pSector = pMapa.GetSectorSuperpuesto(i);

					for (uint j = 0; j < pSector.GetNumParedes(); j++) {
						TPared pPared = pSector.GetPared(j);
						pPared.uNumVisitaEscala = 0;
					}
				}
				pMapa.m_uNumeroVisita = 1;
			}
		}
	}

	//////////////////////////////////////////
	public uint GetNumVisitaParedes() {
		return m_uNumeroVisitaParedes;
	}

	//////////////////////////////////////////
	public uint GetNumParedes() { return m_uNumParedes; }

	//////////////////////////////////////////
	public TPared[] GetParedes() {
		return m_paParedes;
	}
	//////////////////////////////////////////
	public TPared GetPared(uint i) { return m_paParedes[i]; }

	//////////////////////////////////////////
	public TSector GetSectorPorIdentificador(uint uIdentificador) {
		// Identifiers index the combined array directly, so identifier m_uNumSectores + k reaches
		// superposed sector k. The identifier must be below m_uNumSectores + m_uNumSuperpuestos,
		// because no bounds check is made.
		TSector pSector = null;
		if (uIdentificador < m_uNumSectores) {
			pSector = m_paSectores[uIdentificador];
		} else {
			pSector = m_paSectores[uIdentificador];
		}
		return pSector;
	}

	//////////////////////////////////////////
	public uint GetNumSectores() {
		return m_uNumSectores;
	}

	//////////////////////////////////////////
	public TSector GetSector(uint uIndice) {
		// Only normal sectors are reachable here. An index at or past m_uNumSectores returns null,
		// so superposed sectors need GetSectorSuperpuesto.
		TSector pSector = null;
		if (uIndice < m_uNumSectores) {
			pSector = m_paSectores[uIndice];
		}
		return pSector;
	}

	//////////////////////////////////////////
	public TSector[] GetSectores() { return m_paSectores; }

	public uint GetNumSuperpuestos()
	{
		return m_uNumSuperpuestos;
	}
	//////////////////////////////////////////
	public TSector GetSectorSuperpuesto(uint uIndice)
	{
		// The superposed index is offset past the normal sectors; an out-of-range index gives
		// null.
		TSector pSector = null;
		if (uIndice < m_uNumSuperpuestos)
		{
			pSector = m_paSectores[m_uNumSectores + uIndice];
		}
		return pSector;
	}
	//////////////////////////////////////////
	public uint GetNumZonas() { return m_uNumZonas; }

	//////////////////////////////////////////
	public CZona GetZona(uint uIndice) {
		// An index at or past the zone count returns null instead of indexing the array.
		CZona pZona = null;
		if (uIndice < m_uNumZonas) {
			pZona = m_paZonas[uIndice];
		}
		return pZona;
	}

	//////////////////////////////////////////
	public CZona GetZona(string pszNombre) {
		// Linear search by name with Base.EqualString. The first zone whose name matches wins, and
		// null means no match.
		for (uint i = 0; i < m_uNumZonas; i++) {
			if (Base.EqualString(pszNombre, m_paZonas[i].GetNombre())) {
				return m_paZonas[i];
			}
		}
		return null;
	}

	//////////////////////////////////////////
	public int GetIndiceZona(string pszNombre) {
		// Same search, returning the position, or -1 when no zone has the name. Callers that cast
		// this to uint turn -1 into UInt32.MaxValue.
		for (uint i = 0; i < m_uNumZonas; i++) {
			if (Base.EqualString(pszNombre, m_paZonas[i].GetNombre())) {
				return (int)i;
			}
		}
		return -1;
	}

	//////////////////////////////////////////
	public int GetIndiceZona(CZona pZona) {
		// Matches by reference, not by name; returns -1 when the object is not one of this map's
		// zones.
		for (uint i = 0; i < m_uNumZonas; i++) {
			if (pZona == m_paZonas[i]) {
				return (int)i;
			}
		}
		return -1;
	}

	//////////////////////////////////////////
	public CZona[] GetZonas() { return m_paZonas; }

	//////////////////////////////////////////
	public void IncrementaCantZonas(uint uCantIncZonas) {
		// Grows the zone array by uCantIncZonas. The first m_uNumZonas slots of the new array are
		// initialised with the old zones' names only; the rest wait until InitNuevaZona fills them
		// in order. For example, 3 zones grown by 2 leave 5 slots: 3 initialised and 2 pending.
		CZona[] paNuevasZonas = Arrays.NewArray<CZona>(m_uNumZonas + uCantIncZonas);
		for (uint i = 0; i < m_uNumZonas; i++) {
			paNuevasZonas[i].Init(m_paZonas[i].GetNombre());
		}
		m_paZonas = paNuevasZonas;
		m_uNumZonas += uCantIncZonas;
		m_uNumZonasSinInicializar += uCantIncZonas;
	}
	//////////////////////////////////////////
	public void InitNuevaZona(string pszNombre) {
		// Fills the next pending slot. Valid only after IncrementaCantZonas, and at most as many
		// times as slots were added, because each call indexes m_paZonas at the initialised count
		// and decrements the pending count.
		m_paZonas[m_uNumZonasInicializadas].Init(pszNombre);
		m_uNumZonasInicializadas++;
		m_uNumZonasSinInicializar--;
	}
	//////////////////////////////////////////
	public bool EstanTodasLasZonasInicializadas() {
		// True only when no slot is pending and the initialised count equals the total; for
		// example, 5 of 5 after two InitNuevaZona calls in the example above.
		return ((m_uNumZonasSinInicializar == 0) && (m_uNumZonasInicializadas == m_uNumZonas));
	}

	//////////////////////////////////////////
	public void SetSectoresEnZonaSiEstanEnPoly(string pszNombreZona, CPolygonRegion2 pPoly) {
		// The zone name is resolved once; if it is unknown, -1 is passed to every sector. Both
		// normal and superposed sectors are visited, the superposed ones through the
		// m_uNumSectores offset.
		int iIndiceZonaResuelta = GetIndiceZona(pszNombreZona);

		for (uint i = 0; i < m_uNumSectores; i++) {
			m_paSectores[i].SetZonaSiEstasEnPoly(iIndiceZonaResuelta, pPoly);
		}
		for (uint i = 0; i < m_uNumSuperpuestos; i++) {
			m_paSectores[i + m_uNumSectores].SetZonaSiEstasEnPoly(iIndiceZonaResuelta, pPoly);
		}
	}

	//////////////////////////////////////////
	public void SetTodosLosSectoresEnZona(string pszNombreZona) {
		// Marks every sector, normal and superposed, as being in the named zone. The index is cast
		// to uint, so an unknown name yields UInt32.MaxValue.
		int iIndiceZonaResuelta = GetIndiceZona(pszNombreZona);

		for (uint i = 0; i < m_uNumSectores; i++) {
			m_paSectores[i].SetEstaEnZona((uint)iIndiceZonaResuelta);
		}
		for (uint i = 0; i < m_uNumSuperpuestos; i++) {
			m_paSectores[i + m_uNumSectores].SetEstaEnZona((uint)iIndiceZonaResuelta);
		}
	}

	//////////////////////////////////////////
	public bool ZonaTieneAliados(uint uZona) {
		return (TMapaZonas.ZonaActivada(m_ZonasConAliados, uZona));
	}

	//////////////////////////////////////////
	public bool ZonaTieneAlemanes(uint uZona) {
		return (TMapaZonas.ZonaActivada(m_ZonasConAlemanes, uZona));
	}

	//////////////////////////////////////////
	public TMapaZonas GetpZonasConAlemanes() { return m_ZonasConAlemanes; }
	//////////////////////////////////////////
	public TMapaZonas GetpZonasConAliados() { return m_ZonasConAliados; }

	//////////////////////////////////////////
	public int GetIndiceSector(TSector Sector) {
		// Returns the position within the sector's own group: a superposed sector yields its
		// superposed index, not its slot in m_paSectores. With 10 normal sectors, the superposed
		// sector in slot 12 returns 2. Returns -1 if the sector is not in this map.
		if (!Sector.EsSuperpuesto()) {
			for (int i = 0; i < m_uNumSectores; i++) {
				if (Sector == m_paSectores[i]) {
					return i;
				}
			}
		} else {
			for (int i = 0; i < m_uNumSuperpuestos; i++) {
				if (Sector == m_paSectores[m_uNumSectores + i]) {
					return i;
				}
			}
		}
		return -1;
	}

	//////////////////////////////////////////
	public void CalcEsquinasHash(ref TVector2 pMundoNO, ref TVector2 pMundoSE) {
		// Corner NO is the top-left of grid cell 0. Corner SE is the coordinate of cell index Dim,
		// one past the last cell, so together the two corners bound the whole hash grid. The
		// ray-entry code in TraceLineVisible and SeekSaltaHuecosCursor tests against this box.
		pMundoNO.x = m_HashSectores.GetXCelda(0);
		pMundoNO.y = m_HashSectores.GetYCelda(0);
		TVectorI2 Dim = m_HashSectores.GetDimRejilla();
		pMundoSE.x = m_HashSectores.GetXCelda(Dim.x);
		pMundoSE.y = m_HashSectores.GetYCelda(Dim.y);
	}

	//////////////////////////////////////////
	public bool CalcPosCursorMundo(TVector2 vPosMapa, CTransformacionMundo Transform, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared) {
		float fZChoquePared = 0.0f;
		return CalcPosCursorMundo(vPosMapa, Transform, ref ppSector, ref pvPosChoque, ref ppPared, ref fZChoquePared);
	}

	/// <summary>
	/// Finds the world point under a map-space cursor through a chain of fallbacks and returns the
	/// sector and position. A hit wall and its z are computed along the way but not handed back to
	/// the caller.
	/// </summary>
	public bool CalcPosCursorMundo(TVector2 vPosMapa, CTransformacionMundo Transform, ref TSector ppSector, ref TVector3 pvPosChoque) {
		float fZChoquePared = 0.0f;
		TPared pPared = null;

		bool bFound = false;

		ppSector = null;
		TVector2 v1 = vPosMapa;

		TVector3 vMundo1 = new TVector3();
		TVector3 vMundo0 = new TVector3();

		// The cursor is projected into world space at the map's top and bottom heights. When both
		// projections share x and y, the view is straight down and a direct 3D lookup at the top
		// point is enough.
		Transform.MapaAMundo(ref vMundo1, v1, m_MaxZ);
		Transform.MapaAMundo(ref vMundo0, v1, m_MinZ);

		TVector2 vMundo1_2D = new TVector2();
		TVector2 vMundo0_2D = new TVector2();

		vMundo1_2D.x = vMundo1.x;
		vMundo1_2D.y = vMundo1.y;

		vMundo0_2D.x = vMundo0.x;
		vMundo0_2D.y = vMundo0.y;

		// Starts far beyond any real lambda; SeekSaltaHuecosCursor overwrites it with the lambda
		// of the hit it finds.
		float fLambdaChocada = 100000000.0f;

		// First try: walk the vertical cursor ray through the hash grid.
		if (!bFound) {
			bFound = SeekSaltaHuecosCursor(v1, Transform, ref ppSector, ref pvPosChoque, ref pPared, ref fLambdaChocada, ref fZChoquePared);
		}

		// Straight-down view: look up the sector at the top point and place the hit on its floor.
		// bFound is set even when no sector is found, so the later fallbacks do not run in that
		// case.
		if (!(bFound) && (vMundo1.x == vMundo0.x) && (vMundo1.y == vMundo0.y)) {
			ppSector = FindSector3D(vMundo1);
			if (ppSector != null) {
				pvPosChoque = vMundo1;
				pvPosChoque.z = ppSector.GetAltura(vMundo1);
			}
			bFound = true;
		}

		// Second try with bMirarANull set. This adds SALIR_SI_CORNISA, so a ray leaving a sector
		// over empty space counts as a hit.
		if (!bFound) {
			bFound = SeekSaltaHuecosCursor(v1, Transform, ref ppSector, ref pvPosChoque, ref pPared, ref fLambdaChocada, ref fZChoquePared, true);
		}

		// Last resort: intersect the segment between the two projections with the map's bounding
		// box. No sector is produced in this case.
		if (!bFound) {
			bFound = SeekInBoundingBox(vMundo1, vMundo0, ref pvPosChoque);
		}

		// A found sector pulls the point toward its centroid and snaps z to that sector's floor.
		if (ppSector != null) {
			DefsMotores.TiraHaciaCentroide(ref pvPosChoque, ppSector);
			pvPosChoque.z = ppSector.GetAltura(new TVector2(pvPosChoque.x, pvPosChoque.y));
		}

		return bFound;
	}

	/// <summary>
	/// Full cursor query: same fallback chain as the overload above, but it also returns the wall
	/// that stopped the ray and the z at which it did.
	/// </summary>
	public bool CalcPosCursorMundo(TVector2 vPosMapa, CTransformacionMundo Transform, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfZChoquePared) {
		bool bFound = false;

		ppSector = null;
		ppPared = null;
		TVector2 v1 = vPosMapa;

		TVector3 vMundo1 = new TVector3();
		TVector3 vMundo0 = new TVector3();

		Transform.MapaAMundo(ref vMundo1, v1, m_MaxZ);
		Transform.MapaAMundo(ref vMundo0, v1, m_MinZ);

		TVector2 vMundo1_2D = new TVector2();
		TVector2 vMundo0_2D = new TVector2();

		vMundo1_2D.x = vMundo1.x;
		vMundo1_2D.y = vMundo1.y;

		vMundo0_2D.x = vMundo0.x;
		vMundo0_2D.y = vMundo0.y;

		float fLambdaChocada = 100000000.0f;

		if (!bFound) {
			bFound = SeekSaltaHuecosCursor(v1, Transform, ref ppSector, ref pvPosChoque, ref ppPared, ref fLambdaChocada, ref pfZChoquePared);
		}

		if (!(bFound) && (vMundo1.x == vMundo0.x) && (vMundo1.y == vMundo0.y)) {
			ppSector = FindSector3D(vMundo1);
			if (ppSector != null) {
				pvPosChoque = vMundo1;
				pvPosChoque.z = ppSector.GetAltura(vMundo1);
			}
			bFound = true;
		}

		if (!bFound) {
			bFound = SeekSaltaHuecosCursor(v1, Transform, ref ppSector, ref pvPosChoque, ref ppPared, ref fLambdaChocada, ref pfZChoquePared, true);
		}

		if (!bFound) {
			bFound = SeekInBoundingBox(vMundo1, vMundo0, ref pvPosChoque);
		}

		// When a wall was hit, the result sector is taken from the wall, after swapping to its
		// twin for EsParedBajada walls. ppSector can therefore differ from what the search
		// reported.
		if (ppPared != null) {
			if (ppPared.EsParedBajada()) {
				//Por probelmas del cursor SOLO SOLO SOLO en el cursor
				//Si voy a decir un sector lo hago en el sector de arriba
				ppPared = ppPared.GetGemela();
			}
			ppSector = ppPared.GetSector();
			DefsMotores.TiraHaciaCentroide(ref pvPosChoque, ppSector);
			pvPosChoque.z = ppSector.GetAltura(new TVector2(pvPosChoque.x, pvPosChoque.y));
		} else if (ppSector != null) {
			DefsMotores.TiraHaciaCentroide(ref pvPosChoque, ppSector);
			pvPosChoque.z = ppSector.GetAltura(new TVector2(pvPosChoque.x, pvPosChoque.y));
		}

		// With a sector hit and no wall, the reported wall z is just the floor height at the final
		// point.
		if (ppSector != null && ppPared == null) {
			pfZChoquePared = pvPosChoque.z;
		}

		return bFound;
	}

	//////////////////////////////////////////
	public CHashBicho GetHashBichos() { return m_HashBichos; }
	//////////////////////////////////////////
	public CHashBichoVisibles GetHashBichosVisibles() { return m_HashBichosVisibles; }

	//////////////////////////////////////////
	public void MueveVertice(TSector pSector, TPared pPared, TVertice pVertice, TVector3 pvPunto) {
		// Only x and y of the target are used; the 3D point is split into coordinates for the
		// other overload.
		MueveVertice(pSector, pPared, pVertice, pvPunto.x, pvPunto.y);
	}
	//////////////////////////////////////////
	public void MueveVertice(TSector pSector, TPared pPared, TVertice pVertice, float x, float y) {
		// Moves the vertex in place, then refreshes the centroids of every sector that shares it.
		// Starting from pPared's neighbour, it repeatedly finds the other wall in that sector that
		// touches the vertex and steps through that wall's twin, circling the vertex sector by
		// sector.
		pVertice.Coords.x = x;
		pVertice.Coords.y = y;

		bool bCubierto = false;
		TPared pPrimerPared = null;
		pSector.RecalculaCentroide();
		TPared pGemela = pPared.GetGemela();
		TSector pOtroSector = pPared.GetOtroSector();
		// The walk ends when it comes back to pSector (the vertex is fully surrounded) or when a
		// wall has no sector behind it (an open edge).
		while ((pOtroSector != null) && (pOtroSector != pSector)) {
			pOtroSector.RecalculaCentroide();
			if (pOtroSector.EstaCubierto()) {
				bCubierto = true;
			}
			TPared pSiguientePared = pOtroSector.EncuentraOtraParedConVertice(pGemela, pVertice);
			pGemela = pSiguientePared.GetGemela();
			pOtroSector = pSiguientePared.GetOtroSector();
		}
		// Open edge reached, so the fan around the vertex was not closed. The walk is repeated
		// from pSector in the other direction, starting at pSector's other wall that touches the
		// vertex, until it hits another open edge.
		if (pOtroSector == null) {
			TPared PrimeraParedConVertice = pSector.EncuentraOtraParedConVertice(pPared, pVertice);
			pOtroSector = PrimeraParedConVertice.GetOtroSector();
			pGemela = PrimeraParedConVertice.GetGemela();
			while (pOtroSector != null) {
				pOtroSector.RecalculaCentroide();
				if (pOtroSector.EstaCubierto()) {
					bCubierto = true;
				}
				TPared pSiguientePared = pOtroSector.EncuentraOtraParedConVertice(pGemela, pVertice);
				pGemela = pSiguientePared.GetGemela();
				pOtroSector = pSiguientePared.GetOtroSector();
			}
		}
	}

	//////////////////////////////////////////
	public TPared GetParedSalidaSector(TSector pSector, TVector3 PosFrom, TVector2 VecDireccion) {
		uint j;
		TPared pret = null;
		bool bHemosCambiado;

		j = pSector.GetNumParedes();
		TPared pPared = pSector.GetPared(0);

		TVector2 Resta = new TVector2();
		TVector2 Normal = new TVector2();

		MapaDefs.HallaNormal(ref Normal, VecDireccion);

		Resta.x = pPared.GetCoordInicial().x - PosFrom.x;
		Resta.y = pPared.GetCoordInicial().y - PosFrom.y;
		bool DotProductoZero = (GlobalMembers.DotProdVector(Resta, Normal) > 0.0F);

		bool DotProductoZero2;
		for (uint i = 0; (i < j) && (pret == null); i++) {
			pPared = pSector.GetPared(i);
			Resta.x = pPared.GetCoordFinal().x - PosFrom.x;
			Resta.y = pPared.GetCoordFinal().y - PosFrom.y;
			DotProductoZero2 = (GlobalMembers.DotProdVector(Resta, Normal) > 0.0F);
			// A side change means this wall crosses the ray's line. If SiLineaSalePorPared rejects
			// it, the tracked side moves to this wall's end, so the next wall is compared against
			// that point.
			bHemosCambiado = DotProductoZero ^ DotProductoZero2;
			if (bHemosCambiado) {
				if (SiLineaSalePorPared(pPared, PosFrom.x, PosFrom.y, VecDireccion)) {
					pret = pPared;
				} else {
					DotProductoZero = DotProductoZero2;
				}
			}
		}
		return pret;
	}

	//////////////////////////////////////////
	public float GetLambdaEntradaSector(TSector pSector, TVector3 PosFrom, TVector2 VecDireccion, ref TPared ppParedEntrada) {
		// 3D start point: only x and y are used.
		TVector2 NewPos = new TVector2();
		NewPos.x = PosFrom.x;
		NewPos.y = PosFrom.y;
		return GetLambdaEntradaSector(pSector, NewPos, VecDireccion, ref ppParedEntrada);
	}

	//////////////////////////////////////////
	public float GetLambdaSalidaSector(TSector pSector, TVector3 PosFrom, TVector2 VecDireccion, ref TPared ppParedSalida) {
		TVector2 NewPos = new TVector2();
		NewPos.x = PosFrom.x;
		NewPos.y = PosFrom.y;
		return GetLambdaSalidaSector(pSector, NewPos, VecDireccion, ref ppParedSalida);
	}

	//////////////////////////////////////////
	public float GetLambdaEntradaSector(TSector pSector, TVector2 PosFrom, TVector2 VecDireccion, ref TPared ppParedEntrada) {
		// Returns the lambda along VecDireccion at which the ray from PosFrom enters pSector, and
		// sets ppParedEntrada to that wall; -10000 with a null wall means no entry was found.
		// Walls are scanned in order, and only those straddling the ray's line go to
		// GetLambdaEntradaPared; the first non-negative result wins.
		uint j;
		TPared pPared = pSector.GetPared(0);
		float FinalT = -10000.0f;

		ppParedEntrada = null;

		j = pSector.GetNumParedes();
		pPared = pSector.GetPared(0);

		TVector2 Resta = new TVector2();
		TVector2 Normal = new TVector2();

		MapaDefs.HallaNormal(ref Normal, VecDireccion);

		Resta.x = (pPared.GetCoordInicial().x) - PosFrom.x;
		Resta.y = (pPared.GetCoordInicial().y) - PosFrom.y;

		float fDotProdRes;
		fDotProdRes = Resta.x * Normal.x + Resta.y * Normal.y;

		bool bDotProductoPositivo = (fDotProdRes >= 0);
		bool bDotProductoPositivo2;
		bool bHemosCambiado;
		for (uint i = 0; (i < j) && (ppParedEntrada == null); i++) {
			pPared = pSector.GetPared(i);
			Resta.x = (pPared.GetCoordFinal().x) - PosFrom.x;
			Resta.y = (pPared.GetCoordFinal().y) - PosFrom.y;
			// Once a dot product is exactly zero it is never recomputed, and the flag is just
			// toggled on each wall. From then on every wall counts as straddling and is tested
			// directly.
			if (fDotProdRes != 0) {
				fDotProdRes = Resta.x * Normal.x + Resta.y * Normal.y;
				bDotProductoPositivo2 = (fDotProdRes >= 0);
			} else {
				bDotProductoPositivo2 = !bDotProductoPositivo;
			}
			bHemosCambiado = (bDotProductoPositivo) ^ (bDotProductoPositivo2);
			if (bHemosCambiado) {
				FinalT = GetLambdaEntradaPared(pPared, PosFrom.x, PosFrom.y, VecDireccion);
				// A negative lambda means the crossing lies behind PosFrom, so the scan continues
				// with the side taken at this wall's end.
				if (FinalT >= 0) {
					ppParedEntrada = pPared;
				} else {
					bDotProductoPositivo = bDotProductoPositivo2;
				}
			}
		}
		return FinalT;
	}

	//////////////////////////////////////////
	public float GetLambdaSalidaSector(TSector pSector, TVector2 PosFrom, TVector2 VecDireccion, ref TPared ppParedSalida) {
		// Exit counterpart of GetLambdaEntradaSector: the same straddling scan, but each candidate
		// goes to GetLambdaSalidaPared, and the first non-negative lambda and its wall are
		// returned. Callers that walk several sectors pass the same origin every time, so their
		// lambdas compare directly.
		uint j;
		TPared pPared = pSector.GetPared(0);
		float finalT = -10000.0f;

		ppParedSalida = null;

		j = pSector.GetNumParedes();
		pPared = pSector.GetPared(0);

		TVector2 Resta = new TVector2();
		TVector2 Normal = new TVector2();

		MapaDefs.HallaNormal(ref Normal, VecDireccion);

		Resta.x = (pPared.GetCoordInicial().x) - PosFrom.x;
		Resta.y = (pPared.GetCoordInicial().y) - PosFrom.y;

		float fDotProdRes;
		fDotProdRes = Resta.x * Normal.x + Resta.y * Normal.y;
		bool bDotProductoPositivo = (fDotProdRes >= 0);
		bool bDotProductoPositivo2;
		bool bHemosCambiado;
		for (uint i = 0; (i < j) && (ppParedSalida == null); i++) {
			pPared = pSector.GetPared(i);
			Resta.x = (pPared.GetCoordFinal().x) - PosFrom.x;
			Resta.y = (pPared.GetCoordFinal().y) - PosFrom.y;
			if (fDotProdRes != 0) {
				fDotProdRes = Resta.x * Normal.x + Resta.y * Normal.y;
				bDotProductoPositivo2 = (fDotProdRes >= 0);
			} else {
				bDotProductoPositivo2 = !bDotProductoPositivo;
			}
			bHemosCambiado = (bDotProductoPositivo) ^ (bDotProductoPositivo2);
			if (bHemosCambiado) {
				finalT = GetLambdaSalidaPared(pPared, PosFrom.x, PosFrom.y, VecDireccion);
				if (finalT >= 0) {
					ppParedSalida = pPared;
				} else {
					bDotProductoPositivo = bDotProductoPositivo2;
				}
			}
		}
		return finalT;
	}

	//////////////////////////////////////////
	public float GetLambdaEntradaPared(TPared pPared, float fXAplic, float fYAplic, TVector2 VecDirec) {
		float parmetentrada;
		TVector2 VecNormal = new TVector2();
		TVector2 ResMenos = new TVector2();

		ResMenos.x = fXAplic - pPared.GetCoordInicial().x;
		ResMenos.y = fYAplic - pPared.GetCoordInicial().y;

		MapaDefs.HallaNormal(ref VecNormal, pPared.VecPared);

		float DotProductoNormal = GlobalMembers.DotProdVector(VecNormal, ResMenos);

		// Example: wall start (0,0), VecPared (10,0), point (5,-5), direction (0,10). Then Numero1
		// = 100 and Numero2 = 50, so the crossing is half way along the wall, and t = (0·5 -
		// 10·(-5))/100 = 0.5, which gives the point (5,0).
		if (DotProductoNormal < 0) {
			float Numero1 = ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
			float Numero2 = ((VecDirec.y * ResMenos.x) - (VecDirec.x * (ResMenos.y)));
			if (((Numero1 > 0) && (Numero2 >= 0) && (Numero2 <= Numero1)) ||
				((Numero1 < 0) && (Numero2 <= 0) && (Numero2 >= Numero1))) {
				parmetentrada = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y))))
											 / ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
			} else {
				// Outside the exact range a small tolerance applies: a position along the wall
				// between -0.01 and 1.01 still yields t, which keeps rays passing through a wall's
				// end vertex. A parallel ray (Numero1 zero) keeps -10000.
				parmetentrada = -10000.0f;
				if (Numero1 != 0) {
					float Division = Numero2 / Numero1;
					if ((Division > -0.01f) && (Division < 1.01f)) {
						parmetentrada = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y))))
													 / ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
					}
				}
			}
			return parmetentrada;
		} else {
			// On or behind the wall line the answer is -10000, except when the point is within
			// 0.001 of the line. In that case it steps back 0.02 of the direction and returns 0 if
			// that point is on the entry side, treating the ray as entering right where it starts.
			parmetentrada = -10000.0f;
			if (Unity.Mathematics.math.abs(DotProductoNormal) < 0.001f) {
				TVector2 TempVector;
				TempVector = new TVector2();
				GlobalMembers.AddScaledVector(ref TempVector, ResMenos, VecDirec, (0.0f - 0.02f));
				//No me gusta nada nada pero
				//Parche para cuando nos vamos a un sector hermano tenger cuidado con ellos
				if (GlobalMembers.DotProdVector(VecNormal, TempVector) < 0) {
					parmetentrada = 0.0F;
				}
			}
		}
		return parmetentrada;
	}

	//////////////////////////////////////////
	public float GetLambdaSalidaPared(TPared pPared, float fXAplic, float fYAplic, TVector2 VecDirec) {
		float parmetsalida;
		TVector2 VecNormal = new TVector2();
		TVector2 ResMenos = new TVector2();

		ResMenos.x = fXAplic - pPared.GetCoordInicial().x;
		ResMenos.y = fYAplic - pPared.GetCoordInicial().y;

		MapaDefs.HallaNormal(ref VecNormal, pPared.VecPared);

		float DotProductoNormal = GlobalMembers.DotProdVector(VecNormal, ResMenos);

		if (DotProductoNormal > 0) {
			float Numero1 = ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
			float Numero2 = (VecDirec.y * ResMenos.x) - (VecDirec.x * (ResMenos.y));
			if (((Numero1 > 0) && (Numero2 >= 0) && (Numero2 <= Numero1)) ||
				((Numero1 < 0) && (Numero2 <= 0) && (Numero2 >= Numero1))) {
				parmetsalida = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y))))
														/ ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
			} else {
				parmetsalida = -10000.0f;
				if (Numero1 != 0) {
					float Division = Numero2 / Numero1;
					if ((Division > -0.01f) && (Division < 1.01f)) {
						parmetsalida = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y))))
															/ ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
					}
				}
			}
			return parmetsalida;
		} else {
			parmetsalida = -10000.0f;
			if (Unity.Mathematics.math.abs(DotProductoNormal) < 0.001f) {
				TVector2 TempVector;
				TempVector = new TVector2();
				GlobalMembers.AddScaledVector(ref TempVector, ResMenos, VecDirec, (0.0f - 0.02f));
				//No me gusta nada nada pero
				//Parche para cuando nos vamos a un sector hermano tenger cuidado con ellos
				if (GlobalMembers.DotProdVector(VecNormal, TempVector) > 0) {
					parmetsalida = 0.0F;
				}
			}
		}
		return parmetsalida;
	}

	//////////////////////////////////////////
	public bool GetLambdasSector(TSector pSector, TVector3 PosFrom, TVector2 VecDireccion, ref float pLambdaE, ref float pLambdaS, ref TPared ppParedEntrada, ref TPared ppParedSalida) {
		// Finds both the entry and the exit of the ray across pSector in one pass. Each wall
		// straddling the ray's line is an entry if the side flag before it was positive and an
		// exit otherwise, and GetLambda*ParedX computes its t without any side test. Returns true
		// if any straddling wall was found.
		bool bret = false;
		uint j;
		TPared pPared = pSector.GetPared(0);

		j = pSector.GetNumParedes();
		pPared = pSector.GetPared(0);

		TVector2 Resta = new TVector2();
		TVector2 Normal = new TVector2();

		MapaDefs.HallaNormal(ref Normal, VecDireccion);

		Resta.x = (pPared.GetCoordInicial().x) - PosFrom.x;
		Resta.y = (pPared.GetCoordInicial().y) - PosFrom.y;

		float fDotProdRes;
		fDotProdRes = Resta.x * Normal.x + Resta.y * Normal.y;
		bool bDotProductoPositivo = (fDotProdRes >= 0);

		pLambdaE = -10000.0f;
		pLambdaE = -10000.0f;

		ppParedEntrada = null;
		ppParedSalida = null;

		bool bDotProductoPositivo2;
		for (uint i = 0; (i < j); i++) {
			pPared = pSector.GetPared(i);
			Resta.x = (pPared.GetCoordFinal().x) - PosFrom.x;
			Resta.y = (pPared.GetCoordFinal().y) - PosFrom.y;
			if (fDotProdRes != 0) {
				fDotProdRes = Resta.x * Normal.x + Resta.y * Normal.y;
				bDotProductoPositivo2 = (fDotProdRes >= 0);
			} else {
				bDotProductoPositivo2 = !bDotProductoPositivo;
			}
			bool bHemosCambiado = (bDotProductoPositivo) ^ (bDotProductoPositivo2);
			if (bHemosCambiado) {
				if (bDotProductoPositivo)
				{
					pLambdaE = GetLambdaEntradaParedX(pPared, PosFrom.x, PosFrom.y, VecDireccion);
					ppParedEntrada = pPared;
				} else {
					pLambdaS = GetLambdaSalidaParedX(pPared, PosFrom.x, PosFrom.y, VecDireccion);
					ppParedSalida = pPared;
				}
				bret = true;
				bDotProductoPositivo = bDotProductoPositivo2;
			}
		}

		// If exactly one of the two lambdas is still -10000, there is an entry without an exit or
		// the reverse. Both are then discarded and the call reports failure.
		if (!(pLambdaE == -10000.0f) ^ !(pLambdaS == -10000.0f)) //Solo si sale mal
		{
			pLambdaE = -10000.0f;
			pLambdaS = -10000.0f;
			bret = false;
			ppParedEntrada = null;
			ppParedSalida = null;
		}
		return bret;
	}

	//////////////////////////////////////////
	public float GetLambdaSalidaParedX(TPared pPared, float fXAplic, float fYAplic, TVector2 VecDirec) {
		float parmetsalida;
		TVector2 ResMenos = new TVector2();

		ResMenos.x = fXAplic - pPared.GetCoordInicial().x;
		ResMenos.y = fYAplic - pPared.GetCoordInicial().y;

		float Numero1 = ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
		float Numero2 = (VecDirec.y * ResMenos.x) - (VecDirec.x * (ResMenos.y)); 
		if (((Numero1 > 0) && (Numero2 >= 0) && (Numero2 <= Numero1)) || ((Numero1 < 0) && (Numero2 <= 0) && (Numero2 >= Numero1))) {
			parmetsalida = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y)))) / ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
		} else {
			parmetsalida = -10000.0f;
			if (Numero1 != 0) {
				float Division = Numero2 / Numero1;
				if ((Division > -0.01f) && (Division < 1.01f)) {
					parmetsalida = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y)))) / ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
				}
			}
		}
		return parmetsalida;
	}

	//////////////////////////////////////////
	public float GetLambdaEntradaParedX(TPared pPared, float fXAplic, float fYAplic, TVector2 VecDirec) {
		//Esta función la uso solo cuando me se que cogiendo la normal de la pared entro en ella
		float parmetentrada;
		TVector2 ResMenos = new TVector2();

		ResMenos.x = fXAplic - pPared.GetCoordInicial().x;
		ResMenos.y = fYAplic - pPared.GetCoordInicial().y;

		float Numero1 = ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
		float Numero2 = ((VecDirec.y * ResMenos.x) - (VecDirec.x * (ResMenos.y)));
		if (((Numero1 > 0) && (Numero2 >= 0) && (Numero2 <= Numero1)) || ((Numero1 < 0) && (Numero2 <= 0) && (Numero2 >= Numero1))) {
			parmetentrada = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y)))) / ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
		} else {
			parmetentrada = -10000.0f;
			if (Numero1 != 0) {
				float Division = Numero2 / Numero1;
				if ((Division > -0.01f) && (Division < 1.01f)) {
					parmetentrada = (((pPared.VecPared.y) * ResMenos.x) - (pPared.VecPared.x * ((ResMenos.y)))) / ((VecDirec.y * pPared.VecPared.x) - (VecDirec.x * pPared.VecPared.y));
				}
			}
		}
		return parmetentrada;
	}

	//////////////////////////////////////////
	public TSector TrazaLineaVisionLista(TPeticionTrazaLinea Peticion) {
		// Tests the 3D ray PosOrigen + t·VecDirec, t in [0,1], against the sectors listed in the
		// request and writes the nearest hit into the request: fLambdaColision plus either
		// pParedColision (blocked at a wall) or pSectorColision (reaches a floor or an occluder).
		// Each sector is bounded by its 2D entry and exit lambdas. The tests cover occluders at
		// entry or exit, step faces between a wall's two floors, open edges, and finally the ray
		// crossing this sector's floor. Callers read the result from the request fields.
		TVector2 Direc2D = new TVector2(Peticion.VecDirec.x, Peticion.VecDirec.y);
		TVector3 VectorHasta = new TVector3();
		GlobalMembers.AddVector(ref VectorHasta, Peticion.PosOrigen, Peticion.VecDirec);
		// fLambdaActual is the nearest hit so far across the list; starting it at 1 means only
		// hits within the segment are recorded.
		float fLambdaRetorno = 1.0F;
		float fLambdaActual = 1.0F;
		TSector pSectorRetorno = null;
		bool bChocado = false;

		//Colision con los sectores
		for (uint i = 0; ((Peticion.FlagPeticion.IsSet(FLAG_PETICION.RAYOS_HASTA_PRIMERA_COLISION)) || (!Peticion.FlagPeticion.IsSet(FLAG_PETICION.RAYOS_HASTA_PRIMERA_COLISION) && (!bChocado))) && (i < Peticion.uNumSectores); i++) {
			TSector pSectorActual = Peticion.ppListaSectores[i];
			bChocado = false;
			bool bDisparandoAInteriorSector = false;

			// Sector filters: already-visited sectors when only unvisited ones are wanted, curtain
			// sectors under SKIP_CORTINAS, and non-superposed sectors under SOLO_SUPERPUESTOS.
			// Marking the sector visited here is what lets the grid walks skip it in later cells.
			if ((!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SOLO_SECTORES_NO_VISITADOS)) || (!pSectorActual.EstaVisitado())) {
				if ((!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS)) || (!pSectorActual.EsCortina()))
					if ((!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SOLO_SUPERPUESTOS)) || (pSectorActual.EsSuperpuesto())) {
						if (Peticion.FlagPeticion.IsSet(FLAG_PETICION.SOLO_SECTORES_NO_VISITADOS)) {
							pSectorActual.SetVisitado();
						}
						TVector3 vChoqueOclusorMayor = new TVector3();
						TVector3 vChoqueOclusorMenor = new TVector3();
						TVector3 vChoqueOtroOclusorMayor = new TVector3();
						TVector3 vChoqueOtroOclusorMenor = new TVector3();
						TVector3 vTemp = new TVector3();
						TVector3 vTemp2 = new TVector3();

						TPared pPared1 = null;
						TPared pPared2 = null;
						TPared pParedChoque = null;

						float fLambdaChoque1 = -10000.0F;
						float fLambdaChoque2 = -10000.0F;
						// 2D entry and exit lambdas of this sector along the ray's xy direction.
						GetLambdasSector(pSectorActual, Peticion.PosOrigen, Direc2D, ref fLambdaChoque1, ref fLambdaChoque2, ref pPared1, ref pPared2);

						// Nudges both lambdas into the sector so heights are sampled just inside
						// it. Example: 0.2 and 0.6 become 0.2000002 and 0.59999994. If they meet
						// or cross, as with 0.5 and 0.5, both become their midpoint, 0.5. The exit
						// test compares against fLambdaChoqueAntes, the entry value before its
						// nudge.
						float fLambdaChoqueAntes = fLambdaChoque1;
						if ((fLambdaChoque1 * 1.000001F) >= fLambdaChoque2) {
							fLambdaChoque1 = (fLambdaChoque1 + fLambdaChoque2) * 0.5f;
						} else {
							fLambdaChoque1 = fLambdaChoque1 * 1.000001F;
						}

						if ((fLambdaChoque2 * 0.9999999F) <= fLambdaChoqueAntes) {
							fLambdaChoque2 = (fLambdaChoqueAntes + fLambdaChoque2) * 0.5f;
						} else {
							fLambdaChoque2 = fLambdaChoque2 * 0.9999999F;
						}

						// Under SKIP_CORTINAS the sector is skipped when it, or the sector behind
						// its entry or exit wall, is a curtain. Without the flag both checks pass.
						bool bOk1 = (!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS)) ||
									 ((!pSectorActual.EsCortina()) &&
									  ((pPared1 == null) || (pPared1.GetGemela() == null) || (pPared1.GetGemela().GetSector() == null) ||
									   (!(pPared1.GetGemela().GetSector().EsCortina()))));

						bool bOk2 = (!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS)) ||
									 ((!pSectorActual.EsCortina()) &&
									  ((pPared2 == null) || (pPared2.GetGemela() == null) || (pPared2.GetGemela().GetSector() == null) ||
									   (!(pPared2.GetGemela().GetSector().EsCortina()))));
						if (bOk1 && bOk2) {
							if ((fLambdaChoque1 >= 0) && (fLambdaChoque1 <= 1.0f)) {
								// Entry through a wall with no sector behind it, in cursor mode.
								// The entry point is projected back to map space, and if its map y
								// is the highest seen so far that is still below the cursor's y,
								// it is kept in the request as a fallback for when no real hit is
								// found.
								if ((pPared1.GetOtroSector() == null) && Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS)) {
									TVector3 vTemp5 = new TVector3();
									vTemp5.x = Peticion.PosOrigen.x + Peticion.VecDirec.x * fLambdaChoque1;
									vTemp5.y = Peticion.PosOrigen.y + Peticion.VecDirec.y * fLambdaChoque1;
									vTemp5.z = pSectorActual.GetAltura(vTemp5);
									TVector2 vTemp3 = new TVector2();
									Peticion.Transform.MundoAMapa(ref vTemp3, vTemp5);
									if ((vTemp3.y > Peticion.fZMasAltoCursor) && (vTemp3.y < Peticion.pVecCursor.y)) {
										Peticion.fZMasAltoCursor = vTemp3.y;
										Peticion.fLambdaEntradaSinOtroSector = fLambdaChoque1;
										Peticion.pParedEntradaSinOtroSector = pPared1;
									}
								}

								// World point of the entry and this sector's floor height there.
								GlobalMembers.ScaleVector(ref vTemp, Peticion.VecDirec, fLambdaChoque1);
								GlobalMembers.AddVector(ref vTemp, vTemp, Peticion.PosOrigen);
								vChoqueOclusorMayor.x = vTemp.x;
								vChoqueOclusorMayor.y = vTemp.y;
								vChoqueOclusorMayor.z = pSectorActual.GetAltura(vTemp.x, vTemp.y);

								// Occluder test. The sector can block if it is an occluder with
								// SKIP_OCLUSORES set, an explosion occluder with
								// SKIP_OCLUSORES_EXPLOSIONES set, or outside the map when curtains
								// are not skipped. It then blocks only if the ray is at or above
								// its floor at the entry.
								if (((Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_OCLUSORES)) && (pSectorActual.EsOclusor())) || ((Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_OCLUSORES_EXPLOSIONES)) && (pSectorActual.EsOclusorExplosiones())) || (!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS) && pSectorActual.EstaFueraDelMapa())) {
									if (vTemp.z >= vChoqueOclusorMayor.z) {
										// Covered occluder: look for a sector above the floor
										// point, after pulling the point toward the centroid and
										// raising it 0.1. If one exists, the hit counts only when
										// the ray is at or below that upper sector's floor;
										// otherwise it counts at once.
										if (!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS) && pSectorActual.EsOclusor() && pSectorActual.EstaCubierto()) {
											//Las fachadas en las que un pivote hunde el techo puede dar problemas estoy en contra de estos pivotes
											TVector3 vPorDebajo = vTemp;
											pSectorActual.TiraHaciaCentroide(ref vPorDebajo);
											vPorDebajo.z = pSectorActual.GetAltura(vPorDebajo) + 0.1f;
											TSector pSectorPorDebajo = FindSector3DPorEncima(vPorDebajo);
											if (pSectorPorDebajo != null) {
												float fAlturaPorDebajo = pSectorPorDebajo.GetAltura(vPorDebajo.x, vPorDebajo.y);
												if (vTemp.z <= fAlturaPorDebajo) {
													fLambdaRetorno = fLambdaChoque1;
													Peticion.pSectorColision = pSectorActual;
													bChocado = true;
													bDisparandoAInteriorSector = true;
													pParedChoque = pPared1;
												}
											} else {
												fLambdaRetorno = fLambdaChoque1;
												Peticion.pSectorColision = pSectorActual;
												bChocado = true;
												bDisparandoAInteriorSector = true;
												pParedChoque = pPared1;
											}
										} else {
											fLambdaRetorno = fLambdaChoque1;
											Peticion.pSectorColision = pSectorActual;
											bChocado = true;
											bDisparandoAInteriorSector = true;
											pParedChoque = pPared1;
										}
									}
								}

								// Step-face test: if this sector's floor and the floor beyond the
								// wall's twin lie on opposite sides of the ray's z at the
								// crossing, the ray hits the vertical face between them. Example:
								// floors at 0 and 10 with the ray at z 5 is a hit at the wall.
								if (!bChocado && (pPared1.GetGemela() != null)) {
									vChoqueOtroOclusorMayor = vChoqueOclusorMayor;
									vChoqueOtroOclusorMayor.z = pPared1.GetGemela().GetSector().GetAltura(vChoqueOclusorMayor.x, vChoqueOclusorMayor.y);
									if (((vChoqueOclusorMayor.z < vTemp.z) && (vChoqueOtroOclusorMayor.z > vTemp.z)) || (((vChoqueOclusorMayor.z > vTemp.z) && (vChoqueOtroOclusorMayor.z < vTemp.z)))) {
										bChocado = true;
										pParedChoque = pPared1;
										fLambdaRetorno = fLambdaChoque1;
										bDisparandoAInteriorSector = true;
									}
								}
							}

							// Exit side, tested only if nothing stopped the ray at the entry.
							if ((!bChocado) && (fLambdaChoque2 >= 0) && (fLambdaChoque2 <= 1.0f)) {
								if (pPared2.GetOtroSector() == null) {
									// Mirror of the entry fallback: an exit point whose map y is
									// the lowest seen so far that is still above the cursor's y is
									// stored as the exit fallback.
									if (Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS)) {
										TVector3 vTemp5 = new TVector3();
										vTemp5.x = Peticion.PosOrigen.x + Peticion.VecDirec.x * fLambdaChoque2;
										vTemp5.y = Peticion.PosOrigen.y + Peticion.VecDirec.y * fLambdaChoque2;
										vTemp5.z = pSectorActual.GetAltura(vTemp5);
										TVector2 vTemp3 = new TVector2();
										Peticion.Transform.MundoAMapa(ref vTemp3, vTemp5);
										if ((vTemp3.y < Peticion.fZMasBajoCursor) && (vTemp3.y > Peticion.pVecCursor.y)) {
											Peticion.fZMasBajoCursor = vTemp3.y;
											Peticion.fLambdaSalidaSinOtroSector = fLambdaChoque2;
											Peticion.pParedSalidaSinOtroSector = pPared2;
										}
									} else {
										// Outside cursor mode, leaving through an open edge with
										// the ray at or above the floor is a hit when no sector
										// lies 1% further along the ray. If some sector lies above
										// the exit point, it is a hit only when the ray is at or
										// below that sector's floor.
										TVector3 vTempSalidaOtroSector = new TVector3();
										GlobalMembers.AddScaledVector(ref vTempSalidaOtroSector, Peticion.PosOrigen, Peticion.VecDirec, fLambdaChoque2);
										TVector3 vTempSalidaOtroSectorMasUnPoquito = new TVector3();
										GlobalMembers.AddScaledVector(ref vTempSalidaOtroSectorMasUnPoquito, Peticion.PosOrigen, Peticion.VecDirec, fLambdaChoque2 * 1.01f);
										float alturaSector = pSectorActual.GetAltura(vTempSalidaOtroSector);
										if (vTempSalidaOtroSector.z >= alturaSector) {
											//Nos quedamos echos polvo si estamos yendo a un techo que baja asi que antes de pitar si hay un techo por encima de nosotros y estando fuera del sector tenemos techo no nos vamos
											TSector pSectorPorDebajo = FindSector3DPorEncima(vTempSalidaOtroSector);
											TSector pSectorDebajoPasadaPared = FindSector3D(vTempSalidaOtroSectorMasUnPoquito);
											if (pSectorDebajoPasadaPared == null) {
												if (pSectorPorDebajo != null) {
													float fAlturaPorDebajo = pSectorPorDebajo.GetAltura(vTempSalidaOtroSector.x, vTempSalidaOtroSector.y);
													if (vTempSalidaOtroSector.z <= fAlturaPorDebajo) {
														fLambdaRetorno = fLambdaChoque2;
														Peticion.pSectorColision = pSectorActual;
														bChocado = true;
														bDisparandoAInteriorSector = true;
														pParedChoque = pPared2;
													}
												} else {
													fLambdaRetorno = fLambdaChoque2;
													Peticion.pSectorColision = pSectorActual;
													bChocado = true;
													bDisparandoAInteriorSector = true;
													pParedChoque = pPared2;
												}
											}
										}
									}
								}

								// Exit point and floor height there. The occluder and step-face
								// tests below repeat the ones done at the entry, using the exit
								// wall.
								GlobalMembers.ScaleVector(ref vTemp2, Peticion.VecDirec, fLambdaChoque2);
								GlobalMembers.AddVector(ref vTemp2, vTemp2, Peticion.PosOrigen);
								vChoqueOclusorMenor.x = vTemp2.x;
								vChoqueOclusorMenor.y = vTemp2.y;
								vChoqueOclusorMenor.z = pSectorActual.GetAltura(vTemp2.x, vTemp2.y);
								if (((Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_OCLUSORES)) && (pSectorActual.EsOclusor())) || ((Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_OCLUSORES_EXPLOSIONES)) && (pSectorActual.EsOclusorExplosiones())) || (!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS) && pSectorActual.EstaFueraDelMapa())) {
									if (vTemp2.z >= vChoqueOclusorMenor.z) {
										if (!Peticion.FlagPeticion.IsSet(FLAG_PETICION.SKIP_CORTINAS) && pSectorActual.EsOclusor() && pSectorActual.EstaCubierto()) {
											//Las fachadas en las que un pivote hunde el techo puede dar problemas estoy en contra de estos pivotes
											TVector3 vPorDebajo = vTemp2;
											pSectorActual.TiraHaciaCentroide(ref vPorDebajo);
											vPorDebajo.z = pSectorActual.GetAltura(vPorDebajo) + 0.1f;
											TSector pSectorPorDebajo = FindSector3DPorEncima(vPorDebajo);
											if (pSectorPorDebajo != null) {
												float fAlturaPorDebajo = pSectorPorDebajo.GetAltura(vPorDebajo.x, vPorDebajo.y);
												if (vTemp2.z <= fAlturaPorDebajo) {
													fLambdaRetorno = fLambdaChoque2;
													Peticion.pSectorColision = pSectorActual;
													bChocado = true;
													bDisparandoAInteriorSector = true;
													pParedChoque = pPared2;
												}
											} else {
												fLambdaRetorno = fLambdaChoque2;
												Peticion.pSectorColision = pSectorActual;
												bChocado = true;
												bDisparandoAInteriorSector = true;
												pParedChoque = pPared2;
											}
										} else {
											fLambdaRetorno = fLambdaChoque2;
											Peticion.pSectorColision = pSectorActual;
											bChocado = true;
											bDisparandoAInteriorSector = true;
											pParedChoque = pPared2;
										}
									}
								}

								if (!(bChocado) && (pPared2.GetGemela() != null)) {
									vChoqueOtroOclusorMenor = vChoqueOclusorMenor;
									vChoqueOtroOclusorMenor.z = pPared2.GetGemela().GetSector().GetAltura(vChoqueOclusorMenor.x, vChoqueOclusorMenor.y);
									if (((vChoqueOclusorMenor.z < vTemp2.z) && (vChoqueOtroOclusorMenor.z > vTemp2.z)) || ((vChoqueOclusorMenor.z > vTemp2.z) && (vChoqueOtroOclusorMenor.z < vTemp2.z))) {
										pParedChoque = pPared2;
										fLambdaRetorno = fLambdaChoque2;
										bDisparandoAInteriorSector = true;
										bChocado = true;
									}
								}
								//Si nos vamos de la cornisa vamos a dar panzazo
								if (!bChocado && (pPared2 != null) && (pPared2.GetGemela() == null) && (Peticion.FlagPeticion.IsSet(FLAG_PETICION.SALIR_SI_CORNISA))) {
									TVector3 vSalida = new TVector3();
									GlobalMembers.AddScaledVector(ref vSalida, Peticion.PosOrigen, Peticion.VecDirec, fLambdaChoque2);
									float angulo3 = vSalida.z;
									GlobalMembers.AddScaledVector(ref vSalida, Peticion.PosOrigen, Peticion.VecDirec, fLambdaChoque2);
									vSalida.z = angulo3 + 1.0f;
									if (FindSector3D(vSalida) == null) {
										bChocado = true;
										pParedChoque = pPared2;
										fLambdaRetorno = fLambdaChoque2;
										bDisparandoAInteriorSector = true;
									}
								}
							}

							// Floor-crossing test. The ray's height is compared with the floor
							// this sector reports at the ray's start and end xy. If the sign
							// differs, the crossing is at t = |d1|/(|d1|+|d2|); with the start 10
							// above and the end 30 below, t = 0.25. It is accepted only inside the
							// sector's span, clamped to [0,1].
							if ((!bChocado | bDisparandoAInteriorSector) && (fLambdaChoque2 != -10000.0F) && (fLambdaChoque1 != -10000.0F)) {
								TVector3 PosPunto3D = new TVector3(Peticion.PosOrigen.x, Peticion.PosOrigen.y, pSectorActual.GetAltura(Peticion.PosOrigen.x, Peticion.PosOrigen.y));
								TVector3 PosPuntoPasado = new TVector3(VectorHasta.x, VectorHasta.y, pSectorActual.GetAltura(VectorHasta.x, VectorHasta.y));
								float diferenciaZuno = Peticion.PosOrigen.z - PosPunto3D.z;
								float diferenciaZdos = VectorHasta.z - PosPuntoPasado.z;

								//No me gusta nada por eficiencia es cierto que no es del todo correcto pero ves cualquiera cambiar nada donde dependemos tanto de los punteros a sector
								//Estos ifs pueden comerse mucho tiempo
								if (((diferenciaZuno >= 0) ^ (diferenciaZdos > 0)) ||
									((diferenciaZuno > 0) ^ (diferenciaZdos >= 0))) {
									float fLambdaRecortada = Unity.Mathematics.math.abs(diferenciaZuno) / (Unity.Mathematics.math.abs(diferenciaZuno) + Unity.Mathematics.math.abs(diferenciaZdos));
									// If the sector already had a wall hit, the floor crossing
									// replaces it only when nearer. The wall is then dropped, so
									// the sector becomes the reported hit.
									if (!bDisparandoAInteriorSector || (fLambdaRecortada < fLambdaRetorno)) {
										float lmen, lmay;
										// Four span cases: both lambdas inside [0,1]; entry inside
										// with the exit past 1; entry before 0 with the exit
										// inside; and the ray starting inside the sector with the
										// exit beyond it. The last case accepts any crossing t.
										if ((fLambdaChoque1 >= 0) && (fLambdaChoque2 <= 1.0f) && (fLambdaChoque2 >= 0)) {
											lmen = fLambdaChoque1;
											lmay = fLambdaChoque2;
											if (((fLambdaRecortada >= lmen) && (fLambdaRecortada <= lmay))) {
												fLambdaRetorno = fLambdaRecortada;
												bChocado = true;
												if (bDisparandoAInteriorSector)
													pParedChoque = null;
											}
										} else if ((fLambdaChoque1 >= 0) && (fLambdaChoque2 >= 1.0f)) {
											lmen = fLambdaChoque1;
											lmay = 1.0f;
											if (((fLambdaRecortada >= lmen) && (fLambdaRecortada <= lmay))) {
												fLambdaRetorno = fLambdaRecortada;
												bChocado = true;
												if (bDisparandoAInteriorSector)
													pParedChoque = null;
											}
										} else if ((fLambdaChoque1 <= 0) && (fLambdaChoque2 <= 1.0f)) {
											lmen = 0.0F;
											lmay = fLambdaChoque2;
											if (((fLambdaRecortada >= lmen) && (fLambdaRecortada <= lmay))) {
												fLambdaRetorno = fLambdaRecortada;
												bChocado = true;
												if (bDisparandoAInteriorSector)
													pParedChoque = null;
											}
										} else if ((fLambdaChoque1 <= 0) && (fLambdaChoque2 >= 0)) {
											fLambdaRetorno = fLambdaRecortada;
											bChocado = true;
											if (bDisparandoAInteriorSector)
												pParedChoque = null;
										}
									}
								}
							}

							// Only a hit nearer than every earlier one updates the request. A wall
							// hit clears the sector result and a sector hit clears the wall
							// result, so at most one of the two is set.
							if (bChocado && (fLambdaRetorno < fLambdaActual)) {
								fLambdaActual = fLambdaRetorno;
								if (pParedChoque != null) {
									Peticion.pSectorColision = null;
									Peticion.pParedColision = pParedChoque;
									Peticion.fLambdaColision = fLambdaActual;
								} else {
									Peticion.pSectorColision = pSectorActual;
									Peticion.pParedColision = null;
									Peticion.fLambdaColision = fLambdaActual;
								}
							}
						} else if (Peticion.FlagPeticion.IsSet(FLAG_PETICION.SOLO_SUPERPUESTOS)) {
							if (!(pSectorActual.EsSuperpuesto())) {
								bChocado = true;
							}
						}
					}
			}
		}

		return pSectorRetorno;
	}

	//////////////////////////////////////////
	public TSector FindSector(float x, float y) {
		// Points outside the half-open world box return null without consulting the hash.
		TSector pSector = null;
		if ((x >= m_MinX) && (x < m_MaxX) && (y >= m_MinY) && (y < m_MaxY)) {
			pSector = m_HashSectores.FindSectorHash(x, y);
		}
		return pSector;
	}
	//////////////////////////////////////////
	public TSector FindSector(TVector2 vPunto) { return FindSector(vPunto.x, vPunto.y); }
	//////////////////////////////////////////
	public TSector FindSector(TVector3 vPunto) { return FindSector(vPunto.x, vPunto.y); }

	//////////////////////////////////////////
	public TSector FindSectorNormal(float x, float y) {
		// Same bounds check, delegating to the hash's FindSectorNormalHash.
		TSector pSector = null;
		if ((x >= m_MinX) && (x < m_MaxX) && (y >= m_MinY) && (y < m_MaxY)) {
			pSector = m_HashSectores.FindSectorNormalHash(x, y);
		}
		return pSector;
	}
	//////////////////////////////////////////
	public TSector FindSectorNormal(TVector2 vPunto) { return FindSectorNormal(vPunto.x, vPunto.y); }
	//////////////////////////////////////////
	public TSector FindSectorNormal(TVector3 vPunto) { return FindSectorNormal(vPunto.x, vPunto.y); }

	//////////////////////////////////////////
	public TSector FindSector3D(float x, float y, float z) {
		// The hash receives z as well; bounds are still checked only in x and y.
		TSector pSector = null;
		if ((x >= m_MinX) && (x < m_MaxX) && (y >= m_MinY) && (y < m_MaxY)) {
			pSector = m_HashSectores.FindSectorHash3D(x, y, z);
		}
		return pSector;
	}
	//////////////////////////////////////////
	public TSector FindSector3D(TVector3 vPunto) { return FindSector3D(vPunto.x, vPunto.y, vPunto.z); }

	//////////////////////////////////////////
	public TSector FindSector3DPorEncima(float x, float y, float z) {
		// Same bounds check, delegating to FindSectorHash3DPorEncima with the point's z.
		TSector pSector = null;
		if ((x >= m_MinX) && (x < m_MaxX) && (y >= m_MinY) && (y < m_MaxY)) {
			pSector = m_HashSectores.FindSectorHash3DPorEncima(x, y, z);
		}
		return pSector;
	}
	//////////////////////////////////////////
	public TSector FindSector3DPorEncima(TVector3 vPunto) { return FindSector3DPorEncima(vPunto.x, vPunto.y, vPunto.z); }

	//////////////////////////////////////////
	public TSector FindSectorFlood(TSector pSectorInicial, float x, float y) {
		// Finds the sector containing (x, y), starting from a known sector. It returns the start
		// itself if it contains the point, otherwise the result of a greedy flood outward through
		// walls, otherwise the grid hash result. The flood first raises visit stamps on every map,
		// so it must not run inside another visit-stamp search.
		CMapa pMapa = this;

		TSector pretSector = null;

		TSector pSector = pSectorInicial;
		if (pSectorInicial.PuntoEnSector(x, y)) {
			pretSector = pSector;
		} else {
			TVector2 Destino = new TVector2(x, y);

			pMapa.ResetVisitaSectores();
			pretSector = pMapa.FindSectorFloodRecursiva(pSectorInicial, Destino);
		}
		if (pretSector == null) {
			pretSector = FindSector(x, y);
		}
		return pretSector;
	}

	//////////////////////////////////////////
	public TSector FindSectorFlood(TSector pSectInicial, TVector3 vDestino) {
		return FindSectorFlood(pSectInicial, vDestino.x, vDestino.y);
	}

	//////////////////////////////////////////
	public TSector FindSectorDirec(TVector3 PosOrigen, TVector3 PosDestino, TSector pSectorOrigen) {
		TVector2 rPosOrigen = new TVector2(PosOrigen.x, PosOrigen.y);
		TVector2 rPosDestino = new TVector2(PosDestino.x, PosDestino.y);
		return FindSectorDirec(rPosOrigen, rPosDestino, pSectorOrigen);
	}
	//////////////////////////////////////////
	public TSector FindSectorDirec(TVector2 PosOrigen, TVector2 PosDestino, TSector pSectorOrigen) {
		TSector pRetorno = null;
		// Walks the segment sector by sector. Each step asks for the current sector's exit lambda,
		// always measured from PosOrigen, and crosses that wall while the exit lies before the
		// destination (t < 1). The walk stops at the sector holding the destination (t ≥ 1), at t
		// exactly 0, or on leaving the map, which yields null.
		if ((pSectorOrigen != null) && (pSectorOrigen.PuntoEnSector(PosDestino))) {
			pRetorno = pSectorOrigen;
		} else if (pSectorOrigen != null) {
			TSector pSectorActualizado = pSectorOrigen;
			float finalT;
			TPared ParedChoca = null;
			TVector2 rVectorDireccion = new TVector2();
			rVectorDireccion.x = PosDestino.x - PosOrigen.x;
			rVectorDireccion.y = PosDestino.y - PosOrigen.y;
			finalT = GetLambdaSalidaSector(pSectorActualizado, PosOrigen, rVectorDireccion, ref ParedChoca);
			// If the start sector has no exit wall, the result stays null, and callers such as
			// FindSectorCercano fall back to a hash lookup.
			if (ParedChoca != null) {
				pSectorActualizado = ParedChoca.GetOtroSector();
				while ((finalT < 1.0f) && (finalT != 0) && (pSectorActualizado != null)) {
					finalT = GetLambdaSalidaSector(pSectorActualizado, PosOrigen, rVectorDireccion, ref ParedChoca);
					if ((finalT < 1.0f) && (finalT != 0)) {
						pSectorActualizado = ParedChoca.GetOtroSector();
					}
				}
				pRetorno = pSectorActualizado;
			}
		}
		return pRetorno;
	}
	//////////////////////////////////////////
	public TSector FindSectorDirec(TVector3 PosOrigen, TVector2 PosDestino, TSector pSectorOrigen) {
		TVector2 rPosOrigen = new TVector2(PosOrigen.x, PosOrigen.y);
		TVector2 rPosDestino = new TVector2(PosDestino.x, PosDestino.y);
		return FindSectorDirec(rPosOrigen, rPosDestino, pSectorOrigen);
	}
	//////////////////////////////////////////
	public TSector FindSectorDirec(TVector2 PosOrigen, TVector3 PosDestino, TSector pSectorOrigen) {
		TVector2 rPosOrigen = new TVector2(PosOrigen.x, PosOrigen.y);
		TVector2 rPosDestino = new TVector2(PosDestino.x, PosDestino.y);
		return FindSectorDirec(rPosOrigen, rPosDestino, pSectorOrigen);
	}
	//////////////////////////////////////////
	public TSector FindSectorTransitableDirec(TVector2 _vPosOrigen, TVector2 _vDireccion, TSector _pSectorOrigen, ref TVector3 _pvRetPos) {
		// Returns the start sector if it is transitable, with the start position and its floor
		// height. Otherwise it walks along the direction through walls until it enters a
		// transitable sector, and places the result at that crossing, pulled toward the new
		// sector's centroid. If it leaves the map, the result is null and _pvRetPos is not
		// written.
		TSector pRetorno = _pSectorOrigen;
		TVector2 vRetPosFinal = _vPosOrigen;

		if (!pRetorno.EsTransitable()) {
			bool bFound = false;
			while (!bFound && pRetorno != null) {
				TPared ParedChoca = null;
				float finalT = GetLambdaSalidaSector(pRetorno, _vPosOrigen, _vDireccion, ref ParedChoca);
				pRetorno = ParedChoca.GetOtroSector();
				if (pRetorno != null && pRetorno.EsTransitable()) {
					vRetPosFinal.x = _vPosOrigen.x + finalT * _vDireccion.x;
					vRetPosFinal.y = _vPosOrigen.y + finalT * _vDireccion.y;
					DefsMotores.TiraHaciaCentroide(ref vRetPosFinal, pRetorno);
					bFound = true;
				}
			}
		}

		if (pRetorno != null) {
			_pvRetPos.x = vRetPosFinal.x;
			_pvRetPos.y = vRetPosFinal.y;
			_pvRetPos.z = pRetorno.GetAltura(vRetPosFinal);
		}

		return pRetorno;
	}

	//////////////////////////////////////////
	public TSector FindSectorCercano(TVector3 PosOrigen, TVector3 PosDestino, TSector pSectorOrigen) {
		// Tries the directed walk first and falls back to a 3D hash lookup at the destination when
		// the walk fails.
		TSector pSector = FindSectorDirec(PosOrigen, PosDestino, pSectorOrigen);
		if (pSector == null) {
			pSector = FindSector3D(PosDestino);
		}
		return pSector;
	}
	//////////////////////////////////////////
	public TSector FindSectorCercano(TVector3 PosOrigen, TVector2 PosDestino, TSector pSectorOrigen) {
		// 2D destination: the fallback uses the 2D hash lookup.
		TSector pSector = FindSectorDirec(PosOrigen, PosDestino, pSectorOrigen);
		if (pSector == null) {
			pSector = FindSector(PosDestino);
		}
		return pSector;
	}

	//////////////////////////////////////////
	public TSector FindSectorCriteria(TVector3 vPunto, FN_SECTOR_CRITERIA _pFnCriteria) {
		// Bounds-checked hash lookup that lets the hash choose among the sectors at the point
		// using the given criteria delegate.
		TSector pSector = null;
		if ((vPunto.x >= m_MinX) && (vPunto.x < m_MaxX) && (vPunto.y >= m_MinY) && (vPunto.y < m_MaxY)) {
			pSector = m_HashSectores.FindSectorHashCriteria(vPunto.x, vPunto.y, _pFnCriteria);
		}
		return pSector;
	}

	//////////////////////////////////////////
	public bool TraceLine(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		// Pattern shared by the TraceLine* methods: Init places a tracer in pSecOrigen, each loop
		// iteration has it cross one wall (GetPared) into GetSectorActual, and ChocaSi(true) stops
		// it there. Callers read a true GetResult as the destination reached; on false, the last
		// sector reached is GetSectorAnterior. Here the trace stops only on stepping into no
		// sector.
		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);

		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			Tl.ChocaSi(Tl.GetSectorActual() == null);
		}
		// On a stop, the returned point comes from CalcInterseccionAnterior, and the returned wall
		// is the last one crossed.
		if (!(Tl.GetResult())) {
			Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
			ppPared = Tl.GetPared();
		}
		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineGranada(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
								TSector pSecDestino, ref TSector ppUltSectorBajada, ref TVector3 pUltVecBajada) {
		// Grenade path test; the tracer may also drop into a lower sector. It stops on leaving the
		// map, on a sector with EsHastaTecho, or at a wall whose twin's twin is not the wall
		// itself. While the trace continues, the last drop sector and drop position are copied
		// out. Returns true only if the destination is reached in pSecDestino.
		CTraceline Tl = new CTraceline();
		ppUltSectorBajada = null;
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);

		while (Tl.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()) {
			bool bSalir = (Tl.GetSectorActual() == null) || (Tl.GetSectorActual().EsHastaTecho());
			if (!bSalir && (Tl.GetPared() != null) && (Tl.GetPared().GetGemela() != null)) {//CUIDADO PARED GEMELA
				bSalir = !((Tl.GetPared().GetGemela().GetGemela() == Tl.GetPared()));
			}
			if (!bSalir) {
				ppUltSectorBajada = Tl.GetUltimoSectorBajada();
				pUltVecBajada = Tl.GetUltimaPosBajada();
			}
			Tl.ChocaSi(bSalir);
		}
		return(Tl.GetResult() && (pSecDestino == Tl.GetSectorActual()));
	}

	//////////////////////////////////////////
	public bool TraceLineCriteriaPuntoExacto(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
											FN_SECTOR_CRITERIA pFCondicionSectorValido, ref TSector ppSectorMaximo,
											ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		// Like TraceLine, except that any sector rejected by the criteria delegate stops the
		// trace, drops into lower sectors are allowed, and the stop point comes from
		// CalcInterseccionExacta3D.
		CTraceline Tl = new CTraceline();

		Tl.Init(PosOrigen, PosDestino, pSecOrigen);

		while (Tl.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()) {
			bool bChoco = !(pFCondicionSectorValido(Tl.GetSectorActual()));
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			Tl.CalcInterseccionExacta3D(ref pVecMaximaPos);
			ppPared = Tl.GetPared();
		}
		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineVisible(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
									ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		// Line-of-sight test that walks the sector hash along the segment's xy projection and runs
		// TrazaLineaVisionLista on each cell's sectors. Occluders are skipped and only unvisited
		// sectors are tested, so a sector that spans several cells is tested once. It keeps the
		// nearest hit across all cells and returns true only when nothing blocked the segment.
		CMapa pMapa = this;
		TVector3 vColisionMaxima = new TVector3();
		TSector pColisionMaximo = null;
		TPared pParedColisionMaximo = null;

		ppPared = null;
		ppSectorMaximo = null;

		float fLambdaResultMax = 100000000.0F;

		TVector3 vFrom = PosOrigen;
		TVector3 vTo = PosDestino;
		TVector3 vDirec = new TVector3();
		GlobalMembers.SubVector(ref vDirec, vTo, vFrom);

		TVector2 rVectorDireccion = new TVector2();
		rVectorDireccion.x = vDirec.x;
		rVectorDireccion.y = vDirec.y;

		// GetIJCeldaUnsafe maps points to cell indices without checking bounds, so iActual may lie
		// outside the grid; the next check handles that case.
		TVectorI2 iActual = m_HashSectores.GetIJCeldaUnsafe(vFrom.x, vFrom.y);
		TVectorI2 iFinal = m_HashSectores.GetIJCeldaUnsafe(vTo.x, vTo.y);

		//Esto en otros lados puede verse bastante pesado porque podriamos distinguir un lateral 
		//Pero no esta claro si algún punto del origne podría tener otro lateral más cercano si alinea el vector direc
		//Lo he puesto asi porque siempre tiene que entrar (esto es para el cursor y para el TraceLine de entrada incluso (?)) y casi siempre estara fuera del mapa con lo que en cliente casi no existira
		if (!(m_HashSectores.CeldaValida(iActual))) {
			TVector2 TVecMundoNO = new TVector2();
			TVector2 TVecMundoSE = new TVector2();
			CalcEsquinasHash(ref TVecMundoNO, ref TVecMundoSE);

			bool bEntra = false;

			if (vDirec.y != 0) {
				if (vFrom.y > TVecMundoSE.y) {
					float new_x = ((vFrom.x + ((TVecMundoSE.y - vFrom.y) * (vDirec.x) / (vDirec.y))));
					if ((new_x >= TVecMundoNO.x) && (new_x < TVecMundoSE.x)) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(new_x, (TVecMundoSE.y - 1.0f));
						bEntra = true;
					}
				} else if (vFrom.y < TVecMundoNO.y) {
					float new_x = ((vFrom.x + ((TVecMundoNO.y - vFrom.y) * (vDirec.x) / (vDirec.y))));
					if ((new_x >= TVecMundoNO.x) && (new_x < TVecMundoSE.x)) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(new_x, TVecMundoNO.y + 1.0f);
						bEntra = true;
					}
				}
			}

			if (vDirec.x != 0) {
				if (vFrom.x > TVecMundoSE.x) {
					float new_y = ((vFrom.y) + ((TVecMundoSE.x) - (vFrom.x)) * (vDirec.y) / (vDirec.x));
					if (((new_y >= TVecMundoNO.y) && (new_y < TVecMundoSE.y))) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(TVecMundoSE.x - 1.0f, new_y);
						bEntra = true;
					}
				} else if (vFrom.x < TVecMundoNO.x) {
					float new_y = ((vFrom.y) + ((TVecMundoNO.x) - (vFrom.x)) * (vDirec.y) / (vDirec.x));
					if (((new_y >= TVecMundoNO.y) && (new_y < TVecMundoSE.y))) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(TVecMundoNO.x + 1.0f, new_y);
						bEntra = true;
					}
				}
			}
			if (!bEntra) {
				return false;
			}
		}

		///////////
		bool bSalir = false;

		// Visit stamps are raised on all maps so SOLO_SECTORES_NO_VISITADOS starts clean for this
		// walk.
		pMapa.ResetVisitaSectores();

		TPeticionTrazaLinea pTrazaLineaVisionLista = new TPeticionTrazaLinea();
		do {
			TSector[] pSectCeldaActual = null;
			ushort numsectorescelda = m_HashSectores.GetSectoresCelda(iActual.x, iActual.y, ref pSectCeldaActual);
			if (numsectorescelda > 0) {
				pTrazaLineaVisionLista.pSectorColision = null;
				pTrazaLineaVisionLista.pParedColision = null;
				// RAYOS_HASTA_PRIMERA_COLISION makes TrazaLineaVisionLista examine every sector of
				// the cell instead of stopping at the first hit.
				pTrazaLineaVisionLista.Init(PosOrigen, vDirec, FLAG_PETICION.SOLO_SECTORES_NO_VISITADOS | FLAG_PETICION.SKIP_OCLUSORES
								| FLAG_PETICION.RAYOS_HASTA_PRIMERA_COLISION,
											  pSectCeldaActual, numsectorescelda);


				TrazaLineaVisionLista(pTrazaLineaVisionLista);

				// BÚSQUEDA DE LA COLISIÓN CON LA LAMBDA MENOR!!!!!!!!!!!!!
				if (pTrazaLineaVisionLista.fLambdaColision > -10000.0F) {
					if (pTrazaLineaVisionLista.fLambdaColision < fLambdaResultMax) {
						if ((pTrazaLineaVisionLista.pSectorColision != null) || (pTrazaLineaVisionLista.pParedColision != null)) {
							fLambdaResultMax = pTrazaLineaVisionLista.fLambdaColision;
							if (pTrazaLineaVisionLista.pSectorColision != null) {
								pColisionMaximo = pTrazaLineaVisionLista.pSectorColision;
								GlobalMembers.AddScaledVector(ref vColisionMaxima, vFrom, vDirec, pTrazaLineaVisionLista.fLambdaColision);
								vColisionMaxima.z = pColisionMaximo.GetAltura(new TVector2(vColisionMaxima.x, vColisionMaxima.y));
								pParedColisionMaximo = null;
							} else if (pTrazaLineaVisionLista.pParedColision != null) {
								pColisionMaximo = null;
								GlobalMembers.AddScaledVector(ref vColisionMaxima, vFrom, vDirec, pTrazaLineaVisionLista.fLambdaColision);
								pParedColisionMaximo = pTrazaLineaVisionLista.pParedColision;
							}
						}
					}
				}
			}

			// SALTAMOS A LA SIGUIENTE CELDA

			TVector2 vTecho = new TVector2();
			// Cell box: the top-left corner comes from the cell indices and the far corner is one
			// cell size further. GetLadoSalidaBox reports which side the line leaves through, and
			// the walk moves to that neighbour. Passing the destination cell's index on that axis
			// ends the walk.
			vTecho.x = m_HashSectores.GetXCelda(iActual.x);
			vTecho.y = m_HashSectores.GetYCelda(iActual.y);
			TVector2 vSuelo = new TVector2();
			vSuelo.x = vTecho.x + m_HashSectores.GetTamanoCelda();
			vSuelo.y = vTecho.y + m_HashSectores.GetTamanoCelda();
			TVector2 vPos2d = new TVector2(vFrom.x, vFrom.y);

			TLadosBox eSalida = Intersecciones.GetLadoSalidaBox(vTecho, vSuelo, vPos2d, rVectorDireccion);

			switch (eSalida) {
				case TLadosBox.LADO_ARRIBA:
					iActual.y--;
					bSalir = iActual.y < iFinal.y;
					break;
				case TLadosBox.LADO_ABAJO:
					iActual.y++;
					bSalir = iActual.y > iFinal.y;
					break;
				case TLadosBox.LADO_IZQUIERDO:
					iActual.x--;
					bSalir = iActual.x < iFinal.x;
					break;
				case TLadosBox.LADO_DERECHO:
					iActual.x++;
					bSalir = iActual.x > iFinal.x;
					break;
				case TLadosBox.LADO_NINGUNO:// line doesn't cross box. Force exit
					iActual.x = -1;
					bSalir = true;
					break;
			}

		} while ((m_HashSectores.CeldaValida(iActual)) && (!bSalir));

		pVecMaximaPos = vColisionMaxima;
		ppSectorMaximo = pColisionMaximo;
		ppPared = pParedColisionMaximo;

		// True only when no hit lowered the lambda from its starting value of 100000000.
		return (fLambdaResultMax == 100000000.0F);
	}

	//////////////////////////////////////////
	public bool TraceLineVisible(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen) {
		// Boolean line-of-sight variant: the same grid walk, using the Peticion_TraceLineVisible
		// field as the request. Without RAYOS_HASTA_PRIMERA_COLISION, each cell stops at its first
		// hitting sector, and the walk ends as soon as any cell reports a lambda below 100000000.
		CMapa pMapa = this;
		TVector3 vFrom = PosOrigen;
		TVector3 vTo = PosDestino;
		TVector3 vDirec = new TVector3();

		GlobalMembers.SubVector(ref vDirec, vTo, vFrom);
		TVector2 rVectorDireccion;
		rVectorDireccion = new TVector2();
		rVectorDireccion.x = vDirec.x;
		rVectorDireccion.y = vDirec.y;

		TVectorI2 iActual = m_HashSectores.GetIJCeldaUnsafe(vFrom.x, vFrom.y);
		TVectorI2 iFinal = m_HashSectores.GetIJCeldaUnsafe(vTo.x, vTo.y);

		//Esto en otros lados puede verse bastante pesado porque podriamos distinguir un lateral 
		//Pero no esta claro si algún punto del origne podría tener otro lateral más cercano si alinea el vector direc
		//Lo he puesto asi porque siempre tiene que entrar (esto es para el cursor y para el TraceLine de entrada incluso (?)) y casi siempre estara fuera del mapa con lo que en cliente casi no existira
		if (!(m_HashSectores.CeldaValida(iActual))) {
			TVector2 TVecMundoNO = new TVector2();
			TVector2 TVecMundoSE = new TVector2();
			CalcEsquinasHash(ref TVecMundoNO, ref TVecMundoSE);
			bool bEntra = false;

			if (vDirec.y != 0) {
				if (vFrom.y > TVecMundoSE.y) {
					float new_x = ((vFrom.x + ((TVecMundoSE.y - vFrom.y) * (vDirec.x) / (vDirec.y))));
					if ((new_x >= TVecMundoNO.x) && (new_x < TVecMundoSE.x)) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(new_x, (TVecMundoSE.y - 1.0f));
						bEntra = true;
					}
				} else if (vFrom.y < TVecMundoNO.y) {
					float new_x = ((vFrom.x + ((TVecMundoNO.y - vFrom.y) * (vDirec.x) / (vDirec.y))));
					if ((new_x >= TVecMundoNO.x) && (new_x < TVecMundoSE.x)) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(new_x, TVecMundoNO.y + 1.0f);
						bEntra = true;
					}
				}
			}

			if (vDirec.x != 0) {
				if (vFrom.x > TVecMundoSE.x) {
					float new_y = ((vFrom.y) + ((TVecMundoSE.x) - (vFrom.x)) * (vDirec.y) / (vDirec.x));
					if (((new_y >= TVecMundoNO.y) && (new_y < TVecMundoSE.y))) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(TVecMundoSE.x - 1.0f, new_y);
						bEntra = true;
					}
				} else if (vFrom.x < TVecMundoNO.x) {
					float new_y = ((vFrom.y) + ((TVecMundoNO.x) - (vFrom.x)) * (vDirec.y) / (vDirec.x));
					if (((new_y >= TVecMundoNO.y) && (new_y < TVecMundoSE.y))) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(TVecMundoNO.x + 1.0f, new_y);
						bEntra = true;
					}
				}
			}
			if (!bEntra) {
				return false;
			}
		}

		///////////
		bool bSalir = false;

		Peticion_TraceLineVisible.fLambdaColision = 100000000.0F;
		float fLambdaResultMax = 100000000.0F;

		pMapa.ResetVisitaSectores();

		do {
			TSector[] pSectCeldaActual = null;
			ushort numsectorescelda = m_HashSectores.GetSectoresCelda(iActual.x, iActual.y, ref pSectCeldaActual);
			if (numsectorescelda > 0) {
				Peticion_TraceLineVisible.pSectorColision = null;
				Peticion_TraceLineVisible.pParedColision = null;
				Peticion_TraceLineVisible.Init(vFrom, vDirec, FLAG_PETICION.SOLO_SECTORES_NO_VISITADOS | FLAG_PETICION.SKIP_OCLUSORES,
							  pSectCeldaActual, numsectorescelda);
				TrazaLineaVisionLista(Peticion_TraceLineVisible);
				// Takes the request's lambda after each non-empty cell; the do-while condition
				// reads it to stop early.
				fLambdaResultMax = Peticion_TraceLineVisible.fLambdaColision;
			}

			// SALTAMOS A LA SIGUIENTE CELDA
			TVector2 vTecho = new TVector2();
			vTecho.x = m_HashSectores.GetXCelda(iActual.x);
			vTecho.y = m_HashSectores.GetYCelda(iActual.y);
			TVector2 vSuelo = new TVector2();
			vSuelo.x = vTecho.x + m_HashSectores.GetTamanoCelda();
			vSuelo.y = vTecho.y + m_HashSectores.GetTamanoCelda();
			TVector2 vPos2d = new TVector2(vFrom.x, vFrom.y);

			TLadosBox eSalida = Intersecciones.GetLadoSalidaBox(vTecho, vSuelo, vPos2d, rVectorDireccion);


			switch (eSalida) {
				case TLadosBox.LADO_ARRIBA:
					iActual.y--;
					bSalir = iActual.y < iFinal.y;
					break;
				case TLadosBox.LADO_ABAJO:
					iActual.y++;
					bSalir = iActual.y > iFinal.y;
					break;
				case TLadosBox.LADO_IZQUIERDO:
					iActual.x--;
					bSalir = iActual.x < iFinal.x;
					break;
				case TLadosBox.LADO_DERECHO:
					iActual.x++;
					bSalir = iActual.x > iFinal.x;
					break;
				case TLadosBox.LADO_NINGUNO:// line doesn't cross box. Force exit
					iActual.x = -1;
					bSalir = true;
					break;
			}

		} while ((fLambdaResultMax >= 100000000.0F) && (m_HashSectores.CeldaValida(iActual)) && (!bSalir));
		return (fLambdaResultMax == 100000000.0F);
	}

	//////////////////////////////////////////
	public bool TraceLinePermiteExplosion(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
											ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		//Es como el TraceLineVisible pero usamos como criterio de choque los metodos de oclusor explosion del sesctor y SIEMPRE hasta el fina
		float pendiente = (PosDestino.z - PosOrigen.z) / 1.0f;
		// pendiente is the rise over the whole segment, lambda 0 to 1. At each wall crossing, the
		// slope needed to clear the higher floor is (max floor - origin z)/lambda, and if that
		// exceeds pendiente the ray passes under the top and stops. Example: origin z 0,
		// destination z 10, and a floor 6 high at lambda 0.5 needs 12, so the trace stops. A
		// crossing at lambda 0 stops only if the new floor is higher.
		bool alcanzadotecho = false;

		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		// A blast that starts in an out-of-map sector stops at once.
		if ((pSecOrigen != null) && pSecOrigen.EstaFueraDelMapa()) {
			Tl.ChocaSi(true);
		}

		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			// Explosion occluders stop the trace outright, before any height test.
			bool bComprueboChoqueSector = Tl.GetSectorActual().EsOclusorExplosiones();

			if (!bComprueboChoqueSector) {
				TVector2 interseccion = new TVector2();
				Tl.CalcInterseccion2D(ref interseccion);
				float alturaanterior = Tl.GetSectorAnterior().GetAltura(interseccion);
				float alturaactual = Tl.GetSectorActual().GetAltura(interseccion);
				if ((Tl.GetLambdaPared() == 0.0f)) {
					if ((alturaactual > alturaanterior)) {
						bComprueboChoqueSector = true;
					}
				} else {
					float pendienterescate = (Unity.Mathematics.math.max(alturaanterior, alturaactual) - PosOrigen.z) / Tl.GetLambdaPared();
					if ((pendiente < pendienterescate)) {
						bComprueboChoqueSector = true;
					}
				}

				// Passing under any covered sector marks that something overhead may block the
				// ray; this is checked afterwards against the superposed sectors.
				if (Tl.GetSectorActual().EstaCubierto()) {
					alcanzadotecho = true;
				}
			}

			Tl.ChocaSi(bComprueboChoqueSector);
		}

		// A clear trace that went under cover is checked against every superposed sector except
		// the origin; the zero lambda asks for all of them. A hit there also stops the tracer and
		// supplies the returned sector and point.
		if ((Tl.GetResult() && alcanzadotecho)) {
			TVector3 direc3DTraceline = new TVector3();
			GlobalMembers.SubVector(ref direc3DTraceline, PosDestino, PosOrigen);
			float fLambdaChocadaSobreTraceline = 0.0F;
			TSector pSectorEncontradoAntesDe = TrazaLineaVisionSuperpuestos(Tl, PosOrigen, direc3DTraceline, pSecOrigen, ref fLambdaChocadaSobreTraceline, true);
			if (pSectorEncontradoAntesDe != null) {
				GlobalMembers.AddScaledVector(ref pVecMaximaPos, PosOrigen, direc3DTraceline, fLambdaChocadaSobreTraceline);
				ppSectorMaximo = pSectorEncontradoAntesDe;
			}
		} else {
			// Otherwise, a stop reports the 3D point at the previous crossing and the last sector
			// reached, and a clear trace reports the destination sector.
			if (!(Tl.GetResult())) {
				Tl.CalcInterseccion3DAnterior(ref pVecMaximaPos);
			}
			if (Tl.GetResult()) {
				ppSectorMaximo = Tl.GetSectorActual();
			} else {
				ppSectorMaximo = Tl.GetSectorAnterior();
			}
		}
		return Tl.GetResult();

	}

	//////////////////////////////////////////
	public bool TraceLinePermiteExplosion(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
											ref TSector ppSectorMaximo) {
		// Same test as the overload above, without the hit point.
		float pendiente = (PosDestino.z - PosOrigen.z) / 1.0f;
		bool alcanzadotecho = false;

		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		if ((pSecOrigen != null) && pSecOrigen.EstaFueraDelMapa()) {
			Tl.ChocaSi(true);
		}

		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			bool bComprueboChoqueSector = Tl.GetSectorActual().EsOclusorExplosiones();

			if (!bComprueboChoqueSector) {
				TVector2 interseccion = new TVector2();
				Tl.CalcInterseccion2D(ref interseccion);
				float alturaanterior = Tl.GetSectorAnterior().GetAltura(interseccion);
				float alturaactual = Tl.GetSectorActual().GetAltura(interseccion);
				if ((Tl.GetLambdaPared() == 0.0f)) {
					if ((alturaactual > alturaanterior)) {
						bComprueboChoqueSector = true;
					}
				} else {
					float pendienterescate = (Unity.Mathematics.math.max(alturaanterior, alturaactual) - PosOrigen.z) / Tl.GetLambdaPared();
					if ((pendiente < pendienterescate)) {
						bComprueboChoqueSector = true;
					}
				}

				if (Tl.GetSectorActual().EstaCubierto()) {
					alcanzadotecho = true;
				}
			}

			Tl.ChocaSi(bComprueboChoqueSector);
		}

		if ((Tl.GetResult() && alcanzadotecho)) {
			TVector3 direc3DTraceline = new TVector3();
			GlobalMembers.SubVector(ref direc3DTraceline, PosDestino, PosOrigen);
			float fLambdaChocadaSobreTraceline = 0.0F;
			TSector pSectorEncontradoAntesDe = TrazaLineaVisionSuperpuestos(Tl, PosOrigen, direc3DTraceline, pSecOrigen, ref fLambdaChocadaSobreTraceline, true);
			if (pSectorEncontradoAntesDe != null) {
				ppSectorMaximo = pSectorEncontradoAntesDe;
			}
		} else if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	public bool TraceLinePermiteExplosion(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen) {
		TSector tmp = null;
		return TraceLinePermiteExplosion(PosOrigen, PosDestino, pSecOrigen, ref tmp);
	}

	//////////////////////////////////////////
	public bool TraceLineVisibleHastaObservador(TVector3 PosOrigen, CTransformacionMundo Transform, TSector pSecOrigen,
										ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		// Passes the cosines and sines of the transform's turn and tilt to the numeric overload.
		return TraceLineVisibleHastaObservador(PosOrigen, Transform.GetCosGiro(), Transform.GetSinGiro(),
				   Transform.GetCosInclinacion(), Transform.GetSinInclinacion(), pSecOrigen,
				   ref ppSectorMaximo, ref pVecMaximaPos, ref ppPared);
	}
	//////////////////////////////////////////
	public bool TraceLineVisibleHastaObservador(TVector3 PosOrigen, TAngulo Giro, TAngulo Inclinacion, TSector pSecOrigen,
									ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		float cz, sz, cx, sx;
		Giro.SinCos(out sz, out cz);
		Inclinacion.SinCos(out sx, out cx);
		return TraceLineVisibleHastaObservador(PosOrigen, cz, sz, cx, sx, pSecOrigen, ref ppSectorMaximo, ref pVecMaximaPos, ref ppPared);
	}
	//////////////////////////////////////////
	public bool TraceLineVisibleHastaObservador(TVector3 PosOrigen, TAngulo Giro, TAngulo Inclinacion, TSector pSecOrigen) {
		float cz, sz, cx, sx;
		Giro.SinCos(out sz, out cz);
		Inclinacion.SinCos(out sx, out cx);
		return TraceLineVisibleHastaObservador(PosOrigen, cz, sz, cx, sx, pSecOrigen);
	}

	//////////////////////////////////////////
	public bool TraceLineVisibleHastaObservador(TVector3 PosOrigen, float cz, float sz, float cx, float sx, TSector pSecOrigen,
										ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		//CUIDADO ASUMIENDO QUE NO MIRAMOS A POR ENCIMA DE 90 GRADOS
		//pVecDireccion hace referencia a la proyección sobro XY de la dirección tomada sobre XYZ que es compleja y depende de la inclinacion y el giro
		float maxAltura = m_MaxZ + 100.0f;
		// Builds a target point at height m_MaxZ + 100 along the view direction. The origin is
		// rotated into the view frame by the turn (cz, sz) and tilt (cx, sx), y in that frame is
		// solved so that world z equals maxAltura, and the point is rotated back. With cz=1, sz=0,
		// cx=0, sx=1 the target is (x, y, maxAltura), straight above the origin.
		TVector3 pPosIntermedia = new TVector3();
		pPosIntermedia.x = PosOrigen.x * cz + PosOrigen.y * sz;
		pPosIntermedia.z = PosOrigen.x * sz * sx + PosOrigen.y * (-cz * sx) + PosOrigen.z * (-cx);
		pPosIntermedia.y = ((pPosIntermedia.z * (-cx)) - maxAltura) / (-sx);
		TVector3 pPosTecho = new TVector3();
		pPosTecho.x = pPosIntermedia.x * cz + pPosIntermedia.y * sz * cx + pPosIntermedia.z * sz * sx;
		pPosTecho.y = pPosIntermedia.x * sz + pPosIntermedia.y * (-cz * cx)   + pPosIntermedia.z * (-cz * sx);
		pPosTecho.z = maxAltura;

		ppPared = null;
		// Rise over the whole segment; magnitudes under 0.0001 are treated as flat.
		float pendienteTecho = (pPosTecho.z - PosOrigen.z) / 1.0f;
		if (Unity.Mathematics.math.abs(pendienteTecho) < 0.0001) {
			pendienteTecho = 0.0f;
		}

		bool localAlcanzadoTecho = false;
		bool CompruebaPAred = false;
		CTraceline Tlocal = new CTraceline();
		Tlocal.Init(PosOrigen, pPosTecho, pSecOrigen);

		// Same slope test as TraceLinePermiteExplosion, with drops into lower sectors allowed.
		// Covered sectors passed on the way are remembered.
		while (Tlocal.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()) {
			TVector2 interseccion = new TVector2();
			Tlocal.CalcInterseccion2D(ref interseccion);
			float alturaanterior = Tlocal.GetSectorAnterior().GetAltura(interseccion);
			float alturaactual = Tlocal.GetSectorActual().GetAltura(interseccion);
			if ((Tlocal.GetLambdaPared() == 0.0f)) {
				if ((alturaactual > alturaanterior)) {
					CompruebaPAred = true;
				}
			} else {
				float pendienterescate = (Unity.Mathematics.math.max(alturaanterior, alturaactual) - PosOrigen.z) / Tlocal.GetLambdaPared();
				if ((pendienteTecho < pendienterescate)) {
					CompruebaPAred = true;
				}
			}

			if (Tlocal.GetSectorActual().EstaCubierto()) {
				localAlcanzadoTecho = true;
			}

			Tlocal.ChocaSi(CompruebaPAred);
		}
		// Reaching the destination while still in a covered origin sector also counts as having
		// been under cover.
		if (Tlocal.GetResult() && (Tlocal.GetSectorActual() == pSecOrigen) && (Tlocal.GetSectorActual().EstaCubierto()))
		{
			localAlcanzadoTecho = true;
		}

		if (Tlocal.GetResult() && localAlcanzadoTecho)//Doy por supuesto que si el local ha llegado al final llegará al soporterior pq de momento todos los parches que me han mandado son transparentes isotrópicos homogeneos
		{
			TVector3 pDireccionPorTecho = new TVector3();
			GlobalMembers.SubVector(ref pDireccionPorTecho, pPosTecho, PosOrigen);
			// Under cover, each superposed sector other than the origin is intersected with the
			// segment. The first hit stops the tracer, which ends the loop through its condition,
			// and that hit's point, sector and wall are written out.
			for (uint i = 0; (i < GetNumSuperpuestos()) && (Tlocal.GetResult()); i++) {
				TSector pSectorSuperpuesto = GetSectorSuperpuesto(i);
				if (pSectorSuperpuesto != pSecOrigen) {
					TVector2 puntoenzz = new TVector2();
					float fLambdaChocadaSectorSuperpuesto = CVolColision.IntersecaSegmentoSector(PosOrigen, pDireccionPorTecho, pSectorSuperpuesto, ref puntoenzz);
					Tlocal.ChocaSi(!(fLambdaChocadaSectorSuperpuesto == -10000.0f));
					if (!(Tlocal.GetResult())) {
						GlobalMembers.AddScaledVector(ref pVecMaximaPos, PosOrigen, pDireccionPorTecho, fLambdaChocadaSectorSuperpuesto);
						ppSectorMaximo = pSectorSuperpuesto;
						ppPared = Tlocal.GetPared();
					}
				}
			}
		}

		// After a stop, the 3D point at the previous crossing, the last sector reached and the
		// tracer's wall are returned.
		if (!(Tlocal.GetResult())) {
			//Seria una linea vertical
			if (!(Tlocal.GetResult())) {
				Tlocal.CalcInterseccion3DAnterior(ref pVecMaximaPos);
			}
			if (Tlocal.GetResult()) {
				ppSectorMaximo = Tlocal.GetSectorActual();
			} else {
				ppSectorMaximo = Tlocal.GetSectorAnterior();
			}
			ppPared = Tlocal.GetPared();
		}
		// Visible when the target was reached, or when the trace stopped at a wall with no sector
		// behind it, which is the map's edge.
		return(Tlocal.GetResult() || ((Tlocal.GetPared() != null) && (Tlocal.GetPared().GetOtroSector() == null)));
	}

	//////////////////////////////////////////
	public bool TraceLineVisibleHastaObservador(TVector3 PosOrigen, float cz, float sz, float cx, float sx, TSector pSecOrigen) {
		//CUIDADO ASUMIENDO QUE NO MIRAMOS A POR ENCIMA DE 90 GRADOS
		//pVecDireccion hace referencia a la proyección sobro XY de la dirección tomada sobre XYZ que es compleja y depende de la inclinacion y el giro
		float maxAltura = m_MaxZ + 100.0f;

		// Boolean variant of the overload above: the same target point and tests, without
		// reporting where the ray stopped.
		TVector3 pPosIntermedia = new TVector3();
		pPosIntermedia.x = PosOrigen.x * cz + PosOrigen.y * sz;
		pPosIntermedia.z = PosOrigen.x * sz * sx + PosOrigen.y * (-cz * sx) + PosOrigen.z * (-cx);
		pPosIntermedia.y = ((pPosIntermedia.z * (-cx)) - maxAltura) / (-sx);
		TVector3 pPosTecho = new TVector3();
		pPosTecho.x = pPosIntermedia.x * cz + pPosIntermedia.y * sz * cx + pPosIntermedia.z * sz * sx;
		pPosTecho.y = pPosIntermedia.x * sz + pPosIntermedia.y * (-cz * cx)   + pPosIntermedia.z * (-cz * sx);
		pPosTecho.z = maxAltura;
		


		float pendienteTecho = (pPosTecho.z - PosOrigen.z) / 1.0f;
		if (Unity.Mathematics.math.abs(pendienteTecho) < 0.0001) {
			pendienteTecho = 0.0f;
		}

		bool localAlcanzadoTecho = false;
		bool CompruebaPAred = false;
		CTraceline Tlocal = new CTraceline();
		Tlocal.Init(PosOrigen, pPosTecho, pSecOrigen);

		while (Tlocal.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()) {
			TVector2 interseccion = new TVector2();
			Tlocal.CalcInterseccion2D(ref interseccion);
			float alturaanterior = Tlocal.GetSectorAnterior().GetAltura(interseccion);
			float alturaactual = Tlocal.GetSectorActual().GetAltura(interseccion);
			if ((Tlocal.GetLambdaPared() == 0.0f)) {
				if ((alturaactual > alturaanterior)) {
					CompruebaPAred = true;
				}
			} else {
				float pendienterescate = (Unity.Mathematics.math.max(alturaanterior, alturaactual) - PosOrigen.z) / Tlocal.GetLambdaPared();
				if ((pendienteTecho < pendienterescate)) {
					CompruebaPAred = true;
				}
			}

			if (Tlocal.GetSectorActual().EstaCubierto()) {
				localAlcanzadoTecho = true;
			}

			Tlocal.ChocaSi(CompruebaPAred);
		}
		if (Tlocal.GetResult() && (Tlocal.GetSectorActual() == pSecOrigen) && (Tlocal.GetSectorActual().EstaCubierto()))
		{
			localAlcanzadoTecho = true;
		}

		if (Tlocal.GetResult() && localAlcanzadoTecho)//Doy por supuesto que si el local ha llegado al final llegará al soporterior pq de momento todos los parches que me han mandado son transparentes isotrópicos homogeneos
		{
			TVector3 pDireccionPorTecho = new TVector3();
			GlobalMembers.SubVector(ref pDireccionPorTecho, pPosTecho, PosOrigen);
			for (uint i = 0; (i < GetNumSuperpuestos()) && (Tlocal.GetResult()); i++) {
				TSector pSectorSuperpuesto = GetSectorSuperpuesto(i);
				if (pSectorSuperpuesto != pSecOrigen) {
					TVector2 puntoenzz = new TVector2();
					float fLambdaChocadaSectorSuperpuesto = CVolColision.IntersecaSegmentoSector(PosOrigen, pDireccionPorTecho, pSectorSuperpuesto, ref puntoenzz);
					Tlocal.ChocaSi(!(fLambdaChocadaSectorSuperpuesto == -10000.0f));
				}
			}
		}
		return(Tlocal.GetResult() || ((Tlocal.GetPared() != null) && (Tlocal.GetPared().GetOtroSector() == null)));
	}

	//////////////////////////////////////////
	public bool TraceLineFlags(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, uint uFlagsOn, uint uFlagsOff, ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		// Each sector entered must carry every bit of uFlagsOn and none of uFlagsOff. Example:
		// with on 0b0101 and off 0b0010, flags 0b0111 are rejected (off bit set), 0b0100 are
		// rejected (bit 0b0001 missing), and 0b1101 are accepted.
		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			uint flags = Tl.GetSectorActual().GetFlags();
			bool bChoco = ((flags & uFlagsOn) != uFlagsOn) || ((flags & uFlagsOff) != 0);
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
		}
		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMove(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
								float fMaxSubida, float fMaxBajada, ref TSector ppSectorMaximo,
								ref TVector3 pVecMaximaPos, ref TPared ppRetPared) {
		// Walk test with step limits. Non-transitable sectors stop it, and so do walls whose
		// fSaltoMaximo exceeds fMaxBajada when the wall has flag bit 262144, or fMaxSubida
		// otherwise. Example with fMaxSubida 50 and fMaxBajada 200: a 120 step stops the trace
		// unless the wall carries that bit. Uses the temp_T1 field, so it must not be nested with
		// itself.
		temp_T1.Init(PosOrigen, PosDestino, pSecOrigen);
		while (temp_T1.NoChoqueYDestinoNoAlcanzado()) {
			bool bChoco = !(temp_T1.GetSectorActual().EsTransitable());
			if (!bChoco) {
				TPared pPared = temp_T1.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > fMaxBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > fMaxSubida;
				}
			}
			temp_T1.ChocaSi(bChoco);
		}
		if (!(temp_T1.GetResult())) {
			temp_T1.CalcInterseccionAnterior(ref pVecMaximaPos);
		}
		if (temp_T1.GetResult()) {
			ppSectorMaximo = temp_T1.GetSectorActual();
		} else {
			ppSectorMaximo = temp_T1.GetSectorAnterior();
		}
		// The blocking wall is returned only on a stop; a clear path reports null.
		if (!(temp_T1.GetResult())) {
			ppRetPared = temp_T1.GetPared();
		} else {
			ppRetPared = null;
		}
		return temp_T1.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMove(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, float fMaxSubida, float fMaxBajada, ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		TPared tPared = null;
		return TraceLineMove(PosOrigen, PosDestino, pSecOrigen, fMaxSubida, fMaxBajada, ref ppSectorMaximo, ref pVecMaximaPos, ref tPared);
	}

	//////////////////////////////////////////
	public bool TraceLineMove(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, float fMaxSubida, float fMaxBajada, ref TSector ppSectorMaximo) {
		// Same test on a local tracer, reporting only the last sector reached.
		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			bool bChoco = !(Tl.GetSectorActual().EsTransitable());
			if (!bChoco) {
				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > fMaxBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > fMaxSubida;
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMove(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, float fMaxSubida, float fMaxBajada) {
		TSector tmp = null;
		return TraceLineMove(PosOrigen, PosDestino, pSecOrigen, fMaxSubida, fMaxBajada, ref tmp);
	}

	//////////////////////////////////////////
	public bool TraceLineMoveVehiculosRascado(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
								float fMaxSubida, float fMaxBajada, ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		// Vehicle variant: out-of-map sectors also stop the trace.
		CTraceline Tl = new CTraceline();

		Tl.Init(PosOrigen, PosDestino, pSecOrigen);

		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			bool bChoco = !(Tl.GetSectorActual().EsTransitable()) || (Tl.GetSectorActual().EstaFueraDelMapa());
			if (!bChoco) {
				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > fMaxBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > fMaxSubida;
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
		}

		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}

		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveVehiculosRascado(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
								float fMaxSubida, float fMaxBajada, ref TSector ppSectorMaximo) {
		TVector3 tmp = new TVector3();
		return TraceLineMoveVehiculosRascado(PosOrigen, PosDestino, pSecOrigen, fMaxSubida, fMaxBajada, ref ppSectorMaximo, ref tmp);
	}

	//////////////////////////////////////////
	public bool TraceLineMoveCriteria(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, float fMaxSubida, float fMaxBajada, FN_SECTOR_CRITERIA pFCondicionSectorValido, ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		// The criteria delegate replaces the transitable check; step limits apply as in
		// TraceLineMove.
		CTraceline Tl = new CTraceline();

		Tl.Init(PosOrigen, PosDestino, pSecOrigen);

		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			bool bChoco = !(pFCondicionSectorValido(Tl.GetSectorActual()));
			if (!bChoco) {
				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > fMaxBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > fMaxSubida;
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
			ppPared = Tl.GetPared();
		}
		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConEsquivablesCriteria(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
									float fMaxSubida, float fMaxBajada, FN_SECTOR_CRITERIA pFCondicionSectorValido,
									ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared,
									CBicho pBichoAObviar = null, TAlgoEsquivable pDestAlgoEsquivableChoque = null) {
		// Movement test that also stops at esquivable objects in each sector, skipping
		// pBichoAObviar. The origin sector is checked before the loop; later sectors only after
		// their wall passes the criteria and the step limits. fLambdaChocada stays at 100000000
		// unless an object was hit.
		TAlgoEsquivable VolEsquivable = new TAlgoEsquivable();
		TAlgoEsquivable VolChoque = new TAlgoEsquivable();
		VolEsquivable.Init(pBichoAObviar);
		CTraceline Tl = new CTraceline();
		float fLambdaChocada = 100000000.0f;
		bool bChocoContraEsquivable = false;
		if (pDestAlgoEsquivableChoque != null) {
			pDestAlgoEsquivableChoque.Init();
		}
		{
			Tl.Init(PosOrigen, PosDestino, pSecOrigen);
			if (pSecOrigen.TieneBichosEsquivables()) {
				fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
				Tl.ChocaSi(fLambdaChocada < 100000000.0f);
				bChocoContraEsquivable = (fLambdaChocada < 100000000.0f);
			}
			while (Tl.NoChoqueYDestinoNoAlcanzado()) {
				bool bChoco = !(pFCondicionSectorValido(Tl.GetSectorActual()));
				TPared pPared = Tl.GetPared();
				if (!bChoco) {
					if ((pPared.GetFlags() & 262144u) != 0) {
						bChoco = pPared.fSaltoMaximo > fMaxBajada;
					} else {
						bChoco = pPared.fSaltoMaximo > fMaxSubida;
					}
					if (!bChoco) {
						if (Tl.GetSectorActual().TieneBichosEsquivables()) {
							fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
							bChoco = fLambdaChocada < 100000000.0f;
							bChocoContraEsquivable = bChoco;
						}
					}
				}
				Tl.ChocaSi(bChoco);
			}
			if (!(Tl.GetResult())) {
				// Stopped by an object: the position backs off 0.2 units from the hit along the 2D
				// direction, or stays at the origin when the hit is within 1 unit. Example:
				// direction (30,40), length 50, hit lambda 0.5 gives 25 units, so the result is
				// origin + (15,20) - (0.12,0.16). A stop at a wall leaves pVecMaximaPos as it was.
				if (fLambdaChocada < 100000000.0f) {
					TVector2 vDireccion2D = new TVector2();
					vDireccion2D.x = PosDestino.x - PosOrigen.x;
					vDireccion2D.y = PosDestino.y - PosOrigen.y;
					float difMaxima = GlobalMembers.ModVector(vDireccion2D);
					if (fLambdaChocada * difMaxima > 1.0f) {
						pVecMaximaPos.x = PosOrigen.x + vDireccion2D.x * fLambdaChocada - (vDireccion2D.x / difMaxima) * 0.2f;
						pVecMaximaPos.y = PosOrigen.y + vDireccion2D.y * fLambdaChocada - (vDireccion2D.y / difMaxima) * 0.2f;
					} else {
						pVecMaximaPos.x = PosOrigen.x;
						pVecMaximaPos.y = PosOrigen.y;
					}
					pVecMaximaPos.z = Tl.GetSectorActual().GetAltura(pVecMaximaPos);
					if (pDestAlgoEsquivableChoque != null) {
						pDestAlgoEsquivableChoque.Init(VolChoque);
					}
				}
				// An object stops the ray inside the current sector, so that sector is reported; a
				// wall or sector stop reports the previous sector instead.
				if (!bChocoContraEsquivable) {
					ppSectorMaximo = Tl.GetSectorAnterior();
				} else {
					ppSectorMaximo = Tl.GetSectorActual();
				}
				ppPared = Tl.GetPared();
			} else if (Unity.Mathematics.math.abs(Tl.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) <= 3.0f) {
				ppSectorMaximo = Tl.GetSectorActual();
				ppPared = Tl.GetPared();
			} else {
				pVecMaximaPos = PosOrigen;
				ppSectorMaximo = pSecOrigen;
				ppPared = Tl.GetPared();
				Tl.ChocaSi(true);
			}
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConEsquivablesCriteria(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
									float fMaxSubida, float fMaxBajada, FN_SECTOR_CRITERIA pFCondicionSectorValido,
									ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		TPared tPared = null;
		return TraceLineMoveConEsquivablesCriteria(PosOrigen, PosDestino, pSecOrigen, fMaxSubida, fMaxBajada, pFCondicionSectorValido, ref ppSectorMaximo, ref pVecMaximaPos, ref tPared);
	}

	//////////////////////////////////////////
	//hay cosas que parecen iguales a las de arriba pero no lo son
	//Otra función para evitar problemas con lo de arriba
	public bool TraceLineMoveConEsquivablesCriteria(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
									float fMaxSubida, float fMaxBajada, FN_SECTOR_CRITERIA pFCondicionSectorValido,
									CBicho pBichoAObviar = null, TAlgoEsquivable pDestAlgoEsquivableChoque = null) {
		// Boolean-only version of the same test, including the 3-unit height check at the
		// destination.
		TAlgoEsquivable VolEsquivableLocal = new TAlgoEsquivable();
		TAlgoEsquivable VolChoqueLocal = new TAlgoEsquivable();
		VolEsquivableLocal.Init(pBichoAObviar);
		CTraceline Tl = new CTraceline();
		float fLambdaChocada = 100000000.0f;
		if (pDestAlgoEsquivableChoque != null) {
			pDestAlgoEsquivableChoque.Init();
		}
		{
			Tl.Init(PosOrigen, PosDestino, pSecOrigen);
			if (pSecOrigen.TieneBichosEsquivables()) {
				fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoqueLocal, VolEsquivableLocal);
				Tl.ChocaSi(fLambdaChocada < 100000000.0f);
			}

			while (Tl.NoChoqueYDestinoNoAlcanzado()) {
				bool bChoco = !(pFCondicionSectorValido(Tl.GetSectorActual()));
				TPared pPared = Tl.GetPared();
				if (!bChoco) {
					if ((pPared.GetFlags() & 262144u) != 0) {
						bChoco = pPared.fSaltoMaximo > fMaxBajada;
					} else {
						bChoco = pPared.fSaltoMaximo > fMaxSubida;
					}
					if (!bChoco) {
						if (Tl.GetSectorActual().TieneBichosEsquivables()) {
							fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoqueLocal, VolEsquivableLocal);
							bChoco = fLambdaChocada < 100000000.0f;
						}
					}
				}
				Tl.ChocaSi(bChoco);
			}
			if (Tl.GetResult()) {
				if (Unity.Mathematics.math.abs(Tl.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) > 3.0f) {
					Tl.ChocaSi(true);
				}
			}
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConEsquivablesCriteriaAlgoEsquivable(TVector3 PosOrigen, TVector3 PosDestino,
								TSector pSecOrigen, float fMaxSubida, float fMaxBajada,
								FN_SECTOR_CRITERIA pFCondicionSectorValido, ref TSector ppSectorMaximo,
								ref TVector3 pVecMaximaPos, ref TPared ppPared,
								TAlgoEsquivable pAlgoEsquivableAObviar = null) {
		// Same as TraceLineMoveConEsquivablesCriteria, except that the object to ignore is given
		// as a TAlgoEsquivable, the 0.2-unit back-off has no 1-unit guard, and a wall stop reports
		// the previous crossing point.
		TAlgoEsquivable VolEsquivable = new TAlgoEsquivable();
		TAlgoEsquivable VolChoque = new TAlgoEsquivable();
		bool bChocoContraEsquivable = false;
		VolEsquivable.Init(pAlgoEsquivableAObviar);
		CTraceline Tl = new CTraceline();
		float fLambdaChocada = 100000000.0f;
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		if (pSecOrigen.TieneBichosEsquivables()) {
			fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
			Tl.ChocaSi(fLambdaChocada < 100000000.0f);
			bChocoContraEsquivable = (fLambdaChocada < 100000000.0f);
		}
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			bool bChoco = !(pFCondicionSectorValido(Tl.GetSectorActual()));
			if (!bChoco) {
				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > fMaxBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > fMaxSubida;
				}
				if (!bChoco) {
					if (Tl.GetSectorActual().TieneBichosEsquivables()) {
						fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
						bChoco = fLambdaChocada < 100000000.0f;
						bChocoContraEsquivable = bChoco;
					}
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			if (fLambdaChocada < 100000000.0f) {
				TVector2 vDireccion2D = new TVector2();
				vDireccion2D.x = PosDestino.x - PosOrigen.x;
				vDireccion2D.y = PosDestino.y - PosOrigen.y;
				float difMaxima = GlobalMembers.ModVector(vDireccion2D);
				pVecMaximaPos.x = PosOrigen.x + vDireccion2D.x * fLambdaChocada - (vDireccion2D.x / difMaxima) * 0.2f;
				pVecMaximaPos.y = PosOrigen.y + vDireccion2D.y * fLambdaChocada - (vDireccion2D.y / difMaxima) * 0.2f;
				pVecMaximaPos.z = Tl.GetSectorActual().GetAltura(pVecMaximaPos);
			} else {
				Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
			}
			if (!bChocoContraEsquivable) {
				ppSectorMaximo = Tl.GetSectorAnterior();
			} else {
				ppSectorMaximo = Tl.GetSectorActual();
			}
			ppPared = Tl.GetPared();
		} else if (Unity.Mathematics.math.abs(Tl.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) <= 3.0f) {
			ppSectorMaximo = Tl.GetSectorActual();
			ppPared = Tl.GetPared();
		} else {
			pVecMaximaPos = PosOrigen;
			ppSectorMaximo = pSecOrigen;
			ppPared = Tl.GetPared();
			Tl.ChocaSi(true);
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMove3D(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
									ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		// 3D move test that checks heights only. With the same slope rule as
		// TraceLinePermiteExplosion, each crossing stops the ray if it passes under the higher
		// floor there; sector type plays no part.
		float pendiente = PosDestino.z - PosOrigen.z;

		if (Unity.Mathematics.math.abs(pendiente) < 0.0001) {
			pendiente = 0.0f;
		}

		bool bComprucharPendiente = false;
		ppPared = null;

		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			TVector2 interseccion = new TVector2();
			Tl.CalcInterseccion2D(ref interseccion);
			float alturaanterior = Tl.GetSectorAnterior().GetAltura(interseccion);
			float alturaactual = Tl.GetSectorActual().GetAltura(interseccion);
			if ((Tl.GetLambdaPared() == 0.0f)) {
				if ((alturaactual > alturaanterior)) {
					bComprucharPendiente = true;
				}
			} else {
				float pendienterescate = (Unity.Mathematics.math.max(alturaanterior, alturaactual) - PosOrigen.z) / Tl.GetLambdaPared();
				if ((pendiente < pendienterescate)) {
					bComprucharPendiente = true;
				}
			}
			Tl.ChocaSi(bComprucharPendiente);
		}
		// On a stop, if the ray at the exact crossing is below the previous sector's floor, the
		// point is where the segment meets that floor. Otherwise it is the previous crossing, and
		// the wall is returned too.
		if (!(Tl.GetResult())) {
			TVector3 interseccion3ded = new TVector3();
			Tl.CalcInterseccionExacta3D(ref interseccion3ded);
			ppSectorMaximo = Tl.GetSectorAnterior();
			if ((Tl.GetSectorAnterior().GetAltura(interseccion3ded) > interseccion3ded.z)) {
				TVector3 PosDestino3D = new TVector3();
				Tl.CalcDireccion3D(ref PosDestino3D);

				CVolColision.IntersecaSegmentoSector(PosOrigen, PosDestino3D, ppSectorMaximo, ref pVecMaximaPos);
			} else {
				Tl.CalcInterseccion3DAnterior(ref pVecMaximaPos);
				ppPared = Tl.GetPared();
			}
		} else {
			ppSectorMaximo = Tl.GetSectorActual();
			// A reached destination lying below its sector's floor becomes a stop at the floor
			// intersection, unless origin and destination coincide.
			if ((Tl.GetSectorActual().GetAltura(PosDestino) > PosDestino.z)) {
				if ((PosOrigen.x != PosDestino.x) || (PosOrigen.y != PosDestino.y) || (PosOrigen.z != PosDestino.z)) {
					Tl.ChocaSi(true);
					TVector3 PosDestino3D = new TVector3();
					Tl.CalcDireccion3D(ref PosDestino3D);
					CVolColision.IntersecaSegmentoSector(PosOrigen, PosDestino3D, ppSectorMaximo, ref pVecMaximaPos);
				}
			}
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMove3D(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		TPared pPared = null;
		return TraceLineMove3D(PosOrigen, PosDestino, pSecOrigen, ref ppSectorMaximo, ref pVecMaximaPos, ref pPared);
	}

	//////////////////////////////////////////
	public bool TraceLineMoveSoloChocaParedes3D(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
										ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TPared ppPared) {
		//Versión 3D del tracelinemove
		float pendiente = (PosDestino.z - PosOrigen.z) / 1.0f;

		if (Unity.Mathematics.math.abs(pendiente) < 0.0001) {
			pendiente = 0.0f;
		}

		ppPared = null;

		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			// Non-transitable sectors stop the ray before any height test; otherwise the slope
			// rule of TraceLineMove3D applies, and a stop returns the previous 3D crossing and its
			// wall.
			bool bChoco = !(Tl.GetSectorActual().EsTransitable());
			if (!bChoco) {
				TVector2 interseccion = new TVector2();
				Tl.CalcInterseccion2D(ref interseccion);
				float alturaanterior = Tl.GetSectorAnterior().GetAltura(interseccion);
				float alturaactual = Tl.GetSectorActual().GetAltura(interseccion);
				if ((Tl.GetLambdaPared() == 0.0f)) {
					if ((alturaactual > alturaanterior)) {
						bChoco = true;
					}
				} else {
					float pendienterescate = (Unity.Mathematics.math.max(alturaanterior, alturaactual) - PosOrigen.z) / Tl.GetLambdaPared();
					if ((pendiente < pendienterescate)) {
						bChoco = true;
					}
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			Tl.CalcInterseccion3DAnterior(ref pVecMaximaPos);
			ppPared = Tl.GetPared();
		}
		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveBuscaParedChoque(TVector2 PosOrigen2D, TVector2 PosDestino2D, TSector pSecOrigen,
										float fMaxSubida, float fMaxBajada, ref TPared ppPared,
										ref TSector ppSectorMaximo) {
		// Runs the whole segment without calling ChocaSi, recording the first wall that enters a
		// non-transitable sector or exceeds the step limits. The returned sector is null when the
		// destination was not reached.
		ppPared = null;

		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen2D, PosDestino2D, pSecOrigen);
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			TPared pPared = Tl.GetPared();
			if (ppPared == null)
				if (!(Tl.GetSectorActual().EsTransitable()) || (((pPared.GetFlags() & 262144u) != 0) && (pPared.fSaltoMaximo > fMaxBajada)) || (((pPared.GetFlags() & 262144u) == 0) && (pPared.fSaltoMaximo > fMaxSubida))) {
					ppPared = Tl.GetPared();
				}
		}
		if (Tl.GetResult()) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = null;
		}

		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveBuscaParedChoque(TVector2 PosOrigen2D, TVector2 PosDestino2D, TSector pSecOrigen,
										float fMaxSubida, float fMaxBajada, ref TPared ppPared) {
		TSector tmp = null;
		return TraceLineMoveBuscaParedChoque(PosOrigen2D, PosDestino2D, pSecOrigen, fMaxSubida, fMaxBajada, ref ppPared, ref tmp);
	}

	//////////////////////////////////////////
	public bool TraceLineMoveBuscaParedDeschoque(TVector2 PosOrigen2D, TVector2 PosDestino2D, TSector pSecOrigen,
											float fMaxSubida, float fMaxBajada, ref TPared ppPared) {
		float fLambda = 0.0f;
		return TraceLineMoveBuscaParedDeschoque(PosOrigen2D, PosDestino2D, pSecOrigen, fMaxSubida, fMaxBajada, ref ppPared, ref fLambda);
	}

	//////////////////////////////////////////
	public bool TraceLineMoveBuscaParedDeschoque(TVector2 PosOrigen2D, TVector2 PosDestino2D, TSector pSecOrigen,
										float fMaxSubida, float fMaxBajada, ref TPared ppPared, ref float pfLambda) {
		// Stops at the first wall whose far side is transitable and returns that wall and its
		// lambda. If none is found, pfLambda stays 1 and the wall stays null.
		ppPared = null;
		pfLambda = 1.0f;

		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen2D, PosDestino2D, pSecOrigen);
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			TPared pPared = Tl.GetPared();
			if (Tl.GetSectorActual().EsTransitable()) {
				pfLambda = Tl.GetLambdaPared();
				ppPared = Tl.GetPared();
			}
			Tl.ChocaSi(ppPared != null);
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveBuscaParedConcreta(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, float fMaxSubida,
											float fMaxBajada, TPared pParedBuscada, ref bool pbParedFound,
											ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		// Legal walk that ends early, setting pbParedFound, when it crosses pParedBuscada; the
		// result position is then just past that wall toward the destination. Uses a field tracer,
		// so it must not be nested with itself.
		pbParedFound = false;

		Tl_TraceLineMoveBuscaParedConcreta.Init(PosOrigen, PosDestino, pSecOrigen);
		while (!pbParedFound && Tl_TraceLineMoveBuscaParedConcreta.NoChoqueYDestinoNoAlcanzado()) {
			bool bChoco = !(Tl_TraceLineMoveBuscaParedConcreta.GetSectorActual().EsTransitable());
			TPared pPared = Tl_TraceLineMoveBuscaParedConcreta.GetPared();
			if (!bChoco) {
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > fMaxBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > fMaxSubida;
				}
			}
			if (!bChoco) {
				if (pParedBuscada == pPared) {
					pbParedFound = true;
				}
			}
			Tl_TraceLineMoveBuscaParedConcreta.ChocaSi(bChoco);
		}
		if (!(Tl_TraceLineMoveBuscaParedConcreta.GetResult()) && !(pbParedFound)) {
			Tl_TraceLineMoveBuscaParedConcreta.CalcInterseccionAnterior(ref pVecMaximaPos);
		}
		if (pbParedFound) {
			//Cuidado esta linea duele muchísimo pero claro se produce altamente y la pared se acerca al sector
			//con lo cual puede existir un error interior a 2 puntos de ángulo
			//de momento lo pongo pero tb pongo ua mínima separación de choque que se usa en cosas asi en otros sitios
			Tl_TraceLineMoveBuscaParedConcreta.CalcInterseccion2DPasadaPared(ref pVecMaximaPos, PosDestino);
		}
		// Finding the wall counts like reaching the destination when choosing which sector to
		// report.
		if (Tl_TraceLineMoveBuscaParedConcreta.GetResult() || pbParedFound) {
			ppSectorMaximo = Tl_TraceLineMoveBuscaParedConcreta.GetSectorActual();
		} else {
			ppSectorMaximo = Tl_TraceLineMoveBuscaParedConcreta.GetSectorAnterior();
		}
		return Tl_TraceLineMoveBuscaParedConcreta.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveBuscaParedConcretaEsquiv(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, float fMaxSubida,
											float fMaxBajada, TPared pParedBuscada, ref bool pbParedFound,
											ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, CBicho pBichoAObviar = null) {
		// Same search, with esquivable objects also stopping the walk.
		pbParedFound = false;
		TAlgoEsquivable VolEsquivable = new TAlgoEsquivable();
		TAlgoEsquivable VolChoque = new TAlgoEsquivable();
		VolEsquivable.Init(pBichoAObviar);
		CTraceline Tl = new CTraceline();
		float fLambdaChocada = 100000000.0f;
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		if (pSecOrigen.TieneBichosEsquivables()) {
			fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
			Tl.ChocaSi(fLambdaChocada < 100000000.0f);
		}
		while (!pbParedFound && Tl.NoChoqueYDestinoNoAlcanzado()) {
			bool bChoco = !(Tl.GetSectorActual().EsTransitable());
			TPared pPared = Tl.GetPared();
			if (!bChoco) {
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > fMaxBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > fMaxSubida;
				}
				if (!bChoco) {
					if (Tl.GetSectorActual().TieneBichosEsquivables()) {
						fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
						bChoco = fLambdaChocada < 100000000.0f;
					}
				}
			}
			if (!bChoco) {
				if (pParedBuscada == pPared) {
					pbParedFound = true;
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult()) && !(pbParedFound)) {
			Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
		}
		if (pbParedFound) {
			//Cuidado esta linea duele muchísimo pero claro se produce altamente y la pared se acerca al sector
			//con lo cual puede existir un error interior a 2 puntos de ángulo
			//de momento lo pongo pero tb pongo ua mínima separación de choque que se usa en cosas asi en otros sitios
			Tl.CalcInterseccion2DPasadaPared(ref pVecMaximaPos, PosDestino);
		}
		if (Tl.GetResult() || pbParedFound) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = Tl.GetSectorAnterior();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConMovilidad(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, TSector pSecDestino, TTipoMovilidad TipoMovilidad, ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos) {
		// Walk test whose step limits come from the movement descriptor and whose sector legality
		// comes from PathTests.TEST_EsLegal for that movement type.
		CTraceline Tl = new CTraceline();
		TTransicion Transicion = new TTransicion();
		TPathNode Nodo_1 = new TPathNode(), Nodo_2 = new TPathNode();
		TDescriptorMovilidad Movilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);

		Nodo_1.enmType = Nodo_2.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		Transicion.pSrcNode = Nodo_1;
		Transicion.pDestNode = Nodo_2;
		Nodo_1.pOwnerSector = pSecOrigen;

		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			Nodo_2.pOwnerSector = Tl.GetSectorActual();
			bool bChoco = !(Tl.GetSectorActual().EsTransitable()) || !(PathTests.TEST_EsLegal(TipoMovilidad, Nodo_2.pOwnerSector, null, false, false));
			if (!bChoco) {
				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoSubida;
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
			ppSectorMaximo = Tl.GetSectorAnterior();
		} else {
			ppSectorMaximo = Tl.GetSectorActual();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConMovilidadYEsquivables(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
												TTipoMovilidad TipoMovilidad, ref TSector ppSectorMaximo,
												ref TVector3 pVecMaximaPos, CFlagYVal pFlagsExtraTest = null,
												CBicho pBichoAObviar = null) {
		// Adds extra legality flags, an object to ignore, esquivable stops, the 0.2-unit back-off
		// and the 3-unit height check at the destination.
		CTraceline Tl = new CTraceline();
		TTransicion Transicion = new TTransicion();
		TPathNode Nodo_1 = new TPathNode(), Nodo_2 = new TPathNode();
		bool bChocoContraEsquivable = false;
		TDescriptorMovilidad Movilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		TAlgoEsquivable VolEsquivable = new TAlgoEsquivable();
		TAlgoEsquivable VolChoque = new TAlgoEsquivable();
		VolEsquivable.Init(pBichoAObviar);

		Nodo_1.enmType = Nodo_2.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		Transicion.pSrcNode = Nodo_1;
		Transicion.pDestNode = Nodo_2;
		Nodo_1.pOwnerSector = pSecOrigen;
		float fLambdaChocada = 100000000.0f;
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		if (pSecOrigen.TieneBichosEsquivables()) {
			fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
			Tl.ChocaSi(fLambdaChocada < 100000000.0f);
			bChocoContraEsquivable = (fLambdaChocada < 100000000.0f);
		}
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			Nodo_2.pOwnerSector = Tl.GetSectorActual();
			bool bChoco = !(Tl.GetSectorActual().EsTransitable()) || !(PathTests.TEST_EsLegal(TipoMovilidad, Nodo_2.pOwnerSector, pFlagsExtraTest, false, false));
			if (!bChoco) {
				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoSubida;
				}
				if (!bChoco) {
					if (Tl.GetSectorActual().TieneBichosEsquivables()) {
						fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
						bChoco = fLambdaChocada < 100000000.0f;
						bChocoContraEsquivable = bChoco;
					}
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			if (fLambdaChocada < 100000000.0f) {
				TVector2 vDireccion2D = new TVector2();
				vDireccion2D.x = PosDestino.x - PosOrigen.x;
				vDireccion2D.y = PosDestino.y - PosOrigen.y;
				float difMaxima = GlobalMembers.ModVector(vDireccion2D);
				pVecMaximaPos.x = PosOrigen.x + vDireccion2D.x * fLambdaChocada - (vDireccion2D.x / difMaxima) * 0.2f;
				pVecMaximaPos.y = PosOrigen.y + vDireccion2D.y * fLambdaChocada - (vDireccion2D.y / difMaxima) * 0.2f;
				pVecMaximaPos.z = Tl.GetSectorActual().GetAltura(pVecMaximaPos);
			} else {
				Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
			}
			if (!bChocoContraEsquivable) {
				ppSectorMaximo = Tl.GetSectorAnterior();
			} else {
				ppSectorMaximo = Tl.GetSectorActual();
			}
		} else if (Unity.Mathematics.math.abs(Tl.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) <= 3.0f) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = pSecOrigen;
			pVecMaximaPos = PosOrigen;
			Tl.ChocaSi(true);
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConMovilidadYEsquivables(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, TTipoMovilidad TipoMovilidad, ref TSector ppSectorMaximo) {
		// Variant that returns only the sector, with no object ignored and no extra legality
		// flags.
		CTraceline Tl = new CTraceline();
		TTransicion Transicion = new TTransicion();
		TPathNode Nodo_1 = new TPathNode(), Nodo_2 = new TPathNode();
		bool bChocoContraEsquivable = false;
		TDescriptorMovilidad Movilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		TAlgoEsquivable VolEsquivable = new TAlgoEsquivable();
		TAlgoEsquivable VolChoque = new TAlgoEsquivable();
		VolEsquivable.Init();

		Nodo_1.enmType = Nodo_2.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		Transicion.pSrcNode = Nodo_1;
		Transicion.pDestNode = Nodo_2;
		Nodo_1.pOwnerSector = pSecOrigen;
		float fLambdaChocada = 100000000.0f;
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		if (pSecOrigen.TieneBichosEsquivables()) {
			fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
			Tl.ChocaSi(fLambdaChocada < 100000000.0f);
			bChocoContraEsquivable = (fLambdaChocada < 100000000.0f);
		}
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			Nodo_2.pOwnerSector = Tl.GetSectorActual();
			bool bChoco = !(Tl.GetSectorActual().EsTransitable()) || !(PathTests.TEST_EsLegal(TipoMovilidad, Nodo_2.pOwnerSector, null, false, false));
			if (!bChoco) {
				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoSubida;
				}
				if (!bChoco) {
					if (Tl.GetSectorActual().TieneBichosEsquivables()) {
						fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
						bChoco = fLambdaChocada < 100000000.0f;
						bChocoContraEsquivable = bChoco;
					}
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			if (!bChocoContraEsquivable) {
				ppSectorMaximo = Tl.GetSectorAnterior();
			} else {
				ppSectorMaximo = Tl.GetSectorActual();
			}
		} else if (Unity.Mathematics.math.abs(Tl.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) <= 3.0f) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = pSecOrigen;
			Tl.ChocaSi(true);
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConMovilidadYEsquivables(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, TTipoMovilidad TipoMovilidad) {
		TSector tmp1 = null;
		return TraceLineMoveConMovilidadYEsquivables(PosOrigen, PosDestino, pSecOrigen, TipoMovilidad, ref tmp1);
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConMovilidadYEsquivablesCriteria(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
														TTipoMovilidad TipoMovilidad, FN_SECTOR_CRITERIA pFCondicionSectorValido,
														ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos, ref TVector3 pVecMaximaPosEnPared,
														CFlagYVal pFlagsExtraTest, ref TPared ppPared,
														CBicho pBichoAObviar = null, bool bSecFueraMapaValidos = false, bool bSaltoAcantilados = false) {
		// Fullest walk test: criteria delegate plus movement legality (bSecFueraMapaValidos is
		// passed through), step limits, esquivables, and bSaltoAcantilados lifting the drop limit
		// on walls with bit 262144. Uses the Tl_, VolEsquivable_, VolChoque_ and DestNode_ fields,
		// so it must not be nested with itself.
		bool bChocoContraEsquivable = false;
		TDescriptorMovilidad Movilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);

		VolEsquivable_TraceLineMoveConMovilidadYEsquivablesCriteria.Init(pBichoAObviar);
		DestNode_TraceLineMoveConMovilidadYEsquivablesCriteria.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		float fLambdaChocada = 100000000.0f;

		Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.Init(PosOrigen, PosDestino, pSecOrigen);
		if (pSecOrigen.TieneBichosEsquivables()) {
			fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl_TraceLineMoveConMovilidadYEsquivablesCriteria, VolChoque_TraceLineMoveConMovilidadYEsquivablesCriteria, VolEsquivable_TraceLineMoveConMovilidadYEsquivablesCriteria);
			Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.ChocaSi(fLambdaChocada < 100000000.0f);
			bChocoContraEsquivable = (fLambdaChocada < 100000000.0f);
		}
		while (Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.NoChoqueYDestinoNoAlcanzado()) {
			DestNode_TraceLineMoveConMovilidadYEsquivablesCriteria.pOwnerSector = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual();

			bool bChoco = !(pFCondicionSectorValido(Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual())) || !(PathTests.TEST_EsLegal(TipoMovilidad, DestNode_TraceLineMoveConMovilidadYEsquivablesCriteria.pOwnerSector, pFlagsExtraTest, false, bSecFueraMapaValidos));
			if (!bChoco) {
				TPared pPared = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = (!bSaltoAcantilados && (pPared.fSaltoMaximo > Movilidad.fMaxSaltoBajada));
				} else {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoSubida;
				}
				if (!bChoco) {
					if (Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual().TieneBichosEsquivables()) {
						fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl_TraceLineMoveConMovilidadYEsquivablesCriteria, VolChoque_TraceLineMoveConMovilidadYEsquivablesCriteria, VolEsquivable_TraceLineMoveConMovilidadYEsquivablesCriteria);
						bChoco = fLambdaChocada < 100000000.0f;
						bChocoContraEsquivable = bChoco;
					}
				}
			}
			Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.ChocaSi(bChoco);
		}
		if (!(Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetResult())) {
			if (fLambdaChocada < 100000000.0f) {
				TVector2 vDireccion2D = new TVector2();
				vDireccion2D.x = PosDestino.x - PosOrigen.x;
				vDireccion2D.y = PosDestino.y - PosOrigen.y;
				float difMaxima = GlobalMembers.ModVector(vDireccion2D);
				pVecMaximaPos.x = PosOrigen.x + vDireccion2D.x * fLambdaChocada - (vDireccion2D.x / difMaxima) * 0.2f;
				pVecMaximaPos.y = PosOrigen.y + vDireccion2D.y * fLambdaChocada - (vDireccion2D.y / difMaxima) * 0.2f;
				// pVecMaximaPosEnPared backs off a full unit instead of 0.2.
				pVecMaximaPosEnPared.x = PosOrigen.x + vDireccion2D.x * fLambdaChocada - (vDireccion2D.x / difMaxima);
				pVecMaximaPosEnPared.y = PosOrigen.y + vDireccion2D.y * fLambdaChocada - (vDireccion2D.y / difMaxima);
				pVecMaximaPos.z = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual().GetAltura(pVecMaximaPos);
				pVecMaximaPosEnPared.z = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual().GetAltura(pVecMaximaPosEnPared);
			} else {
				Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.CalcInterseccionAnterior(ref pVecMaximaPos);
				TVector3 vDireccion3D = new TVector3();
				Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.CalcDireccion3D(ref vDireccion3D);
				// On a wall stop, the point on the wall is origin + direction × the wall's lambda,
				// with z taken from the current sector's floor.
				pVecMaximaPosEnPared.x = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetOrigen().x + vDireccion3D.x * Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetLambdaPared();
				pVecMaximaPosEnPared.y = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetOrigen().y + vDireccion3D.y * Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetLambdaPared();
				pVecMaximaPosEnPared.z = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual().GetAltura(pVecMaximaPosEnPared);
			}
			if (!bChocoContraEsquivable) {
				ppSectorMaximo = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorAnterior();
			} else {
				ppSectorMaximo = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual();
			}
			ppPared = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetPared();
		} else if (Unity.Mathematics.math.abs(Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) <= 3.0f) {
			ppSectorMaximo = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetSectorActual();
			ppPared = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetPared();
		} else {
			ppSectorMaximo = pSecOrigen;
			pVecMaximaPos = PosOrigen;
			pVecMaximaPosEnPared = PosOrigen;
			ppPared = Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetPared();
			Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.ChocaSi(true);
		}
		return Tl_TraceLineMoveConMovilidadYEsquivablesCriteria.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConMovilidadYEsquivablesEnZona(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
															CZona pZonaOrigen, TTipoMovilidad TipoMovilidad,
															ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos,
															CFlagYVal pFlagsExtraTest = null, CBicho pBichoAObviar = null) {
		CTraceline Tl = new CTraceline();
		TTransicion Transicion = new TTransicion();
		TPathNode Nodo_1 = new TPathNode(), Nodo_2 = new TPathNode();
		bool bChocoContraEsquivable = false;
		TDescriptorMovilidad Movilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		TAlgoEsquivable VolEsquivable = new TAlgoEsquivable();
		TAlgoEsquivable VolChoque = new TAlgoEsquivable();
		VolEsquivable.Init(pBichoAObviar);
		// The origin's zone index; an unknown zone gives -1, cast to UInt32.MaxValue.
		uint uZona = (uint)GetIndiceZona(pZonaOrigen);

		Nodo_1.enmType = Nodo_2.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		Transicion.pSrcNode = Nodo_1;
		Transicion.pDestNode = Nodo_2;
		Nodo_1.pOwnerSector = pSecOrigen;
		float fLambdaChocada = 100000000.0f;

		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		// An origin sector outside the zone stops the trace before any step, and every sector
		// entered later must be in the zone too.
		bool bChoco = !(pSecOrigen.GetEstaEnZona(uZona));
		Tl.ChocaSi(bChoco);
		if (pSecOrigen.TieneBichosEsquivables() && !bChoco) {
			fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
			Tl.ChocaSi(fLambdaChocada < 100000000.0f);
			bChocoContraEsquivable = (fLambdaChocada < 100000000.0f);
		}
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			Nodo_2.pOwnerSector = Tl.GetSectorActual();
			bChoco = !(Tl.GetSectorActual().EsTransitable()) || !(PathTests.TEST_EsLegal(TipoMovilidad, Nodo_2.pOwnerSector, pFlagsExtraTest, false, false)) || !(Nodo_2.pOwnerSector.GetEstaEnZona(uZona));
			if (!bChoco) {

				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoSubida;
				}

				if (!bChoco) {
					if (Tl.GetSectorActual().TieneBichosEsquivables()) {
						fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
						bChoco = fLambdaChocada < 100000000.0f;
						bChocoContraEsquivable = bChoco;
					}
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			if (fLambdaChocada < 100000000.0f) {
				TVector2 vDireccion2D = new TVector2();
				vDireccion2D.x = PosDestino.x - PosOrigen.x;
				vDireccion2D.y = PosDestino.y - PosOrigen.y;
				float difMaxima = GlobalMembers.ModVector(vDireccion2D);
				pVecMaximaPos.x = PosOrigen.x + vDireccion2D.x * fLambdaChocada - (vDireccion2D.x / difMaxima) * 0.2f;
				pVecMaximaPos.y = PosOrigen.y + vDireccion2D.y * fLambdaChocada - (vDireccion2D.y / difMaxima) * 0.2f;
				pVecMaximaPos.z = Tl.GetSectorActual().GetAltura(pVecMaximaPos);
			} else {
				Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
			}
			if (!bChocoContraEsquivable) {
				ppSectorMaximo = Tl.GetSectorAnterior();
			} else {
				ppSectorMaximo = Tl.GetSectorActual();
			}
		} else if (Unity.Mathematics.math.abs(Tl.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) <= 3.0f) {
			ppSectorMaximo = Tl.GetSectorActual();
		} else {
			ppSectorMaximo = pSecOrigen;
			pVecMaximaPos = PosOrigen;
			Tl.ChocaSi(true);
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineMoveConMovilidadYEsquivablesEnZonaInt(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
												uint uZonaInt, TTipoMovilidad TipoMovilidad,
												ref TSector ppSectorMaximo, ref TVector3 pVecMaximaPos,
												CFlagYVal pFlagsExtraTest = null, CBicho pBichoAObviar = null) {
		CTraceline Tl = new CTraceline();
		TTransicion Transicion = new TTransicion();
		TPathNode Nodo_1 = new TPathNode(), Nodo_2 = new TPathNode();
		bool bChocoContraEsquivable = false;
		TDescriptorMovilidad Movilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		TAlgoEsquivable VolEsquivable = new TAlgoEsquivable();
		TAlgoEsquivable VolChoque = new TAlgoEsquivable();
		VolEsquivable.Init(pBichoAObviar);

		Nodo_1.enmType = Nodo_2.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		Transicion.pSrcNode = Nodo_1;
		Transicion.pDestNode = Nodo_2;
		Nodo_1.pOwnerSector = pSecOrigen;
		float fLambdaChocada = 100000000.0f;

		Tl.Init(PosOrigen, PosDestino, pSecOrigen);
		// Zones come from the world's intendencia, and EstaSectorEnZona checks the origin and
		// every sector entered.
		CIntZonas pZonas = Globals.g_pMundo.GetIntendencia().GetZonas();
		bool bChoco = !(pZonas.EstaSectorEnZona(pSecOrigen, uZonaInt));
		Tl.ChocaSi(bChoco);
		if (pSecOrigen.TieneBichosEsquivables() && !bChoco) {
			fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
			Tl.ChocaSi(fLambdaChocada < 100000000.0f);
			bChocoContraEsquivable = (fLambdaChocada < 100000000.0f);
		}
		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			Nodo_2.pOwnerSector = Tl.GetSectorActual();
			bChoco = !(Tl.GetSectorActual().EsTransitable()) || !(PathTests.TEST_EsLegal(TipoMovilidad, Nodo_2.pOwnerSector, pFlagsExtraTest, false, false)) || !(pZonas.EstaSectorEnZona(Nodo_2.pOwnerSector, uZonaInt));
			if (!bChoco) {

				TPared pPared = Tl.GetPared();
				if ((pPared.GetFlags() & 262144u) != 0) {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoBajada;
				} else {
					bChoco = pPared.fSaltoMaximo > Movilidad.fMaxSaltoSubida;
				}

				if (!bChoco) {
					if (Tl.GetSectorActual().TieneBichosEsquivables()) {
						fLambdaChocada = ChocaRayo2DConEsquivablesEnSector(Tl, VolChoque, VolEsquivable);
						bChoco = fLambdaChocada < 100000000.0f;
						bChocoContraEsquivable = bChoco;
					}
				}
			}
			Tl.ChocaSi(bChoco);
		}
		if (!(Tl.GetResult())) {
			if (fLambdaChocada < 100000000.0f) {
				TVector2 vDireccion2D = new TVector2();
				vDireccion2D.x = PosDestino.x - PosOrigen.x;
				vDireccion2D.y = PosDestino.y - PosOrigen.y;
				float difMaxima = GlobalMembers.ModVector(vDireccion2D);
				pVecMaximaPos.x = PosOrigen.x + vDireccion2D.x * fLambdaChocada - (vDireccion2D.x / difMaxima) * 0.2f;
				pVecMaximaPos.y = PosOrigen.y + vDireccion2D.y * fLambdaChocada - (vDireccion2D.y / difMaxima) * 0.2f;
				pVecMaximaPos.z = Tl.GetSectorActual().GetAltura(pVecMaximaPos);
			} else {
				Tl.CalcInterseccionAnterior(ref pVecMaximaPos);
			}
			if (!bChocoContraEsquivable) {
				ppSectorMaximo = Tl.GetSectorAnterior();
			} else {
				ppSectorMaximo = Tl.GetSectorActual();
			}
		} else if (Tl.GetSectorActual().EsSuperpuesto()) {
			if (Unity.Mathematics.math.abs(Tl.GetSectorActual().GetAltura(PosDestino) - PosDestino.z) <= 3.0f) {
				ppSectorMaximo = Tl.GetSectorActual();
			} else {
				ppSectorMaximo = pSecOrigen;
				pVecMaximaPos = PosOrigen;
				Tl.ChocaSi(true);
			}
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public bool TraceLineSuperaParedes3D(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, ref TSector ppSectorMaximo,
										ref TVector3 pVecMaximaPos, ref bool pbFinMapaAlcanzado) {
		// Tries to pass over walls. Along the segment it records the steepest slope needed to
		// clear any crossing, with that crossing's point, height and sector, and it stops only at
		// a rising step at lambda 0.
		float pendienterescateMax = -10000.0f;
		TSector psectorRescateSuelo = null;
		TVector2 vZRescateSuelo = new TVector2();
		float fZRescateSuelo = 0.0f;
		bool bPosibleSaltoMuro = false;

		CTraceline Tl = new CTraceline();
		Tl.Init(PosOrigen, PosDestino, pSecOrigen);

		while (Tl.NoChoqueYDestinoNoAlcanzado()) {
			TVector2 interseccion = new TVector2();
			Tl.CalcInterseccion2D(ref interseccion);
			float alturaanterior = Tl.GetSectorAnterior().GetAltura(interseccion);
			float alturaactual = Tl.GetSectorActual().GetAltura(interseccion);
			if ((Tl.GetLambdaPared() == 0.0f)) {
				if ((alturaactual > alturaanterior)) {
					bPosibleSaltoMuro = true;
				}
			} else {
				float maxRefPared = Unity.Mathematics.math.max(alturaanterior, alturaactual);
				float pendienterescate = (maxRefPared - PosOrigen.z) / Tl.GetLambdaPared();
				if ((pendienterescateMax < pendienterescate)) {
					pendienterescateMax = pendienterescate;
					vZRescateSuelo = interseccion;
					fZRescateSuelo = maxRefPared;
					psectorRescateSuelo = Tl.GetSectorAnterior();
				}
			}
			Tl.ChocaSi(bPosibleSaltoMuro);
		}
		bool bSeguir = false;
		if (!(Tl.GetResult())) {
			// pbFinMapaAlcanzado only reflects whether the tracer stopped.
			pbFinMapaAlcanzado = true;
		} else {
			pbFinMapaAlcanzado = false;
		}

		// If the segment's rise beats the steepest slope needed, the segment clears every wall:
		// bSeguir is true when the destination was reached, else the previous crossing is
		// returned. Otherwise the result lands on top of the steepest wall, pulled toward its
		// sector's centroid, at the higher of the wall top and the floor; for example, a rise of
		// 10 against a needed 12 lands on the wall.
		if ((PosDestino.z - PosOrigen.z) > pendienterescateMax) {
			bSeguir = !(pbFinMapaAlcanzado);
			if (!bSeguir) {
				Tl.CalcInterseccion3DAnterior(ref pVecMaximaPos);
				ppSectorMaximo = Tl.GetSectorAnterior();
			} else {
				ppSectorMaximo = Tl.GetSectorActual();
			}
		} else {
			ppSectorMaximo = psectorRescateSuelo;
			pVecMaximaPos.x = vZRescateSuelo.x;
			pVecMaximaPos.y = vZRescateSuelo.y;
			psectorRescateSuelo.TiraHaciaCentroide(ref pVecMaximaPos);
			pVecMaximaPos.z = Unity.Mathematics.math.max(fZRescateSuelo, psectorRescateSuelo.GetAltura(pVecMaximaPos));
		}

		return bSeguir;
	}

	//////////////////////////////////////////
	private static bool Criteria_TraceLineTrampaCable(TSector pSector) {
		// Accepts sectors that are not aquatic, have flag bits 1024 and 2048 clear, and have bit 1
		// set.
		return(!(pSector.EsTerrenoAcuatico()) &&
					((pSector.GetFlags() & 1024u) == 0) &&
					((pSector.GetFlags() & 2048u) == 0) &&
					((pSector.GetFlags() & 1u) != 0));
	}

	//////////////////////////////////////////
	public bool TraceLineTrampaCable(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen,
								float fMaxSubida, float fMaxBajada, ref TSector ppSectorMaximo,
								ref TVector3 pVecMaximaPos, CBicho pBichoAObviar = null) {
		// The new TPared only fills the ref argument; the call overwrites it.
		TPared pPared = new TPared();
		return TraceLineMoveConEsquivablesCriteria(PosOrigen, PosDestino, pSecOrigen, fMaxSubida, fMaxBajada, new FN_SECTOR_CRITERIA(Criteria_TraceLineTrampaCable), ref ppSectorMaximo, ref pVecMaximaPos, ref pPared, pBichoAObviar);
	}

	//////////////////////////////////////////
	public bool TraceLineTestParedesAlturaMenorQueK(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, float fMaxAlturaPared) {
		// Stops at a wall where the ray, at the 3D crossing, is below the higher floor, the floor
		// rises, and the new floor differs from the origin z by more than fMaxAlturaPared. A
		// crossing with no wall ends the walk early.
		bool bComprucharTecho;
		bool bComprucharAlturaPared = false;

		CTraceline Tl = new CTraceline();
		TVector3 interseccion3D = new TVector3();
		if (pSecOrigen != null) {
			Tl.Init(PosOrigen, PosDestino, pSecOrigen);
			while (Tl.NoChoqueYDestinoNoAlcanzado()) {
				if (Tl.GetPared() == null) {
					break;
				}
				bComprucharTecho = Tl.GetSectorActual() == null;
				if (!bComprucharTecho) {
					Tl.CalcInterseccion3D(ref interseccion3D);
					float alturaanterior = Tl.GetSectorAnterior().GetAltura(interseccion3D);
					float alturaactual = Tl.GetSectorActual().GetAltura(interseccion3D);
					float maxRefPared = Unity.Mathematics.math.max(alturaanterior, alturaactual);
					bool SubeCarriil = alturaactual > alturaanterior;
					float AlturaPared = Unity.Mathematics.math.abs(alturaactual - PosOrigen.z);
					bComprucharAlturaPared = (interseccion3D.z < maxRefPared) && SubeCarriil && (AlturaPared > fMaxAlturaPared);
				}
				Tl.ChocaSi(bComprucharTecho || bComprucharAlturaPared);
			}

			Tl.GetResult();
		}
		return Tl.GetResult();
	}

	//////////////////////////////////////////
	public void RecalculaParedesSolidasYGolpeablesSectores(bool bParedesSolidasFinalMundo, bool bParedesGolpeables) {
		// Normal sectors first, then superposed ones, each range given with its offset into
		// m_paSectores.
		RecalculaParedesSolidasYGolpeablesSectores(m_paSectores, 0, m_uNumSectores, bParedesSolidasFinalMundo, bParedesGolpeables);
		RecalculaParedesSolidasYGolpeablesSectores(m_paSectores, m_uNumSectores, m_uNumSuperpuestos, bParedesSolidasFinalMundo, bParedesGolpeables);
	}
	
	//////////////////////////////////////////
	public void CalculaGruposParedesSolidas() {
		// Numbers groups of solid, arrimable walls from 0 in wall-array order. Wall visit marks
		// keep a wall from joining two groups.
		ResetVisitaParedes();

		short sNumGrupoActual = 0;

		for (uint i = 0; i < GetNumParedes(); i++) {
			TPared pParedActual = GetPared(i);
			if (pParedActual.EsParedSolida() && pParedActual.EsParedArrimable() && (!pParedActual.EstaVisitada())) {
				GeneraGrupoSolidas(pParedActual, sNumGrupoActual);
				sNumGrupoActual++;
			}
		}
	}
	//////////////////////////////////////////
	private void GeneraGrupoSolidas(TPared pParedActual, short sNumGrupoActual) {
		// Grows a group from its seed in two passes, backward through previous walls and forward
		// through next ones. Each step pivots around the shared vertex through
		// BuscaSolidaPivotandoAlrededor, crossing portals into neighbour sectors until a solid
		// wall appears, and adds that wall only if it is arrimable and nearly parallel.
		pParedActual.SetGrupo(sNumGrupoActual);
		pParedActual.SetVisitada();
		TPared pPivote = pParedActual;
		while (pPivote != null) {
			TPared pPivoteSolo = pPivote;
			do {
				TPared pParedPivota = pPivoteSolo.pSector.GetAnteriorPared(pPivoteSolo);
				pPivoteSolo = BuscaSolidaPivotandoAlrededor(pParedPivota, pPivote);
			} while ((pPivoteSolo != null) && (!(pPivoteSolo.EsParedSolida())));
			if ((pPivoteSolo != null) && (pPivoteSolo.EsParedSolida())   && pPivoteSolo.EsParedArrimable()) {
				//Homogeniedad
				float y = math.mul(GlobalMembers.ModVector(pPivote.VecPared), GlobalMembers.ModVector(pPivoteSolo.VecPared));
				float x = GlobalMembers.DotProdVector(pPivote.VecPared, (pPivoteSolo.VecPared));
				// A zero-length wall ends the pass instead of being divided by.
				if (y != 0) {
					float dotproduct = x / y;
					TAngulo angulo11 = TAngulo.c_30_Ang;
					float angulo2 = angulo11.Cos();
					if (dotproduct >= angulo2) {
						pPivoteSolo.SetGrupo(sNumGrupoActual);
						pPivoteSolo.SetVisitada();
					} else {
						pPivoteSolo = null;
					}
				} else {
					pPivoteSolo = null;
				}
			}
			pPivote = pPivoteSolo;
		}
		// Second pass from the seed, in the other direction.
		pPivote = pParedActual;
		while (pPivote != null) {
			TPared pPivoteSolo = pPivote;
			do {
				TPared pParedPivota = pPivoteSolo.pSector.GetSiguientePared(pPivoteSolo);
				pPivoteSolo = BuscaSolidaPivotandoAlrededor(pParedPivota, pPivote);
			} while ((pPivoteSolo != null) && (!(pPivoteSolo.EsParedSolida())));

			if ((pPivoteSolo != null) && (pPivoteSolo.EsParedSolida())   && pPivoteSolo.EsParedArrimable()) {
				//Homogeniedad
				float y = math.mul(GlobalMembers.ModVector(pPivote.VecPared), GlobalMembers.ModVector(pPivoteSolo.VecPared));
				float x = GlobalMembers.DotProdVector(pPivote.VecPared, (pPivoteSolo.VecPared));
				if (y != 0) {
					float dotproduct = x / y;
					TAngulo angulo11 = TAngulo.c_30_Ang;
					float angulo2 = angulo11.Cos();
					if (dotproduct >= angulo2) {
						pPivoteSolo.SetGrupo(sNumGrupoActual);
						pPivoteSolo.SetVisitada();
					} else {
						pPivoteSolo = null;
					}
				} else {
					pPivoteSolo = null;
				}
			}
			pPivote = pPivoteSolo;
		}
	}

	//////////////////////////////////////////
	private TPared BuscaSolidaPivotandoAlrededor(TPared pParedSiguiente, TPared pParedInicioPivotaje) {
		// A solid wall is returned only if it is not yet visited. A non-solid wall is crossed to
		// its twin, unless that twin is the wall the pivot started from, lies in a non-transitable
		// sector, or has fSaltoMaximo above 10; null ends the pivot.
		TPared pRetorno = null;
		if ((pParedSiguiente.EsParedSolida())) {
			if ((!(pParedSiguiente.EstaVisitada()))) {
				pRetorno = pParedSiguiente;
			}
		} else {
			pRetorno = pParedSiguiente.GetGemela();
			if ((pRetorno != null)) {
				if ((pRetorno == pParedInicioPivotaje)

					 || (!(pRetorno.pSector.EsTransitable()))
					 || (pRetorno.fSaltoMaximo > 10.0f)) {
					pRetorno = null;
				}
			}
		}
		return pRetorno;
	}

	//////////////////////////////////////////
	private void RecalculaParedesSolidasYGolpeablesSectores(TSector[] paSectores, uint anOffset, uint uNumSectores, bool bParedesSolidasFinalMundo, bool bParedesGolpeables) {
		// Flags walls of transitable sectors that are not deep water or submarine and lack bit 8.
		// For a wall with a twin and a neighbour that is not deep water or submarine, DifSalto1 =
		// twin.Z1 - Z0 and DifSalto2 = twin.Z0 - Z1.
		if (uNumSectores != 0) {
			for (uint i = 0; i < uNumSectores; i++) {
				for (uint j = 0; j < paSectores[i + anOffset].GetNumParedes(); j++) {
					TPared pPared = paSectores[i + anOffset].GetPared(j);
					if (((pPared.GetFlags() & 8u) == 0) && (pPared.pSector.EsTransitable())   && !(pPared.pSector.EsTerrenoAguaProfunda()) && (!(pPared.pSector.EsTerrenoSubmarino()))) {
						TPared pParedGemela = pPared.GetGemela();
						if ((pParedGemela != null) && (pPared.GetOtroSector() != null)) {
							if (!(pPared.pOtroSector.EsTerrenoAguaProfunda()) && (!(pPared.pOtroSector.EsTerrenoSubmarino()))) {
								float DifSalto1 = pParedGemela.Z1 - pPared.Z0;
								float DifSalto2 = pParedGemela.Z0 - pPared.Z1;
								// With the minimum above 50, both differences are positive, so the
								// rest of the condition holds and the flags are set. Example: Z0
								// 0, Z1 10, twin Z0 70, Z1 80 gives 80 and 60. The wall gets
								// 1048576, plus 2097152 when golpeables are requested, plus
								// 16777216 unless the sector is EsSoloAgachado or
								// EsAutoTransferPeatones.
								if ((Unity.Mathematics.math.min(DifSalto1, DifSalto2) > 50.0f) && ((!(DifSalto1 > 0.0f)) || (!(DifSalto2 < 0.0f)) || (DifSalto1 < 0.0f) && (DifSalto2 > 0.0f))) {
									pPared.ActivaFlags(1048576u);
									if (bParedesGolpeables) {
										pPared.ActivaFlags(2097152u);
									}
									if (!(pPared.pSector.EsSoloAgachado()) && (!(pPared.pSector.EsAutoTransferPeatones()))) {
										pPared.ActivaFlags(16777216u);
									}
								}
							}
						} else if (bParedesSolidasFinalMundo) {
							pPared.ActivaFlags(1048576u);
							if (bParedesGolpeables) {
								pPared.ActivaFlags(2097152u);
							}
							if (!(pPared.pSector.EsSoloAgachado())) {
								pPared.ActivaFlags(16777216u);
							}
						}
					}
				}
			}
		}
	}

	//////////////////////////////////////////
	private bool PointIsInBoxWithZ(float _fval, TVector3 _p0, TVector3 _vdiff, ref TVector3 _vres) {
		// Intersects the line _p0 + t·_vdiff with the plane z = _fval and reports whether the
		// point lies strictly inside the map's xy bounds. A direction with no z component never
		// hits.
		bool bRes = false;
		if (_vdiff.z != 0) {
			float fLambda = (_fval - _p0.z) / _vdiff.z;
			_vres.x = _p0.x + fLambda * _vdiff.x;
			_vres.y = _p0.y + fLambda * _vdiff.y;
			_vres.z = _fval;
			bRes = _vres.x > m_MinX && _vres.x < m_MaxX && _vres.y > m_MinY && _vres.y < m_MaxY;
		}
		return bRes;
	}
	/// <summary>
	/// Same for the plane x = _fval, checking that y and z lie strictly inside the bounds.
	/// </summary>
	private bool PointIsInBoxWithX(float _fval, TVector3 _p0, TVector3 _vdiff, ref TVector3 _vres) {
		bool bRes = false;
		if (_vdiff.x != 0) {
			float fLambda = (_fval - _p0.x) / _vdiff.x;
			_vres.x = _fval;
			_vres.y = _p0.y + fLambda * _vdiff.y;
			_vres.z = _p0.z + fLambda * _vdiff.z;
			bRes = _vres.y > m_MinY && _vres.y < m_MaxY && _vres.z > m_MinZ && _vres.z < m_MaxZ;
		}
		return bRes;
	}
	/// <summary>
	/// Same for the plane y = _fval, checking that x and z lie strictly inside the bounds.
	/// </summary>
	private bool PointIsInBoxWithY(float _fval, TVector3 _p0, TVector3 _vdiff, ref TVector3 _vres) {
		bool bRes = false;
		if (_vdiff.y != 0) {
			float fLambda = (_fval - _p0.y) / _vdiff.y;
			_vres.x = _p0.x + fLambda * _vdiff.x;
			_vres.y = _fval;
			_vres.z = _p0.z + fLambda * _vdiff.z;
			bRes = _vres.x > m_MinX && _vres.x < m_MaxX && _vres.z > m_MinZ && _vres.z < m_MaxZ;
		}
		return bRes;
	}
	/// <summary>
	/// Signature shared by the three plane tests; SeekInBoundingBox passes the segment's direction
	/// as the third argument.
	/// </summary>
	private delegate bool TypepfnHitTest(float _fbound, TVector3 _p0, TVector3 _p1, ref TVector3 _vres);

	//////////////////////////////////////////
	private void CalculaLimitesMundo() {
		// Starts the minima at 100000000 and the maxima at -10000 and widens them over every
		// sector, normal and superposed. z comes from the walls' starting heights through
		// CalculaZetas.
		m_MinX = 100000000.0f;
		m_MinY = 100000000.0f;
		m_MinZ = 100000000.0f;
		m_MaxX = -10000.0f;
		m_MaxY = -10000.0f;
		m_MaxZ = -10000.0f;
		for (uint i = 0; i < m_uNumSectores + m_uNumSuperpuestos; i++) {
			TSector pSector = m_paSectores[i];
			float fMinX = pSector.GetMinX();
			float fMinY = pSector.GetMinY();
			float fMaxX = pSector.GetMaxX();
			float fMaxY = pSector.GetMaxY();
			float fMinZ = 0.0f;
			float fMaxZ = 0.0f;
			CalculaZetas(pSector, ref fMinZ, ref fMaxZ);
			if (fMinX < m_MinX) {
				m_MinX = fMinX;
			}
			if (fMinY < m_MinY) {
				m_MinY = fMinY;
			}
			if (fMinZ < m_MinZ) {
				m_MinZ = fMinZ;
			}
			if (fMaxX > m_MaxX) {
				m_MaxX = fMaxX;
			}
			if (fMaxY > m_MaxY) {
				m_MaxY = fMaxY;
			}
			if (fMaxZ > m_MaxZ) {
				m_MaxZ = fMaxZ;
			}
		}
	}

	//////////////////////////////////////////
	private void CalculaZetas(TSector pSector, ref float pfSectorMinZ, ref float pfSectorMaxZ) {
		// Sector height range from each wall's starting z. A sector with no walls keeps these
		// starting values, which leave the map bounds unchanged.
		pfSectorMinZ = 100000000.0f;
		pfSectorMaxZ = -10000.0f;
		for (uint i = 0; i < pSector.GetNumParedes(); i++) {
			float fZ = pSector.GetPared(i).GetZInicial();
			if (fZ > pfSectorMaxZ) {
				pfSectorMaxZ = fZ;
			}
			if (fZ < pfSectorMinZ) {
				pfSectorMinZ = fZ;
			}
		}
	}

	//////////////////////////////////////////
	private bool SiLineaSalePorPared(TPared pPared, float XAplic, float YAplic, TVector2 VecDirec) {
		TVector2 PosAplic = new TVector2();
		GlobalMembers.SetVector(ref PosAplic, XAplic, YAplic);
		return SiLineaSalePorPared(pPared, PosAplic, VecDirec);
	}

	//////////////////////////////////////////
	private bool SiLineaSalePorPared(TPared pPared, TVector2 PosAplic, TVector2 VecDirec) {
		// True when the ray leaves through this wall. From the positive side of the wall normal, a
		// segment intersection test decides. Exactly on the line, it steps back 0.02 of the
		// direction and checks that this lands on the positive side. From the negative side it is
		// false.
		bool bSale = false;
		TVector2 vInicial;
		TVector2 vNormal = new TVector2();
		TVector2 vResta = new TVector2();
		vInicial = pPared.GetCoordInicial();
		GlobalMembers.SubVector(ref vResta, PosAplic, vInicial);
		MapaDefs.HallaNormal(ref vNormal, pPared.VecPared);
		float fDotProducto = GlobalMembers.DotProdVector(vNormal, vResta);
		if (fDotProducto > 0) {
			bSale = Geometry.geom2d_if_intersect_segment_segment(PosAplic.x, PosAplic.y, VecDirec.x, VecDirec.y, vInicial.x, vInicial.y, pPared.VecPared.x, pPared.VecPared.y) != 0;
		} else if (fDotProducto == 0) {
			TVector2 TempVector = new TVector2();
			GlobalMembers.AddScaledVector(ref TempVector, vResta, VecDirec, (0.0f - 0.02f));
			bSale = GlobalMembers.DotProdVector(vNormal, TempVector) > 0;
		}
		return bSale;
	}

	//////////////////////////////////////////
	private float ChocaRayo2DConEsquivablesEnSector(CTraceline pTl, TAlgoEsquivable ppBichoChocado, TAlgoEsquivable pBichoAObviar) {
		// Finds the nearest esquivable object in the tracer's current sector; only hits between
		// the lambda of the wall just crossed and the sector's exit lambda count. The shared
		// iterator field walks the sector's set, skipping pBichoAObviar, and the nearest object is
		// copied into ppBichoChocado. Returns 100000000 when nothing is hit.
		float fLambdaMinima = 100000000.0f;
		TVector2 vEntrada = new TVector2();
		TVector2 vSalida = new TVector2();
		pTl.CalcInterseccion2D(ref vEntrada);
		TPared pParedSalida = null;
		float fLambdaSalida = GetLambdaSalidaSector(pTl.GetSectorActual(), pTl.GetOrigen(), pTl.GetDireccion(), ref pParedSalida);
		if (fLambdaSalida < 1.0f) {
			pTl.CalcInterseccion2DSalidaSectorActual(ref vSalida);
		} else {
			vSalida.x = pTl.GetOrigen().x + pTl.GetDireccion().x;
			vSalida.y = pTl.GetOrigen().y + pTl.GetDireccion().y;
		}
		TVector2 vTramo = new TVector2();
		GlobalMembers.SubVector(ref vTramo, vSalida, vEntrada);
		m_TAlgoEsquivable_Set_Iter.Set(pTl.GetSectorActual().m_pEntesEsquivables, false);
		while (!m_TAlgoEsquivable_Set_Iter.IsAtEnd) {
			TAlgoEsquivable pAlgoEsquivable = (TAlgoEsquivable)m_TAlgoEsquivable_Set_Iter;
			if (!pAlgoEsquivable.EsIgualQue(pBichoAObviar)) {
				float fLambdaBicho = GetLambdaChoqueBicho(pTl.GetOrigen(), pTl.GetDireccion(), pAlgoEsquivable);
				if ((fLambdaBicho <= fLambdaSalida) && (fLambdaBicho >= pTl.GetLambdaPared()) && (fLambdaBicho < fLambdaMinima)) {
					fLambdaMinima = fLambdaBicho;
					ppBichoChocado.Init(pAlgoEsquivable);
				}
			}
			m_TAlgoEsquivable_Set_Iter++;
		}
		m_TAlgoEsquivable_Set_Iter.End();
		return fLambdaMinima;
	}

	//////////////////////////////////////////
	private float GetLambdaChoqueBicho(TVector2 PosInicio, TVector2 VecDirec, TAlgoEsquivable pBichoActual) {
		// Intersects the 2D segment with the object's collision volume at its position and angle.
		// Of up to two crossings the smaller lambda is returned; 100000000 means no volume or no
		// crossing.
		float fLambda = 100000000.0f;
		CVolColision pVolColision = pBichoActual.GetVolColision();
		if (pVolColision != null) {
			float[] afLambdas = new float[2];
			TCortePoly[] aCortes = Arrays.NewArray<TCortePoly>(2);
			afLambdas[0] = 100000000.0f;
			uint uNumCortes = CVolColision.CalcIntersecciones2DSegmentoConVolumen(PosInicio, VecDirec, pVolColision, pBichoActual.GetPosicion(), pBichoActual.GetAngulo(), afLambdas, aCortes);
			if (uNumCortes > 0) {
				if (afLambdas[0] < fLambda) {
					fLambda = afLambdas[0];
				}
				if ((uNumCortes == 2) && (afLambdas[1] < fLambda)) {
					fLambda = afLambdas[1];
				}
			}
		}
		return fLambda;
	}

	//////////////////////////////////////////
	private float GetLambdaChoqueBicho(TVector3 PosInicio, TVector2 VecDirec, TAlgoEsquivable pBichoActual) {
		return GetLambdaChoqueBicho(new TVector2(PosInicio.x, PosInicio.y), VecDirec, pBichoActual);
	}

	//////////////////////////////////////////
	private bool SeekForwardCursor(TVector3 p03D, TVector3 p13D, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfLambda) {
		float fZChoquePared = 0.0f;
		return SeekForwardCursor(p03D, p13D, ref ppSector, ref pvPosChoque, ref ppPared, ref pfLambda, ref fZChoquePared);
	}

	//////////////////////////////////////////
	private bool SeekForwardCursor(TVector3 p03D, TVector3 p13D, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfLambda, ref float pfZChoquePared) {
		// Walks sectors from the top point p03D toward p13D. The ray height at lambda t is taken
		// as m_MaxZ + (m_MinZ - m_MaxZ)·t, so p03D is expected at the map's top and p13D at its
		// bottom. In each sector the ray either meets the floor before the exit, giving the floor
		// point, or meets a raised neighbour floor at the exit wall, giving a wall hit.
		bool bFound = false;
		TSector pSector = FindSectorNormal(p03D);
		if (pSector != null) {
			float fLambdaAnterior = 0.0f;
			TPared pParedSalida = null;
			float fLambdaSalida;
			float fAltura = pSector.GetAltura(p03D);
			TVector2 vDirec2D = new TVector2();
			TVector3 vDirec3D = new TVector3();
			vDirec2D.x = p13D.x - p03D.x;
			vDirec2D.y = p13D.y - p03D.y;
			GlobalMembers.SubVector(ref vDirec3D, p13D, p03D);
			// A start on a floor at the map's top height, or a ray with no horizontal extent, hits
			// right at the start. pfLambda is the fraction of the vertical span travelled: with
			// p03D.z 100, p13D.z 0 and a hit at 40, it is 0.6.
			if ((fAltura == m_MaxZ) || (GlobalMembers.ModVector(vDirec2D) == 0)) {
				pvPosChoque.x = p03D.x;
				pvPosChoque.y = p03D.y;
				pvPosChoque.z = fAltura;
				ppSector = pSector;
				pfLambda = Unity.Mathematics.math.abs(pvPosChoque.z - p03D.z) / Unity.Mathematics.math.abs(p03D.z - p13D.z);
				bFound = true;
			}
			while (!bFound && (pSector != null)) {
				TVector3 vSalida = new TVector3();
				fLambdaSalida = GetLambdaSalidaSector(pSector, p03D, vDirec2D, ref pParedSalida);
				// The ray's height where it leaves this sector, interpolated between the map's top
				// and bottom.
				float fZRayo = m_MaxZ + (m_MinZ - m_MaxZ) * fLambdaSalida;
				vSalida.x = p03D.x + vDirec2D.x * fLambdaSalida;
				vSalida.y = p03D.y + vDirec2D.y * fLambdaSalida;
				vSalida.z = pSector.GetAltura(vSalida.x, vSalida.y);
				// Ray at or below the floor at the exit: the hit is where the 3D segment meets
				// this sector's floor, or the exit itself if no intersection is found. The point
				// is pulled toward the centroid and snapped to the floor.
				if (fZRayo <= vSalida.z) {
					TVector2 vPunto = new TVector2();
					float fLambdaChoque = CVolColision.IntersecaSegmentoSector(p03D, vDirec3D, pSector, ref vPunto);
					if (fLambdaChoque == -10000.0f) {
						fLambdaChoque = fLambdaSalida;
					}
					pvPosChoque.x = p03D.x + vDirec3D.x * fLambdaChoque;
					pvPosChoque.y = p03D.y + vDirec3D.y * fLambdaChoque;
					DefsMotores.TiraHaciaCentroide(ref pvPosChoque, pSector);
					pvPosChoque.z = pSector.GetAltura(pvPosChoque);
					ppSector = pSector;
					pfLambda = Unity.Mathematics.math.abs(pvPosChoque.z - p03D.z) / Unity.Mathematics.math.abs(p03D.z - p13D.z);
					bFound = true;
				} else if (pParedSalida.GetOtroSector() != null) {
					float fAlturaOtro = pParedSalida.GetOtroSector().GetAltura(vSalida.x, vSalida.y);
					if (fZRayo <= fAlturaOtro) {
						ppSector = pSector;
						TVector2 vDirecNormalizada = new TVector2();
						vDirecNormalizada.x = vDirec3D.x;
						vDirecNormalizada.y = vDirec3D.y;
						GlobalMembers.NormalizeVector(ref vDirecNormalizada);
						pvPosChoque.x = vSalida.x - vDirecNormalizada.x * 0.2f;
						pvPosChoque.y = vSalida.y - vDirecNormalizada.y * 0.2f;
						// If backing off 0.2 leaves the sector, the point is placed half-way
						// between this sector's entry and exit lambdas.
						if (!ppSector.PuntoEnSector(pvPosChoque.x, pvPosChoque.y)) {
							pvPosChoque.x = p03D.x + vDirec2D.x * (fLambdaSalida + fLambdaAnterior) * 0.5f;
							pvPosChoque.y = p03D.y + vDirec2D.y * (fLambdaSalida + fLambdaAnterior) * 0.5f;
						}
						pvPosChoque.z = pSector.GetAltura(pvPosChoque.x, pvPosChoque.y);
						float fZChoque = p03D.z + vDirec3D.z * fLambdaSalida;
						pfZChoquePared = fZChoque;
						ppPared = pParedSalida;
						pfLambda = Unity.Mathematics.math.abs(fZChoque - p03D.z) / Unity.Mathematics.math.abs(p03D.z - p13D.z);
						bFound = true;
					}
				}
				// Moves on to the sector beyond the exit wall; an exit with no neighbour ends the
				// walk.
				pSector = pParedSalida.GetOtroSector();
				fLambdaAnterior = fLambdaSalida;
			}
		}
		return bFound;
	}

	//////////////////////////////////////////
	private bool SeekBackwardsCursor(TVector3 p03D, TVector3 p13D, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfLambda) {
		float fZChoquePared = 0.0f;
		return SeekBackwardsCursor(p03D, p13D, ref ppSector, ref pvPosChoque, ref ppPared, ref pfLambda, ref fZChoquePared);
	}

	//////////////////////////////////////////
	private bool SeekBackwardsCursor(TVector3 p03D, TVector3 p13D, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfLambda, ref float pfZChoquePared) {
		// Mirror of SeekForwardCursor, walking from the bottom point p13D upward. The ray height
		// runs from m_MinZ at t = 0 to m_MaxZ at t = 1, and a wall hit puts the result in the
		// sector beyond the wall.
		bool bFound = false;
		TSector pSector = FindSectorNormal(p13D);
		if (pSector != null) {
			TPared pParedSalida = null;
			float fLambdaSalida = 0.0f;
			if (pSector.GetAltura(p13D) == m_MinZ) {
				pvPosChoque.x = p13D.x;
				pvPosChoque.y = p13D.y;
				pvPosChoque.z = m_MinZ;
				ppSector = pSector;
				pfLambda = Unity.Mathematics.math.abs(pvPosChoque.z - p13D.z) / Unity.Mathematics.math.abs(p03D.z - p13D.z);
				bFound = true;
			}
			TVector2 vDirec2D = new TVector2();
			TVector3 vDirec3D = new TVector3();
			vDirec2D.x = p03D.x - p13D.x;
			vDirec2D.y = p03D.y - p13D.y;
			GlobalMembers.SubVector(ref vDirec3D, p03D, p13D);
			// The walk also ends once the exit lambda reaches 1, the top of the segment.
			while ((pSector != null) && (fLambdaSalida < 1.0f)) {
				TVector3 vSalida = new TVector3();
				fLambdaSalida = GetLambdaSalidaSector(pSector, p13D, vDirec2D, ref pParedSalida);
				float fZRayo = m_MinZ + (m_MaxZ - m_MinZ) * fLambdaSalida;
				vSalida.x = p13D.x + vDirec2D.x * fLambdaSalida;
				vSalida.y = p13D.y + vDirec2D.y * fLambdaSalida;
				vSalida.z = pSector.GetAltura(vSalida.x, vSalida.y);
				if (fZRayo >= vSalida.z) {
					TVector2 vPunto = new TVector2();
					float fLambdaChoque = CVolColision.IntersecaSegmentoSector(p13D, vDirec3D, pSector, ref vPunto);
					if (fLambdaChoque > -10000.0f) {
						fLambdaSalida = fLambdaChoque;
						pvPosChoque.x = p13D.x + vDirec3D.x * fLambdaSalida;
						pvPosChoque.y = p13D.y + vDirec3D.y * fLambdaSalida;
						DefsMotores.TiraHaciaCentroide(ref pvPosChoque, pSector);
						pvPosChoque.z = pSector.GetAltura(pvPosChoque);
						ppSector = pSector;
						ppPared = null;
						pfLambda = Unity.Mathematics.math.abs(pvPosChoque.z - p13D.z) / Unity.Mathematics.math.abs(p03D.z - p13D.z);
						bFound = true;
					}
				} else if (pParedSalida.GetOtroSector() != null) {
					float fAlturaOtro = pParedSalida.GetOtroSector().GetAltura(vSalida.x, vSalida.y);
					if (fZRayo >= fAlturaOtro) {
						ppSector = pParedSalida.GetOtroSector();
						TVector2 vDirecNormalizada = new TVector2();
						vDirecNormalizada.x = vDirec3D.x;
						vDirecNormalizada.y = vDirec3D.y;
						GlobalMembers.NormalizeVector(ref vDirecNormalizada);
						pvPosChoque.x = vSalida.x + vDirecNormalizada.x * 0.2f;
						pvPosChoque.y = vSalida.y + vDirecNormalizada.y * 0.2f;
						if (!ppSector.PuntoEnSector(pvPosChoque.x, pvPosChoque.y)) {
							TPared pParedOtra = null;
							float fLambdaOtra = GetLambdaSalidaSector(ppSector, p13D, vDirec2D, ref pParedOtra);
							pvPosChoque.x = p13D.x + vDirec2D.x * ((fLambdaSalida + fLambdaOtra) * 0.5f);
							pvPosChoque.y = p13D.y + vDirec2D.y * ((fLambdaSalida + fLambdaOtra) * 0.5f);
						}
						pvPosChoque.z = pParedSalida.GetOtroSector().GetAltura(pvPosChoque.x, pvPosChoque.y);
						float fZChoque = p13D.z + vDirec3D.z * fLambdaSalida;
						pfZChoquePared = fZChoque;
						ppPared = pParedSalida;
						pfLambda = Unity.Mathematics.math.abs(fZChoque - p13D.z) / Unity.Mathematics.math.abs(p03D.z - p13D.z);
						bFound = true;
					}
				}
				pSector = pParedSalida.GetOtroSector();
			}
		}
		return bFound;
	}

	//////////////////////////////////////////
	private bool SeekSaltaHuecosCursor(TVector2 vPosMapa, CTransformacionMundo Transform, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfLambda, ref float pfZChoquePared) {
		return SeekSaltaHuecosCursor(vPosMapa, Transform, ref ppSector, ref pvPosChoque, ref ppPared, ref pfLambda, ref pfZChoquePared, false);
	}

	//////////////////////////////////////////
	private bool SeekSaltaHuecosCursor(TVector2 vPosMapa, CTransformacionMundo Transform, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfLambda) {
		float fZChoquePared = 0.0f;
		return SeekSaltaHuecosCursor(vPosMapa, Transform, ref ppSector, ref pvPosChoque, ref ppPared, ref pfLambda, ref fZChoquePared, false);
	}

	//////////////////////////////////////////
	private bool SeekSaltaHuecosCursor(TVector2 vPosMapa, CTransformacionMundo Transform, ref TSector ppSector, ref TVector3 pvPosChoque, ref TPared ppPared, ref float pfLambda, ref float pfZChoquePared, bool bMirarANull = false) {
		// Cursor ray through the map point, from world height +2000 down to -2000.
		TVector3 vFrom = new TVector3();
		Transform.MapaAMundo(ref vFrom, vPosMapa, AMPLITUD_ALTURA_SALTAHUECOS);
		TVector3 vTo = new TVector3();
		Transform.MapaAMundo(ref vTo, vPosMapa, -AMPLITUD_ALTURA_SALTAHUECOS);
		TVector3 vDirec = new TVector3();
		GlobalMembers.SubVector(ref vDirec, vTo, vFrom);

		TVectorI2 iActual = m_HashSectores.GetIJCeldaUnsafe(vFrom.x, vFrom.y);
		TVectorI2 iFinal = m_HashSectores.GetIJCeldaUnsafe(vTo.x, vTo.y);

		// Same grid-entry computation as in TraceLineVisible, used when the ray's top starts
		// outside the hash grid.
		if (!(m_HashSectores.CeldaValida(iActual))) {
			TVector2 TVecMundoNO = new TVector2();
			TVector2 TVecMundoSE = new TVector2();
			CalcEsquinasHash(ref TVecMundoNO, ref TVecMundoSE);
			bool bEntra = false;

			if (vDirec.y != 0) {
				if (vFrom.y > TVecMundoSE.y) {
					float new_x = ((vFrom.x + ((TVecMundoSE.y - vFrom.y) * (vDirec.x) / (vDirec.y))));
					if ((new_x >= TVecMundoNO.x) && (new_x < TVecMundoSE.x)) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(new_x, (TVecMundoSE.y - 1.0f));
						bEntra = true;
					}
				} else if (vFrom.y < TVecMundoNO.y) {
					float new_x = ((vFrom.x + ((TVecMundoNO.y - vFrom.y) * (vDirec.x) / (vDirec.y))));
					if ((new_x >= TVecMundoNO.x) && (new_x < TVecMundoSE.x)) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(new_x, TVecMundoNO.y + 1.0f);
						bEntra = true;
					}
				}
			}

			if (vDirec.x != 0) {
				if (vFrom.x > TVecMundoSE.x) {
					float new_y = ((vFrom.y) + ((TVecMundoSE.x) - (vFrom.x)) * (vDirec.y) / (vDirec.x));
					if (((new_y >= TVecMundoNO.y) && (new_y < TVecMundoSE.y))) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(TVecMundoSE.x - 1.0f, new_y);
						bEntra = true;
					}
				} else if (vFrom.x < TVecMundoNO.x) {
					float new_y = ((vFrom.y) + ((TVecMundoNO.x) - (vFrom.x)) * (vDirec.y) / (vDirec.x));
					if (((new_y >= TVecMundoNO.y) && (new_y < TVecMundoSE.y))) {
						iActual = m_HashSectores.GetIJCeldaUnsafe(TVecMundoNO.x + 1.0f, new_y);
						bEntra = true;
					}
				}
			}
			if (!bEntra) {
				return false;
			}
		}

		///////////
		bool bSalir = false;

		ResetVisitaSectores();

		TVector2 vCursor = vPosMapa;
		// The request object is a field shared across calls; Reset and Init_ParaCursor clear its
		// previous results and the cursor fallbacks.
		TPeticionTrazaLinea Peticion = SeekSaltaHuecosCursor_Peticion;
		Peticion.Reset();
		Peticion.Init_ParaCursor(-10000.0f, null, -10000.0f, null, -10000.0f, 100000000.0f, vCursor, Transform);

		TSector pColisionMaximo = null;
		TPared pParedColisionMaximo = null;
		TVector3 vColisionMaxima = new TVector3();
		float fLambdaResultMax = 100000000.0f;

		do {
			TSector[] pSectCeldaActual = null;
			ushort numsectorescelda = m_HashSectores.GetSectoresCelda(iActual.x, iActual.y, ref pSectCeldaActual);
			if (numsectorescelda > 0) {
				Peticion.pSectorColision = null;
				Peticion.pParedColision = null;
				// bMirarANull adds SALIR_SI_CORNISA. SKIP_CORTINAS also turns on the open-edge
				// fallbacks that TrazaLineaVisionLista records in the request.
				if (bMirarANull) {
					Peticion.Init(vFrom, vDirec, FLAG_PETICION.RAYOS_HASTA_PRIMERA_COLISION | FLAG_PETICION.SOLO_SECTORES_NO_VISITADOS
								| FLAG_PETICION.SKIP_CORTINAS | FLAG_PETICION.SALIR_SI_CORNISA,
								pSectCeldaActual, numsectorescelda);
				} else {
					Peticion.Init(vFrom, vDirec, FLAG_PETICION.RAYOS_HASTA_PRIMERA_COLISION | FLAG_PETICION.SOLO_SECTORES_NO_VISITADOS
								| FLAG_PETICION.SKIP_CORTINAS,
								pSectCeldaActual, numsectorescelda);
				}
				TrazaLineaVisionLista(Peticion);

				// Keeps the nearest hit over all cells. pfLambda is the request's lambda along the
				// 4000-unit ray and pfZChoquePared is the ray's z there. For a wall hit, the
				// point's z is the lower of the floors on the wall's two sides.
				if ((Peticion.fLambdaColision > -10000.0F) && (Peticion.fLambdaColision < fLambdaResultMax)) {
					if ((Peticion.pSectorColision != null) || (Peticion.pParedColision != null)) {
						fLambdaResultMax = Peticion.fLambdaColision;
						if (Peticion.pSectorColision != null) {
							pColisionMaximo = Peticion.pSectorColision;
							GlobalMembers.AddScaledVector(ref vColisionMaxima, vFrom, vDirec, Peticion.fLambdaColision);
							vColisionMaxima.z = pColisionMaximo.GetAltura(new TVector2(vColisionMaxima.x, vColisionMaxima.y));
							pParedColisionMaximo = null;
							pfLambda = Peticion.fLambdaColision;
							TVector3 vChoque = new TVector3();
							GlobalMembers.AddScaledVector(ref vChoque, vFrom, vDirec, Peticion.fLambdaColision);
							pfZChoquePared = vChoque.z;
						} else if (Peticion.pParedColision != null) {
							pColisionMaximo = null;
							GlobalMembers.AddScaledVector(ref vColisionMaxima, vFrom, vDirec, Peticion.fLambdaColision);
							pParedColisionMaximo = Peticion.pParedColision;
							pfLambda = Peticion.fLambdaColision;
							float fAlturaPared;
							if (Peticion.pParedColision.GetOtroSector() != null) {
								fAlturaPared = Unity.Mathematics.math.min(pParedColisionMaximo.GetSector().GetAltura(vColisionMaxima.x, vColisionMaxima.y), pParedColisionMaximo.GetOtroSector().GetAltura(vColisionMaxima.x, vColisionMaxima.y));
							} else {
								fAlturaPared = pParedColisionMaximo.GetSector().GetAltura(vColisionMaxima.x, vColisionMaxima.y);
							}
							TVector3 vChoque = new TVector3();
							GlobalMembers.AddScaledVector(ref vChoque, vFrom, vDirec, Peticion.fLambdaColision);
							pfZChoquePared = vChoque.z;
							vColisionMaxima.z = fAlturaPared;
						}
					}
				}
			}

			// SALTAMOS A LA SIGUIENTE CELDA
			TVector2 vTecho = new TVector2();
			vTecho.x = m_HashSectores.GetXCelda(iActual.x);
			vTecho.y = m_HashSectores.GetYCelda(iActual.y);
			TVector2 vSuelo = new TVector2();
			vSuelo.x = vTecho.x + m_HashSectores.GetTamanoCelda();
			vSuelo.y = vTecho.y + m_HashSectores.GetTamanoCelda();
			TVector2 vPos2d = new TVector2(vFrom.x, vFrom.y);
			TVector2 vDirec2d = new TVector2(vDirec.x, vDirec.y);

			TLadosBox eSalida = Intersecciones.GetLadoSalidaBox(vTecho, vSuelo, vPos2d, vDirec2d);

			switch (eSalida) {
				case TLadosBox.LADO_ARRIBA:
					iActual.y--;
					bSalir = iActual.y < iFinal.y;
					break;
				case TLadosBox.LADO_ABAJO:
					iActual.y++;
					bSalir = iActual.y > iFinal.y;
					break;
				case TLadosBox.LADO_IZQUIERDO:
					iActual.x--;
					bSalir = iActual.x < iFinal.x;
					break;
				case TLadosBox.LADO_DERECHO:
					iActual.x++;
					bSalir = iActual.x > iFinal.x;
					break;
				case TLadosBox.LADO_NINGUNO:// line doesn't cross box. Force exit
					iActual.x = -1;
					bSalir = true;
					break;
			}

		} while ((m_HashSectores.CeldaValida(iActual)) && (!bSalir));

		// With no real hit, the method falls back to the open-edge exit recorded by
		// TrazaLineaVisionLista, or else to the open-edge entry. The point is pulled into the
		// wall's sector and snapped to its floor. pfLambda is then the fraction of the vertical
		// drop: a hit at z 0 gives |0-2000|/4000 = 0.5.
		bool bFound = fLambdaResultMax < 100000000.0f;
		if (!bFound && (Peticion.fLambdaSalidaSinOtroSector > -10000.0f)) {
			vColisionMaxima.x = vFrom.x + Peticion.fLambdaSalidaSinOtroSector * vDirec.x;
			vColisionMaxima.y = vFrom.y + Peticion.fLambdaSalidaSinOtroSector * vDirec.y;
			Peticion.pParedSalidaSinOtroSector.GetSector().TiraHaciaCentroide(ref vColisionMaxima);
			vColisionMaxima.z = Peticion.pParedSalidaSinOtroSector.GetSector().GetAltura(vColisionMaxima);
			pColisionMaximo = Peticion.pParedSalidaSinOtroSector.GetSector();
			float fZChoque = vFrom.z + vDirec.z * Peticion.fLambdaSalidaSinOtroSector;
			pfZChoquePared = fZChoque;
			pParedColisionMaximo = Peticion.pParedSalidaSinOtroSector;
			pfLambda = Unity.Mathematics.math.abs(fZChoque - vFrom.z) / Unity.Mathematics.math.abs(vTo.z - vFrom.z);
			bFound = true;
		} else if (!bFound && (Peticion.fLambdaEntradaSinOtroSector > -10000.0f)) {
			vColisionMaxima.x = vFrom.x + Peticion.fLambdaEntradaSinOtroSector * vDirec.x;
			vColisionMaxima.y = vFrom.y + Peticion.fLambdaEntradaSinOtroSector * vDirec.y;
			Peticion.pParedEntradaSinOtroSector.GetSector().TiraHaciaCentroide(ref vColisionMaxima);
			vColisionMaxima.z = Peticion.pParedEntradaSinOtroSector.GetSector().GetAltura(vColisionMaxima);
			pColisionMaximo = Peticion.pParedEntradaSinOtroSector.GetSector();
			float fZChoque = vFrom.z + vDirec.z * Peticion.fLambdaEntradaSinOtroSector;
			pfZChoquePared = fZChoque;
			pParedColisionMaximo = Peticion.pParedEntradaSinOtroSector;
			pfLambda = Unity.Mathematics.math.abs(fZChoque - vFrom.z) / Unity.Mathematics.math.abs(vTo.z - vFrom.z);
			bFound = true;
		}

		pvPosChoque = vColisionMaxima;
		ppSector = pColisionMaximo;
		ppPared = pParedColisionMaximo;
		return bFound;
	}

	//////////////////////////////////////////
	private bool SeekInBoundingBox(TVector3 _p0, TVector3 _p1, ref TVector3 _vretpos) {
		// Intersects the segment with the map box's faces in the order top, bottom, max x, min x,
		// max y, min y, stopping after two hits strictly inside their faces. When there are two
		// hits, the one farther from _p0 is returned.
		BoundCheck[] aLimites = new BoundCheck[6];
		aLimites[0].fbound = m_MaxZ;
		aLimites[0].pfnHitTest = new TypepfnHitTest(PointIsInBoxWithZ);
		aLimites[1].fbound = m_MinZ;
		aLimites[1].pfnHitTest = new TypepfnHitTest(PointIsInBoxWithZ);
		aLimites[2].fbound = m_MaxX;
		aLimites[2].pfnHitTest = new TypepfnHitTest(PointIsInBoxWithX);
		aLimites[3].fbound = m_MinX;
		aLimites[3].pfnHitTest = new TypepfnHitTest(PointIsInBoxWithX);
		aLimites[4].fbound = m_MaxY;
		aLimites[4].pfnHitTest = new TypepfnHitTest(PointIsInBoxWithY);
		aLimites[5].fbound = m_MinY;
		aLimites[5].pfnHitTest = new TypepfnHitTest(PointIsInBoxWithY);

		int iNumPuntos = 0;
		TVector3[] aPuntos = new TVector3[2];
		TVector3 vDiff = new TVector3();
		GlobalMembers.SubVector(ref vDiff, _p1, _p0);
		for (int i = 0; (iNumPuntos < 2) && (i < aLimites.Length); i++) {
			if (aLimites[i].pfnHitTest(aLimites[i].fbound, _p0, vDiff, ref aPuntos[iNumPuntos])) {
				iNumPuntos++;
			}
		}
		bool bFound = iNumPuntos != 0;
		if (iNumPuntos != 0) {
			_vretpos = aPuntos[0];
			if ((iNumPuntos == 2) && (GlobalMembers.Dist2Vector(_p0, aPuntos[1]) > GlobalMembers.Dist2Vector(_p0, aPuntos[0]))) {
				_vretpos = aPuntos[1];
			}
		}
		return bFound;
	}

	//////////////////////////////////////////
	private void TrazaLineaVision(CTraceline Tl, TVector3 PosOrigen, TSector pSecOrigen, TVector3 PosDestino, ref bool pbAlgunoCubierto, CDynamicSet<TSector> pSectoresSuperpuestosAtravesados) {
		// Line-of-sight walk on a given tracer. Occluders and out-of-map sectors stop it, sectors
		// with EsVallaOclusora count 30 units taller, and the slope rule applies at each crossing.
		// Looking up, it sets pbAlgunoCubierto when a covered sector is passed; looking down, it
		// adds each superposed sector crossed to the set.
		float pendiente = PosDestino.z - PosOrigen.z;
		if (Unity.Mathematics.math.abs(pendiente) < 0.0001) {
			pendiente = 0.0f;
		}

		if ((PosOrigen.z < PosDestino.z) && Tl.GetSectorActual().EstaCubierto()) {
			pbAlgunoCubierto = true;
		}
		if ((PosOrigen.z > PosDestino.z) && Tl.GetSectorActual().EsSuperpuesto()) {
			pSectoresSuperpuestosAtravesados.Inserta(Tl.GetSectorActual());
		}

		while (Tl.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()) {
			bool bChoco = Tl.GetSectorActual().EsOclusor() || Tl.GetSectorActual().EstaFueraDelMapa();
			if (!bChoco) {
				TVector2 interseccion = new TVector2();
				Tl.CalcInterseccion2D(ref interseccion);
				float alturaanterior = Tl.GetSectorAnterior().GetAltura(interseccion);
				float alturaactual = Tl.GetSectorActual().GetAltura(interseccion);
				if (Tl.GetSectorAnterior().EsVallaOclusora()) {
					alturaanterior += 30.0f;
				}
				if (Tl.GetSectorActual().EsVallaOclusora()) {
					alturaactual += 30.0f;
				}
				if ((Tl.GetLambdaPared() == 0.0f)) {
					if ((alturaactual > alturaanterior)) {
						bChoco = true;
					}
				} else {
					float pendienterescate = (Unity.Mathematics.math.max(alturaanterior, alturaactual) - PosOrigen.z) / Tl.GetLambdaPared();
					if ((pendiente < pendienterescate)) {
						bChoco = true;
					}
				}
				if (Tl.GetSectorActual().EstaCubierto()) {
					pbAlgunoCubierto = true;
				}
				if ((PosOrigen.z > PosDestino.z) && Tl.GetSectorActual().EsSuperpuesto()) {
					pSectoresSuperpuestosAtravesados.Inserta(Tl.GetSectorActual());
				}
			}
			Tl.ChocaSi(bChoco);
		}

		// The origin sector is checked as well when the trace ends back inside it.
		if (Tl.GetResult() && (Tl.GetSectorActual() == pSecOrigen)) {
			if ((PosOrigen.z < PosDestino.z) && Tl.GetSectorActual().EstaCubierto()) {
				pbAlgunoCubierto = true;
			}
			if ((PosOrigen.z > PosDestino.z) && Tl.GetSectorActual().EsSuperpuesto()) {
				pSectoresSuperpuestosAtravesados.Inserta(Tl.GetSectorActual());
			}
		}
	}

	//////////////////////////////////////////
	private TSector TrazaLineaVisionSuperpuestos(CTraceline Tl, TVector3 PosOrigen, TVector3 VecDirec, TSector pSecOrigen, ref float pfLambda, bool bOclusorExplosiones = false) {
		// Checks the segment against every superposed sector except pSecOrigen with the occluder,
		// step-face and floor-crossing tests, and passes each verdict to Tl.ChocaSi. A zero
		// pfLambda on entry asks for all sectors and the nearest hit; otherwise the first hitting
		// sector is returned. bOclusorExplosiones replaces the occluder test with
		// EsOclusorExplosiones and drops the out-of-map test.
		TVector2 Direc2D = new TVector2(VecDirec.x, VecDirec.y);
		TSector pSectorRetorno = null;
		TVector3 VectorHasta = new TVector3();
		float fLambdaMinima = 1.0f;
		GlobalMembers.AddVector(ref VectorHasta, PosOrigen, VecDirec);
		bool bTodos = (pfLambda == 0.0f);
		bool bChocado = false;
		uint i = 0;
		while ((((!bTodos) && (pSectorRetorno == null)) || bTodos) && (i < GetNumSuperpuestos())) {
			TSector pSectorActual = GetSectorSuperpuesto(i);
			bChocado = false;
			TPared pPared1 = null;
			TPared pPared2 = null;
			float fLambdaChoque1 = -10000.0F;
			float fLambdaChoque2 = -10000.0F;
			if ((pSecOrigen == null) || (pSectorActual != pSecOrigen)) {
				TVector3 vTemp = new TVector3();
				TVector3 vTemp2 = new TVector3();
				GetLambdasSector(pSectorActual, PosOrigen, Direc2D, ref fLambdaChoque1, ref fLambdaChoque2, ref pPared1, ref pPared2);
				if ((fLambdaChoque1 >= 0) && (fLambdaChoque1 <= 1.0f)) {
					GlobalMembers.ScaleVector(ref vTemp, VecDirec, fLambdaChoque1);
					GlobalMembers.AddVector(ref vTemp, vTemp, PosOrigen);
					TVector3 vChoqueOclusorMayor = new TVector3(vTemp.x, vTemp.y, pSectorActual.GetAltura(vTemp.x, vTemp.y));
					if ((!bOclusorExplosiones && pSectorActual.EsOclusor()) || (bOclusorExplosiones && pSectorActual.EsOclusorExplosiones()) || (!bOclusorExplosiones && pSectorActual.EstaFueraDelMapa())) {
						if (vTemp.z >= vChoqueOclusorMayor.z) {
							bChocado = true;
						}
					}
					if (!bChocado && (pPared1.GetGemela() != null)) {
						TVector3 vChoqueOtroOclusorMayor = vChoqueOclusorMayor;
						vChoqueOtroOclusorMayor.z = pPared1.GetGemela().GetSector().GetAltura(vChoqueOclusorMayor.x, vChoqueOclusorMayor.y);
						if (((vChoqueOclusorMayor.z < vTemp.z) && (vChoqueOtroOclusorMayor.z > vTemp.z)) || ((vChoqueOclusorMayor.z > vTemp.z) && (vChoqueOtroOclusorMayor.z < vTemp.z))) {
							bChocado = true;
						}
					}
				}
				if (!bChocado && (fLambdaChoque2 >= 0) && (fLambdaChoque2 <= 1.0f)) {
					GlobalMembers.ScaleVector(ref vTemp2, VecDirec, fLambdaChoque2);
					GlobalMembers.AddVector(ref vTemp2, vTemp2, PosOrigen);
					TVector3 vChoqueOclusorMenor = new TVector3(vTemp2.x, vTemp2.y, pSectorActual.GetAltura(vTemp2.x, vTemp2.y));
					if ((!bOclusorExplosiones && pSectorActual.EsOclusor()) || (bOclusorExplosiones && pSectorActual.EsOclusorExplosiones()) || (!bOclusorExplosiones && pSectorActual.EstaFueraDelMapa())) {
						if (vTemp2.z >= vChoqueOclusorMenor.z) {
							bChocado = true;
						}
					}
					if (!bChocado && (pPared2.GetGemela() != null)) {
						TVector3 vChoqueOtroOclusorMenor = vChoqueOclusorMenor;
						vChoqueOtroOclusorMenor.z = pPared2.GetGemela().GetSector().GetAltura(vChoqueOclusorMenor.x, vChoqueOclusorMenor.y);
						if (((vChoqueOclusorMenor.z < vTemp2.z) && (vChoqueOtroOclusorMenor.z > vTemp2.z)) || ((vChoqueOclusorMenor.z > vTemp2.z) && (vChoqueOtroOclusorMenor.z < vTemp2.z))) {
							bChocado = true;
						}
					}
				}
				if (!bChocado && (fLambdaChoque2 != -10000.0F) && (fLambdaChoque1 != -10000.0F)) {
					TVector3 PosPunto3D = new TVector3(PosOrigen.x, PosOrigen.y, pSectorActual.GetAltura(PosOrigen.x, PosOrigen.y));
					TVector3 PosPuntoPasado = new TVector3(VectorHasta.x, VectorHasta.y, pSectorActual.GetAltura(VectorHasta.x, VectorHasta.y));
					float diferenciaZuno = PosOrigen.z - PosPunto3D.z;
					float diferenciaZdos = VectorHasta.z - PosPuntoPasado.z;
					if (((diferenciaZuno >= 0) ^ (diferenciaZdos > 0)) || ((diferenciaZuno > 0) ^ (diferenciaZdos >= 0))) {
						float fLambdaRecortada = Unity.Mathematics.math.abs(diferenciaZuno) / (Unity.Mathematics.math.abs(diferenciaZuno) + Unity.Mathematics.math.abs(diferenciaZdos));
						if ((fLambdaChoque1 >= 0) && (fLambdaChoque2 <= 1.0f) && (fLambdaChoque2 >= 0)) {
							if ((fLambdaRecortada >= fLambdaChoque1) && (fLambdaRecortada <= fLambdaChoque2)) {
								bChocado = true;
							}
						} else if ((fLambdaChoque1 >= 0) && (fLambdaChoque2 >= 1.0f)) {
							if ((fLambdaRecortada >= fLambdaChoque1) && (fLambdaRecortada <= 1.0f)) {
								bChocado = true;
							}
						} else if ((fLambdaChoque1 <= 0) && (fLambdaChoque2 <= 1.0f)) {
							if ((fLambdaRecortada >= 0.0f) && (fLambdaRecortada <= fLambdaChoque2)) {
								bChocado = true;
							}
						} else if ((fLambdaChoque1 <= 0) && (fLambdaChoque2 >= 0)) {
							bChocado = true;
						}
					}
				}
			}
			Tl.ChocaSi(bChocado);
			// In first-hit mode a hit is kept even when neither lambda is in [0, fLambdaMinima],
			// so pfLambda may stay at 1. In all-sectors mode only hits at or below the current
			// minimum replace the result.
			bool bNuevoSector = bChocado && !bTodos;
			if (bChocado && (fLambdaChoque1 >= 0) && (fLambdaChoque1 <= fLambdaMinima)) {
				fLambdaMinima = fLambdaChoque1;
				bNuevoSector = true;
			}
			if (bChocado && (fLambdaChoque2 >= 0) && (fLambdaChoque2 <= fLambdaMinima)) {
				fLambdaMinima = fLambdaChoque2;
				bNuevoSector = true;
			}
			if (bNuevoSector) {
				pSectorRetorno = pSectorActual;
				pfLambda = fLambdaMinima;
			}
			i++;
		}
		return pSectorRetorno;
	}

	//////////////////////////////////////////
	private TSector TrazaLineaVisionSuperpuestosCursor(TVector3 PosOrigen, TVector3 VecDirec, ref float pfLambda, ref TPared ppPared) {
		// Cursor version over all superposed sectors, where only step faces and floor crossings
		// count. Step-face lambdas are nudged by ×1.00001 at entry and ×0.999999 at exit. The
		// nearest hit wins and is reported either as a wall through ppPared, with null returned,
		// or as the returned sector.
		TVector2 Direc2D = new TVector2(VecDirec.x, VecDirec.y);
		TSector pSectorRetorno = null;
		TVector3 VectorHasta = new TVector3();
		float fLambdaMinima = 1.0f;
		GlobalMembers.AddVector(ref VectorHasta, PosOrigen, VecDirec);
		bool bChocado = false;
		for (uint i = 0; i < GetNumSuperpuestos(); i++) {
			TSector pSectorActual = GetSectorSuperpuesto(i);
			bChocado = false;
			TPared pPared1 = null;
			TPared pPared2 = null;
			TPared pParedChoque = null;
			float fLambdaChoque1 = -10000.0F;
			float fLambdaChoque2 = -10000.0F;
			float fLambdaChoque = 100000000.0f;
			TVector3 vTemp = new TVector3();
			TVector3 vTemp2 = new TVector3();
			GetLambdasSector(pSectorActual, PosOrigen, Direc2D, ref fLambdaChoque1, ref fLambdaChoque2, ref pPared1, ref pPared2);
			if ((fLambdaChoque1 >= 0) && (fLambdaChoque1 <= 1.0f)) {
				GlobalMembers.ScaleVector(ref vTemp, VecDirec, fLambdaChoque1);
				GlobalMembers.AddVector(ref vTemp, vTemp, PosOrigen);
				TVector3 vChoqueOclusorMayor = new TVector3(vTemp.x, vTemp.y, pSectorActual.GetAltura(vTemp.x, vTemp.y));
				if (!bChocado && (pPared1.GetGemela() != null)) {
					TVector3 vChoqueOtroOclusorMayor = vChoqueOclusorMayor;
					vChoqueOtroOclusorMayor.z = pPared1.GetGemela().GetSector().GetAltura(vChoqueOclusorMayor.x, vChoqueOclusorMayor.y);
					if (((vChoqueOclusorMayor.z < vTemp.z) && (vChoqueOtroOclusorMayor.z > vTemp.z)) || ((vChoqueOclusorMayor.z > vTemp.z) && (vChoqueOtroOclusorMayor.z < vTemp.z))) {
						bChocado = true;
						pParedChoque = pPared1;
						fLambdaChoque = fLambdaChoque1 * 1.00001f;
					}
				}
			}
			if (!bChocado && (fLambdaChoque2 >= 0) && (fLambdaChoque2 <= 1.0f)) {
				GlobalMembers.ScaleVector(ref vTemp2, VecDirec, fLambdaChoque2);
				GlobalMembers.AddVector(ref vTemp2, vTemp2, PosOrigen);
				TVector3 vChoqueOclusorMenor = new TVector3(vTemp2.x, vTemp2.y, pSectorActual.GetAltura(vTemp2.x, vTemp2.y));
				if (!bChocado && (pPared2.GetGemela() != null)) {
					TVector3 vChoqueOtroOclusorMenor = vChoqueOclusorMenor;
					vChoqueOtroOclusorMenor.z = pPared2.GetGemela().GetSector().GetAltura(vChoqueOclusorMenor.x, vChoqueOclusorMenor.y);
					if (((vChoqueOclusorMenor.z < vTemp2.z) && (vChoqueOtroOclusorMenor.z > vTemp2.z)) || ((vChoqueOclusorMenor.z > vTemp2.z) && (vChoqueOtroOclusorMenor.z < vTemp2.z))) {
						pParedChoque = pPared2;
						fLambdaChoque = fLambdaChoque2 * 0.999999f;
						bChocado = true;
					}
				}
			}
			if (!bChocado && (fLambdaChoque2 != -10000.0F) && (fLambdaChoque1 != -10000.0F)) {
				TVector3 PosPunto3D = new TVector3(PosOrigen.x, PosOrigen.y, pSectorActual.GetAltura(PosOrigen.x, PosOrigen.y));
				TVector3 PosPuntoPasado = new TVector3(VectorHasta.x, VectorHasta.y, pSectorActual.GetAltura(VectorHasta.x, VectorHasta.y));
				float diferenciaZuno = PosOrigen.z - PosPunto3D.z;
				float diferenciaZdos = VectorHasta.z - PosPuntoPasado.z;
				if (((diferenciaZuno >= 0) ^ (diferenciaZdos > 0)) || ((diferenciaZuno > 0) ^ (diferenciaZdos >= 0))) {
					float fLambdaRecortada = Unity.Mathematics.math.abs(diferenciaZuno) / (Unity.Mathematics.math.abs(diferenciaZuno) + Unity.Mathematics.math.abs(diferenciaZdos));
					if ((fLambdaChoque1 >= 0) && (fLambdaChoque2 <= 1.0f) && (fLambdaChoque2 >= 0)) {
						if ((fLambdaRecortada >= fLambdaChoque1) && (fLambdaRecortada <= fLambdaChoque2)) {
							fLambdaChoque = fLambdaRecortada;
							bChocado = true;
						}
					} else if ((fLambdaChoque1 >= 0) && (fLambdaChoque2 >= 1.0f)) {
						if ((fLambdaRecortada >= fLambdaChoque1) && (fLambdaRecortada <= 1.0f)) {
							fLambdaChoque = fLambdaRecortada;
							bChocado = true;
						}
					} else if ((fLambdaChoque1 <= 0) && (fLambdaChoque2 <= 1.0f)) {
						if ((fLambdaRecortada >= 0.0f) && (fLambdaRecortada <= fLambdaChoque2)) {
							fLambdaChoque = fLambdaRecortada;
							bChocado = true;
						}
					} else if ((fLambdaChoque1 <= 0) && (fLambdaChoque2 >= 0)) {
						fLambdaChoque = fLambdaRecortada;
						bChocado = true;
					}
				}
			}
			bool bNuevoChoque = false;
			if (bChocado && (fLambdaChoque <= fLambdaMinima)) {
				fLambdaMinima = fLambdaChoque;
				bNuevoChoque = true;
			}
			if (bNuevoChoque) {
				if (pParedChoque != null) {
					pSectorRetorno = null;
					ppPared = pParedChoque;
					pfLambda = fLambdaMinima;
				} else {
					pSectorRetorno = pSectorActual;
					ppPared = null;
					pfLambda = fLambdaMinima;
				}
			}
		}
		return pSectorRetorno;
	}

	//////////////////////////////////////////
	private TSector FindSectorFloodRecursiva(TSector pSector, TVector2 Destino) {
		// Greedy depth-first flood: marks the sector visited, ranks unvisited neighbours by
		// squared distance from their centroid to the destination, and tries them nearest first,
		// returning as soon as a neighbour contains the point. afDistancias holds 100000000 for
		// neighbours that are missing, visited or already tried. Recursion depth can reach the
		// number of sectors on the path.
		TSector pRetorno = null;
		TSector pSiguiente;
		TPared[] paParedes = pSector.GetParedes();
		uint uNumParedes = pSector.GetNumParedes();
		uint uParedMejor = 0;
		uint i;
		TVector2 vDistancia = new TVector2();
		float fDistanciaMinima = 100000000.0f;
		float fDistancia = 100000000.0f;
		pSector.SetVisitado();
		float[] afDistancias = new float[uNumParedes];
		int iIndice = 0;
		for (i = 0; i < uNumParedes; i++) {
			TPared pPared = paParedes[i];
			if ((pPared.GetOtroSector() != null) && !pPared.GetOtroSector().EstaVisitado()) {
				vDistancia.x = pPared.GetOtroSector().GetCentroide().x - Destino.x;
				vDistancia.y = pPared.GetOtroSector().GetCentroide().y - Destino.y;
				fDistancia = GlobalMembers.Mod2Vector(vDistancia);
				if (fDistancia < fDistanciaMinima) {
					fDistanciaMinima = fDistancia;
					uParedMejor = i;
				}
				afDistancias[iIndice++] = fDistancia;
			} else {
				afDistancias[iIndice++] = 100000000.0f;
			}
		}
		// Best neighbour first, then the remaining ones in increasing distance until one succeeds
		// or none is left.
		if (fDistanciaMinima != 100000000.0f) {
			pSiguiente = pSector.GetPared(uParedMejor).GetOtroSector();
			if (pSiguiente != null) {
				if (pSiguiente.PuntoEnSector(Destino)) {
					pRetorno = pSiguiente;
				} else {
					pRetorno = FindSectorFloodRecursiva(pSiguiente, Destino);
				}
			}
			afDistancias[uParedMejor] = 100000000.0f;
			while ((pRetorno == null) && (fDistanciaMinima != 100000000.0f)) {
				fDistanciaMinima = 100000000.0f;
				iIndice = 0;
				for (uint j = 0; j < uNumParedes; j++) {
					fDistancia = afDistancias[iIndice++];
					if (fDistancia < fDistanciaMinima) {
						fDistanciaMinima = fDistancia;
						uParedMejor = j;
					}
				}
				if (fDistanciaMinima != 100000000.0f) {
					pSiguiente = pSector.GetPared(uParedMejor).GetOtroSector();
					if (pSiguiente.PuntoEnSector(Destino)) {
						pRetorno = pSiguiente;
					} else {
						afDistancias[uParedMejor] = 100000000.0f;
						pRetorno = FindSectorFloodRecursiva(pSiguiente, Destino);
					}
				}
			}
		}
		return pRetorno;
	}

	//////////////////////////////////////////
	private TSector FindSectorExterior(float x, float y, bool bSkipSuperpuestos = false) {
		// Linear search for an EstaFueraDeMundo sector that contains the point, normal sectors
		// first and then superposed ones. i has already moved past the match when the loop ends,
		// so the match is at i - 1; a match in slot 4 leaves i at 5.
		bool bFound = false;
		uint uNum = GetNumSectores();
		TSector[] paSectores = GetSectores();
		uint i = 0;
		while ((uNum-- != 0) && !bFound) {
			bFound = paSectores[i].EstaFueraDeMundo() && paSectores[i].PuntoEnSector(x, y);
			i++;
		}
		if (!bFound) {
			uNum = GetNumSuperpuestos();
			i = GetNumSectores();
			while ((uNum-- != 0) && !bFound) {
				bFound = paSectores[i].EstaFueraDeMundo() && paSectores[i].PuntoEnSector(x, y);
				i++;
			}
		}
		if (!bFound) {
			return null;
		}
		return paSectores[i - 1];
	}
}
