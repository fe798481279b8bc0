/// <summary>
/// Holds one visual scene of the world: its cameras, the per-camera masks and volumes filled by a
/// loader, a 3D background, the dynamic visuals sorted into lists by draw type, the viewers and
/// focuses that look at it, and child scenes attached to it. One of three Init paths builds it:
/// cameras laid out in code, 3D background cameras only, or a scene read from file whose cameras
/// are then loaded one by one. Each path begins with End, so a reused object starts empty. m_flags
/// records the resulting type and whether initialization succeeded, and the camera accessors return
/// null or -1 until it has. Run drops the quesito visuals, advances the weather and runs each
/// viewer's atmospheric effects.
/// </summary>
public class CEscenarioMundoVisual
{
	private const float WATER_SINUS_SPEED = 3.7f;
	private const string GRL_PALETAS_NOCHE_AGUA = "PALETASNOCHEAGUA.GRL";

	/// <summary>
	/// m_flags packs a type in its low four bits, read through TYPE_MASK, with FLAG_INITIALIZED and
	/// FLAG_LOADED above them; for example FLAG_INITIALIZED | TYPE_FONDO3D is 18, and GetType
	/// returns 18 &amp; 15 = 2.
	/// </summary>
	public const uint TYPE_NONE = 0u;
	public const uint TYPE_FONDOBITMAP = 1u;
	public const uint TYPE_FONDO3D = 2u;
	public const uint TYPE_MASK = 15u;
	public const uint FLAG_INITIALIZED = 16u;
	public const uint FLAG_LOADED = 32u;
	// What the scene descriptions ask InitFondo3d for: lighting, and a background still to be loaded.
	public enum Flags : uint { ILUMINACION = 1u, FONDO_3D_PROVISORIO = 2u }

	public bool m_bNevando = false;
	public bool m_bLloviendo = false;

	/// <summary>
	/// Scene id, copied onto every dynamic visual created here and passed to the 3D background when
	/// it loads.
	/// </summary>
	private uint m_uEscenario = 0;
	private uint m_flags = 0;

	/// <summary>
	/// Camera count; it bounds every camera loop and index search, so it must not exceed the length
	/// of whichever camera arrays are set.
	/// </summary>
	public uint m_nCamaras;
	private bool m_bIncluyeVistaZenital;
	private CGestorMeteorologico m_pGestorMeteorologico;
	/// <summary>
	/// In the coded-camera Init both arrays get the same transformation at each index.
	/// </summary>
	public CCamaraEscenarioVisual[] m_paCamaras;
	public CCamaraFondo3d[] m_paCamaras3d;
	public CGestorCargaDin m_pGestorCarga;
	public uint m_nVolumenesEscenario;
	public CVolumenEscenario[] m_paVolumenesEscenario;
	private string m_pszFileAgua;
	public CEscenarioMundoVisual m_pEscenarioPadre;

	private CLinkedListPtrIterator<CVisorMundo> m_CVisorMundo_Iter = new CLinkedListPtrIterator<CVisorMundo>();
	/// <summary>
	/// Shared by EstaInsertadoEscenarioAdicional and SacaEscenarioAdicional; each Sets and Ends it,
	/// so one walk must finish before another starts.
	/// </summary>
	private CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional> m_TNodoEscenarioAdicional_Iter = new CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional>();
	public CDynamicSet<CVisorMundo> m_ListaVisores = new CDynamicSet<CVisorMundo>();
	public CDynamicSet<CFoco> m_ListaFocos = new CDynamicSet<CFoco>();
	/// <summary>
	/// Used only by End to empty the list of additional scenes.
	/// </summary>
	private CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional> m_Iter = new CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional>();
	/// <summary>
	/// Used by BorrarListaVisualDinamicos for every list it clears.
	/// </summary>
	private CLinkedListPtrIterator<CVisualDinamico> m_itDinamicos = new CLinkedListPtrIterator<CVisualDinamico>();
	private CLinkedListPtrIterator<CVisualDinamico> m_itDinamicosPref = new CLinkedListPtrIterator<CVisualDinamico>();
	private CLinkedListPtrIterator<CVisualDinamico> m_itDinamicosFondo = new CLinkedListPtrIterator<CVisualDinamico>();
	private CLinkedListPtrIterator<CVisualDinamico> m_itDinamicosUltimos = new CLinkedListPtrIterator<CVisualDinamico>();
	private CLinkedListPtrIterator<CVisualDinamico> m_itDinamicosUltimosConMascaras = new CLinkedListPtrIterator<CVisualDinamico>();
	/// <summary>
	/// Lists picked by ETipoVisualDinamico through getListaPorTipo; a visual's stored sort type
	/// must name the list it sits in, or BorrarVisualDinamico, MoverVisualDinamico and
	/// SetTipoVisualDinamico look in the wrong one.
	/// </summary>
	public CLinkedListPtr<CVisualDinamico> m_ListaDinamicos = new CLinkedListPtr<CVisualDinamico>();
	public CLinkedListPtr<CVisualDinamico> m_ListaDinamicosFondo = new CLinkedListPtr<CVisualDinamico>();
	public CLinkedListPtr<CVisualDinamico> m_ListaDinamicosPref = new CLinkedListPtr<CVisualDinamico>();
	/// <summary>
	/// Foco and quesito visuals are not reachable by type; they are created and removed only
	/// through their own methods.
	/// </summary>
	public CLinkedListPtr<CVisualDinamico> m_ListaVisualesFoco = new CLinkedListPtr<CVisualDinamico>();
	public CLinkedListPtr<CVisualDinamico> m_ListaQuesitos = new CLinkedListPtr<CVisualDinamico>();
	public CLinkedListPtr<CVisualDinamico> m_ListaDinamicosUltimos = new CLinkedListPtr<CVisualDinamico>();
	public CLinkedListPtr<CVisualDinamico> m_ListaDinamicosUltimosConMascaras = new CLinkedListPtr<CVisualDinamico>();
	public CLinkedListPtr<CEscenarioMundoVisual.TNodoEscenarioAdicional> m_lListaEscenariosAdicionales = new CLinkedListPtr<CEscenarioMundoVisual.TNodoEscenarioAdicional>();
	/// <summary>
	/// Single background shared by every CCamaraFondo3d, which the coded and 3D-only Init paths
	/// hand to their 3D cameras.
	/// </summary>
	private CFondo3d m_Fondo3d = new CFondo3d();
	private CEscenarioVisualLoader m_EscenarioLoader = new CEscenarioVisualLoader();
	private CGestorHuellas m_GestorHuellas = new CGestorHuellas();
	public CGestorPegotesMapa m_GestorPegotes = new CGestorPegotesMapa();
	public CGestorDestruccionesMapa m_GestorDestrucciones = new CGestorDestruccionesMapa();

