/// <summary>
/// Runs a dog-food item that has a limited number of bites and a rot timer, both read from
/// configuration with their starting values kept. When thrown, the item is hidden and removed from
/// the world lists for a flight time based on the throw distance, then put back. A looping sound
/// plays while it is outside a container. Drugging switches its animation, type, tooltip and grid
/// graphic. When it rots or runs out of bites and is set to return, it refills and goes back to the
/// container or position recorded in PostInit, which needs Attach to have set the item first.
/// </summary>
public class CComporComidaPerro : CCompor
{
	/// <summary>
	/// Dividing the throw distance by this gives the flight time in Run calls: a 90-unit throw
	/// gives 3.
	/// </summary>
	private const float VEL_COMIDA = 30f;

	private const string SEC_NORMAL = "BASE";

	private const string SEC_NARCOTIZADA = "NARCOTIZADA";

	private TInfoComidaPerro m_Info = new TInfoComidaPerro();

	private int m_iTimer;

	private TSonLog m_pSonidoComida;

	private CBicho m_pBichoEnElQueEstaba;

	private bool m_bVolverAlAgotarse;

	private TDescriptorPosicion m_PosicionEnLaQueEstaba = new TDescriptorPosicion();

	private bool m_bNarcotizada;

	private int m_iNumBocadosOriginal;

	private int m_iTiempoPudrirseOriginal;

	private uint m_iHTipComidaNormal;

	private uint m_iHTipComidaNarcotizada;

	public override int Init(CMsb pMsb)
	{
		End();
		int result = 0;
		if (base.Init(pMsb) == 0)
		{
			// A -1 rot timer never counts down in Run, so it never rots.
			m_Info.iNumBocados = pMsb.FindKeyedInt("NUMBOCADOS", -1);
			m_Info.iTiempoPudrirse = pMsb.FindKeyedInt("TIEMPOPUDRIRSE", -1);
			m_bVolverAlAgotarse = pMsb.FindKeyedBool("VUELVE_AL_AGOTARSE", false);
			// VuelveATuSitio refills the counters from these kept values.
			m_iNumBocadosOriginal = m_Info.iNumBocados;
			m_iTiempoPudrirseOriginal = m_Info.iTiempoPudrirse;
		}
		return result;
	}

