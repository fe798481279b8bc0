/*
 * Keeps, for each scenario index, a list of all its bichos and a list of those to execute, plus
 * one global list of bichos marked of interest, and runs the executable ones in scenario order.
 * Callers place a bicho through the Mete/Saca methods using its m_nEscenario, and GetInfoEsc makes
 * out-of-range indices a silent no-op. Execution comes in two forms.
 * EjecutaBichosEnEscInteresantes snapshots every executable bicho into a fixed array and runs
 * them. The _Update1/_Update2 pair splits one pass over the lists in two, sharing the cursor
 * fields m_NodeBichosItIndex and m_NodeBichos between the calls.
 */
using System.Collections.Generic;

public class CGestorBichosPorEsc : ISavRWSerialise
{
	bool																		m_bOk;

	/// <summary>
	/// Bit in a list-selection mask that stands for the executable list; it is the only bit these
	/// methods act on, and a bicho reports its own mask through GetFlagsListas.
	/// </summary>
	const uint																	eUL_BICHOS_EJECUTABLES = 64;

	private class TInfoEsc : ISavRWSerialise
	{
		public CLinkedListPtrPlus< CBicho >										Bichos = new CLinkedListPtrPlus<CBicho>();
		public CLinkedListPtrPlus< CBicho >										BichosEjecutables = new CLinkedListPtrPlus<CBicho>();

		public void Dispose () {
			Bichos.Vaciar();
			Bichos.Actualiza();
			BichosEjecutables.Vaciar();
			BichosEjecutables.Actualiza();
		}

		/// <summary>
		/// The all-bichos list is handled before the executable list, and loading depends on that
		/// order.
		/// </summary>
		public int MiSav( ISavRW _pRW ) {
			_pRW.SavSerialisePtrList( Bichos );
			_pRW.SavSerialisePtrList( BichosEjecutables );
			return 0;
		}

		#region ISavRWSerialise Members

		public int Serialise(ISavRW _pRW)
		{
			MiSav(_pRW);
			return 0;
		}

		#endregion

	}

	uint																		m_uCantEsc;
	TInfoEsc[]																	m_paInfoEsc;
   	public bool[]																m_pabEscInteres;
	public uint																	threadsToUse = 3;
    /// <summary>
    /// Snapshot buffer for EjecutaBichosEnEscInteresantes; with 4096 slots, one snapshot holds at
    /// most that many bichos across all scenarios.
    /// </summary>
    CBicho[]                                                                    m_cacheBichos = new CBicho[4096];

	public CLinkedListPtr<CBicho>												m_BichosInteresantes = new CLinkedListPtr<CBicho>();


    // -----------------------------------------------
    public CGestorBichosPorEsc (
	) {
		m_bOk							= false;
	}

	// -----------------------------------------------
	public int Init ( 
		uint									uCantEsc
	) {
		int iRes = 0;

		/* Final de anterior Init */
		End();

		/* Inicializacion de las variables de entrada */
		BorraVars();

		m_uCantEsc = uCantEsc;
		// Each scenario gets its own pair of lists, and indices 0 to uCantEsc-1 are the only ones
		// GetInfoEsc accepts.
		m_paInfoEsc = Arrays.NewArray<TInfoEsc>( m_uCantEsc );

		m_pabEscInteres = new bool[ uCantEsc ];
		for ( int i = 0; i < m_pabEscInteres.Length; ++i ) {
			m_pabEscInteres[ i ] = true;
		}

		{

			/* Ya Estoy OK */
			m_bOk = true;
		}
		
		return iRes;

	}


	public void End (
	) {
		if ( IsOk() ) {

			LiberaVars();

		}
		
		m_bOk							= false;

	}

	[global::ProcessIgnore]
	public bool IsOk (
		 
	) {	
		return m_bOk;
	}