	public CEscenarioMundoVisual() {}
	
	/// <summary>
	/// Clears the weather manager, water file and parent link; it runs right after End at the start
	/// of every Init. The snow and rain flags are not touched here.
	/// </summary>
	private void BorraVars() {
		m_pGestorMeteorologico = null;
		m_pszFileAgua		= "";
		m_pEscenarioPadre		= null;
	}

	/// <summary>
	/// Builds nCamaras cameras without reading any file and returns 0 on success, 1 otherwise. With
	/// nCamaras of 0 nothing is built and m_flags stays 0 after End, so IsOk fails and 1 is
	/// returned.
	/// </summary>
	public int Init(uint uEscenario
		, uint nCamaras)
	{
		End();
		BorraVars();

		m_uEscenario        = uEscenario;

		if (nCamaras > 0) {
			m_pGestorCarga = null;

			m_paCamaras		= Arrays.NewArray<CCamaraEscenarioVisual>(nCamaras);
			m_paCamaras3d	= Arrays.NewArray<CCamaraFondo3d>(nCamaras);
			if (m_paCamaras == null) return 1;
			m_nCamaras = nCamaras;
			// Camera 0 looks straight down with a 90 degree inclination; the rest share a 40
			// degree inclination.
			m_paCamaras[0].SetTransformacion(TAngulo.c_ZeroAng, TAngulo.c_90_Ang, TVector2.Zero);
			m_paCamaras[0].Init(this, 0);
			
			for (uint i = 1; i < m_nCamaras; ++i) {
				m_paCamaras[i].Init(this, i);
				// Cameras 1 to n-1 spread evenly over a full turn: with 5 cameras, 360 * (i-1) / 4
				// gives 0, 90, 180 and 270 degrees. The division only runs when there are at least
				// 2 cameras, so n-1 is never 0 here.
				m_paCamaras[i].SetTransformacion(TAngulo.MakeAnguloGrados((360.0f) * (i - 1) / (m_nCamaras - 1)), TAngulo.MakeAnguloGrados(40.0f),TVector2.Zero);
			}

			m_paCamaras3d[0].SetTransformacion(TAngulo.c_ZeroAng, TAngulo.c_90_Ang, TVector2.Zero);
			// The 3D cameras repeat the same layout and all point at the shared m_Fondo3d.
			m_paCamaras3d[0].Init(m_Fondo3d);
			for (uint i = 1; i < m_nCamaras; ++i) {
				m_paCamaras3d[i].Init(m_Fondo3d);
				m_paCamaras3d[i].SetTransformacion(TAngulo.MakeAnguloGrados((360.0f) * (i - 1) / (m_nCamaras - 1)), TAngulo.MakeAnguloGrados(40.0f),TVector2.Zero);
			}

			m_nVolumenesEscenario	= 0;
			m_paVolumenesEscenario	= null;

			// The type bits stay TYPE_NONE, so End later drops both camera arrays.
			m_flags = FLAG_INITIALIZED;
		}
		if (!IsOk()) return 1;
		return 0;
	}

