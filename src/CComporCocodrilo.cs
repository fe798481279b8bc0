/*
 * Runs a crocodile's behaviour as a state machine held in m_uEstado. Each tick it runs the death
 * handler and, unless dead, scans what the watcher sees. From that scan it picks a victim (a
 * soldier, a patroller, or an ally that is in a sector) or an animal to flee from. The PonEstado_
 * methods switch state and issue movement or animation orders, and the Run_ methods poll the
 * movement and animation managers to move on. Init must create the four managers before Attach
 * links the watcher and death handler to the movement manager, and PostCarga relinks them after
 * loading.
 */
using UnityEngine;

public class CComporCocodrilo : CCompor
{
	public CComporCocodrilo()
	{
		// BorraVars leaves the state at 1 (following route) and the wait counter at -1 until Init
		// sets the starting state.
		this.BorraVars();
	}

	public override void End()
	{
		// Teardown happens only while the component reports itself initialised, so a second End
		// does nothing. base.End runs before the managers are dropped and the fields reset.
		if (this.IsOk())
		{
			base.End();
			this.LiberaVars();
			this.BorraVars();
			this.m_GVI.End();
		}
	}

	public override void Run()
	{
		// Flag 39 is cleared every tick and set again only by Run_Atacando while the attack
		// movement is running, so it stays set only for ticks spent closing in on a victim.
		this.m_pBicho.GetFlagsVisibilidad().Clear(39);
		// The death handler runs even after death, but nothing below it does once the state is 8
		// or health reports dead.
		this.m_pMuerte.Run();
		if (this.m_uEstado == 8U || this.m_pMuerte.GetSalud() == CMuerte.TEstadoSalud.STS_MUERTO)
		{
			return;
		}
		// Events are read and the managers are run before the state dispatch. A state change made
		// in Run_Eventos, such as starting to flee, is therefore polled by the matching Run_
		// method in the same tick.
		this.Run_Eventos();
		this.m_GVI.RunVictimasAIgnorar();
		this.m_pGMov.Run();
		this.m_pGAnim.Run();
		this.m_pVigilador.Run(1);
		switch (this.m_uEstado)
		{
		case 0U:
			this.Run_Inicio();
			break;
		case 1U:
			this.Run_SiguiendoRuta();
			break;
		case 2U:
			this.Run_Acechando();
			break;
		case 3U:
			this.Run_Atacando();
			break;
		case 4U:
			this.Run_Zampando();
			break;
		case 5U:
			this.Run_Huyendo();
			break;
		case 6U:
			this.Run_Esperando();
			break;
		case 7U:
			this.Run_PerdiendoAlmuerzo();
			break;
		case 8U:
			break;
		case 9U:
			this.Run_YendoUltimoPunto();
			break;
		// Any state value outside 0 to 9 is treated as death.
		default:
			this.PonEstado_Muerto();
			break;
		}
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		// Only impact messages are handled. The impact is passed to the death handler, and the
		// shot's origin becomes the point the crocodile heads for.
		if ((TMensaje)iMensaje != TMensaje.MSG_ERES_IMPACTADO)
		{
			return;
		}
		TMsgImpacto tmsgImpacto = (TMsgImpacto)objParam;
		if (tmsgImpacto != null)
		{
			this.m_pMuerte.RecibeImpacto(tmsgImpacto);
			this.m_UltimoPuntoVictima.CopyFrom(tmsgImpacto.DescPosOrigen);
			this.PonEstado_YendoUltimoPunto();
		}
	}