	public override void PostInit()
	{
		// A food item inside a container records that container. One outside records its position
		// instead and starts the looping sound.
		CBicho bichoContenedorEnElQueEsta = m_pBicho.GetBichoContenedorEnElQueEsta();
		if (bichoContenedorEnElQueEsta != null)
		{
			if (m_bVolverAlAgotarse)
			{
				m_pBichoEnElQueEstaba = bichoContenedorEnElQueEsta;
			}
		}
		else
		{
			if (m_bVolverAlAgotarse)
			{
				m_PosicionEnLaQueEstaba.CopyFrom(m_pBicho.GetpDescPos());
			}
			m_pSonidoComida = PrimSonidos.PlaySonidoLogicoBuclado(Base.STR2FLI('P', 'C', 'H', 'U'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
		}
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
		BorraVars();
	}

	public override void Run()
	{
		// -1 means not in flight. A timer of 3 becomes 2, 1, 0 and then -1, so the item returns to
		// the lists and shows again on the fourth call.
		if (m_iTimer != -1)
		{
			m_iTimer--;
			if (m_iTimer == -1)
			{
				Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 5u, true);
				m_pBicho.SetPintable(true);
			}
		}
		// Counting stops at zero, so once it has rotted, the check below holds on every later call
		// until the counters are refilled.
		if (m_Info.iTiempoPudrirse > 0)
		{
			m_Info.iTiempoPudrirse--;
		}
		if (m_Info.iTiempoPudrirse == 0 || m_Info.iNumBocados == 0)
		{
			// The null check stops the sound only once, even though this branch repeats.
			if (m_pSonidoComida != null)
			{
				PrimSonidos.StopSonidoLogicoBuclado(m_pSonidoComida);
				m_pSonidoComida = null;
			}
			if (m_bVolverAlAgotarse)
			{
				VuelveATuSitio();
			}
		}
	}

	public override void RecibeMensaje(int iMsg, object uParam)
	{
		TMensaje tMensaje;
		tMensaje = ((TMensaje)iMsg);
		switch (tMensaje)
		{
		case TMensaje.MSG_TE_HE_NARCOTIZADO:
			m_bNarcotizada = true;
			m_pBicho.GetAnimador2d().SetSecuencia(SEC_NARCOTIZADA, 0f);
			m_pBicho.SetTipoBicho(TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA, m_Info);
			break;
		case TMensaje.MSG_TE_LANZO:
		{
			TMsgTeLanzo msgTeLanzo = (TMsgTeLanzo)uParam;
			// The flight time is the distance from the thrower to the launch target divided by
			// VEL_COMIDA, truncated to an integer.
			m_iTimer = (int)(GlobalMembers.DistVector(msgTeLanzo.pBichoLanzador.GetPos(), msgTeLanzo.DescPosLanzamiento.Posicion) / VEL_COMIDA);
			// Hidden and out of the lists until Run counts m_iTimer down to -1.
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);
			m_pBicho.SetPintable(false);
			break;
		}
		case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
			if (m_pSonidoComida != null)
			{
				PrimSonidos.StopSonidoLogicoBuclado(m_pSonidoComida);
				m_pSonidoComida = null;
			}
			break;
		case TMensaje.MSG_SALIDA_DE_CONTENEDOR:
			m_pSonidoComida = PrimSonidos.PlaySonidoLogicoBuclado(Base.STR2FLI('P', 'C', 'H', 'U'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
			break;
		case TMensaje.MSG_TE_METO_UN_BOCADO:
			// At zero bites, a returning item goes home and the break skips hiding it. Otherwise
			// it is hidden and removed from the lists.
			m_Info.iNumBocados--;
			if (m_Info.iNumBocados == 0)
			{
				if (m_bVolverAlAgotarse)
				{
					VuelveATuSitio();
					break;
				}
				m_pBicho.SetPintable(false);
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);
			}
			break;
		}
	}

	public override int Attach(CBicho pBicho)
	{
		int result = base.Attach(pBicho);
		if (result == 0)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_COMIDA_PERRO, m_Info);
			m_pBicho.GetFlagsVisibilidad().Set(23);
			m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
			m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_NARCOTIZABLE);
		}
		// The tooltip keys are set whatever Attach returned.
		m_iHTipComidaNormal = Base.STR2FLI('C', 'D', 'P', 'R');
		m_iHTipComidaNarcotizada = Base.STR2FLI('C', 'P', 'N', 'A');
		return result;
	}

	public override void Detach()
	{
		m_pBicho = null;
	}

	public void BorraVars()
	{
		// These values mean no flight, no counters and nowhere to return.
		m_iTimer = -1;
		m_Info.iNumBocados = -1;
		m_Info.iTiempoPudrirse = -1;
		m_bVolverAlAgotarse = false;
		m_pBichoEnElQueEstaba = null;
		m_PosicionEnLaQueEstaba.Posicion = TVector3.Zero;
		m_PosicionEnLaQueEstaba.pSector = null;
		m_iNumBocadosOriginal = -1;
		m_iTiempoPudrirseOriginal = -1;
		m_bNarcotizada = false;
		m_iHTipComidaNormal = 0u;
		m_iHTipComidaNarcotizada = 0u;
	}

	public void LiberaVars()
	{
	}

	public override void GetGfxBichoEnCuadricula(ref string pszGfx)
	{
		if (m_bNarcotizada)
		{
			pszGfx = "CComidaPerroNarcotizada";
		}
		else
		{
			pszGfx = "CComidaPerro";
		}
	}

	public override string GetToolTip()
	{
		string result = null;
		if (m_bNarcotizada)
		{
			result = Globals.g_pGestorStrGlobal.FindString(m_iHTipComidaNarcotizada, false);
		}
		else
		{
			result = Globals.g_pGestorStrGlobal.FindString(m_iHTipComidaNormal, false);
		}
		return result;
	}

	/// <summary>
	/// The same calls both write and read, so the order of fields must stay the same.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Clears all fields before reading so that none keep values from before the load.
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_Info.Serialise(_pRW);
			m_pSonidoComida = _pRW.savPtr(m_pSonidoComida);
			m_pBichoEnElQueEstaba = _pRW.savPtr(m_pBichoEnElQueEstaba);
			m_PosicionEnLaQueEstaba.Serialise(_pRW);
			m_iTimer = _pRW.savType(m_iTimer);
			m_bVolverAlAgotarse = _pRW.savType(m_bVolverAlAgotarse);
			m_bNarcotizada = _pRW.savType(m_bNarcotizada);
			m_iNumBocadosOriginal = _pRW.savType(m_iNumBocadosOriginal);
			m_iTiempoPudrirseOriginal = _pRW.savType(m_iTiempoPudrirseOriginal);
			m_iHTipComidaNormal = _pRW.savType(m_iHTipComidaNormal);
			m_iHTipComidaNarcotizada = _pRW.savType(m_iHTipComidaNarcotizada);
			// After loading, the item's type is set again to match the drugged flag, because the
			// calls in Attach and RecibeMensaje are not replayed.
			if (_pRW.IsReading())
			{
				if (m_bNarcotizada)
				{
					m_pBicho.SetTipoBicho(TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA, m_Info);
				}
				else
				{
					m_pBicho.SetTipoBicho(TipoBicho.TPB_COMIDA_PERRO, m_Info);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Clears the drugged flag, type and sequence and refills from the originals; the container
	/// takes priority over the saved position, and with neither it stays where it is.
	/// </summary>
	private void VuelveATuSitio()
	{
		if (m_bNarcotizada)
		{
			m_pBicho.GetAnimador2d().SetSecuencia(SEC_NORMAL, 0f);
		}
		m_bNarcotizada = false;
		m_pBicho.SetTipoBicho(TipoBicho.TPB_COMIDA_PERRO, m_Info);
		// Refilling lets the rot-or-eaten check in Run stop holding, unless a kept value is zero.
		m_Info.iNumBocados = m_iNumBocadosOriginal;
		m_Info.iTiempoPudrirse = m_iTiempoPudrirseOriginal;
		if (m_pBichoEnElQueEstaba != null)
		{
			m_pBichoEnElQueEstaba.InsertaEnInventario(m_pBicho, false, -1, -1);
		}
		else if (m_PosicionEnLaQueEstaba.pSector != null)
		{
			m_pBicho.SetPos(m_PosicionEnLaQueEstaba.Posicion);
			m_pBicho.SetSector(m_PosicionEnLaQueEstaba.pSector);
		}
	}
}