	/// <summary>
	/// Sets up only 3D background cameras, leaving m_paCamaras null, with the same layout as the
	/// coded Init. If the footprint manager fails to init, the count and arrays are cleared and its
	/// nonzero code is returned, leaving the object uninitialized.
	/// </summary>
	public int InitFondo3d(uint uEscenario
		, uint nCamara)
	{
		End();
		BorraVars();

		m_uEscenario        = uEscenario;

		int uRetval = 0;

		m_pGestorCarga = null;
		uRetval = m_GestorHuellas.Init();
		if (uRetval == 0) {
			m_paCamaras = null;
			m_paCamaras3d	= Arrays.NewArray<CCamaraFondo3d>(nCamara);
			if (m_paCamaras3d != null)
			{
				m_nCamaras = nCamara;
			}
			else
			{
				uRetval = 1;
			}
		}
		else
		{
			m_nCamaras = 0;
			m_paCamaras3d = null;
			m_paCamaras = null;
		}
		if (uRetval == 0) {
			m_paCamaras3d[0].SetTransformacion(TAngulo.c_ZeroAng, TAngulo.c_90_Ang, TVector2.Zero);
			m_paCamaras3d[0].Init(m_Fondo3d);
			for (uint i = 1; i < m_nCamaras; ++i) {
				m_paCamaras3d[i].Init(m_Fondo3d);
				m_paCamaras3d[i].SetTransformacion(TAngulo.MakeAnguloGrados((360.0f) * (i - 1) / (m_nCamaras - 1)), TAngulo.MakeAnguloGrados(40.0f),TVector2.Zero);
			}
		}
		
		m_nVolumenesEscenario	= 0;
		m_paVolumenesEscenario	= null;

		if (uRetval == 0) {
			// TYPE_FONDO3D is what enables UpdateEscenario and GetFondo3d.
			m_flags = FLAG_INITIALIZED | TYPE_FONDO3D;
		}

		return uRetval;
	}

    /// <summary>
    /// Loads a scene from pszFilename through the loader, then loads each camera's masks and
    /// applies that camera's recorded destructions. Returns the first nonzero code from the
    /// loader's Init or CargaEscenario, or 0; the caller's load manager is stored even when loading
    /// fails.
    /// </summary>
    public int Init(string pszFilename
		, uint uEscenario
		, string pszFileAgua
		, string pszFilePaletaNocheAgua
		, string pszFileSuperBitmaps
		, CGestorCargaDin pGestorCarga = null
		, bool bCargarMasksVol = true)
	{
		End();
		BorraVars();

		int uRetval = 0;

		m_uEscenario	= uEscenario;
		m_pszFileAgua	= pszFileAgua;

		m_GestorHuellas.Init();

		// Leer fichero

		m_paCamaras3d	= null;
		// The loader gets this object and the water and super-bitmap files; cameras are loaded
		// only if both this and CargaEscenario return 0.
		uRetval = m_EscenarioLoader.Init(this, pszFilename, pszFileAgua, pszFileSuperBitmaps);
		if (uRetval == 0) {
			uRetval = m_EscenarioLoader.CargaEscenario();
		}

		m_pGestorCarga = pGestorCarga;

		if (uRetval == 0)
		{
			// The progress bar is split into m_nCamaras + 1 steps, one for the scene and one per
			// camera, with integer division: with 3 cameras this first step is 100 / 4 = 25.
			BarraProgresoGlobal.SetPorcentajeBarraProgresoSeccionPorDefecto((int)(100 / (m_nCamaras + 1)));
		}

		if (uRetval == 0) {
			// Set before the camera loop, so IsOk is already true while the cameras load.
			m_flags = FLAG_INITIALIZED | TYPE_FONDOBITMAP;
		}

		// Carga masks
		
		uint cam;
		if (uRetval == 0) {
			for (cam = 0; cam < m_nCamaras; ++cam)
			{
				m_EscenarioLoader.CargaCamara(cam, bCargarMasksVol);
				GetGestorDestrucciones().EjecutaDestrucciones(cam);

				// Progress after camera cam is 100 * (2 + cam) / (n + 1): with 3 cameras it reads
				// 50, 75 and 100.
				BarraProgresoGlobal.SetPorcentajeBarraProgresoSeccionPorDefecto((int)(100 * (2 + cam) / (m_nCamaras + 1)));
			}
		}
		return uRetval;
    }