	// -----------------------------------------------
	public void MeteBichoEnListas(	
		CBicho											pBicho, 
		uint											uListas
	) {

		TInfoEsc pInfoEsc = GetInfoEsc( pBicho.m_nEscenario );

		// Ojo!!! Solo metemos en listas de ejecucion: si quieres estar en la lista de todo el mundo, lo siento.
		if (pInfoEsc != null && (uListas & eUL_BICHOS_EJECUTABLES) != 0) 
			pInfoEsc.BichosEjecutables.Inserta( pBicho );
	}

	// -----------------------------------------------
	public void SacaBichoDeListas(	
		CBicho											pBicho, 
		uint											uListas
	) {
		TInfoEsc pInfoEsc = GetInfoEsc( pBicho.m_nEscenario );

		if (pInfoEsc != null)
		{
			pBicho.GetFlagsListas();

			if ((uListas & eUL_BICHOS_EJECUTABLES) != 0)
				pInfoEsc.BichosEjecutables.Saca(pBicho);
		}
	}

	// -----------------------------------------------
	public void MeteBichoEnListaMundo(
		CBicho									pBicho
	) {

		TInfoEsc pInfoEsc = GetInfoEsc( pBicho.m_nEscenario );

		if (pInfoEsc != null)
			pInfoEsc.Bichos.Inserta( pBicho );
	}

	// -----------------------------------------------
	public void SacaBichoDeListaMundo(
		CBicho									pBicho
	) {

		TInfoEsc pInfoEsc = GetInfoEsc( pBicho.m_nEscenario );

		if (pInfoEsc != null)
			pInfoEsc.Bichos.Saca( pBicho );
	}


	// -----------------------------------------------
	public CLinkedListPtrPlus<CBicho> GetListaEjec ( 
		int										iEsc
	) {
		// This indexes the array directly, so an index outside 0..m_uCantEsc-1 throws instead of
		// yielding null as the other accessors do.
		return m_paInfoEsc[ iEsc ].BichosEjecutables;
	}

	// -----------------------------------------------
	public void HazBichoInteresante (
		CBicho												pBicho
	) {
		// The membership check keeps the interest list free of duplicates, just as the check in
		// HazBichoNoInteresante makes removing an absent bicho a no-op.
		if ( !m_BichosInteresantes.EstaInsertado( pBicho ) ) {
			m_BichosInteresantes.Inserta( pBicho );
		}
	}

	// -----------------------------------------------
	public void HazBichoNoInteresante (
		CBicho												pBicho
	) {
		if ( m_BichosInteresantes.EstaInsertado( pBicho ) ) {
			m_BichosInteresantes.Saca( pBicho );
		}
	}

	// -----------------------------------------------
	public void ActualizaListasPlus (
		
	) {
		uint													u;

		for ( u=0; u!=m_uCantEsc; u++ ) {

			m_paInfoEsc[ u ].Bichos.Actualiza();
			m_paInfoEsc[ u ].BichosEjecutables.Actualiza();
		}
	}

	// -----------------------------------------------
	public bool[] GetTablaEscenariosDeInteres (	
		
	) {

		return m_pabEscInteres;
	}

	// -----------------------------------------------
	public void CalculaTablaDeEscenariosDeInteres (
		
	) {
	}

	int m_NodeBichosItIndex;
	LinkedListNode<CBicho> m_NodeBichos;

	int       m_numBichos;
	int       m_idxBichos;

	// -----------------------------------------------
	public void EjecutaBichosEnEscInteresantes (
		
	) {
        int iLen;

        // A new snapshot is taken and the cursor reset only when the pre-update reports true. The
        // loop below then runs the whole snapshot, so a call without a fresh snapshot finds the
        // cursor already at the count and runs nothing.
        if (OriginalGame.OnGamestepPreUpdate())
        {
			m_numBichos = 0;
			m_idxBichos = 0;

            for ( uint u = 0; u != m_uCantEsc; u++ ) 
			{
                for ( LinkedListNode<CBicho> node = m_paInfoEsc[ u ].BichosEjecutables.realList.First; node != null; node = node.Next)
					m_cacheBichos[ m_numBichos++ ] = node.Value;

            }
            OriginalGame.m_numActiveBichos = m_numBichos;
        }

        iLen = m_numBichos;

        _ = OriginalGame.g_gameStepTime[OriginalGame.g_gameStep];
		while(m_idxBichos < iLen)
		{
			m_cacheBichos[m_idxBichos].Run();
			m_idxBichos++;
        }

		if (OriginalGame.g_gameStep == OriginalGame.NUM_GAME_STEPS-1)
		{
			while (m_idxBichos < iLen)
			{
				m_cacheBichos[m_idxBichos].Run();
				m_idxBichos++;
			}

            return;
        }
	}

