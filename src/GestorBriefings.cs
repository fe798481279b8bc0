/// <summary>
/// Holds the briefings a mission defines: an initial one, a preview one and a list keyed by event
/// code. It launches event briefings through the application manager at most once each. LeerMsb
/// fills these from a CMsb in text or binary form, and RecibeEvento looks up an incoming code and
/// hands the matching file to LanzaBriefing. LanzaBriefing, Run and RecibeEvento share the single
/// pending slot m_sBriefingPendiente and the flag m_bNoLancesMasBriefingsEnEsteRun. Together these
/// allow one launch between consecutive Run calls and one more waiting, and further requests in
/// that window are dropped.
/// </summary>
public class CGestorBriefings : ISavRWSerialise
{
	bool					m_bOk;

	string					m_sBriefingInicial;
	string					m_sBriefingPreview;
	
	class TBriefingDeEvento : ISavRWSerialise
	{
		public uint			uFliEvento;
		public string		sFichero;
		/// <summary>
		/// Set once the entry has been handed to LanzaBriefing, even if it was parked or dropped,
		/// so each entry fires at most once until the list is read again.
		/// </summary>
		public bool			bYaVisualizado;

		public int Serialise( ISavRW _pRW ) {

			uFliEvento = _pRW.savType( uFliEvento );
			sFichero = _pRW.savStandardSerialise( sFichero );
			bYaVisualizado = _pRW.savType( bYaVisualizado );
			return 0;

		}
	};

	TBriefingDeEvento[]		m_paBriefingsDeEvento;
	uint					m_uNumBriefingsDeEvento;

	string					m_sBriefingPendiente;
	/// <summary>
	/// Set by a launch and cleared at the end of every Run, so it blocks further direct launches
	/// until the next Run.
	/// </summary>
	bool					m_bNoLancesMasBriefingsEnEsteRun;
	

	// -----------------------------------------------
	public CGestorBriefings (  ) 
	{

		m_bOk							= false;

		m_sBriefingInicial = "";
		m_sBriefingPreview = "";
		m_paBriefingsDeEvento = null;
		m_uNumBriefingsDeEvento = 0;

		m_sBriefingPendiente = "";
		m_bNoLancesMasBriefingsEnEsteRun = false;
	}

	// -----------------------------------------------
	public int Init (
		
	) {

		End();
		// BorraVars always returns true, so Init always returns 0. It leaves the pending briefing
		// and the per-run flag untouched; End clears the pending one only when the manager was
		// already initialised.
		if ( BorraVars() ) {

			m_bOk = true;

		}
		else {

			m_bOk = false;

		}

		/* Salgo */
		if ( !IsOk() ) {

			return 1;

		}

		return 0;

	}

	// -----------------------------------------------
	public bool BorraVars (
		
	) {
		m_sBriefingInicial = "";
		m_sBriefingPreview = "";
		m_paBriefingsDeEvento = null;
		m_uNumBriefingsDeEvento = 0;

		return true;

	}

	// -----------------------------------------------
	public void End (
		
	) {

		/* Solo hago si algo estuviera hecho */
		if ( IsOk() ) {

			LiberaVars();
			m_bOk = false;

		}

	
	}
	
	// -----------------------------------------------
	public void LiberaVars (
		 
	) {

		m_sBriefingInicial = "";
		m_sBriefingPreview = "";
		m_paBriefingsDeEvento = null;
		m_uNumBriefingsDeEvento = 0;

		m_sBriefingPendiente = "";
	}


	[global::ProcessIgnore]
	public bool IsOk (
		 
	) {
        return m_bOk;
	}


	// -----------------------------------------------
	public void LeerMsb (

		CMsb													pMsb
	) {

		// A null CMsb resets all the read settings but keeps any pending briefing.
		if ( pMsb == null ) {
			m_sBriefingInicial = "";
			m_sBriefingPreview = "";
			m_paBriefingsDeEvento = null;
			m_uNumBriefingsDeEvento = 0;
			return;
		}

		m_sBriefingInicial = pMsb.FindKeyedStr( "INICIAL", "" );
		m_sBriefingPreview = pMsb.FindKeyedStr( "PREVIEW", "" );
		
		// EVENTOS is tried first as a text index, then as a binary index; if it is neither, the
		// event list is left empty.
		CMsbIndex pMsbEventos = pMsb.FindKey( "EVENTOS" ) as CMsbIndex;

		if ( pMsbEventos == null ) {

			CMsbIndexBin pMsbEventosBin = pMsb.FindKey( "EVENTOS" ) as CMsbIndexBin;

			if ( pMsbEventosBin == null ) {
				m_paBriefingsDeEvento = null;
				m_uNumBriefingsDeEvento = 0;
				return;
			}
			else {
				LeerListaBriefings( pMsbEventosBin );
			}
		}
		else {
			LeerListaBriefings( pMsbEventos );
		}



	}

