/// <summary>
/// Vehicle whose crew gets inside (a tank): the seats in its interior (CAsientoConductor,
/// CAsientoArtillero) find it by token and read its TInfoIntVehiculo for the speeds, the turn rate,
/// the state manager, the turret turns and the tank animation. A character that wants to get in
/// (CAUUsarInteriorVehiculo, MSG_QUIERO_ENTRAR) faces the vehicle, climbs in with the hatch cap
/// opening and closing, is put at the interior position and is answered MSG_YA_HAS_ENTRADO. The
/// hatch (CEscotilla) takes it out again. Init returns 0 on success and nonzero on failure.
/// </summary>
public class CInteriorVehiculo : CCompor
{
	private enum TEstado
	{
		ST_NULO,
		ST_METIENDO_OCUPANTE
	}

	// MONTAR_TANKE, the counterpart of the hatch's exit sequence (SALIR_DE_TANKE, 546).
	private const uint SEC_MONTAR_TANQUE = 545u;

	private const float ANG_RECORRIDO_TAPA = -1f;

	private TInfoIntVehiculo m_Info = new TInfoIntVehiculo();
	private CGestorEstadosVehiculo m_GestorEstados = new CGestorEstadosVehiculo();
	private CGestorGiros m_GestorGirosTorreta = new CGestorGiros();
	private CGestorGiros m_GestorGirosCanion = new CGestorGiros();
	private CGestorAnimTanque m_pGestorAnimTanque;
	private bool m_bActivo;

	private TDescriptorPosicion m_DescPosInterior = new TDescriptorPosicion();
	private TAngulo m_AngInterior;
	private int m_iEscenarioInterior;

	private TEstado m_Estado;
	private CBicho m_pBichoEntrando;
	private bool m_bEncarando;
	private int m_iTimer;

	private bool m_bTapaActiva;
	private float m_fAngActTapa;
	private int m_iTimerTapa;
	private int m_iTiempoAbriendo;
	private int m_iTiempoAbierta;
	private int m_iTiempoCerrando;
	private float m_fAngIncAbrir;
	private float m_fAngIncCerrar;