	public override int Init(CMsb pMsb)
	{
		// Each manager is created and initialised only while every earlier step returned 0. The
		// state fields below are reset whatever the result.
		this.End();
		this.BorraVars();
		int result = base.Init(pMsb);
		if (result == 0)
		{
			this.m_pGMov = new CGestorMovimiento();
			CMsb msb = pMsb.FindKey("GESTOR_MOVIMIENTO");
			result = ((this.m_pGMov == null) ? 1 : this.m_pGMov.Init(msb));
		}
		if (result == 0)
		{
			this.m_pGAnim = new CGestorAnimPeaton();
			result = ((this.m_pGAnim == null) ? 1 : this.m_pGAnim.Init());
		}
		if (result == 0)
		{
			this.m_pVigilador = new CVigilador();
			CMsb msbVigilador = pMsb.FindKey("VIGILADOR");
			result = ((this.m_pVigilador == null) ? 1 : this.m_pVigilador.Init(msbVigilador));
		}
		if (result == 0)
		{
			this.m_pMuerte = new CMuerte();
			result = ((this.m_pMuerte == null) ? 1 : this.m_pMuerte.Init(pMsb, false));
		}
		// Init uses state 0, not the 1 that BorraVars leaves. With 1, PonEstado_SiguiendoRuta
		// would do nothing. With 0, the first Run goes through Run_Inicio, which stops movement
		// and starts the route.
		this.m_uEstado = 0U;
		this.m_iTiempoEsperando = 0;
		this.m_Victima.Clear();
		this.m_pAgresor = null;
		this.m_GVI.Init();
		return result;
	}