	// -----------------------------------------------
	public bool HayBriefingInicial(
		
	) {
		return m_sBriefingInicial.Length > 0;
	}

	// -----------------------------------------------
	public string GetBriefingInicialString(
		
	) {
		return m_sBriefingInicial;
	}

	// -----------------------------------------------
	public bool HayBriefingPreview(
		
	) {
		return m_sBriefingPreview.Length > 0;
	}

	// -----------------------------------------------
	public string GetBriefingPreviewString(
		
	) {
		return m_sBriefingPreview;
	}

	// -----------------------------------------------
	public uint GetNumBriefingsDeEvento(
		
	) {
		return m_uNumBriefingsDeEvento;
	}

	// -----------------------------------------------
	public uint GetEventCode(
		uint												anIndex
	) {
		// An index out of range, or no list at all, gives 0, the same code an entry with a
		// malformed EV field holds.
		if ( m_paBriefingsDeEvento != null && anIndex < m_uNumBriefingsDeEvento ) {

			return m_paBriefingsDeEvento[ anIndex ].uFliEvento;

		}
		return 0;
	}

	// -----------------------------------------------
	public void Run(	
		
	) {
		// Trace: two events in one cycle launch the first and park the second. The next Run sees
		// the flag, waits and clears it. The Run after that launches the parked briefing once the
		// first one has ended.
		if ( m_sBriefingPendiente.Length != 0 && !Globals.g_pGestorAplicacion.EstoyEnBriefing() && !m_bNoLancesMasBriefingsEnEsteRun ) {
			LanzaBriefing( m_sBriefingPendiente );
			m_sBriefingPendiente = "";
		}
		m_bNoLancesMasBriefingsEnEsteRun = false;

	}

	// -----------------------------------------------
	public void RecibeEvento (
		uint											uFliEvento
	) {
		TBriefingDeEvento						pBriefingDeEvento;

		pBriefingDeEvento = GetBriefingDeEvento( uFliEvento );

		// Only the first entry with this code is found, so a later entry repeating the code never
		// fires.
		if ( pBriefingDeEvento != null && pBriefingDeEvento.bYaVisualizado == false ) {

			LanzaBriefing( pBriefingDeEvento.sFichero );
			pBriefingDeEvento.bYaVisualizado = true;

		}
		
	}
	// -----------------------------------------------
	public int   Serialise ( ISavRW												_pRW )
    {
		// The count is saved apart from the array and must stay in step with it when either
		// changes.
		m_bOk							= _pRW.savType( m_bOk );
		m_sBriefingInicial				= _pRW.savStandardSerialise( m_sBriefingInicial );
		m_sBriefingPreview				= _pRW.savStandardSerialise( m_sBriefingPreview );
		m_uNumBriefingsDeEvento			= _pRW.savType( m_uNumBriefingsDeEvento );
		m_paBriefingsDeEvento			= _pRW.savSerialiseArray<TBriefingDeEvento>( m_paBriefingsDeEvento );
		m_sBriefingPendiente			= _pRW.savStandardSerialise( m_sBriefingPendiente );
        m_bNoLancesMasBriefingsEnEsteRun = _pRW.savType(m_bNoLancesMasBriefingsEnEsteRun);

        return 0;

	}
	// -----------------------------------------------
	TBriefingDeEvento GetBriefingDeEvento (
		uint												uFliEvento
	) {
		uint																u;
		TBriefingDeEvento													pBriefingDeEvento = null;
		bool																bSalir;
		
		u = 0;
		bSalir = false;
		while ( u < m_uNumBriefingsDeEvento && !bSalir ) {

			if ( uFliEvento == m_paBriefingsDeEvento[ u ].uFliEvento ) {

				bSalir = true;
				pBriefingDeEvento = m_paBriefingsDeEvento[ u ];

			}
			else {
				u++;
			}
		}
		if ( !bSalir ) {
			pBriefingDeEvento = null;
		}
		return pBriefingDeEvento;
	}