	public CInteriorVehiculo()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Needs a VEL block, a TORRETA block whose turns configure, and GESTOR_ESTADOS and
	/// GESTOR_ANIMACIONES blocks that initialise. The INTERIOR block (XYZ, ESC, ANGULO) is where a
	/// character that gets in is put; without it, or with no sector there, nobody can get in.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		End();
		BorraVars();
		int iRes = 1;
		if (base.Init(pMsb) == 0)
		{
			CMsb pVel = pMsb.FindKey("VEL");
			CMsb pTorreta = pMsb.FindKey("TORRETA");
			if (pVel != null && pTorreta != null)
			{
				m_Info.fVelNormal = pVel.FindKeyedFloat("NORMAL", 0f);
				m_Info.fVelRapida = pVel.FindKeyedFloat("RAPIDA", 0f);
				m_Info.AngVelGiro = TAngulo.MakeAnguloGrados(pVel.FindKeyedFloat("GIRO", 0f));

				float fGiroTorretaVel = pTorreta.FindKeyedFloat("GIROVEL", 0f);
				float fGiroTorretaAcl = pTorreta.FindKeyedFloat("GIROACEL", 0f);
				float fGiroTorretaAng = pTorreta.FindKeyedFloat("ANGULO", 0f);
				float fUmbralDisparo = pTorreta.FindKeyedFloat("UMBRAL_DISPARO", 1f);
				float fGiroCanionAng = pTorreta.FindKeyedFloat("CANIONANGULO", 0f);
				float fGiroCanionVel = pTorreta.FindKeyedFloat("CANIONVEL", 0f);
				float fGiroCanionAcl = pTorreta.FindKeyedFloat("CANIONACEL", 0f);
				// Same thresholds as the tank: the turret stops at UMBRAL_DISPARO, the cannon at its
				// own speed plus 0.1.
				if (m_GestorGirosTorreta.Init() == 0 && m_GestorGirosCanion.Init() == 0 &&
					m_GestorGirosTorreta.Config(TAngulo.MakeAnguloGrados(fGiroTorretaAng), fGiroTorretaVel, fGiroTorretaAcl, fUmbralDisparo) == 0 &&
					m_GestorGirosCanion.Config(TAngulo.MakeAnguloGrados(fGiroCanionAng), fGiroCanionVel, fGiroCanionAcl, fGiroCanionVel + 0.1f) == 0)
				{
					iRes = m_GestorEstados.Init(pMsb.FindKey("GESTOR_ESTADOS"));
				}
			}

			CMsb pInterior = pMsb.FindKey("INTERIOR");
			if (pInterior != null)
			{
				pInterior.FindKeyedVector3("XYZ", ref m_DescPosInterior.Posicion, TVector3.Zero);
				m_iEscenarioInterior = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pInterior.FindKeyedStr("ESC", ""));
				if (m_iEscenarioInterior >= 0)
				{
					// As for a door's destination: the sector is searched in 3D first, then in 2D.
					CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_iEscenarioInterior);
					m_DescPosInterior.pSector = pMapa.FindSector3D(m_DescPosInterior.Posicion);
					if (m_DescPosInterior.pSector == null)
					{
						m_DescPosInterior.pSector = pMapa.FindSector(m_DescPosInterior.Posicion);
					}
				}
				m_AngInterior.SetGrados(pInterior.FindKeyedFloat("ANGULO", 0f));
			}
		}
		if (iRes == 0)
		{
			m_pGestorAnimTanque = new CGestorAnimTanque();
			iRes = m_pGestorAnimTanque.Init(pMsb.FindKey("GESTOR_ANIMACIONES"));
		}
		if (iRes != 0)
		{
			base.End();
		}
		else
		{
			LigaInfo();
			m_bActivo = true;
		}
		return iRes;
	}

	public override void End()
	{
		if (IsOk())
		{
			m_GestorEstados.End();
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// The seats recognise the vehicle by its special info, so it is registered with the type before
	/// the managers are attached; the tank animation follows the turret and cannon turns.
	/// </summary>
	public override int Attach(CBicho pBicho)
	{
		int iRes = 1;
		if (base.Attach(pBicho) == 0)
		{
			pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO_INTERIOR, m_Info);
			pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
			pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
			pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_MONTA);
			if (m_pGestorAnimTanque.Attach(pBicho) == 0 &&
				m_GestorEstados.Attach(pBicho) == 0 &&
				m_pGestorAnimTanque.LigaGestorGirosTorreta(m_GestorGirosTorreta) == 0 &&
				m_pGestorAnimTanque.LigaGestorGirosCanion(m_GestorGirosCanion) == 0)
			{
				iRes = 0;
			}
		}
		return iRes;
	}

	public override void Detach()
	{
		m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
		m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_MONTA);
		base.Detach();
		if (m_pGestorAnimTanque != null)
		{
			m_pGestorAnimTanque.Detach();
			m_pGestorAnimTanque.DesligaGestorGirosTorreta();
			m_pGestorAnimTanque.DesligaGestorGirosCanion();
		}
		m_GestorEstados.Detach();
	}

	public override void PostInit()
	{
		if (m_pGestorAnimTanque != null)
		{
			m_pGestorAnimTanque.PostInit();
		}
	}

	public override void PostCarga()
	{
		m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO_INTERIOR, m_Info);
		if (m_pGestorAnimTanque != null)
		{
			m_pGestorAnimTanque.PostCarga();
		}
	}

	public override void Run()
	{
		if (m_bActivo)
		{
			if (m_Estado == TEstado.ST_METIENDO_OCUPANTE)
			{
				Run_MetiendoOcupante();
			}
			m_GestorGirosTorreta.Run();
			if (m_pGestorAnimTanque != null)
			{
				m_pGestorAnimTanque.Run();
			}
			m_GestorEstados.Run();
		}
		// The cap runs every tick, like the hatch's, so it closes even after the character is in.
		Run_TapaTanque();
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		if ((TMensaje)iMensaje == TMensaje.MSG_QUIERO_ENTRAR)
		{
			TMsgQuieroEntrar pMsg = objParam as TMsgQuieroEntrar;
			if (pMsg != null)
			{
				pMsg.Error = Msg_QuieroEntrar(pMsg.pBicho);
			}
		}
	}

	/// <summary>
	/// Only an idle, working vehicle with an interior sector takes a character in; otherwise the
	/// answer is 1 and the character's action gives up.
	/// </summary>
	private int Msg_QuieroEntrar(CBicho pBicho)
	{
		int iError = 1;
		if (pBicho != null && m_bActivo && m_Estado == TEstado.ST_NULO && m_DescPosInterior.pSector != null)
		{
			m_pBichoEntrando = pBicho;
			m_Estado = TEstado.ST_METIENDO_OCUPANTE;
			m_bEncarando = true;
			Misc.EncaraHacia(m_pBichoEntrando, m_pBicho);
			iError = 0;
		}
		return iError;
	}

	/// <summary>
	/// The character first turns to the vehicle; then the climbing-in sequence plays (the character
	/// goes straight in when it has none) and, once it has run out, the character is put inside.
	/// </summary>
	private void Run_MetiendoOcupante()
	{
		if (m_bEncarando)
		{
			CMotor.TEstado estado = m_pBichoEntrando.GetMotor().GetEstado();
			if (estado == CMotor.TEstado.ST_FALLADO || estado == CMotor.TEstado.ST_CUMPLIDO)
			{
				m_bEncarando = false;
				m_iTimer = 0;
				if (m_pBichoEntrando.Anim_TieneSecuencia(SEC_MONTAR_TANQUE))
				{
					m_iTimer = m_pBichoEntrando.Anim_GetLongitudSecuencia(SEC_MONTAR_TANQUE);
					m_pBichoEntrando.Anim_SetSecLibre(SEC_MONTAR_TANQUE, -1f, 1f);
					Init_TapaTanque(SEC_MONTAR_TANQUE, m_pBichoEntrando);
				}
			}
		}
		else
		{
			if (m_iTimer <= 0)
			{
				MeteOcupante();
			}
			m_iTimer--;
		}
	}

	private void MeteOcupante()
	{
		CBicho pBicho = m_pBichoEntrando;
		m_pBichoEntrando = null;
		m_Estado = TEstado.ST_NULO;
		pBicho.Anim_QuitaSecLibre();
		End_TapaTanque();
		if (pBicho.Teleport(m_DescPosInterior.Posicion, m_AngInterior, (uint)m_iEscenarioInterior, m_DescPosInterior.pSector, true))
		{
			pBicho.RecibeMensaje((int)TMensaje.MSG_YA_HAS_ENTRADO, m_pBicho);
		}
	}

	/// <summary>
	/// Opens the cap by -1 over the sequence's ABRIENDO_TAPA_TANQUE frames, holds it to
	/// TAPA_TANQUE_ABIERTA and closes it by CERRANDO_TAPA_TANQUE, as the hatch does; a missing mark
	/// is put one frame after the previous one.
	/// </summary>
	private void Init_TapaTanque(uint uSec, CBicho pBicho)
	{
		m_bTapaActiva = true;
		m_fAngActTapa = 0f;
		m_iTimerTapa = 0;
		m_iTiempoAbriendo = (int)pBicho.Anim_GetFrameMarcaTiempo(uSec, "ABRIENDO_TAPA_TANQUE");
		m_iTiempoAbierta = (int)pBicho.Anim_GetFrameMarcaTiempo(uSec, "TAPA_TANQUE_ABIERTA");
		m_iTiempoCerrando = (int)pBicho.Anim_GetFrameMarcaTiempo(uSec, "CERRANDO_TAPA_TANQUE");
		if (m_iTiempoAbriendo == 0)
		{
			m_iTiempoAbriendo = 1;
		}
		if (m_iTiempoAbierta == 0)
		{
			m_iTiempoAbierta = m_iTiempoAbriendo + 1;
		}
		if (m_iTiempoCerrando == 0)
		{
			m_iTiempoCerrando = m_iTiempoAbierta + 1;
		}
		m_fAngIncAbrir = ANG_RECORRIDO_TAPA / m_iTiempoAbriendo;
		m_fAngIncCerrar = -(ANG_RECORRIDO_TAPA / (m_iTiempoCerrando - m_iTiempoAbierta));
	}

	private void Run_TapaTanque()
	{
		if (m_bTapaActiva)
		{
			if (m_iTimerTapa < m_iTiempoAbriendo)
			{
				m_fAngActTapa += m_fAngIncAbrir;
			}
			else if (m_iTimerTapa >= m_iTiempoAbierta)
			{
				if (m_iTimerTapa < m_iTiempoCerrando)
				{
					m_fAngActTapa += m_fAngIncCerrar;
				}
				else
				{
					m_bTapaActiva = false;
				}
			}
			m_pBicho.Anim_SetAperturaTapa(m_fAngActTapa);
			m_iTimerTapa++;
		}
	}

	private void End_TapaTanque()
	{
		m_pBicho.Anim_SetAperturaTapa(0f);
		m_bTapaActiva = false;
	}

	/// <summary>
	/// The info record points at this vehicle's own managers, so the seats drive them directly.
	/// </summary>
	private void LigaInfo()
	{
		m_Info.pGStVehiculo = m_GestorEstados;
		m_Info.pGGirosTorreta = m_GestorGirosTorreta;
		m_Info.pGAnimTanque = m_pGestorAnimTanque;
	}

	private void BorraVars()
	{
		m_Info.fVelNormal = 0f;
		m_Info.fVelRapida = 0f;
		m_Info.AngVelGiro.SetZero();
		m_Info.pGStVehiculo = null;
		m_Info.pGGirosTorreta = null;
		m_Info.pGAnimTanque = null;
		m_pGestorAnimTanque = null;
		m_bActivo = false;
		m_DescPosInterior.DP_NULL();
		m_AngInterior.SetZero();
		m_iEscenarioInterior = -1;
		m_Estado = TEstado.ST_NULO;
		m_pBichoEntrando = null;
		m_bEncarando = false;
		m_iTimer = 0;
		m_bTapaActiva = false;
		m_fAngActTapa = 0f;
		m_iTimerTapa = 0;
		m_iTiempoAbriendo = 0;
		m_iTiempoAbierta = 0;
		m_iTiempoCerrando = 0;
		m_fAngIncAbrir = 0f;
		m_fAngIncCerrar = 0f;
	}

	private void LiberaVars()
	{
		m_pGestorAnimTanque = null;
		m_Info.pGAnimTanque = null;
		m_GestorGirosTorreta.End();
		m_GestorGirosCanion.End();
	}

	/// <summary>
	/// Reading resets every field first; the order below is the save layout. The managers are linked
	/// again after they are read.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_Info.fVelNormal = _pRW.savType(m_Info.fVelNormal);
			m_Info.fVelRapida = _pRW.savType(m_Info.fVelRapida);
			m_Info.AngVelGiro = _pRW.savType(m_Info.AngVelGiro);
			m_GestorGirosTorreta.Serialise(_pRW);
			m_GestorGirosCanion.Serialise(_pRW);
			m_GestorEstados.Serialise(_pRW);
			_pRW.savSerialiseInstance(ref m_pGestorAnimTanque);
			m_bActivo = _pRW.savType(m_bActivo);
			m_DescPosInterior.Serialise(_pRW);
			m_AngInterior = _pRW.savType(m_AngInterior);
			m_iEscenarioInterior = _pRW.savType(m_iEscenarioInterior);
			m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
			m_pBichoEntrando = _pRW.savPtr(m_pBichoEntrando);
			m_bEncarando = _pRW.savType(m_bEncarando);
			m_iTimer = _pRW.savType(m_iTimer);
			m_bTapaActiva = _pRW.savType(m_bTapaActiva);
			m_fAngActTapa = _pRW.savType(m_fAngActTapa);
			m_iTimerTapa = _pRW.savType(m_iTimerTapa);
			m_iTiempoAbriendo = _pRW.savType(m_iTiempoAbriendo);
			m_iTiempoAbierta = _pRW.savType(m_iTiempoAbierta);
			m_iTiempoCerrando = _pRW.savType(m_iTiempoCerrando);
			m_fAngIncAbrir = _pRW.savType(m_fAngIncAbrir);
			m_fAngIncCerrar = _pRW.savType(m_fAngIncCerrar);
			if (_pRW.IsReading())
			{
				if (m_pGestorAnimTanque != null)
				{
					m_pGestorAnimTanque.AssignGestorGirosTorreta(m_GestorGirosTorreta);
					m_pGestorAnimTanque.AssignGestorGirosCanion(m_GestorGirosCanion);
				}
				LigaInfo();
			}
		}
		return 0;
	}
}
