//cadena de identificadores de pisada
public class CAcDejarPisadasLogicas : CAccion
{
	// VARIABLES
	//distancia minima entre pisadas
	const uint DIST_ENTRE_PISADAS = 60;
	
	//duración de la pisada
	const uint TIEMPO_VIDA = 150;
	
	//número de la pisada
	uint m_uSecuencia;
	TVector3 m_OldPos;

	/////////////////////
	// Métodos

	public override int Init(CMsb _data)
	{
		// Any base result other than RET_FAIL is turned into 0.
		int iRet = base.Init(_data);
		if (iRet != Base.RET_FAIL)
		{
			iRet = 0;
		}
		return iRet;
	}
	
	public override void PostInit()
	{
		// The start position and sequence are set here rather than in Init, so the creature must
		// already be attached and placed.
		m_OldPos = m_pBicho.m_DescPos.Posicion;
		m_uSecuencia = 0;
	}
	
	public override int Attach(CBicho _pb)
	{
		base.Attach(_pb);
		return 0;
	}
	
	public override void Detach()
	{
		base.Detach();
	}
	
	public override void Run()
	{
		TSector pSector = m_pBicho.GetSector();
		CMotor pMotor = m_pBicho.GetMotor();
		// Requires a sector and a motor, a walkable sector, a clear Man_out visibility flag,
		// nonzero speed, a clear no-footprints flag and a qualifying physical state.
		if (pSector != null && pMotor != null && pSector.EsTransitable() //
		    && (!m_pBicho.GetFlagsVisibilidad().IsSet((int)CFlagsVisibilidad.TFlagVisibilidad.Man_out)) && (pMotor.GetVel() != 0) //
		    && !(m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_QUE_NO_DEJA_HUELLAS)) && estado_fisico_es_valido(m_pBicho.GetEstadoFisico()))
		{
			TVector3 NewPos = m_pBicho.m_DescPos.Posicion;
			TVector3 Diff = default(TVector3);
			GlobalMembers.SetVector(ref Diff, NewPos.x - m_OldPos.x, //
			                        NewPos.y - m_OldPos.y, NewPos.z - m_OldPos.z);
			// 3600 is the squared distance, 60², the same as DIST_ENTRE_PISADAS. m_OldPos moves
			// only when a footprint is left, so this measures straight-line drift from the last
			// footprint, not path length: walking 40 away and then 40 back never leaves one.
			if (GlobalMembers.Mod2Vector(Diff) >= 3600)
			{
				deja_pisada();
				m_OldPos = NewPos;
			}
		}
	}

	//libera los datos de la acción
	private void LiberaVars()
	{
	}
	
	//borra los datos de la acción
	private void BorraVars()
	{
	}
	
	//deja la pisada en el entorno
	private void deja_pisada()
	{
		// Each footprint is a new creature, named by the world's automatic name generator with
		// "PISADA", with the walker's scenario, position, sector and angle.
		CBicho Pisadita = new CBicho();
		if (Pisadita != null)
		{
			CToken pCT = new CToken();
			Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(pCT, "PISADA");
			Pisadita.Init(pCT.GetString(), "NEUTRAL", "", null);
			Pisadita.SetEscenario(m_pBicho.m_nEscenario);
			Pisadita.SetPos(m_pBicho.m_DescPos.Posicion);
			Pisadita.SetSector(m_pBicho.GetSector());
			Pisadita.SetAngulo(m_pBicho.GetAngulo());
			CComporPisada pCPisada = (CComporPisada)RegistroCompor.CreaCompor("ComporPisada");
			TPisadaInfo PisadaInfo = new TPisadaInfo();
			PisadaInfo.pBicho = m_pBicho;
			PisadaInfo.fAng = m_pBicho.GetAngulo().GetGrados();
			PisadaInfo.uVida = TIEMPO_VIDA;
			PisadaInfo.uSecuencia = m_uSecuencia++;
			// Only when the footprint behaviour initialises is it attached, post-initialised and
			// put into the world and the visibility list.
			if (pCPisada.Init(PisadaInfo) != Base.RET_FAIL)
			{
				Pisadita.PonCompor(pCPisada);
				Pisadita.PostInit();
				Globals.g_pMundo.MeteBichoEnMundo(Pisadita);
				Globals.g_pMundo.MeteBichoEnListas(Pisadita, (uint) (CEstadoListas.FlagsListasBichos.FL_LISTA_VISI), true);
			}
		}
	}
	
	//comprueba si el estado físico del bicho permite dejar pisada
	private bool estado_fisico_es_valido(CBicho.TEstadoFisico _uEstadoFisico)
	{
		bool bRet = false;
		switch (_uEstadoFisico)
		{
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_ENCORVADO:
			case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
			case CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO:
				bRet = !m_pBicho.EstaMuriendo();
				break;
		}
		return bRet;
	}
	
	//serialización
	public override int Serialise(ISavRW _pRW)
	{
		int iRet = 0;

		if (_pRW.IsReading())
		{
			BorraVars();
		}

		iRet = base.Serialise(_pRW);

		// The sequence and the last footprint position are saved so that spacing and numbering
		// carry on after a load.
		if (IsOk() && iRet == 0)
		{
			m_uSecuencia = _pRW.savType(m_uSecuencia);
			m_OldPos = _pRW.savType(m_OldPos);
			}
		return iRet;
	}
};