    /// <summary>
    /// Releases everything an Init built, but only while IsOk holds, so calling it on an
    /// uninitialized or already ended object does nothing. Each dynamic list's visuals get End
    /// before removal, visors and focuses are reset, the loader unloads and the additional-scene
    /// list is emptied.
    /// </summary>
    public void End() 
	{
		if (IsOk()) {
			m_pszFileAgua = "";
			m_pGestorCarga = null;
			m_pGestorMeteorologico = null;
			m_GestorHuellas.End();
			m_GestorDestrucciones.End();

			// Destruye la lista de visuales dinamicos

			BorrarListaVisualDinamicos(m_ListaQuesitos);
			BorrarListaVisualDinamicos(m_ListaDinamicos);
			BorrarListaVisualDinamicos(m_ListaDinamicosPref);
			BorrarListaVisualDinamicos(m_ListaDinamicosFondo);
			BorrarListaVisualDinamicos(m_ListaDinamicosUltimos);
			BorrarListaVisualDinamicos(m_ListaDinamicosUltimosConMascaras);

			// Se carga a los visores y focos

			m_ListaVisores.Reset();
			m_ListaFocos.Reset();

			// Descarga las mascaras por camaras
			m_EscenarioLoader.DescargaEscenario();

			// Se destruye la lista de escenarios adicionales
			
			m_Iter.Set(m_lListaEscenariosAdicionales, true);
			// Nodes are removed one by one; the child scenes themselves are not ended.
			while (!m_Iter.IsAtEnd) {
				CEscenarioMundoVisual.TNodoEscenarioAdicional pEscAd = (CEscenarioMundoVisual.TNodoEscenarioAdicional)m_Iter;
				m_Iter.BorraAct();
			}
			m_Iter.End();

			// Se destruye la camara

			if (GetType() == TYPE_NONE || GetType() == TYPE_FONDO3D) {
				// Only the coded and 3D-only types drop the camera arrays here; for
				// TYPE_FONDOBITMAP they are left as they are.
				m_paCamaras3d = null;
				m_paCamaras = null;
			}

			// Variables de control

			m_flags = 0x0;
		}
    }
    
    public bool IsOk() 
	{ 
		return ((m_flags & (FLAG_INITIALIZED)) != 0); 
	}
    
    public uint GetEscenario() 
	{ 
		return m_uEscenario; 
	}

	public CEscenarioMundoVisual GetEMVPadre()
	{
		return m_pEscenarioPadre;
	}
    
    /// <summary>
    /// pGestorMeteorologico must not be null, since its state is read at once. State 1 turns snow
    /// on and state 2 turns rain on; any other state sets neither, and a flag already true is not
    /// cleared.
    /// </summary>
    public void InitMeteorologia(CGestorMeteorologico pGestorMeteorologico)
	{
		m_pGestorMeteorologico = pGestorMeteorologico;

		switch (m_pGestorMeteorologico.GetEstado())
		{
		case 1:
			{
				m_bNevando = true;
				break;
			}
		case 2:
			{
				m_bLloviendo = true;
				break;
			}
		}
	}

	/// <summary>
	/// Returns true as soon as one registered visor reports active, false when none do or the set
	/// is empty. Elements are read straight from the set's backing array for the first Cuenta()
	/// slots.
	/// </summary>
	public bool TeEstaVisualizandoAlgunVisor()
	{
		for (int i = 0, iCount = m_ListaVisores.Cuenta(), iPos=0;i<iCount;i++)
		{
			CVisorMundo pV = (m_ListaVisores.m_paElementos[iPos++]);
			if (pV.IsActive()) return true;
		}
		return false;
	}
    
    /// <summary>
    /// Low four bits of m_flags: TYPE_NONE, TYPE_FONDOBITMAP or TYPE_FONDO3D. This uint GetType
    /// hides object.GetType for calls made through this class.
    /// </summary>
    public uint GetType() 
	{ 
		return m_flags & (TYPE_MASK); 
	}

    public bool IsLoaded() 
	{ 
		return (m_flags & (FLAG_LOADED)) != 0; 
	}

    public uint GetNumCamaras() 
	{ 
		return m_nCamaras; 
	}

	/// <summary>
	/// Only 3D background scenes update their cameras; other types do nothing.
	/// </summary>
	public void UpdateEscenario()
	{
		if (GetType() == TYPE_FONDO3D) {
			for (uint i = 0; i < m_nCamaras; ++i)
            {
                m_paCamaras3d[i].UpdateCamara();
            }
		}
	}

	/// <summary>
	/// Returns null unless this is a 3D background scene, even though m_Fondo3d always exists.
	/// </summary>
	public CFondo3d GetFondo3d()
	{ 
		if (GetType() == TYPE_FONDO3D)
			return m_Fondo3d;
		else 
			return null;
	}

    /// <summary>
    /// Returns null before Init succeeds or when there are no visual cameras; nCamara is not
    /// range-checked, so an index at or past the array length throws IndexOutOfRangeException.
    /// </summary>
    public CCamaraEscenarioVisual GetCamara(uint nCamara)
	{
		if (!IsOk()) return null;
		
		if (m_paCamaras == null) return null;
		
		return m_paCamaras[nCamara];
	}

	/// <summary>
	/// Finds a camera by reference and returns its index, or -1 when the scene is not initialized,
	/// the camera is null or it is not one of these.
	/// </summary>
	public int GetCamaraIndex(CCamaraEscenarioVisual pCamara)
	{
		if (IsOk())
		{
			if (pCamara != null && m_paCamaras != null)
			{
				for (int i = 0; i < (int)m_nCamaras; ++i)
				{
					if (pCamara == m_paCamaras[i])
					{
						return i;
					}
				}
			}
		}
		return -1;
	}

    public CCamaraFondo3d GetCamara3d(uint nCamara)
	{
		if (!IsOk()) return null;
		
		if (m_paCamaras3d == null) return null;
		
		return m_paCamaras3d[nCamara];
	}
	
