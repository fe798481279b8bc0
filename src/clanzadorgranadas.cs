/// <summary>
/// Holds thrown grenades until a frame countdown sets each one off. InsertaGranada appends a
/// grenade to the list. Run, once per frame, decrements every countdown, and at zero creates
/// logical and graphic explosions and plays physical and logical sounds at the target before
/// dropping the grenade. Run, HayGranadasActivas and Serialise act only after Init succeeds.
/// </summary>
public class CLanzadorGranadas : ISavRWSerialise
{
	/// <summary>
	/// Volume for the physical explosion sound.
	/// </summary>
	public const float VOL_SONIDOS = 0.75f;

	private bool m_bOk = false;

	private CLinkedListPtrIterator<TGRANADA> 	m_TGRANADA_Iter = new CLinkedListPtrIterator<TGRANADA>();
	private CLinkedListPtr<TGRANADA>		m_ListaGranadas			= new CLinkedListPtr<TGRANADA>();

	public 	CLanzadorGranadas() {BorraVars();}
	/// <summary>
	/// Returns 0 on success, or 1 if already initialised or the list fails to initialise. End
	/// clears m_bOk, so Init can run again.
	/// </summary>
	public int Init()
	{
	int	iRes = 1;
		if ((!m_bOk) && (m_ListaGranadas.Init()==0))
		{
			m_bOk = true;
			iRes = 0;
		}
		return iRes;
	}

	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			BorraVars();
		}
	}

	public void Run()
	{
		if (m_bOk)
		{
			m_TGRANADA_Iter.Set(m_ListaGranadas, true);
			while (! m_TGRANADA_Iter.IsAtEnd)
			{
			TGRANADA granada = m_TGRANADA_Iter;

				if  (granada!=null)
				{
					if  (ProcesaGranada(granada))
					{
						m_TGRANADA_Iter.BorraAct();
						granada=null;
					}
					else m_TGRANADA_Iter++;
				}
			}
			m_TGRANADA_Iter.End();
		}
	}

	public bool HayGranadasActivas()
	{
	bool	bRes = false;
		if (m_bOk) 	{bRes = m_ListaGranadas.Cuenta() > 0;}
		return bRes;
	}

	public void InsertaGranada(TDescriptorPosicion _descPos, uint _uFramesHastaExplotar, float _fRadioExplosion, CBicho _pOriginador)
	{
	TGRANADA pGranada = new TGRANADA();
		if (pGranada!=null)
		{
			pGranada.descPosDestinoGranada.CopyFrom(_descPos);
			pGranada.uFramesHastaExplotar = _uFramesHastaExplotar;
			pGranada.fRadioExplosion = _fRadioExplosion;
			pGranada.pOriginador = _pOriginador;

			m_ListaGranadas.InsUltimo(pGranada);
		}
	}

	/// <summary>
	/// Returns true when the grenade leaves the list. A countdown of 3 explodes on the third Run
	/// (3, 2, 1, 0), and a countdown of 0 on the first. The grenade is removed even when
	/// PonGranadaEnPos did nothing for want of a sector.
	/// </summary>
	private bool ProcesaGranada(TGRANADA _pG)
	{
	bool bRes=false;
		if  (_pG!=null)
		{
			if  (_pG.uFramesHastaExplotar>0)  _pG.uFramesHastaExplotar--;
			if  (_pG.uFramesHastaExplotar==0)
			{
				PonGranadaEnElMundo(_pG);
				bRes = true;
			}
		}
		return  bRes;
	}

	private bool PonGranadaEnElMundo(TGRANADA _pG)
	{
	bool bRes=false;
		if  (_pG!=null)	bRes = PonGranadaEnPos(_pG.descPosDestinoGranada, _pG.fRadioExplosion, _pG.pOriginador);
		return  bRes;
	}

	private void BorraVars()
	{
		m_bOk = false;
		m_ListaGranadas.End();
	}

	private void LiberaVars()
	{
		while (m_ListaGranadas.Cuenta() > 0)
		{
		TGRANADA granada = null;
			if (m_ListaGranadas.SacaPrimero(ref granada) && granada!=null)
				granada=null;
		}
	}

	private class TGRANADA : ISavRWSerialise
	{
    public int  Serialise(ISavRW _pRW)
	  {
	    descPosDestinoGranada.Serialise(_pRW);
	    uFramesHastaExplotar = _pRW.savType(uFramesHastaExplotar);
	    fRadioExplosion = _pRW.savType(fRadioExplosion);
	   	pOriginador = _pRW.savPtr(pOriginador);
	    return 0;
	  }


		public 		TDescriptorPosicion 	descPosDestinoGranada	= new 		TDescriptorPosicion();
		public 		uint 			uFramesHastaExplotar;
		public 		float 			fRadioExplosion;
		public 		CBicho	pOriginador;
	}

	public int  Serialise(ISavRW _pRW)
  {
    // A load clears the list first. Grenades are saved only while m_bOk is true, and their
    // originators go through savPtr.
    if (_pRW.IsReading()) BorraVars();

    m_bOk = _pRW.savType(m_bOk);

    if  (m_bOk)
    {
      _pRW.SavSerialiseList<TGRANADA>(m_ListaGranadas);
    }
    return 0;
  }

	private bool PonGranadaEnPos(TDescriptorPosicion _descPos, float _fRadioExplosionInterior, CBicho _pBichoEmisor)
	{
	bool	bRes=false;

		// Without a sector nothing happens and false is returned. The sector places the explosions
		// and gives the scene index for the physical sound.
		if (_descPos.pSector!=null)
		{
			Globals.g_pMundo.InsertaExplosion(_descPos.Posicion, _descPos.pSector, TTipoExplosion.EXPLO_GRANADA,  _pBichoEmisor);
			Globals.g_pMundo.InsertaExplosionGrafica(_descPos.Posicion, _descPos.pSector, TTipoExplosionGrafica.EXPLO_GRA_GRANADA);

		TVector3 posMundo = _descPos.Posicion;

			PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI( 'E', 'X', 'B', '1'), posMundo, _descPos.pSector.GetIndiceEscenario(), "GRANADA", VOL_SONIDOS);
			PrimSonidos.PlaySonidoLogico(  Base.STR2FLI( 'E', 'X', 'P', 'L'), posMundo, _descPos.pSector, _pBichoEmisor);

			bRes = true;
		}
		return  bRes;
	}
}
