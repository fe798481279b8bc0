/// <summary>
/// Plays a looping sound from an allied unit for a set number of ticks, then stops it. Each order
/// starts or restarts the loop and reloads a tick counter from a global parameter read at Init. Run
/// counts the counter down, and IniciaDesactivacion stops the sound and resets the state.
/// </summary>
public class CAULadrarDistraer : CAcUsuario
{
	private enum TEstado:int
	{
		INACTIVA =0,
		LADRANDO=1
	}
	private TEstado		m_uEstado;
	private uint		m_uiDest;
	private TSonLog		m_pSonLog;
	/// <summary>
	/// Ticks left in the current loop.
	/// </summary>
	private int			m_iContadorLadrando;
	/// <summary>
	/// Full loop length in ticks, read from the global parameters at Init and also saved with the
	/// action.
	/// </summary>
	private int			m_iNumTicksLadrando;

	public CAULadrarDistraer()
	{
		BorraVars();
	}

	// from CAcUsuario
	public override void			End() 
	{ 
		if(IsOk())
		{ 
            LiberaVars();
			base.End();
	        // Resetting after base.End leaves the action inactive with no sound handle.
	        BorraVars();
        }
	}

	public override int 			Init(CMsb pMsb)
	{
		BorraVars();
		int	iResult=base.Init(pMsb);
		if(iResult==0)
		{
			m_iNumTicksLadrando = Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_LADRANDO;
		}
		return iResult;
	}
	public override int 			Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach(pBicho, pComporUsuario);
	}

	public override void			Run()
	{
		TEstado uEstado = m_uEstado;
		switch (uEstado)
		{
			case TEstado.LADRANDO:
				Run_Ladrando();
				break;
			default:
				//Do nothing	
				break;
		}
		base.Run();
	}

	public override bool 			RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Returns false for every verb, including the ones it handles.
		bool	bResult=false;
		switch(pOrdenUsuario.m_Verbo)
        {
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		case TOrdenUsuario.Verbo.Val.V_LADRA_DISTRAE:
			// Para el sonido, si lo hay (reinicio las variables necesarias)
			if (m_pSonLog != null)
			{
				PrimSonidos.StopSonidoFisicoYLogicoBuclado(m_pSonLog, m_uiDest);
			}
			// Reejecutamos el sonido en local
			PrimSonidos.PlaySonidoFisicoYLogicoBuclado(Base.STR2FLI('W', 'H', 'I', 'S'), ref m_pSonLog, ref m_uiDest, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho, 0.75f);
			
			// The sound handle and destination are passed by ref, so the play call can store what
			// the later stop calls use. The counter is reloaded, so a repeated order restarts the
			// full duration.
			m_uEstado = TEstado.LADRANDO;
			m_iContadorLadrando = m_iNumTicksLadrando;
			break;
		}
		return bResult;
	}
	public override void			IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}
	public override	void 			IniciaDesactivacion(TMotivoDesactivacion Motivo=TMotivoDesactivacion.FIN_ACCION)
	{
		if (m_pSonLog != null)
		{
			PrimSonidos.StopSonidoFisicoYLogicoBuclado(m_pSonLog, m_uiDest);
		}
		// The user behaviour's sequence is removed only when the action ends for a reason other
		// than FIN_ACCION.
		if(Motivo!=TMotivoDesactivacion.FIN_ACCION)
		{
			m_pComporUsuario.QuitaSecuencia();
		}
        m_uEstado = TEstado.INACTIVA;
		m_iContadorLadrando = 0;
	}
	public override	bool 			CompruebaEstasActiva()	{ return(m_uEstado != TEstado.INACTIVA); }
	public override bool 			CompruebaPuedesSerDesactivada() { return(true); }
	public override	bool 			CompruebaPermitesTeletransporte() { return(true); }
	public override IdAU.Val		GetId() { return IdAU.Val.ID_AU_LADRAR_DISTRAER; }
	public override	void			RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		// FL_PUEDO_LADRAR is set in every state.
		pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_LADRAR);
	}

	public override int 			Serialise(ISavRW _pRW)
	{
		if(_pRW.IsReading())
			BorraVars();
		base.Serialise(_pRW);
		if(IsOk())
		{
			// The state is stored as a byte. When reading, the fields are reset first.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_uiDest=_pRW.savType(m_uiDest);
			m_pSonLog=_pRW.savPtr(m_pSonLog);
			m_iContadorLadrando = _pRW.savType(m_iContadorLadrando);
			m_iNumTicksLadrando = _pRW.savType(m_iNumTicksLadrando);
		}
		return 0;
	}
	#region PrivateMethods
	/// <summary>
	/// With a length of 3, successive Runs count 3, 2, 1 and 0, and the fourth Run ends the action.
	/// A length of 0 ends it on the first Run.
	/// </summary>
	private void		Run_Ladrando()
	{
		if (m_iContadorLadrando > 0)
		{
            m_iContadorLadrando--;
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	private void					BorraVars()
	{
		m_uEstado		=TEstado.INACTIVA;
		m_pSonLog	=null;
		m_uiDest=0;
		m_iContadorLadrando = 0;
		m_iNumTicksLadrando = 0;
	}
	private void		LiberaVars()
	{
	}
	#endregion
}