	/// <summary>
	/// Reference search over the 3D cameras; returns -1 when the scene is not initialized or the
	/// camera is not found.
	/// </summary>
	public int GetCamara3dIndex(CCamaraFondo3d pCamara)
	{
		if (IsOk())
		{
			for (int i = 0; i < (int)m_nCamaras; ++i)
			{
				if (pCamara == m_paCamaras3d[i])
				{
					return i;
				}
			}
		}
		return -1;
	}
	
	public uint GetNumVolumenes() { return m_nVolumenesEscenario; }
	/// <summary>
	/// No bounds or null check: volumes must have been set and nVolumen must be below
	/// GetNumVolumenes.
	/// </summary>
	public CVolumenEscenario GetVolumen(uint nVolumen) { return m_paVolumenesEscenario[nVolumen]; }

	public void SetSpeedAgua(uint uVista, string pszNombre, TVector2 vSpeed)
	{
	}

	public CLinkedListPtr<TNodoEscenarioAdicional> GetListaEscenariosAdicionales() { return m_lListaEscenariosAdicionales; }
	public uint GetNumEscenariosAdicionales() { return m_lListaEscenariosAdicionales.Cuenta(); }
	
	/// <summary>
	/// Attaches pEscenario as a child and sets this as its parent. Returns false when either scene
	/// is uninitialized, pEscenario is null or it is already attached; otherwise returns the list
	/// insert's result.
	/// </summary>
	public bool InsertaEscenarioAdicional(CEscenarioMundoVisual pEscenario, TInfoEscenarioAdicional pInfo)
	{
		bool bResultado = true;
		if (IsOk() && pEscenario != null && pEscenario.IsOk() && !EstaInsertadoEscenarioAdicional(pEscenario))
		{
			CEscenarioMundoVisual.TNodoEscenarioAdicional pNodo = new CEscenarioMundoVisual.TNodoEscenarioAdicional();	// ESTANCIADO
			pNodo.pEMV = pEscenario;
			pEscenario.m_pEscenarioPadre = this;
			pNodo.pInfo = pInfo;
			bResultado = m_lListaEscenariosAdicionales.Inserta(pNodo);
		}
		else
		{
			bResultado = false;
		}
		return bResultado;
	}

	/// <summary>
	/// Detaches the first node holding pEscenario; returns false when uninitialized or not
	/// attached. The membership check runs first and Ends the shared iterator before the removal
	/// walk Sets it again.
	/// </summary>
	public bool SacaEscenarioAdicional(CEscenarioMundoVisual pEscenario)
	{
		bool bResultado = true;
		if (IsOk() && EstaInsertadoEscenarioAdicional(pEscenario))
		{
			m_TNodoEscenarioAdicional_Iter.Set(m_lListaEscenariosAdicionales, true);
			bool bSacado = false;
			while (!m_TNodoEscenarioAdicional_Iter.IsAtEnd && !bSacado)
			{
				if (((CEscenarioMundoVisual.TNodoEscenarioAdicional)m_TNodoEscenarioAdicional_Iter).pEMV == pEscenario)
				{
					bSacado = true;
					m_TNodoEscenarioAdicional_Iter.BorraAct();
				}
				m_TNodoEscenarioAdicional_Iter++;
			}
			m_TNodoEscenarioAdicional_Iter.End();
		}
		else
		{
			bResultado = false;
		}
		return bResultado;
	}

	/// <summary>
	/// Linear scan comparing by reference, stopping at the first match.
	/// </summary>
	public bool EstaInsertadoEscenarioAdicional(CEscenarioMundoVisual pEscenario)
	{
		bool bInsertado = false;
		m_TNodoEscenarioAdicional_Iter.Set(m_lListaEscenariosAdicionales, true);
		while (!m_TNodoEscenarioAdicional_Iter.IsAtEnd && !bInsertado)
		{
			if (((CEscenarioMundoVisual.TNodoEscenarioAdicional)m_TNodoEscenarioAdicional_Iter).pEMV == pEscenario)
			{
				bInsertado = true;
			}
			m_TNodoEscenarioAdicional_Iter++;
		}
		m_TNodoEscenarioAdicional_Iter.End();
		return bInsertado;
	}

    /// <summary>
    /// The new visor is initialized against this scene and registered; it is returned whatever the
    /// insert reports.
    /// </summary>
    public CVisorMundo CrearVisor()
	{
		CVisorMundo pVisor = new CVisorMundo();
		pVisor.Init(this);
		m_ListaVisores.Inserta(pVisor);
		return pVisor;
	}

	public CFoco CrearFoco()
	{
		CFoco pFoco = new CFoco();
		pFoco.Init(this);
		m_ListaFocos.Inserta(pFoco);
		return pFoco;
	}

    /// <summary>
    /// Quesito visuals live only until the next Run, which clears the whole list first.
    /// </summary>
    public CVisualDinamico CrearVisualQuesito()
	{
		return CreaVisualDinamicoEnLista(m_ListaQuesitos);
	}

