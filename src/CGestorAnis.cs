/*
 * Resolves animation file names to loaded CInfoAnim objects and caches them by name, so each file
 * is initialised once per Init. CargaInfoAnim first passes the requested name through
 * FiltrarNombresAnimaciones. When the global parameter read at Init is set, that step swaps some
 * names for others from a fixed table. The resulting name is then looked up in the cache, and a
 * new animation is created on a miss. Init also builds a fresh CMultiGraphicsResourceLibrary that
 * callers reach through GetMultiGfrl, and End ends every cached animation and drops both the cache
 * and the library.
 */
using System.Collections.Generic;

public class CGestorAnis 
{
	bool m_bOk;

	/// <summary>
	/// Copied from the global parameters only in Init, so a later change to that parameter takes
	/// effect at the next Init.
	/// </summary>
	bool																	m_bQueNoAparezcanBichosJaponeses;
	CMultiGraphicsResourceLibrary											m_pGfrl;
	/// <summary>
	/// Keyed by the filtered name with the default ordinal, case-sensitive comparer, so names
	/// differing only in case get separate entries even though the substitution table ignores case.
	/// </summary>
	Dictionary<string, CInfoAnim>											m_infoAnimsLoaded = new Dictionary< string, CInfoAnim >();

	public class TSustitucionAni
	{
		public string														pszPedido;
		public string														pszDevuelto;
	};

	/// <summary>
	/// Whole names are matched in order, and two requested names can map to one result: JAPOFUS.ANI
	/// and JAPOMOCHFUS.ANI both end up sharing the cached ALEFUS.ANI entry.
	/// </summary>
	static readonly TSustitucionAni[] st_JaposPorAlemanes = new TSustitucionAni[]
	{
		new TSustitucionAni{
			pszPedido = "JAPOFUS.ANI",
			pszDevuelto = "ALEFUS.ANI"
		},
		new TSustitucionAni{
			pszPedido = "JAPOMOCH.ANI",
			pszDevuelto = "ALECABO.ANI"
		},
		new TSustitucionAni{
			pszPedido = "OFIJAPO.ANI",
			pszDevuelto = "ALEOFI.ANI"
		},
		new TSustitucionAni{
			pszPedido = "JAPO.ANI",
			pszDevuelto = "ALEMET.ANI"
		},
		new TSustitucionAni{
			pszPedido = "JAPOVIGIA.ANI",
			pszDevuelto = "ALECABO.ANI"
		},
		new TSustitucionAni{
			pszPedido = "JAPOMOCHFUS.ANI",
			pszDevuelto = "ALEFUS.ANI"
		}
	};

	// -----------------------------------------------
	public CGestorAnis (
	) {
		m_bOk = false;
	}

	// -----------------------------------------------
	public int Init ( 
		 
	) {
		int iRes = 0;

		/* Final de anterior Init */
		End();

		/* Inicializacion de las variables de entrada */
		BorraVars();

		m_bQueNoAparezcanBichosJaponeses = Globals.g_pParametrosGlobales.GetPorIndice_Bool_QUE_NO_APAREZCAN_BICHOS_JAPONESES;

		/* Input */
        m_pGfrl = new CMultiGraphicsResourceLibrary();
        m_pGfrl.Init();


		/* Carga de los recursos pedidos */
		if ( iRes == 0 ) {

			/* Ya Estoy OK */
			m_bOk = true;
		}
		else {

			/* Fallo, libero todo */
			LiberaVars();
		}

		/* Salgo */
		if ( !IsOk() ) {

			return 1;

		}

		return 0;

	}

	// -----------------------------------------------
	public void End (
		 
	) {

		/* Solo hago si algo estuviera hecho */
		if ( m_bOk ) {

			/* Libero lo que tenga reservado en las variables */
			LiberaVars();

			/* Ya no estoy ok */
			m_bOk = false;
		}
		
	}

	[global::ProcessIgnore]
	public bool IsOk (
		 
	) {	
		return m_bOk;
	}


	// -----------------------------------------------
	public CInfoAnim CargaInfoAnim (
		string											_pszFile
	) {
		CInfoAnim																infoAnim = null;
		string																	file;

		file = FiltrarNombresAnimaciones(_pszFile);
		infoAnim = FindInfoAnim(  file );
		if ( infoAnim == null ) {
			// A null result means the animation's Init failed; nothing is cached then, so the next
			// request for the same name tries again.
			infoAnim = CreaInfoAnim( file );
		}
		return infoAnim;
	}

    public CMultiGraphicsResourceLibrary GetMultiGfrl ()
    {
        return m_pGfrl;
    }

	// -----------------------------------------------
	string SustituirAni (
		TSustitucionAni[]											pTabla,
		int															uTamTabla,
		string														pszPedido
	) {
		string																	aux = pszPedido;
		bool																	bSalir;
		uint																	u;

		u = 0;
		bSalir = false;
		// Stops at the first entry whose requested name matches without regard to case; with no
		// match the input comes back unchanged, e.g. "japo.ani" becomes "ALEMET.ANI" while
		// "JAPOX.ANI" is returned as is.
		while ( u < uTamTabla && bSalir == false ) {
			
			if (Base.EqualStringNoCase(pTabla[ u ].pszPedido, pszPedido )  ) {

				bSalir = true;
				aux = pTabla[ u ].pszDevuelto;
				
			}

			u++;
		}

		return aux;
	}



	// -----------------------------------------------
	string FiltrarNombresAnimaciones (
		string														_pszFile
	) {
		string															aux = _pszFile;

		if ( m_bQueNoAparezcanBichosJaponeses ) {
			aux = SustituirAni( st_JaposPorAlemanes, st_JaposPorAlemanes.Length, _pszFile);
		}


		return aux;
	}

	// -----------------------------------------------
	void BorraVars (
		 
	) {
        m_pGfrl = null;
		m_bQueNoAparezcanBichosJaponeses = false;
	}

	// -----------------------------------------------
	void LiberaVars (
		
	) {
		foreach (var kv in m_infoAnimsLoaded) 
			kv.Value.End();
		m_infoAnimsLoaded = new Dictionary<string, CInfoAnim>();

        m_pGfrl = null;
		
	}

	// -----------------------------------------------
	CInfoAnim FindInfoAnim (
		string										pszFile
	) {
		CInfoAnim																infoAnim = null;

        if (m_infoAnimsLoaded.TryGetValue( pszFile, out infoAnim ) == false)
		    infoAnim = null;
		return infoAnim;
	}

	// -----------------------------------------------
	CInfoAnim CreaInfoAnim (
		string										pszFile
	) {
		CInfoAnim																infoAnim;

		infoAnim = new CInfoAnim();
		// CInfoAnim.Init reports failure as 1; any other return counts as success and the object
		// is stored under the filtered name.
		if ( infoAnim.Init( this, pszFile ) == 1 ) {
			infoAnim = null;
		}
		else {
			m_infoAnimsLoaded[pszFile] = infoAnim;
		}
		return infoAnim;
	}


}
