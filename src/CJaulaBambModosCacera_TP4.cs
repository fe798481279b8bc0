/// <summary>
/// Holds the exit position of a water bamboo cage and drives the cage. An act-on or release message
/// takes the first creature out of the cage's container, places and teleports it at that position,
/// marks the cage as empty, starts an open animation and launches the freed-prisoner event.
/// PostInit rebuilds the animator from the saved state. If the cage is still closed with exactly
/// one occupant, PostInit places that occupant at the exit position and enters it in the world
/// lists. Serialise keeps the state, the event id, the exit position and the animator.
/// </summary>
public class TInfoJaulaBambuAcuatica
{
	public TVector3 PosicionSalida;

	public int Serialise(ISavRW _pRW)
	{
		PosicionSalida = _pRW.savType(PosicionSalida);
		return 0;
	}
}
/// <summary>
/// m_uEstado is 0 for inactive or 1 for empty. It becomes 1 only when a creature is released.
/// </summary>
public class CComporJaulaBambuAcuatica : CCompor
{
	private const string AN2_JAULABAMBUACUTATICA_LLENA = "JaulaAcuatica.AN2";

	private const float RADIO_JAULABAMBUACUTATICA_LLENA = 100f;

	private const float ALTURA_JAULABAMBUACUTATICA_LLENA = 100f;

	private const string AN2_JAULABAMBUACUTATICA_VACIA = "JaulaAcuatica.AN2";

	private const float RADIO_JAULABAMBUACUTATICA_VACIA = 100f;

	private const float ALTURA_JAULABAMBUACUTATICA_VACIA = 100f;

	private const uint ST_INACTIVA = 0u;

	private const uint ST_VACIA = 1u;

	private uint m_uEstado;

	private uint m_uEvento_PRISIONERO_LIBERADO;

	private CAnm2D m_pAnimador;

	private TInfoJaulaBambuAcuatica m_Info = new TInfoJaulaBambuAcuatica();

	public CComporJaulaBambuAcuatica()
	{
		m_bOk = false;
	}