	// -----------------------------------------------
	void LeerListaBriefings (
		CMsbIndex											pMsbLista
	) {
		uint												u;
		CMsbTagged											pTag;
		string												fli;
		string												sBriefing;

		// One entry per indexed item in list order; each item must be a CMsbTagged, or the cast
		// throws.
		m_uNumBriefingsDeEvento = (uint)pMsbLista.GetNumIndexed();

		if ( m_uNumBriefingsDeEvento == 0 ) {

			m_paBriefingsDeEvento = null;
			return;
		}

		m_paBriefingsDeEvento = Arrays.NewArray<TBriefingDeEvento>( m_uNumBriefingsDeEvento );
		if ( m_paBriefingsDeEvento == null ) {
			m_uNumBriefingsDeEvento = 0;
			return;
		}

		for ( u=0; u !=m_uNumBriefingsDeEvento; u++ ) {
			m_paBriefingsDeEvento[ u ].bYaVisualizado = false;

			pTag = (CMsbTagged)pMsbLista.GetByIndex( (int)u );

			fli = pTag.FindKeyedStr( "EV", "" );
			// EV must be exactly four characters for Base.Str2Fli. Any other length gives code 0
			// and no file, and such an entry launches nothing because LanzaBriefing ignores an
			// empty name.
			if ( fli.Length != 4 ) {
				m_paBriefingsDeEvento[ u ].uFliEvento =  0;
				m_paBriefingsDeEvento[ u ].sFichero = "";
			}
			else {
				m_paBriefingsDeEvento[ u ].uFliEvento = Base.Str2Fli( fli );

				sBriefing = pTag.FindKeyedStr( "BRI", "" );
				if ( sBriefing.Length == 0 ) {
					m_paBriefingsDeEvento[ u ].sFichero = "";
				}
				else {
					m_paBriefingsDeEvento[ u ].sFichero = sBriefing;
				}
			}
		}
	}
	// -----------------------------------------------
	void LeerListaBriefings (
		CMsbIndexBin										pMsbLista
	) {
		uint												u;
		CMsbTaggedBin											pTag;
		string												fli;
		string												sBriefing;

		// Same rules as the text overload, reading CMsbTaggedBin items instead.
		m_uNumBriefingsDeEvento = (uint)pMsbLista.GetNumIndexed();

		if ( m_uNumBriefingsDeEvento == 0 ) {

			m_paBriefingsDeEvento = null;
			return;
		}

		m_paBriefingsDeEvento = Arrays.NewArray<TBriefingDeEvento>( m_uNumBriefingsDeEvento );
		if ( m_paBriefingsDeEvento == null ) {
			m_uNumBriefingsDeEvento = 0;
			return;
		}

		for ( u=0; u !=m_uNumBriefingsDeEvento; u++ ) {
			m_paBriefingsDeEvento[ u ].bYaVisualizado = false;

			pTag = (CMsbTaggedBin)pMsbLista.GetByIndex( (int)u );

			fli = pTag.FindKeyedStr( "EV", "" );
			if ( fli.Length != 4 ) {
				m_paBriefingsDeEvento[ u ].uFliEvento =  0;
				m_paBriefingsDeEvento[ u ].sFichero = "";
			}
			else {
				m_paBriefingsDeEvento[ u ].uFliEvento = Base.Str2Fli( fli );

				sBriefing = pTag.FindKeyedStr( "BRI", "" );
				if ( sBriefing.Length == 0 ) {
					m_paBriefingsDeEvento[ u ].sFichero = "";
				}
				else {
					m_paBriefingsDeEvento[ u ].sFichero = sBriefing;
				}
			}
		}
	}

	// -----------------------------------------------
	void LanzaBriefing( 
		string _sFicheroBriefing
	) {

		if ( !string.IsNullOrEmpty( _sFicheroBriefing ) ) {

			// While a briefing is showing, or one was launched since the last Run, the name is
			// parked only if the slot is empty, and otherwise the request is lost.
			if ( Globals.g_pGestorAplicacion.EstoyEnBriefing() || m_bNoLancesMasBriefingsEnEsteRun ) {

				// Encolar este briefing
				if ( m_sBriefingPendiente.Length == 0 ) {
					m_sBriefingPendiente = _sFicheroBriefing;
				}

			}
			else {

				// Lanzar briefing
				Globals.g_pGestorAplicacion.PeticionBriefing( _sFicheroBriefing, CGestorAplicacion.TModo.MODO_JUEGO );
				m_bNoLancesMasBriefingsEnEsteRun = true;
			}
		}
	}



}


public class TInfoTransicionModo
{
	public bool bPosible;				// Si es posible o no hacer ese movimiento
	public uint uSecuencia;				// Si es posible, la secuencia



}
public class TInfoModoDestino
{
	public float fAlturaBicho;
	public float fAlturaBichoRender;
	public bool bCharco;
	public bool bCambioAlturaAPriori;
	public bool bPoneDummyEnVentana;
	public float fRadioChoque;
	public float fOffsetChoque;
	public uint uActividadFinalizacion;
}