	public void BorrarVisualQuesitos()
	{
		BorrarListaVisualDinamicos(m_ListaQuesitos);
	}

    public CVisualDinamico CrearVisualFoco()
	{	
		return CreaVisualDinamicoEnLista(m_ListaVisualesFoco);
	}

	/// <summary>
	/// Removes the visual without calling End on it, unlike BorrarVisualDinamico.
	/// </summary>
	public void BorrarVisualFoco(CVisualDinamico pDinamico)
	{
		BorrarVisualDinamicoDeLista(m_ListaVisualesFoco, pDinamico);
	}

	/// <summary>
	/// Puts the new visual in the list for _eTipo and records that type on it, so later delete,
	/// move and retype calls find the same list. An unmapped type gives a null list and so a null
	/// result.
	/// </summary>
	public CVisualDinamico CrearVisualDinamico(ETipoVisualDinamico _eTipo = ETipoVisualDinamico.TVD_NORMAL)
	{
		CVisualDinamico pDinamico = null;
		CLinkedListPtr<CVisualDinamico> _pLista = getListaPorTipo(_eTipo);
		
		pDinamico = CreaVisualDinamicoEnLista(_pLista);
		if(pDinamico != null)
			pDinamico.SetTipoOrdenacion(_eTipo);

		return pDinamico;
	}

	/// <summary>
	/// End runs only if the visual was found in its type's list and removed.
	/// </summary>
	public void BorrarVisualDinamico(CVisualDinamico _pVisualDinamico)
	{
		if(_pVisualDinamico == null)
			return;

		CLinkedListPtr<CVisualDinamico> _pLista = getListaPorTipo(_pVisualDinamico.GetTipoOrdenacion()); 
		
		if (_pLista != null && _pLista.Saca(_pVisualDinamico))
		{
			_pVisualDinamico.End();
		}
	}

	/// <summary>
	/// Moves the visual between the same-type lists of this scene and _pDestEMV, and on success (0)
	/// restamps it with the destination's scene id. On 1 the id is unchanged.
	/// </summary>
	public int MoverVisualDinamico(CEscenarioMundoVisual _pDestEMV, CVisualDinamico _pDinamico)
	{
		int iRes = MoverVisualDinamicoDeLista(getListaPorTipo(_pDinamico.GetTipoOrdenacion()), _pDestEMV.getListaPorTipo(_pDinamico.GetTipoOrdenacion()), _pDinamico);

		if(iRes == 0)
			_pDinamico.SetEscenario(_pDestEMV.GetEscenario());
		
		return iRes;
	}

	/// <summary>
	/// Returns 0 after moving the visual to the list for _eNuevoTipo and storing the new type, 1 on
	/// null or a failed move. When both types map to the same list, nothing moves and only the type
	/// is stored.
	/// </summary>
	public int SetTipoVisualDinamico(CVisualDinamico _pVisualDinamico, ETipoVisualDinamico _eNuevoTipo)
	{
		int _iRes = 1;

		if(_pVisualDinamico == null || !cambiaDeLista(_pVisualDinamico, getListaPorTipo(_pVisualDinamico.GetTipoOrdenacion()), getListaPorTipo(_eNuevoTipo)))
			return _iRes;

		_pVisualDinamico.SetTipoOrdenacion(_eNuevoTipo);

		_iRes = 0;
		return _iRes;
	}

	public void BorrarVisor(CVisorMundo pVisor)
	{
		if (pVisor != null)
		{
			m_ListaVisores.Saca(pVisor);
			pVisor = null;
		}
	}

	public void BorrarFoco(CFoco pFoco)
	{
		if (pFoco != null)
		{
			m_ListaFocos.Saca(pFoco);
			pFoco = null;
		}
	}

	public int CargaEscenario()
	{	
		int uRetval = m_EscenarioLoader.CargaEscenario();
		
		return uRetval;
	}

	public int DescargaEscenario()
	{
		return m_EscenarioLoader.DescargaEscenario();
	}

	/// <summary>
	/// Destructions run only when this call loaded a camera that was unloaded before, so an already
	/// loaded camera does not get them again. A failed EjecutaDestrucciones becomes 1.
	/// </summary>
	public int CargaCamara(uint nCamara, bool bCargarMascarasVolumen = false)
	{
		int uRetval = 0;
		bool bEstabaDescargada = !m_EscenarioLoader.IsCamLoaded(nCamara);

		uRetval = m_EscenarioLoader.CargaCamara(nCamara, bCargarMascarasVolumen);
		if (uRetval == 0 && bEstabaDescargada)
		{
			uRetval = GetGestorDestrucciones().EjecutaDestrucciones(nCamara) == true ? 0 : 1;
		}
		return uRetval;
	}

	// Devuelve 0=ok 1=error
	public int DescargaCamara(uint nCamara)
	{
		int uRetval = 1;
		// The camera is unloaded only after its pegote destructions are cleared; if that fails the
		// camera stays loaded and 1 is returned.
		if (GetGestorPegotes().LimpiaDestrucciones(nCamara))
		{
			uRetval = m_EscenarioLoader.DescargaCamara(nCamara);
		}
		return uRetval;
	}