	public override int Attach(CBicho pBicho)
	{
		// Each later step runs only if the earlier ones returned 0. The patrol uses amphibious
		// movement, and the watcher and death handler are linked to the same movement manager so
		// they can drive it.
		int result = base.Attach(pBicho);
		if (result == 0)
		{
			result = this.m_pGMov.Attach(pBicho);
			if (result == 0)
			{
				this.m_pGMov.SetFlagsYMovilidadPatrullaje(0U, TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);
			}
		}
		if (result == 0)
		{
			result = this.m_pGAnim.Attach(pBicho);
		}
		if (result == 0)
		{
			result = this.m_pVigilador.Attach(pBicho);
			this.m_pVigilador.LigaGestorMovimiento(this.m_pGMov);
		}
		if (result == 0)
		{
			this.m_pMuerte.Attach(pBicho);
			this.m_pMuerte.LigaGestorMovimiento(this.m_pGMov);
		}
		// These flags, view categories and creature type are applied even if an earlier attach
		// step failed. The numbers are bit indices and masks defined elsewhere.
		this.m_pBicho.GetFlagsCursor().Set(2U);
		CBitArray flagsAQuienVeo = this.m_pBicho.GetVista().GetFlagsAQuienVeo();
		flagsAQuienVeo.Set(1);
		flagsAQuienVeo.Set(14);
		flagsAQuienVeo.Set(0);
		flagsAQuienVeo.Set(3);
		flagsAQuienVeo.Set(4);
		flagsAQuienVeo.Set(8);
		flagsAQuienVeo.Set(9);
		flagsAQuienVeo.Set(28);
		this.m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);
		this.m_pBicho.SetTipoBicho(TipoBicho.TPB_COCODRILO, null);
		this.m_pBicho.GetFlags().Set(268435456U);
		this.m_pBicho.GetFlags2().Set(8U);
		return result;
	}

	public override void Detach()
	{
		// Links to the movement manager are removed before each part is detached, and the base
		// detach runs last.
		if (this.m_pBicho != null)
		{
			this.m_pMuerte.DesligaGestorMovimiento();
			this.m_pMuerte.Detach();
			this.m_pVigilador.DesligaGestorMovimiento();
			this.m_pVigilador.Detach();
			this.m_pGMov.Detach();
			this.m_pGAnim.Detach();
			base.Detach();
		}
	}

	public override void PostCarga()
	{
		// Serialise restores the managers as instances, so the links that Attach makes between
		// them are made again here.
		this.m_pVigilador.LigaGestorMovimiento(this.m_pGMov);
		this.m_pMuerte.LigaGestorMovimiento(this.m_pGMov);
	}

	public void LiberaVars()
	{
		// Only drops the four managers. BorraVars does the same and also resets the state, the
		// victim and the positions.
		this.m_pGMov = null;
		this.m_pGAnim = null;
		this.m_pVigilador = null;
		this.m_pMuerte = null;
	}

	public void BorraVars()
	{
		this.m_pGMov = null;
		this.m_pGAnim = null;
		this.m_pVigilador = null;
		this.m_pMuerte = null;
		this.m_uEstado = 1U;
		this.m_iTiempoEsperando = -1;
		this.m_Victima.Clear();
		this.m_pAgresor = null;
		this.m_DescPosVictima.DP_NULL();
		this.m_DescPosAgresor.DP_NULL();
		this.m_UltimoPuntoVictima.DP_NULL();
	}

	public void MiSav(ISavRW _pRW)
	{
		// The four managers are written and read in this fixed order, so both directions must keep
		// it.
		_pRW.savSerialiseInstance<CGestorMovimiento>(ref this.m_pGMov);
		_pRW.savSerialiseInstance<CGestorAnimPeaton>(ref this.m_pGAnim);
		_pRW.savSerialiseInstance<CVigilador>(ref this.m_pVigilador);
		_pRW.savSerialiseInstance<CMuerte>(ref this.m_pMuerte);
	}

	public override int Serialise(ISavRW _pRW)
	{
		// On reading, fields are reset first so that anything not in the save starts from known
		// values.
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			// The order of these calls is the save layout. m_PosIntuida is saved here but
			// BorraVars does not reset it.
			this.m_uEstado = _pRW.savType(this.m_uEstado);
			this.m_iTiempoEsperando = _pRW.savType(this.m_iTiempoEsperando);
			this.m_Victima.Serialise(_pRW);
			this.m_pAgresor = _pRW.savPtr(this.m_pAgresor);
			this.m_DescPosVictima.Serialise(_pRW);
			this.m_DescPosAgresor.Serialise(_pRW);
			this.m_UltimoPuntoVictima.Serialise(_pRW);
			this.m_PosIntuida.Serialise(_pRW);
			this.m_GVI.Serialise(_pRW);
			this.MiSav(_pRW);
		}
		return 0;
	}

	private void Run_Eventos()
	{
		// Builds the tick's view of the scene from the watcher's list of creatures that can be
		// seen. Creatures on the ignore list are skipped. The first eligible soldier, patroller or
		// ally in a sector becomes the victim when none is held, and an already held victim only
		// counts as seen if it appears again. The last animal in the list becomes the aggressor
		// candidate.
		CDynamicSet<TBichoViendose> conjuntoBichosViendose = this.m_pVigilador.GetConjuntoBichosViendose();
		bool victimaVista = false;
		CBicho cbicho = null;
		TDescriptorPosicion tdescriptorPosicion = new TDescriptorPosicion();
		for (int i = 0; i < conjuntoBichosViendose.Cuenta(); i++)
		{
			CBicho bicho = conjuntoBichosViendose.GetpElem(i).pBicho;
			if (!this.m_GVI.BichoEsVictimaAIgnorar(bicho))
			{
				if (bicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO || bicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)
				{
					if (this.m_Victima.GetBicho() == null)
					{
						this.m_Victima.Asigna(bicho);
						this.m_DescPosVictima = conjuntoBichosViendose.GetpElem(i).DescPos;
						// victimaVista means the current victim is still in view this tick. When it goes
						// unseen, the victim is cleared.
						victimaVista = true;
					}
					else if (this.m_Victima.GetBichoAunqueSeaDummy() == bicho)
					{
						victimaVista = true;
					}
				}
				else if (IdAliado.GetIdAliadoPorBicho(bicho) != 0 && bicho.GetSector() != null)
				{
					if (this.m_Victima.GetBicho() == null)
					{
						this.m_Victima.Asigna(bicho);
						this.m_DescPosVictima = conjuntoBichosViendose.GetpElem(i).DescPos;
						victimaVista = true;
					}
					else if (this.m_Victima.GetBichoAunqueSeaDummy() == bicho)
					{
						victimaVista = true;
					}
				}
				else if (bicho.GetTipoBicho() == TipoBicho.TPB_ANIMAL)
				{
					cbicho = bicho;
					tdescriptorPosicion = conjuntoBichosViendose.GetpElem(i).DescPos;
				}
			}
		}
		// A victim that was not seen this tick is dropped, so stalking and attacking depend on
		// continuous sight.
		if (!victimaVista)
		{
			this.m_Victima.Clear();
		}
		// While eating (state 4) nothing seen interrupts. Otherwise an animal always wins, and
		// fleeing is started even if a victim is also in view.
		if (this.m_uEstado != 4U)
		{
			if (cbicho != null)
			{
				this.m_pAgresor = cbicho;
				this.m_DescPosAgresor.CopyFrom(tdescriptorPosicion);
				this.PonEstado_Huyendo();
			}
			else if (this.m_Victima.Asignado() && this.m_uEstado == 1U)
			{
				this.GestionaVictimaLocalizada();
			}
			else if (!victimaVista)
			{
				// Losing sight while stalking or attacking sends it to the last point where the
				// victim was seen. Waiting, fleeing and eating states fall back to the route, and
				// states 1 and 9 are left alone.
				if (this.m_uEstado == 2U || this.m_uEstado == 3U)
				{
					this.PonEstado_YendoUltimoPunto();
				}
				else if (this.m_uEstado != 1U && this.m_uEstado != 9U)
				{
					this.PonEstado_SiguiendoRuta();
				}
			}
		}
		// The last seen point is updated after the decisions above. A switch to YendoUltimoPunto
		// made this tick therefore uses the position from an earlier tick.
		if (victimaVista)
		{
			this.m_UltimoPuntoVictima.CopyFrom(this.m_Victima.GetDescPosBicho());
		}
	}

	/// <summary>
	/// The movement manager follows the route on its own once PonEstado_SiguiendoRuta starts it,
	/// and leaving the route is decided in Run_Eventos.
	/// </summary>
	private void Run_SiguiendoRuta()
	{
	}

	/// <summary>
	/// Arrival leads to eating and a failed move returns to the route. While moving, it switches to
	/// attacking once the squared distance to m_DescPosVictima is under 10000, which is 100 units.
	/// That position is only stored when the victim is first acquired.
	/// </summary>
	private void Run_Acechando()
	{
		CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
		if (estado != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			if (estado != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
			{
				if (estado != CGestorMovimiento.TEstadoEjec.STE_FALLADO)
				{
					return;
				}
			}
			else
			{
				this.PonEstado_Zampando();
				return;
			}
			this.PonEstado_SiguiendoRuta();
			return;
		}
		if (GlobalMembers.Dist2Vector(this.m_pBicho.GetPos(), this.m_DescPosVictima.Posicion) < 10000f)
		{
			this.PonEstado_Atacando();
		}
	}

	/// <summary>
	/// While the approach runs, each tick sets visibility flag 39 and sends message 247 to the
	/// victim. On arrival it must face the victim within 5 before eating. If not, it turns quickly
	/// and checks again on a later tick, and a failed move returns to the route.
	/// </summary>
	private void Run_Atacando()
	{
		CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
		if (estado == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			this.m_pBicho.GetFlagsVisibilidad().Set(39);
			this.m_Victima.GetBichoAunqueSeaDummy().RecibeMensaje(247, this.m_pBicho);
			return;
		}
		if (estado != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			if (estado != CGestorMovimiento.TEstadoEjec.STE_FALLADO)
			{
				return;
			}
		}
		else
		{
			if (Misc.CompruebaEstaEncaradoABicho(this.m_pBicho, this.m_Victima.GetBichoAunqueSeaDummy(), 5f))
			{
				this.PonEstado_Zampando();
				return;
			}
			this.m_pGMov.GiraHaciaPos(this.m_Victima.GetDescPos(), TipoGiro.TIPO_GIRO_RAPIDO);
			return;
		}
		this.PonEstado_SiguiendoRuta();
	}

	private void Run_Zampando()
	{
		// Eating lasts as long as the animation sequence runs. The sequence is then removed and
		// the route resumed.
		if (this.m_pGAnim.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			this.m_pGAnim.QuitaSecuencia();
			this.PonEstado_SiguiendoRuta();
		}
	}

	private void Run_Esperando()
	{
		// Counts down from the 20 set by PonEstado_Esperando. The route resumes when the counter
		// goes below 0, on the 21st call.
		this.m_iTiempoEsperando--;
		if (this.m_iTiempoEsperando < 0)
		{
			this.PonEstado_SiguiendoRuta();
		}
	}

	private void Run_Huyendo()
	{
		CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
		// Fleeing ends in a wait whether the escape point was reached or the move failed.
		if (estado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
		{
			this.PonEstado_Esperando();
		}
	}

	private void Run_Inicio()
	{
		this.PonEstado_SiguiendoRuta();
	}

	private void Run_PerdiendoAlmuerzo()
	{
		if (this.m_pGAnim.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			this.PonEstado_SiguiendoRuta();
		}
	}

	private void Run_YendoUltimoPunto()
	{
		// Once movement toward the last point stops running, for any reason, the route resumes.
		if (this.m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			this.PonEstado_SiguiendoRuta();
		}
	}

	private void PonEstado_SiguiendoRuta()
	{
		// Does nothing if the crocodile is already on the route, so repeated calls from
		// Run_Eventos do not restart it.
		if (this.m_uEstado != 1U)
		{
			this.m_pGMov.Para();
			this.m_pGMov.SigueRuta();
			this.m_pVigilador.SetCabezaLibre();
			this.m_uEstado = 1U;
			this.m_iTiempoEsperando = -1;
			this.m_Victima.Clear();
			this.m_pAgresor = null;
		}
	}

	private void PonEstado_Acechando()
	{
		bool volverARuta = true;
		// The state is set to 2 before the path is requested. If the chase is abandoned,
		// PonEstado_SiguiendoRuta then sees a state other than 1 and really resets. Underwater it
		// dives, using movement flag 8192.
		if (this.m_Victima.Asignado())
		{
			this.m_pGMov.Para();
			TTipoMovilidad tipoMov = (this.m_pBicho.GetSector().EsTerrenoSubmarino() ? TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);
			uint flagsMovilidad = (uint)((!this.m_pBicho.GetSector().EsTerrenoSubmarino()) ? 0 : 8192);
			this.m_uEstado = 2U;
			this.m_iTiempoEsperando = -1;
			this.m_pAgresor = null;
			// A return of 1 from VeABicho, or a route that is both over 600 long and over 4 times
			// the straight distance, abandons the victim. For example, a straight distance of 200
			// with a route of 900 gives up (900 > 800), while a route of 700 keeps stalking.
			// Abandoned victims go on the ignore list only on non-underwater terrain.
			if (this.m_pGMov.VeABicho(this.m_Victima.GetBichoAunqueSeaDummy(), 6f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, tipoMov, flagsMovilidad, TTipoUso.USO_APROXIMAR) == 1)
			{
				if (!this.m_pBicho.GetSector().EsTerrenoSubmarino())
				{
					this.m_GVI.InsertaVictimaAIgnorar(this.m_Victima.GetBichoAunqueSeaDummy());
				}
			}
			else if (this.m_pGMov.GetLongitudRutaActual() > 600f && this.m_pGMov.GetLongitudRutaActual() > 4f * GlobalMembers.DistVector(this.m_pBicho.GetPos(), this.m_Victima.GetBichoAunqueSeaDummy().GetPos()))
			{
				if (!this.m_pBicho.GetSector().EsTerrenoSubmarino())
				{
					this.m_GVI.InsertaVictimaAIgnorar(this.m_Victima.GetBichoAunqueSeaDummy());
				}
			}
			else
			{
				volverARuta = false;
			}
		}
		if (volverARuta)
		{
			this.PonEstado_SiguiendoRuta();
		}
	}

	private void PonEstado_Atacando()
	{
		// Same abandon rules as PonEstado_Acechando, but VeABicho gets true as its third argument,
		// and the state is set to 3 before the request.
		bool volverARuta = true;
		if (this.m_Victima.Asignado())
		{
			this.m_uEstado = 3U;
			this.m_iTiempoEsperando = -1;
			this.m_pAgresor = null;
			this.m_pGMov.Para();
			TTipoMovilidad tipoMov = (this.m_pBicho.GetSector().EsTerrenoSubmarino() ? TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);
			uint flagsMovilidad = (uint)((!this.m_pBicho.GetSector().EsTerrenoSubmarino()) ? 0 : 8192);
			if (this.m_pGMov.VeABicho(this.m_Victima.GetBichoAunqueSeaDummy(), 6f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, tipoMov, flagsMovilidad, TTipoUso.USO_APROXIMAR) == 1)
			{
				if (!this.m_pBicho.GetSector().EsTerrenoSubmarino())
				{
					this.m_GVI.InsertaVictimaAIgnorar(this.m_Victima.GetBichoAunqueSeaDummy());
				}
			}
			else if (this.m_pGMov.GetLongitudRutaActual() > 600f && this.m_pGMov.GetLongitudRutaActual() > 4f * GlobalMembers.DistVector(this.m_pBicho.GetPos(), this.m_Victima.GetBichoAunqueSeaDummy().GetPos()))
			{
				if (!this.m_pBicho.GetSector().EsTerrenoSubmarino())
				{
					this.m_GVI.InsertaVictimaAIgnorar(this.m_Victima.GetBichoAunqueSeaDummy());
				}
			}
			else
			{
				volverARuta = false;
			}
		}
		if (volverARuta)
		{
			this.PonEstado_SiguiendoRuta();
		}
	}

	private void PonEstado_Zampando()
	{
		if (this.m_Victima.Asignado())
		{
			// Sends the victim message 5 with a crocodile-bite impact whose origin is the
			// crocodile's own position. It then plays one of three animation sequences, for
			// swimming, diving or any other physical state.
			CImpacto cimpacto = new CImpacto();
			cimpacto.Set(CImpacto.TTipoImpacto.MORDISCO_COCODRILO);
			TMsgImpacto objParam = new TMsgImpacto();
			objParam.pBicho = this.m_pBicho;
			objParam.DescPosOrigen.CopyFrom(this.m_pBicho.GetpDescPos());
			objParam.pImpacto = cimpacto;
			this.m_Victima.GetBichoAunqueSeaDummy().RecibeMensaje(5, objParam);
			switch (this.m_pBicho.GetEstadoFisico())
			{
			case CBicho.TEstadoFisico.FST_NADANDO:
				this.m_pGAnim.PonSecuencia(720U);
				break;
			case CBicho.TEstadoFisico.FST_BUCEANDO:
				this.m_pGAnim.PonSecuencia(721U);
				break;
			default:
				this.m_pGAnim.PonSecuencia(719U);
				break;
			}
			this.m_uEstado = 4U;
			this.m_iTiempoEsperando = -1;
			this.m_pAgresor = null;
			return;
		}
		this.PonEstado_SiguiendoRuta();
	}

	private void PonEstado_Huyendo()
	{
		TDescriptorPosicion destinoHuida = new TDescriptorPosicion();
		TAngulo rumbo = default(TAngulo);
		TVector3 alejamiento = default(TVector3);
		// The escape heading points from the aggressor to the crocodile. Each try adds an offset
		// of 10 × step × sign, with the sign flipping, so the tested headings run h, h+10, h-10,
		// h+20, h-20 and so on, reaching h+90 on the 18th try. Each test point lies 250 units
		// ahead.
		GlobalMembers.SubVector(ref alejamiento, this.m_pBicho.GetPos(), this.m_DescPosAgresor.Posicion);
		rumbo.SetFromVector(alejamiento.x, alejamiento.y);
		int intentos = 0;
		int paso = 0;
		int signo = -1;
		bool lineaLibre = false;
		while (!lineaLibre && intentos < 18L)
		{
			TVector3 desplazamiento = default(TVector3);
			TAngulo desvio = default(TAngulo);
			desvio.SetGrados(10f * (paso * signo));
			signo *= -1;
			paso++;
			rumbo.SetSuma(rumbo, desvio);
			float seno;
			float coseno;
			rumbo.SinCos(out seno, out coseno);
			desplazamiento.x = coseno;
			desplazamiento.y = seno;
			desplazamiento.z = 0f;
			GlobalMembers.ScaleVector(ref desplazamiento, desplazamiento, 250f);
			GlobalMembers.AddVector(ref destinoHuida.Posicion, this.m_pBicho.GetPos(), desplazamiento);
			TSector tsector = null;
			TTipoMovilidad movilidad = (this.m_pBicho.GetSector().EsTerrenoSubmarino() ? TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);
			// The trace also returns the sector at the end point, which becomes the escape point's
			// sector.
			lineaLibre = this.m_pBicho.GetSector().GetMapa().TraceLineMoveConMovilidadYEsquivables(this.m_pBicho.GetPos(), destinoHuida.Posicion, this.m_pBicho.GetSector(), movilidad, ref tsector);
			destinoHuida.pSector = tsector;
			intentos++;
		}
		// If none of the 18 lines is clear, the state and movement are left unchanged. Run_Eventos
		// will try again on the next tick if the animal is still seen.
		if (lineaLibre)
		{
			this.m_pGMov.Para();
			TTipoMovilidad tipoMov = (this.m_pBicho.GetSector().EsTerrenoSubmarino() ? TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);
			uint flagsMovilidad = (uint)((!this.m_pBicho.GetSector().EsTerrenoSubmarino()) ? 0 : 8192);
			this.m_pGMov.VeAPunto(destinoHuida, 6f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, tipoMov, flagsMovilidad);
			this.m_uEstado = 5U;
			this.m_iTiempoEsperando = -1;
			this.m_Victima.Clear();
		}
	}

	private void PonEstado_Esperando()
	{
		this.m_iTiempoEsperando = 20;
		this.m_uEstado = 6U;
		this.m_Victima.Clear();
	}

	private void PonEstado_PerdiendoAlmuerzo()
	{
		this.m_pVigilador.SetCabezaLibre();
		this.m_uEstado = 7U;
		this.m_iTiempoEsperando = -1;
		this.m_Victima.Clear();
		this.m_pAgresor = null;
	}

	/// <summary>
	/// Reached only from the default case of Run. From then on Run only runs the death handler.
	/// </summary>
	private void PonEstado_Muerto()
	{
		this.m_uEstado = 8U;
		this.m_iTiempoEsperando = 20;
		this.m_Victima.Clear();
		this.m_pAgresor = null;
	}

	private void PonEstado_YendoUltimoPunto()
	{
		this.m_pVigilador.SetCabezaLibre();
		TTipoMovilidad tipoMov = (this.m_pBicho.GetSector().EsTerrenoSubmarino() ? TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);
		uint flagsMovilidad = (uint)((!this.m_pBicho.GetSector().EsTerrenoSubmarino()) ? 0 : 8192);
		this.m_pGMov.Para();
		// With no sector known for the last point, no destination is ordered. The route resumes as
		// soon as the movement manager stops reporting that it is executing.
		if (this.m_UltimoPuntoVictima.pSector != null)
		{
			this.m_pGMov.VeAPunto(this.m_UltimoPuntoVictima, 6f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, tipoMov, flagsMovilidad);
		}
		this.m_uEstado = 9U;
	}

	private void GestionaVictimaLocalizada()
	{
		if (this.m_Victima.Asignado())
		{
			// Turns the head toward the victim.
			this.m_pVigilador.AproxVistaAPuntoSiEstaEnMiEscenario(this.m_Victima.GetDescPos(), 73U);
			// The crocodile attacks directly when both it and the victim are on water terrain, or
			// when the squared distance is under 1600, which is 40 units. Otherwise it stalks
			// first.
			if ((this.m_DescPosVictima.pSector.EsTerrenoAcuatico() && this.m_pBicho.GetSector().EsTerrenoAcuatico()) || GlobalMembers.Dist2Vector(this.m_pBicho.GetPos(), this.m_DescPosVictima.Posicion) < 1600f)
			{
				this.PonEstado_Atacando();
				return;
			}
			this.PonEstado_Acechando();
			return;
		}
		else
		{
			this.PonEstado_Huyendo();
		}
	}

	private const uint CROCO_INICIO = 0U;

	private const uint CROCO_SIGUIENDO_RUTA = 1U;

	private const uint CROCO_ACECHANDO = 2U;

	private const uint CROCO_ATACANDO = 3U;

	private const uint CROCO_ZAMPANDO = 4U;

	private const uint CROCO_HUYENDO = 5U;

	private const uint CROCO_ESPERANDO = 6U;

	private const uint CROCO_PERDIENDO_ALMUERZO = 7U;

	private const uint CROCO_MUERTO = 8U;

	private const uint CROCO_YENDO_ULTIMO_PUNTO = 9U;

	private const float VEL_CORRER_CUCUDRULU = 6f;

	private const float VEL_ANDAR_CUCUDRULU = 6f;

	private const float DIST_HUIDA = 250f;

	private const uint NUMINTENTOS = 18U;

	private const float GRADOSGIRO = 10f;

	private const int NUMTICKSESPERA = 20;

	private const float ANGULO_MARGEN = 5f;

	private const float MIN_LONGITUD_PERMITIDA = 600f;

	private const uint MULTIPLICADOR_DIST = 4U;

	private CGestorMovimiento m_pGMov;

	private CGestorAnimPeaton m_pGAnim;

	private CVigilador m_pVigilador;

	private CMuerte m_pMuerte;

	/// <summary>
	/// Holds one of the CROCO_ values 0 to 9. Run sends any other value to the dead state.
	/// </summary>
	private uint m_uEstado;

	/// <summary>
	/// Ticks left in the waiting state. It is -1 when no wait is running, and PonEstado_Muerto also
	/// sets it to 20.
	/// </summary>
	private int m_iTiempoEsperando;

	private CTargetVisto m_Victima = new CTargetVisto();

	private CBicho m_pAgresor;

	/// <summary>
	/// Where the victim was when first acquired. It is not refreshed while the same victim stays in
	/// view.
	/// </summary>
	private TDescriptorPosicion m_DescPosVictima = new TDescriptorPosicion();

	private TDescriptorPosicion m_DescPosAgresor = new TDescriptorPosicion();

	/// <summary>
	/// Updated every tick the victim is seen, and also set from the origin of an impact.
	/// </summary>
	private TDescriptorPosicion m_UltimoPuntoVictima = new TDescriptorPosicion();

	private TPosTargetIntuida m_PosIntuida = new TPosTargetIntuida();

	/// <summary>
	/// Victims the crocodile gave up reaching. Run_Eventos skips them, and Run calls
	/// RunVictimasAIgnorar on the list each tick.
	/// </summary>
	private CGestorVictimasIgnorables m_GVI = new CGestorVictimasIgnorables();
}