	void BichosEjecutables_Run(object i_par)
	{
		// Expects a uint[] holding a start and an exclusive end scenario index, e.g. {2, 5} runs
		// the executable bichos of scenarios 2, 3 and 4; any other argument type makes the cast
		// throw.
		uint[] i_par_values = (uint[])i_par;
		for (var u = i_par_values[0]; u < i_par_values[1]; u++)
			for (LinkedListNode<CBicho> node = m_paInfoEsc[u].BichosEjecutables.realList.First; node != null; node=node.Next)
				node.Value.Run();
	}
	
	public void EjecutaBichosEnEscInteresantes_Update1(
		
	) {
        int nCommands = 0;

        // Here, "Running" means running SOME COMMANDS of the bicho, not until the next COND_LOOP!
        //              To "complete the bichos execution" we need to call EjecutaBichosEnEscInteresantes_Update2

        // optimizar (may be this is too slow)
        for (uint i = 0; i < m_uCantEsc; ++i)
			nCommands += (int)m_paInfoEsc[i].BichosEjecutables.Cuenta();

        // Totals of 4 or fewer run in full, and larger ones are scaled by CMundo.s_splitPercent
        // with integer division, e.g. 10 bichos at 50 percent gives 5. A scaled result of 0 drops
        // to -1 on the first decrement and never reaches 0, so then every bicho runs here.
        if (nCommands > 4)
            nCommands = (nCommands*CMundo.s_splitPercent) / 100;
            
		m_NodeBichosItIndex = 0;
		while (m_NodeBichosItIndex < m_uCantEsc )
		{
			m_NodeBichos = m_paInfoEsc[m_NodeBichosItIndex].BichosEjecutables.realList.First;
            while (m_NodeBichos != null)
            {
                m_NodeBichos.Value.Run();
                m_NodeBichos = m_NodeBichos.Next;
                nCommands--;
                // On return m_NodeBichos points at the next bicho to run, or is null if the one
                // just run ended its scenario, and m_NodeBichosItIndex still names that scenario;
                // Update2 resumes from there.
                if (nCommands == 0)
                    return;
            }
			m_NodeBichosItIndex++;
		}
	}

	/// <summary>
	/// Must follow EjecutaBichosEnEscInteresantes_Update1 in the same pass, because it continues
	/// from the cursor fields that call leaves.
	/// </summary>
	public void EjecutaBichosEnEscInteresantes_Update2(
		
	) {
        // This function complete the execution of the bichos (until the next COND_LOOP)
        while (m_NodeBichos != null)
        {
            m_NodeBichos.Value.Run();
            m_NodeBichos = m_NodeBichos.Next;
        }
		// Trace: scenarios with 2, 3 and 5 bichos at 50 percent give Update1 a budget of 5. That
		// call stops after the last bicho of scenario 1, with the cursor null and the index at 1.
		// Here the empty tail is skipped, the index moves to 2 and all 5 bichos of scenario 2 run.
		// If Update1 already ran everything, the index passes m_uCantEsc and nothing runs.
		m_NodeBichosItIndex++;
		while (m_NodeBichosItIndex < m_uCantEsc)
		{
			m_NodeBichos = m_paInfoEsc[m_NodeBichosItIndex].BichosEjecutables.realList.First;
			while (m_NodeBichos != null)
			{
				m_NodeBichos.Value.Run();
				m_NodeBichos = m_NodeBichos.Next;
			}
			m_NodeBichosItIndex++;
		}
	}