	public int CargaEscenario3D(string pszFileName)
	{
		int uRetval = 0;
		if (!m_Fondo3d.IsOk()) { // Se carga solo una vez, no importan las camaras
			uRetval = m_Fondo3d.Init(pszFileName, (int)m_uEscenario);
		}
		
		return uRetval;
	}

	/// <summary>
	/// The 3D background is kept while any visor is still registered.
	/// </summary>
	public void DescargaEscenario3D()
	{
		if (m_ListaVisores.Cuenta() == 0) {
			m_Fondo3d.End();
		}
	}

	public bool IsLoadedMasksVol(uint nCamara)
	{
		return m_EscenarioLoader.IsMasksVolLoaded(nCamara);
	}

	// Al entrar en la red no se descarga una camara y se carga la otra
	// mientras la camara es la misma la sacamos de los complejos asi se descarga
	// como es debido.
	public void FuncionChapuzaTemporalLiberadoraMascarasYVolsComp(uint nCamara)
	{
		// Comparable volumes are released before the volume and water masks, and each step runs
		// only if the loader reports that data present.
		if (m_EscenarioLoader.HayGeneradosVolsComp(nCamara))
		{
			LiberarVolsComp(nCamara);
		}
		if (m_EscenarioLoader.IsMasksVolLoaded(nCamara))
		{
			m_EscenarioLoader.DescargaMascarasVolumenCamara(nCamara);
			m_EscenarioLoader.DescargaMascarasAgua(nCamara);
		}
	}
	
    /// <summary>
    /// Order per call: drop quesitos, advance the weather manager if one was given, then run each
    /// visor's atmospheric effects.
    /// </summary>
    public void Run()
	{
		BorrarVisualQuesitos();

		if (m_pGestorMeteorologico != null) {
			m_pGestorMeteorologico.Run();
		}

		// Ejecutamos los efectos atmosfericos
		for (int i = 0, iCount = m_ListaVisores.Cuenta(), iPos = 0; i < iCount; i++)
		{
			CVisorMundo pV = (m_ListaVisores.m_paElementos[iPos++]);
			pV.RunEfectosAtmosfericos();
		}

	}

	public CGestorHuellas GetGestorHuellas() { return m_GestorHuellas;}

    public CGestorPegotesMapa GetGestorPegotes() { return m_GestorPegotes; }
    public CGestorDestruccionesMapa GetGestorDestrucciones() { return m_GestorDestrucciones; }
    public bool GetIncluyeVistaZenital() { return m_bIncluyeVistaZenital; }

	public int CargaMascarasAgua(uint nCamara)
	{
		return m_EscenarioLoader.CargaMascarasAgua(nCamara);
	}

	/// <summary>
	/// With _bSustituirAgua, water masks are reloaded for every index where GetCamara returns a
	/// camera, so a scene without visual cameras loads none.
	/// </summary>
	public void SetEjecutaSustitucion(bool _bSustituirAgua)
	{
		m_EscenarioLoader.SetSustitucion(true);
		
		if (_bSustituirAgua)
		{
			int iNumCam = (int)GetNumCamaras();
			for (int i=0;i<iNumCam;i++)
			{
				if (GetCamara((uint)i) != null)
				{
					CargaMascarasAgua((uint)i);
				}
			}
		}

	}

	// FUNCIONES PARA OLVIDAR : SON PARA QUE EL CODIGO FUNCIONE
	public CCamaraEscenarioVisual Camara(uint nCamara)
	{
		if (!IsOk()) return null;
		
		return m_paCamaras[nCamara];
	}

	public CCamaraFondo3d Camara3d(uint nCamara)
	{
		if (!IsOk()) return null;
		
		if (m_paCamaras3d == null) return null;
		
		return m_paCamaras3d[nCamara];
	}

	/// <summary>
	/// Marks this camera's comparable volumes as not generated in the loader, then has each scene
	/// volume release its own for nCamara.
	/// </summary>
	protected void LiberarVolsComp(uint nCamara)
	{
		m_EscenarioLoader.SetGeneradosVolsComp(nCamara, false);
		for (uint i=0; i<m_nVolumenesEscenario; ++i)
		{
			m_paVolumenesEscenario[i].LiberarComparable(nCamara);
		}
	}
	
	/// <summary>
	/// Builds a world transformation from the visual camera's turn, tilt and pivot and hands it,
	/// with the turn and tilt, to every scene volume to build its comparable for nCam. Needs visual
	/// cameras, since m_paCamaras is indexed directly.
	/// </summary>
	public void GenerarTodosVolsCompCamara(uint nCam)
	{
		GE_TInfoCamaraEscenarioVisual infoCamara = new GE_TInfoCamaraEscenarioVisual();
		CTransformacionMundo pTransformacion = new CTransformacionMundo();
		{	// creamos la transformacion a mano
			CCamaraEscenarioVisual camara = m_paCamaras[nCam];
			pTransformacion.Init(camara.GetGiro(),camara.GetInclinacion(),camara.GetPivote());

			infoCamara.giro.CopyFrom(camara.GetGiro());
			infoCamara.inclinacion.CopyFrom(camara.GetInclinacion());
			infoCamara.pTransformacion = pTransformacion;
		}
		for (uint i = 0; i < m_nVolumenesEscenario; ++i)
		{	// generamos todos los vols comparables de la camara
			m_paVolumenesEscenario[i].GenerarComparable(infoCamara, nCam);
		}
	}
	
