/*
 * Runs the periodic upkeep and the mode switches of a soldier AI component that drives one
 * creature, m_pBicho. RunTesteosVarios is the per-tick routine: it rebuilds the info block, counts
 * down several timers and fires their expiry actions, syncs creature flags with the weapon and
 * with the component's own m_uFlags, and now and then has the creature drink or smoke while it
 * holds a quiet posture. The non-independent PonEnModo_* methods start with AlSalirDelModo, while
 * most PonEnModo_Independiente overloads call IniciaModoIndependiente and then pass the requested
 * state to one PonEnEstado_In_* entry. The Notifica_* methods tell a target it is being shot at,
 * aimed at or targeted, and record or clear that creature in a matching field. SetNervioso and
 * SetEnCalma keep the nervousness value, the calm countdown, the senses and a creature flag in
 * step, and the tick reads that countdown.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CAlemanScript : CCompor
{
	private void RunTesteosVarios()
	{
		// The info block is rebuilt first, so it reflects the currently selected weapon before any
		// timer action below runs.
		ActualizaInfoEspecial();
		// For the int timers, -1 means inactive: an active timer is decremented each tick and acts
		// when it reaches 0. A value of 3 fires on the third tick, and one tick later it drops to
		// -1 and stops.
		if (this.m_iIdZonaPeligrosa != -1)
		{
			this.m_iTimerZonaPeligrosa--;
			if (this.m_iTimerZonaPeligrosa == 0)
			{
				this.Pri_EliminaZonaPeligrosa();
			}
		}
		if (this.m_iTimerAtentoAApostados != -1)
		{
			this.m_iTimerAtentoAApostados--;
		}
		// This check sits outside the -1 guard, but it only fires on the tick the timer goes from
		// 1 to 0. A timer already at 0 is decremented to -1 first and does not fire again.
		if (this.m_iTimerAtentoAApostados == 0)
		{
			this.FinalizaAtentoAApostados();
		}
		if (this.m_iTimerYendoAgachado != -1)
		{
			this.m_iTimerYendoAgachado--;
			// The stand-up only happens if the global state is still invasion when the timer
			// expires. Otherwise the expiry is dropped.
			if (this.m_iTimerYendoAgachado == 0 && this.m_EstadoGl == TEstadoGlobal.STG_INVASION)
			{
				this.PonEnSubEstado_Iv_Invadiendo_Levantandose();
			}
		}
		// The immunity count stops at zero instead of being decremented past it.
		if (this.m_TicksInmune != 0)
		{
			this.m_TicksInmune--;
		}
		// This is a one-shot resync after the weapon was stowed or drawn. Creature bit 262144 is
		// cleared when armed with ammo for m_uIdArmaNormal, and set otherwise unless m_uFlags
		// holds bit 134217728. The request flag is then reset, so this runs once per change.
		if (this.m_bArmaMetidaOSacadaInventario)
		{
			if (this.m_pDisparador.EstaArmado() && this.m_pDisparador.CheckArmaConBalas(this.m_uIdArmaNormal))
			{
                CFlags bichoFlags = this.m_pBicho.GetFlags();
				bichoFlags.Clear(262144u);
			}
			else if ((this.m_uFlags & 134217728u) == 0)
			{
                CFlags bichoFlags = this.m_pBicho.GetFlags();
                bichoFlags.Set(262144u);
			}
			this.m_bArmaMetidaOSacadaInventario = false;
		}
		// The calm countdown runs only outside the nervous state reported by EnEstadoNervioso, and
		// uint.MaxValue holds it frozen. Starting from 2, it goes 2 to 1 to 0, and SetEnCalma runs
		// on the second tick.
		if (this.m_TicksParaRecuperarLaCalma != 0 && !this.EnEstadoNervioso() && this.m_TicksParaRecuperarLaCalma != uint.MaxValue)
		{
			this.m_TicksParaRecuperarLaCalma--;
			if (this.m_TicksParaRecuperarLaCalma == 0)
			{
				this.SetEnCalma();
			}
		}
        {
            CFlags bichoFlags = this.m_pBicho.GetFlags();
            // Creature bit 134217728 is dropped as soon as none of the bits in mask 4294400 are
            // set in m_uFlags.
            if (bichoFlags.IsSet(134217728u) && (this.m_uFlags & 4294400u) == 0)
            {
                this.m_pBicho.GetFlags().Clear(134217728u);
            }
        }
        // The lamp is switched off before DestruirFoco, and the reference is nulled so later ticks
        // do not touch it again.
        if (this.m_pLinterna != null && (this.m_uFlags & 524288u) != 0)
		{
			this.m_pLinterna.SetIluminando(false);
			Globals.g_pMundo.DestruirFoco(this.m_pLinterna);
			this.m_pLinterna = null;
		}
        CBicho.TEstadoFisico estadoFisico = this.m_pBicho.GetEstadoFisico();
        // The idle-item countdown advances only in these physical states. In any other state it
        // freezes at its current value.
        if (estadoFisico == CBicho.TEstadoFisico.FST_NINGUNO || estadoFisico == CBicho.TEstadoFisico.FST_ANDANDO || estadoFisico == CBicho.TEstadoFisico.FST_AGACHADO || estadoFisico == CBicho.TEstadoFisico.FST_ENCORVADO || estadoFisico == CBicho.TEstadoFisico.FST_PEGADO_PARED || estadoFisico == CBicho.TEstadoFisico.FST_ARRODILLADO || estadoFisico == CBicho.TEstadoFisico.FST_TUMBADO || estadoFisico == CBicho.TEstadoFisico.FST_VENTANA_ABAJO || estadoFisico == CBicho.TEstadoFisico.FST_VENTANA_LATERAL || estadoFisico == CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO || estadoFisico == CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL || estadoFisico == CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA || estadoFisico == CBicho.TEstadoFisico.FST_PARAPETADO_ALTO)
        {
			if (this.m_uTimerPendiente != 0)
			{
				this.m_uTimerPendiente -= 1u;
			}
			if (this.m_uTimerPendiente == 0)
			{
				// The countdown is reloaded from m_pRandom with the MAX and MIN constants, so the
				// next drink or smoke check comes after a random interval.
				this.m_uTimerPendiente = this.m_pRandom.GetRandUnsigned(MAX_TICKS_COMPROBACION_PENDIENTES, MIN_TICKS_COMPROBACION_PENDIENTES);
				// Bit 16777216 asks for one drink and is cleared first; 4278190079u is its
				// complement, so the request is consumed even if no bottle is found. A narcotized
				// bottle in the creature's container is preferred over a plain one. Without the
				// request, the creature smokes if the container holds tobacco.
				if ((this.m_uFlags & 16777216u) != 0)
				{
					this.m_uFlags &= 4278190079u;
					CBicho botella = this.m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA, null);
					if (botella != null)
					{
						this.m_pBicho.RecibeMensaje(TMensaje.MSG_TOMA_UN_TRAGUITO, botella);
					}
					else
					{
						botella = this.m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_BOTELLA, null);
						if (botella != null)
						{
							this.m_pBicho.RecibeMensaje(TMensaje.MSG_TOMA_UN_TRAGUITO, botella);
						}
					}
				}
				else
				{
					CBicho bichoDeTipo = this.m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_TABACO, null);
					if (bichoDeTipo != null)
					{
						this.m_pBicho.RecibeMensaje(TMensaje.MSG_FUMATE_UN_PITILLO, bichoDeTipo);
					}
				}
			}
        }
		// Bit 67108864 is cleared (4227858431u is its complement) and bit 4194304 is set before
		// PonEnModo_Atontado is called. Clearing it first means the next tick does not start the
		// mode again.
		if ((this.m_uFlags & 67108864u) != 0)
		{
			this.m_uFlags &= 4227858431u;
			this.m_uFlags |= 4194304u;
			this.PonEnModo_Atontado(1u);
		}
	}

	/// <summary>
	/// Clears the info block, then fills the weapon id from the shooter component. A sniper holding
	/// ammo for the sniper rifle gets the fixed id 8 instead. Flag bit 1 is set when
	/// TestPuedeSalirDelSitioInfoEsp passes.
	/// </summary>
	private void ActualizaInfoEspecial()
	{
		this.m_InfoAlescript.Clear();
		this.m_InfoAlescript.uIdArma = (uint)this.m_pDisparador.GetTipoArmaSeleccionada();
		if (this.m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR && this.m_pDisparador.CheckArmaConBalas(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO))
		{
			this.m_InfoAlescript.uIdArma = 8u;
		}
		if (this.TestPuedeSalirDelSitioInfoEsp())
		{
			this.m_InfoAlescript.uFlags |= 1u;
		}
		// This test runs after the sniper override, so bit 2 marks any nonzero weapon id,
		// including the overridden one.
		if (this.m_InfoAlescript.uIdArma != 0)
		{
			this.m_InfoAlescript.uFlags |= 2u;
		}
	}

	private void SetDatosDesnudo(TDescriptorPosicion _descPos)
	{
        CFlags bichoFlags = this.m_pBicho.GetFlags();
		// Nothing is recorded unless creature bit 131072 is set. When it is, the position is
		// copied and the list and counter are restarted from empty.
		bool tracksUniform = bichoFlags.IsSet(131072u);
        if (tracksUniform)
        {
            this.m_descPosDondeMeQuitaronElUniforme.CopyFrom(_descPos);
            this.m_ListaAlemanesEnCaminoATP.Init();
            this.m_uNumAlemanesMeHanVistoATP = 0;
        }
	}

	/// <summary>
	/// Returns false for a null or unassigned target, or while the game marks the player invisible
	/// to these soldiers. Otherwise up to three tests run in order, each only if the earlier ones
	/// failed: the watcher component, then the creature's own sight when m_bFocoAsociado is set,
	/// then the sniper visibility test.
	/// </summary>
	private bool VeoTargetAhora(CTargetVisto _TargetVisto)
	{
		bool result = false;
		if (_TargetVisto != null && _TargetVisto.Asignado() && !Globals.g_pJuego.IsInvisiblePorAlemanes())
		{
			if (this.m_pVigilador != null)
			{
				result = this.m_pVigilador.VeoTargetAhora(_TargetVisto);
			}
			if (!result && this.m_bFocoAsociado)
			{
				result = (_TargetVisto.EsBicho() ? this.m_pBicho.TestVeoBicho(_TargetVisto.GetBicho()) : this.m_pBicho.TestVeoDummy(_TargetVisto.GetDummy()));
			}
			// The sniper test applies only while sniper mode is active and the target is not
			// inside a vehicle.
			if (!result && this.m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR && this.m_bModoFrancotiradorActivado && _TargetVisto.GetBichoAunqueSeaDummy().GetBichoHabitaculoEnElQueEsta() == null)
			{
				result = TestVisibilidad.TestVisibilidadTarget(this.m_pBicho, _TargetVisto);
			}
		}
		return result;
	}

	private void NarcotizaAlRestoDeUsuariosDelVehiculo(CBicho _pBichoOriginal)
	{
		// A null creature, or one not inside a vehicle, leaves everyone else untouched.
		if (_pBichoOriginal != null)
		{
			CBicho bichoHabitaculoEnElQueEsta = _pBichoOriginal.GetBichoHabitaculoEnElQueEsta();
			if (bichoHabitaculoEnElQueEsta != null)
			{
				CHabitaculo habitaculo = bichoHabitaculoEnElQueEsta.GetHabitaculo();
				// With a single passenger there is nobody else to affect. The original creature is
				// skipped when walking the list, so it gets no MSG_PONTE_EN_MODO_NARCOTIZADO from here.
				if (habitaculo != null && habitaculo.GetNumPasajeros() > 1u)
				{
					CLinkedList<TPasajero> listaPasajeros = habitaculo.GetListaPasajeros();
					if (listaPasajeros != null)
					{
						// The loop walks the underlying LinkedList directly and skips null
						// passengers and passengers with no creature.
						LinkedListNode<TPasajero> nodo = listaPasajeros.realList.First;
						while (nodo != null)
						{
							TPasajero pasajero = nodo.Value;
							if (pasajero != null && pasajero.pBicho != null && pasajero.pBicho != _pBichoOriginal)
							{
								pasajero.pBicho.RecibeMensaje(TMensaje.MSG_PONTE_EN_MODO_NARCOTIZADO, null);
							}
							nodo = nodo.Next;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds the world vector from the creature to the target; for example, a creature at (2,1)
	/// and a target at (5,5) give (3,4). It turns that vector into an angle, takes the body angle
	/// away through SetResta, and gives the result to the head, so the head angle is relative to
	/// the body.
	/// </summary>
	private void FijaVista(TDescriptorPosicion _pDescPos)
	{
		TAngulo angTarget = new TAngulo();
		TAngulo angBody = this.m_pBicho.GetAngulo();
		TAngulo angRel = new TAngulo();
		TVector2 tVector = new TVector2(_pDescPos.Posicion.x - this.m_pBicho.m_DescPos.Posicion.x, _pDescPos.Posicion.y - this.m_pBicho.m_DescPos.Posicion.y);
		angTarget.SetFromVector(tVector.x, tVector.y);
		angRel.SetResta(angTarget, angBody);
		this.m_pBicho.GetVista().SetAngCabeza(angRel);
	}

	/// <summary>
	/// The target is resolved through GetBichoAunqueSeaDummy, so a dummy target notifies its
	/// creature. That same creature is stored, so the matching stop call can clear the record.
	/// </summary>
	private void Notifica_TeEstoyDisparando(CTargetVisto TargetVisto)
	{
		TargetVisto.GetBichoAunqueSeaDummy().Notifica_TeEstoyDisparando(this.m_pBicho);
		this.m_pBicho_Notificado_TeEstoyDisparando = TargetVisto.GetBichoAunqueSeaDummy();
	}

	private void Notifica_TeEstoyApuntando(CTargetVisto TargetVisto)
	{
		TargetVisto.GetBichoAunqueSeaDummy().Notifica_TeEstoyApuntando(this.m_pBicho);
		this.m_pBicho_Notificado_TeEstoyApuntando = TargetVisto.GetBichoAunqueSeaDummy();
	}

	private void Notifica_TeTomoDeTarget(CTargetVisto TargetVisto)
	{
		TargetVisto.GetBichoAunqueSeaDummy().Notifica_TeTomoDeTarget(this.m_pBicho);
		this.m_pBicho_Notificado_TeTomoDeTarget = TargetVisto.GetBichoAunqueSeaDummy();
	}

	/// <summary>
	/// The stop variants notify first and then null the stored creature, whatever was stored
	/// before.
	/// </summary>
	private void Notifica_TeDejoDeDisparar(CTargetVisto TargetVisto)
	{
		TargetVisto.GetBichoAunqueSeaDummy().Notifica_TeDejoDeDisparar(this.m_pBicho);
		this.m_pBicho_Notificado_TeEstoyDisparando = null;
	}

	private void Notifica_TeDejoDeApuntar(CTargetVisto TargetVisto)
	{
		TargetVisto.GetBichoAunqueSeaDummy().Notifica_TeDejoDeApuntar(this.m_pBicho);
		this.m_pBicho_Notificado_TeEstoyApuntando = null;
	}

	private void Notifica_TeDejoDeTarget(CTargetVisto TargetVisto)
	{
		TargetVisto.GetBichoAunqueSeaDummy().Notifica_TeDejoDeTarget(this.m_pBicho);
		this.m_pBicho_Notificado_TeTomoDeTarget = null;
	}

	/// <summary>
	/// Each call restarts the calm countdown from m_uParGlobalTicksParaCalma. The senses, when
	/// present, and creature flags2 bit 4 mirror the nervous state.
	/// </summary>
	private void SetNervioso()
	{
		this.m_Nerviosismo = TNerviosismo.NERV_NERVIOSO;
		this.m_TicksParaRecuperarLaCalma = this.m_uParGlobalTicksParaCalma;
		if (this.m_pSentidos != null)
		{
			this.m_pSentidos.SetNervioso(true);
		}
        CFlags bichoFlags2 = this.m_pBicho.GetFlags2();
        bichoFlags2.Set(4u);
	}

	/// <summary>
	/// Setting the countdown to zero stops RunTesteosVarios from counting it any further.
	/// </summary>
	private void SetEnCalma()
	{
		this.m_Nerviosismo = TNerviosismo.NERV_EN_CALMA;
		this.m_TicksParaRecuperarLaCalma = 0u;
		if (this.m_pSentidos != null)
		{
			this.m_pSentidos.SetNervioso(false);
		}
        CFlags bichoFlags2 = this.m_pBicho.GetFlags2();
        bichoFlags2.Clear(4u);
	}

	private bool EstoyNervioso()
	{
		return this.m_Nerviosismo == TNerviosismo.NERV_NERVIOSO;
	}

	private void PonEnModo_Script()
	{
		// Clears bit 8192 (4294959103u is its complement) before leaving the current mode. Without
		// a script the soldier patrols instead.
		this.m_uFlags &= 4294959103u;
		this.AlSalirDelModo(TFlagAlSaModo.FLASM_VA_A_SCRIPT);
		if (!this.m_pSigueScript.TieneScript())
		{
			this.PonEnModo_Patrullando();
			return;
		}
		this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
		this.m_pBicho.PonFlagACubierto();
		// An interrupted script resumes at speed 5.5 when flags2 bit 16 is set, which invasion
		// mode sets, and at 3 otherwise. It hooks onto a predefined position if one exists, and
		// otherwise walks to the resume position. A fresh entry just runs the current script line.
		if (this.m_bHeInterrumpidoScript)
		{
			this.m_pSigueScript.RecontinuaScript();
			CPosicion posPredefParaRecontinuarConScript = this.m_pSigueScript.GetPosPredefParaRecontinuarConScript();
            CFlags bichoFlags2 = this.m_pBicho.GetFlags2();
            float vel = (bichoFlags2.IsSet(16u)) ? 5.5f : 3f;
			if (posPredefParaRecontinuarConScript != null)
			{
				this.PonEnEstado_Sc_EnganchandoAPosicion(posPredefParaRecontinuarConScript, true, this.GetEstadoLogicoMasConvenienteParaMoverme(), vel, false);
			}
			else
			{
				this.PonEnEstado_Sc_YendoAPosParaRecontinuarConScript();
			}
		}
		else
		{
			this.EjecutaLineaActualScript();
		}
	}

	private void PonEnModo_Invasion(TModoInvasion ModoInv)
	{
		this.AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
		TAlSaRet tAlSaRet = this.AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		// When leaving the current state does not return ASR_NORMAL, the switch is deferred
		// through AplazaEstado_Gl_Invasion and none of the changes below are made.
		if (tAlSaRet != TAlSaRet.ASR_NORMAL)
		{
			this.AplazaEstado_Gl_Invasion(tAlSaRet, ModoInv);
			return;
		}
		this.m_pBicho.GetFlags2().Set(16u);
		this.m_EstadoGl = TEstadoGlobal.STG_INVASION;
		this.EntroEnComportamientoInvasion();
		this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_2);
		this.m_pSentidos.IgnoraFlagACubierto(true);
		this.m_uFlags |= 128u;
		switch (ModoInv)
		{
		default:
			return;
		// The creature's list flags are saved into m_uFlagsListas before it is removed from the
		// world lists; PonEnModo_Inutil later uses the same saved value. The creature becomes a
		// ghost, is not drawn, and has sight and hearing off while it waits for the start.
		case TModoInvasion.MINV_INIT:
			this.m_uFlagsListas = this.m_pBicho.GetFlagsListas();
			Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, this.m_uFlagsListas, true);
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
            {
                CFlags bichoFlags = this.m_pBicho.GetFlags();
                bichoFlags.Set(67108864u);
            }
            this.m_pBicho.GetVista().PermiteVista(false);
			this.m_pBicho.GetOido().PermiteOido(false);
			this.m_uFlags |= 2u;
			this.m_pBicho.SetFantasma(true);
			this.m_pBicho.SetPintable(false);
			this.PonEnEstado_Iv_EsperandoComienzo();
			return;
		// Resuming and immediate execution differ only in the flag passed to
		// EjecutaSiguienteOperacion.
		case TModoInvasion.MINV_REANUDA:
			this.SetEstadoIv(TEstadoInvasion.STV_INVADIENDO, TSubEstadoInvasion.SSTV_NULO);
			this.EjecutaSiguienteOperacion(false);
			return;
		case TModoInvasion.MINV_EJEC_AHORA:
			this.SetEstadoIv(TEstadoInvasion.STV_INVADIENDO, TSubEstadoInvasion.SSTV_NULO);
			this.EjecutaSiguienteOperacion(true);
			return;
		}
	}

	/// <summary>
	/// Skips the AlSalirDelEstado check that invasion mode performs. It removes the creature using
	/// the stored m_uFlagsListas rather than reading the list flags now.
	/// </summary>
	private void PonEnModo_Inutil()
	{
		this.AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
		this.m_EstadoGl = TEstadoGlobal.STG_INUTIL;
		this.m_pBicho.SetPintable(false);
		Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, this.m_uFlagsListas, true);
		this.m_pBicho.GetOido().PermiteOido(false);
		this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
        {
            CFlags bichoFlags = this.m_pBicho.GetFlags();
            bichoFlags.Set(67108864u);
        }
        this.m_pBicho.GetVista().PermiteVista(false);
		this.m_uFlags |= 2u;
		this.m_pBicho.SetFantasma(true);
		this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_3);
	}

	private void PonEnModo_Independiente_DisparandoTarget(CTargetVisto TargetVisto)
	{
		this.IniciaModoIndependiente();
		// Falls back to AtacarALeches when unarmed, or when the selected weapon is neither the
		// primary nor the secondary one.
		if (!this.m_pDisparador.EstaArmado() || (this.m_pDisparador.GetTipoArmaSeleccionada() != this.m_ArmaPrincipal && this.m_pDisparador.GetTipoArmaSeleccionada() != this.m_ArmaSecundaria))
		{
			this.PonEnEstado_In_AtacarALeches(TargetVisto);
			return;
		}
		this.PonEnEstado_In_DisparandoTarget(TargetVisto);
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, TBichoVisto BichoVisto)
	{
		this.IniciaModoIndependiente();
		switch (EstadoIn)
		{
		case TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO:
			this.PonEnEstado_In_AtendiendoAlemanAtontado(BichoVisto);
			return;
		case TEstadoIndep.STI_ATENDIENDO_VICTIMA:
			this.PonEnEstado_In_AtendiendoVictima(BichoVisto);
			return;
		case TEstadoIndep.STI_ATENDIENDO_CADAVER:
			this.PonEnEstado_In_AtendiendoCadaver(BichoVisto);
			return;
		case TEstadoIndep.STI_ATENDIENDO_HAB:
			this.PonEnEstado_In_AtendiendoHab(BichoVisto);
			return;
		case TEstadoIndep.STI_ATENDIENDO_HAB_VACIO:
			this.PonEnEstado_In_AtendiendoHabVacio(BichoVisto);
			return;
		case TEstadoIndep.STI_ATENDIENDO_NINO_VISTO:
			this.PonEnEstado_In_AtendiendoNinoVisto(BichoVisto);
			return;
		case TEstadoIndep.STI_ATENDIENDO_MISIONERO:
			this.PonEnEstado_In_AtendiendoMisionero(BichoVisto);
			return;
		case TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO:
			// The crouched-enemy case reaches the call after the switch with a null second
			// argument. The other listed states get only IniciaModoIndependiente.
			break;
		case TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS:
		case TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA:
		case TEstadoIndep.STI_GRANADERO_ATACA_GRUPO:
		case TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS:
		case TEstadoIndep.STI_DISPARANDO_QUIETO:
			return;
		default:
			return;
		}
		this.PonEnEstado_In_AtendiendoEnemigoAgachado(BichoVisto, null);
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, CBicho pBicho, bool bContinuaConScript = false)
	{
		this.IniciaModoIndependiente();
		switch (EstadoIn)
		{
		case TEstadoIndep.STI_DISPARANDO_MATA:
			// bContinuaConScript is forwarded only for this state. The pit case reaches the call
			// after the switch through break.
			this.PonEnEstado_In_DisparandoMata(pBicho, bContinuaConScript);
			return;
		case TEstadoIndep.STI_DISTRAIDO:
			this.PonEnEstado_In_Distraido(pBicho);
			return;
		case TEstadoIndep.STI_ATENDIENDO_VICTIMA:
			this.PonEnEstado_In_AtendiendoVictima(new TBichoVisto(pBicho));
			return;
		case TEstadoIndep.STI_ATENDIENDO_FOSO:
			break;
		case TEstadoIndep.STI_CONTESTAR_EL_TELEFONO:
			this.PonEnEstado_In_ContestarElTelefono(pBicho);
			return;
		case TEstadoIndep.STI_ATENDIENDO_TABACO:
			this.PonEnEstado_In_AtendiendoTabaco(pBicho);
			return;
		default:
			return;
		}
		this.PonEnEstado_In_AtendiendoFoso(pBicho);
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, CBicho pBicho, TBichoVisto BichoVisto)
	{
		this.IniciaModoIndependiente();
		// Only STI_ATENDIENDO_NINO is handled, and any other state gets only
		// IniciaModoIndependiente.
		if (EstadoIn == TEstadoIndep.STI_ATENDIENDO_NINO)
		{
			this.PonEnEstado_In_AtendiendoNino(pBicho, BichoVisto);
		}
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, CASSentidos.TSensaPisada SensaPisada)
	{
		this.IniciaModoIndependiente();
		// EstadoIn is not read, so every call goes to the footstep state.
		this.PonEnEstado_In_AtendiendoPisadas(SensaPisada);
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, TMiTSonLog SonLog)
	{
		this.IniciaModoIndependiente();
		switch (EstadoIn)
		{
		case TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO:
			this.PonEnEstado_In_AtendiendoYendoASonido(SonLog);
			return;
		case TEstadoIndep.STI_ATENDIENDO_SENUELO:
			this.PonEnEstado_In_AtendiendoSenuelo(SonLog);
			return;
		default:
			return;
		}
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, CTargetVisto TargetVisto)
	{
		this.IniciaModoIndependiente();

        // The dispatch is split on the integer value of the state. States not listed in either
        // branch get only IniciaModoIndependiente.
        if ((int)EstadoIn <= 24)
        {
            switch (EstadoIn)
            {
                case TEstadoIndep.STI_DISPARANDO_VIGIA:
                    this.PonEnEstado_In_DisparandoVigia(TargetVisto);
                    return;
                case TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA:
                    this.PonEnEstado_In_GranaderoAtacaVentana(TargetVisto);
                    return;
                case TEstadoIndep.STI_GRANADERO_ATACA_GRUPO:
                    this.PonEnEstado_In_GranaderoAtacaGrupo(TargetVisto);
                    return;
            }
        }
        else
        {
            switch (EstadoIn)
            {
                case TEstadoIndep.STI_ATENDIENDO_PERRO:
                    this.PonEnEstado_In_AtendiendoPerro(TargetVisto);
                    return;
                case TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL:
                    this.PonEnEstado_In_AtendiendoEnemigo_Facil(TargetVisto);
                    return;
                case TEstadoIndep.STI_COGER_BOTELLA_TINTORRO:
                    this.PonEnEstado_In_CogerBotellaTintorro(TargetVisto);
                    return;
                case TEstadoIndep.STI_ATACAR_A_LECHES:
                    this.PonEnEstado_In_AtacarALeches(TargetVisto);
                    return;
                case TEstadoIndep.STI_DANDO_ALARMA:
                    this.PonEnEstado_In_DarAlarmaTarget(TargetVisto);
                    return;
                case TEstadoIndep.STI_DOSIS_DE_VENENO:
                case TEstadoIndep.STI_CONTESTAR_EL_TELEFONO:
                    return;
            }
        }
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, TDescriptorPosicion DescPos)
	{
		this.IniciaModoIndependiente();
		switch (EstadoIn)
		{
		case TEstadoIndep.STI_ATENDIENDO_DISPARO:
			this.PonEnEstado_In_AtendiendoDisparo(DescPos);
			return;
		case TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO:
			this.PonEnEstado_In_AtendiendoEncarandoSonido(DescPos);
			return;
		case TEstadoIndep.STI_GRANADERO_ATACA_GRUPO:
			// The grenadier attacks the position directly when TraceLineEspecialGranadero passes,
			// and otherwise first moves toward the group.
			if (this.TraceLineEspecialGranadero(DescPos))
			{
				this.PonEnEstado_In_GranaderoAtacaPos(DescPos);
				return;
			}
			this.PonEnEstado_In_GranaderoVeHaciaGrupo(DescPos);
			return;
		case TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA:
			this.PonEnEstado_In_GranaderoVeHaciaVentana(DescPos);
			return;
		case TEstadoIndep.STI_ATENDIENDO_EXPLOSION:
			this.PonEnEstado_In_AtendiendoExplosion(DescPos);
			return;
		case TEstadoIndep.STI_ATENDIENDO_GARFIO:
			this.PonEnEstado_In_AtendiendoGarfio(DescPos);
			return;
		case TEstadoIndep.STI_ATENDIENDO_MOLOTOV:
			this.PonEnEstado_In_AtendiendoMolotov(DescPos);
			return;
		case TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA:
			this.PonEnEstado_In_ConductorArmaEstatica(DescPos);
			return;
		default:
			return;
		}
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn)
	{
		this.IniciaModoIndependiente();
		switch (EstadoIn)
		{
		case TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON:
			this.PonEnEstado_In_ArtilleroEstandoEnCanon();
			return;
		case TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON:
			this.PonEnEstado_In_ArtilleroVolviendoACanon();
			return;
		case TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA:
			this.PonEnEstado_In_ConductorArmaEstatica();
			return;
		case TEstadoIndep.STI_ALEMAN_IR_PUNTOS:
			this.PonEnEstado_In_AlemanIrPuntos();
			return;
		case TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO:
			this.PonEnEstado_In_AlemanDormilonDurmiendo();
			return;
		case TEstadoIndep.STI_DOSIS_DE_VENENO:
			this.PonEnEstado_In_RecibeDosisDeVeneno();
			return;
		case TEstadoIndep.STI_ENCOGIENDO_HOMBROS:
			this.PonEnEstado_In_EncogerHombros();
			return;
		case TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL:
			return;
		default:
			return;
		}
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, int m_iValorEntero)
	{
	}

	private void PonEnModo_Independiente(TEstadoIndep EstadoIn, TDobleDescPos DDescPos)
	{
		// Unlike the other overloads, this one calls no IniciaModoIndependiente, and it handles
		// only these two states.
		if (EstadoIn != TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS)
		{
			if (EstadoIn == TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS)
			{
				this.PonEnEstado_In_GranaderoAtacaPosDesdePos(DDescPos);
				return;
			}
		}
		else
		{
			this.PonEnEstado_In_FrancotiradorGotoPos(DDescPos);
		}
	}

	private void PonEnModo_Patrullando()
	{
		bool patrols = true;
		this.AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
		this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_4);
		// A nervous soldier whose countdown is zero gets it restarted, so calm returns later
		// through RunTesteosVarios.
		if (this.EstoyNervioso() && this.m_TicksParaRecuperarLaCalma == 0)
		{
			this.m_TicksParaRecuperarLaCalma = this.m_uParGlobalTicksParaCalma;
		}
		// Static gunners, artillerymen and sleepers go to their independent states instead of
		// patrolling. The artilleryman first checks whether he must walk back to the gun.
		switch (this.m_ModoEspecialQueSoy)
		{
		case TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA:
			this.PonEnModo_Independiente(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA);
			patrols = false;
			break;
		case TModoEspecial.ME_ARTILLERO:
			if (this.TestArtilleroNecesitaVolverAlCanon())
			{
				this.PonEnModo_Independiente(TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON);
				patrols = false;
			}
			else
			{
				this.PonEnModo_Independiente(TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON);
				patrols = false;
			}
			break;
		case TModoEspecial.ME_DORMILON:
			this.PonEnModo_Independiente(TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO);
			patrols = false;
			break;
		}
		if (patrols)
		{
			// With m_uFlags bit 8 the soldier patrols its own route if it has one, and otherwise
			// returns to its origin. Without the bit it stays where it is.
			if ((this.m_uFlags & 8u) != 0)
			{
				if (this.m_pGMov.TestTieneRutaPropia())
				{
					this.PonEnEstado_Pa_EnPatrullaje();
					return;
				}
				this.PonEnEstado_Pa_VolviendoAOrigen(false);
				return;
			}
			else
			{
				this.PonEnEstado_Pa_QuietoEnSitio();
			}
		}
	}
}