	public override int Init(CMsb _pdata)
	{
		// End runs first, so a second Init drops the old animator before the fields are cleared.
		End();
		BorraVars();
		int result = base.Init(_pdata);
		_pdata.FindKeyedVector3("POSSALIDA", ref m_Info.PosicionSalida);
		// "NADITA" marks a missing key. A missing or empty name leaves the event id at 0.
		string pszFliPrisionero = _pdata.FindKeyedStr("FLI_PRISIONERO_LIBERADO", "NADITA");
		if (Base.strcmp(pszFliPrisionero, "NADITA") != 0 && Base.strcmp(pszFliPrisionero, "") != 0)
		{
			m_uEvento_PRISIONERO_LIBERADO = Base.Str2Fli(pszFliPrisionero);
		}
		return result;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
			m_bOk = false;
		}
	}

	public void BorraVars()
	{
		m_uEstado = 0u;
		m_pAnimador = null;
		m_uEvento_PRISIONERO_LIBERADO = 0u;
	}

	public void LiberaVars()
	{
		m_pAnimador = null;
	}

	public override int Attach(CBicho pBicho)
	{
		base.Attach(pBicho);
		m_pBicho.SetTipoBicho(TipoBicho.TPB_JAULA_BAMBU_ACUATICA, m_Info);
		return 0;
	}

	public override void Detach()
	{
		// Clears the bicho's type, so other code stops reading m_Info.
		m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
		base.Detach();
	}

	public override void RecibeMensaje(int _imsg, object objParam)
	{
		TMensaje tMensaje = (TMensaje)_imsg;
		if (tMensaje == TMensaje.MSG_ACTUASOBRE || tMensaje == TMensaje.MSG_JAULA_BAMBU_LIBERAR_PRISIONERO)
		{
			// Does nothing for an empty cage. Otherwise, each message releases only the first
			// creature.
			if (m_pBicho.GetContenedor().GetNumBichos() > 0)
			{
				CBicho primerBicho = m_pBicho.GetContenedor().GetPrimerBicho();
				// The sector is looked up 100 units above the exit position.
				TSector sector = m_pBicho.GetSector().GetMapa().FindSector3D(m_Info.PosicionSalida.x, m_Info.PosicionSalida.y, m_Info.PosicionSalida.z + 100f);
				m_pBicho.GetContenedor().SacaBichoEnPos(primerBicho, m_Info.PosicionSalida, sector, m_pBicho.m_nEscenario);
				primerBicho.SetAngulo(TAngulo.c_ZeroAng);
				primerBicho.SetPos(m_Info.PosicionSalida);
				primerBicho.SetSector(sector);
				primerBicho.SetEscenario(m_pBicho.m_nEscenario);
				TAngulo angulo = default(TAngulo);
				angulo.Set(primerBicho.GetAngulo());
				// The teleport uses the position, sector and scenario just set, with physics
				// checking on.
				primerBicho.Teleport(primerBicho.GetpPos(), angulo, (uint)m_pBicho.m_nEscenario, primerBicho.GetSector(), bCheckeaFisica: true);
				// This is ST_VACIA. PostInit reads it after a load to pick the open sequence.
				m_uEstado = 1u;
				m_pAnimador = null;
				m_pAnimador = new CAnm2D();
				m_pAnimador.Init(m_pBicho.m_nEscenario, 100f, 100f, "JaulaAcuatica.AN2");
				m_pAnimador.SetPosicion(m_pBicho.GetPos());
				m_pAnimador.SetAngulo(TAngulo.c_ZeroAng);
				m_pAnimador.SetSecuencia("ABIERTA", 0f);
				// The released creature is made non-preferred here, whereas PostInit makes a
				// creature that is still inside preferred.
				primerBicho.Anim_SetVisualComoNoPreferente();
				Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEvento_PRISIONERO_LIBERADO);
			}
		}
	}

	public override void Run()
	{
		// The animator follows the bicho's position every frame.
		if (m_pAnimador != null)
		{
			m_pAnimador.SetPosicion(m_pBicho.GetPos());
			m_pAnimador.Run(0f);
		}
	}

	public override void PostInit()
	{
		m_pAnimador = new CAnm2D();
		if (m_uEstado == 1)
		{
			m_pAnimador.Init(m_pBicho.m_nEscenario, 100f, 100f, "JaulaAcuatica.AN2");
			m_pAnimador.SetSecuencia("ABIERTA", 0f);
		}
		else
		{
			m_pAnimador.Init(m_pBicho.m_nEscenario, 100f, 100f, "JaulaAcuatica.AN2");
			m_pAnimador.SetSecuencia("CERRADA", 0f);
		}
		m_pAnimador.SetPosicion(m_pBicho.GetPos());
		m_pAnimador.SetAngulo(TAngulo.c_ZeroAng);
		// With exactly one occupant in a closed cage, that occupant is placed at the exit position
		// and made drawable. With none or several occupants, nothing moves.
		if (m_uEstado != 1 && m_pBicho.GetContenedor().GetNumBichos() == 1)
		{
			CBicho primerBicho = m_pBicho.GetContenedor().GetPrimerBicho();
			TSector sector = m_pBicho.GetSector().GetMapa().FindSector3D(m_Info.PosicionSalida.x, m_Info.PosicionSalida.y, m_Info.PosicionSalida.z + 100f);
			primerBicho.SetAngulo(TAngulo.c_ZeroAng);
			primerBicho.SetPos(m_Info.PosicionSalida);
			primerBicho.SetSector(sector);
			primerBicho.SetEscenario(m_pBicho.m_nEscenario);
			TAngulo angulo = default(TAngulo);
			angulo.Set(primerBicho.GetAngulo());
			Globals.g_pMundo.MeteBichoEnListas(primerBicho, 64u, bComunicaErrorSoloEnProcesoDeCarga: true);
			primerBicho.SetPintable(bPintable: true);
			primerBicho.Anim_SetVisualComoPreferente();
		}
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_uEstado = _pRW.savType(m_uEstado);
			m_uEvento_PRISIONERO_LIBERADO = _pRW.savType(m_uEvento_PRISIONERO_LIBERADO);
			m_Info.Serialise(_pRW);
			// Fields are reset on read, and this order must match between save and load.
			_pRW.savSerialiseInstance(ref m_pAnimador);
		}
		return 0;
	}
}