	public void SetIncluyeVistaZenital(bool bZenital)
	{
		m_bIncluyeVistaZenital = bZenital;
	}


	/// <summary>
	/// Returns null when the list is null or not ok, the visual's Init fails or the insert fails;
	/// only a visual that made it into the list is stamped with this scene id.
	/// </summary>
	private CVisualDinamico CreaVisualDinamicoEnLista(CLinkedListPtr<CVisualDinamico> _pLista)
	{
		CVisualDinamico pNuevoDinamico = null;
		if (_pLista != null && _pLista.IsOk())
		{
			pNuevoDinamico = new CVisualDinamico();
			if (pNuevoDinamico != null)
			{
				if (pNuevoDinamico.Init() != 0 || !_pLista.Inserta(pNuevoDinamico))
				{
					pNuevoDinamico = null;
				}
				else
				{
					pNuevoDinamico.SetEscenario(GetEscenario());
				}
			}
		}
		return pNuevoDinamico;
	}

	private void BorrarVisualDinamicoDeLista(CLinkedListPtr<CVisualDinamico> _pLista, CVisualDinamico _pVisualDinamico)
	{
		if (_pLista != null && _pVisualDinamico != null)
		{
			_pLista.Saca(_pVisualDinamico);
		}
		_pVisualDinamico = null;
	}

	/// <summary>
	/// Calls End on each visual before removing its node, leaving the list empty; it uses the
	/// shared m_itDinamicos, so calls must not be nested.
	/// </summary>
	private void BorrarListaVisualDinamicos(CLinkedListPtr<CVisualDinamico> _pLista)
	{
		if (_pLista != null && _pLista.IsOk())
		{
			m_itDinamicos.Set(_pLista, true);
			while (!m_itDinamicos.IsAtEnd)
			{
				((CVisualDinamico)m_itDinamicos).End();
				m_itDinamicos.BorraAct();
			}
			m_itDinamicos.End();
		}
	}

	/// <summary>
	/// Short-circuits: a null visual returns 1 without touching either list. If removal works but
	/// the insert fails it still returns 1, and the visual is then in neither list.
	/// </summary>
	private int MoverVisualDinamicoDeLista(CLinkedListPtr<CVisualDinamico> pListaOrigen, CLinkedListPtr<CVisualDinamico> pListaDestino, CVisualDinamico pDinamico)
	{
		return pDinamico == null || !pListaOrigen.Saca(pDinamico) || !pListaDestino.Inserta(pDinamico) ? 1 : 0;
	}

	/// <summary>
	/// The same list on both sides means nothing moves and true is returned. A null origin skips
	/// removal, so only the insert decides the result.
	/// </summary>
	private bool cambiaDeLista(CVisualDinamico _pVisualDinamico, CLinkedListPtr<CVisualDinamico> _pListaOrigen, CLinkedListPtr<CVisualDinamico> _pListaDestino)
	{
		bool bRes = true;
		if(_pListaOrigen != _pListaDestino)
		{
			if(_pListaOrigen != null) bRes = _pListaOrigen.Saca(_pVisualDinamico);
			if(bRes) bRes = _pListaDestino.Inserta(_pVisualDinamico);
		}
		return bRes;
	}

	/// <summary>
	/// The five sort types map to their own lists; any other value gives null.
	/// </summary>
	private CLinkedListPtr<CVisualDinamico> getListaPorTipo(ETipoVisualDinamico _eTipo)
	{
		CLinkedListPtr<CVisualDinamico> pLista = null;
		switch (_eTipo)
		{
			case ETipoVisualDinamico.TVD_NORMAL:
				{
					pLista = m_ListaDinamicos;
					break;
				}
			case ETipoVisualDinamico.TVD_PREFERENTE:
				{
					pLista = m_ListaDinamicosPref;
					break;
				}
			case ETipoVisualDinamico.TVD_FONDO:
				{
					pLista = m_ListaDinamicosFondo;
					break;
				}
			case ETipoVisualDinamico.TVD_ULTIMO:
				{
					pLista = m_ListaDinamicosUltimos;
					break;
				}
			case ETipoVisualDinamico.TVD_ULTIMO_CON_MASCARAS:
				{
					pLista = m_ListaDinamicosUltimosConMascaras;
					break;
				}
		}
		return pLista;
	}

	/// <summary>
	/// List node pairing an attached child scene with the info given when it was attached.
	/// </summary>
	public class TNodoEscenarioAdicional
	{
		public CEscenarioMundoVisual pEMV;
		public TInfoEscenarioAdicional pInfo;

		public TNodoEscenarioAdicional() {}
	}
}