    // -----------------------------------------------
    public void NotificaBichoCambiaEscenario (
        CBicho											pBicho,
		int											iNuevoEsc
	) {
		TInfoEsc												pInfoEscOrig;
		TInfoEsc												pInfoEscDest;

			
		// The origin comes from the bicho's current m_nEscenario, so this must be called before
		// that field changes to iNuevoEsc. If either index is out of range nothing moves, and the
		// executable list follows the move only when the bicho's flags carry the executable bit.
		pInfoEscOrig = GetInfoEsc( pBicho.m_nEscenario );
		pInfoEscDest = GetInfoEsc( iNuevoEsc );

		if ( pInfoEscOrig != null && pInfoEscDest != null ) {
			pInfoEscOrig.Bichos.Saca( pBicho );
			if ( ( pBicho.GetFlagsListas() & eUL_BICHOS_EJECUTABLES) != 0 ) {
				pInfoEscOrig.BichosEjecutables.Saca( pBicho );
			}
			pInfoEscDest.Bichos.Inserta( pBicho );
			if ( ( pBicho.GetFlagsListas() & eUL_BICHOS_EJECUTABLES) != 0 ) {
				pInfoEscDest.BichosEjecutables.Inserta( pBicho );
			}
		}

	}

	// -----------------------------------------------
	public void ComprobarAsignacionBichosAEsc (
		
	) {
		CLinkedListPtrPlusIterator_ReadOnly<CBicho>		itBicho = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>(Globals.g_pMundo.GetListaBichos(), true);

		for ( ; !itBicho.IsAtEnd; itBicho++ ) {

			CBicho										pBicho;
			TInfoEsc									pInfoEsc;

			pBicho = (CBicho)itBicho;
			pInfoEsc = GetInfoEsc( pBicho.m_nEscenario );
			if ( pInfoEsc != null ) {

				pInfoEsc.Bichos.EstaInsertado( pBicho );

			}


		}
		itBicho.End();
		
	}
	
		
	
	// -----------------------------------------------
    public int   Serialise ( ISavRW												_pRW )
    {
		// Each field takes back the call's result, so this one sequence serves both directions and
		// its order is the save layout, with the per-scenario array before the interest list
		// handled by MiSav.
		m_bOk							= _pRW.savType( m_bOk );
		
		m_uCantEsc						= _pRW.savType( m_uCantEsc );

		m_pabEscInteres					= _pRW.savStandardSerialise( m_pabEscInteres );

		m_paInfoEsc						= _pRW.savSerialiseArray<TInfoEsc>( m_paInfoEsc );

		MiSav( _pRW );

		return 0;
	}

	// -----------------------------------------------
	void LiberaVars (
		
	) {

		// Unlike BorraVars, this leaves m_uCantEsc at its old value.
		m_paInfoEsc = null;
		m_pabEscInteres = null;
		m_BichosInteresantes.Vaciar();
	}
	
	// -----------------------------------------------
	void BorraVars (
		
	) {
		m_uCantEsc						= 0;
		m_paInfoEsc						= null;
		m_pabEscInteres					= null;
		m_BichosInteresantes.Vaciar();
	}


	// -----------------------------------------------
	TInfoEsc GetInfoEsc(	int										iEsc
	) {
		bool																bOk;
		TInfoEsc															pInfoEsc;

		// Accepts 0 to m_uCantEsc-1 and returns null otherwise; with 4 scenarios, both -1 and 4
		// give null, which every caller here treats as nothing to do.
		bOk = iEsc >= 0 && iEsc < m_uCantEsc;
		pInfoEsc = null;
		if ( bOk ) {
			pInfoEsc = m_paInfoEsc[ iEsc ];
		}

		return pInfoEsc;
	}

	// -----------------------------------------------
	int MiSav( ISavRW _pRW ) {

		_pRW.SavSerialisePtrList( m_BichosInteresantes );

		return 0;
	}

        uint l_startIdx;
}
