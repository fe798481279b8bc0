/*
 * Handles the messages sent to an allied crowd character's script component and attaches its
 * subcomponents to a creature (and detaches them later). It also resets and releases its fields,
 * looks up script actions and passes movement requests to the movement manager. RecibeMensaje is
 * the entry point. It drops everything once the character is in dead mode; otherwise, per message,
 * it changes flag bits and state fields, starts a mode or state, or forwards the message to the
 * shooter, death handler or senses. BorraVars nulls the component references that Attach
 * dereferences, so the components must be assigned between those two calls. PostInit and the
 * lookup helpers then walk the script action list that Attach fills through LigaAccionesScript.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public partial class CAliadoScript: CCompor
{
    /// <summary>
    /// Casts iMensaje to TMensaje and switches on it; the type of objParam depends on the message.
    /// Three messages are queries whose answer is written into objParam: MSG_PUEDES_MATAR_AL_BICHO,
    /// MSG_DIME_LO_QUE_HACES and MSG_DAME_TU_STRUCT_ESTADO_SCRIPT. Message values with no case here
    /// are ignored.
    /// </summary>
    override public void RecibeMensaje(int iMensaje, object objParam)
    {
        // In dead mode every message is dropped, queries included, so any reply object keeps
        // whatever values the sender put in it.
        if (m_ModoGlobal == TModoGlobal.MOD_MUERTO)
        {
            return;
        }
        switch((TMensaje)iMensaje)
        {
            case TMensaje.MSG_ORDEN_USUARIO:
                // Teleport orders are checked before the special-mode test below, so they are
                // handled even in states where other user orders are refused.
                if(((TOrdenUsuario) objParam).m_Verbo == TOrdenUsuario.Verbo.Val.V_TELETRANSPORTATE_A_PUNTO)
                {
                    CompruebaTeletransportaBicho((TOrdenUsuario)objParam);
                    break;
                }
                // -- No serás capaz de seguir el rastro si estás en modos especiales.
                if(!Pri_CondicionesValidasParaEjecutarOrdenUsuario())
                {
                    break;
                }
                this.EjecutaOrdenUsuario((TOrdenUsuario)objParam);
                break;

            case TMensaje.MSG_TE_ESTOY_CURANDO:
                PonEnEstado_STI_RYAN_SIENDO_CURADO();
                break;

            case TMensaje.MSG_ERES_IMPACTADO:
                // Hits are ignored while the game is invulnerable, while the creature is dead or
                // dying, or while flag bit 0x400000 is set; Attach also tests that same bit to
                // call MuerePorIniciativaPropia(false).
                if (Globals.g_pJuego.IsInvulnerable() || m_pBicho.EstaMuertoOMuriendo() || (m_uFlagsChusma & 0x400000) != 0)
                {
                    break;
                }
                TMsgImpacto pMsgImpacto = (TMsgImpacto)objParam;
                if (pMsgImpacto == null )
                {
                    break;
                }
                // The cover is consulted only while the character is posted and the cover is not
                // yet destroyed. Each hit it blocks adds to its hit count, and once
                // TestParapetoDestruido reports true the mobile cover is cleared.
                bool bEstoyApostado = m_pBicho.EstaApostado();
                bool bMeCubreParapeto = false;
                if (bEstoyApostado && !m_bParapetoDestruido)
                {
                    bMeCubreParapeto = m_InfoChusma.DatosApostado.DimeSiMeCubres(m_pBicho, pMsgImpacto);
                    if (bMeCubreParapeto)
                    {
                        m_InfoChusma.DatosApostado.IncrementaCuentaDisparosRecibidos();
                        m_bParapetoDestruido = m_InfoChusma.DatosApostado.TestParapetoDestruido();
                        if (m_bParapetoDestruido)
                        {
                            m_InfoChusma.DatosApostado.ClearParapetoMovil();
                        }
                    }
                }

                // A hit blocked by intact cover leaves the character where it is. Any other hit,
                // including the one that just destroyed the cover (m_bParapetoDestruido is already
                // true by then), puts it into wounded mode.
                if(bEstoyApostado && !m_bParapetoDestruido)
                {
                    // -- Si el parapeto me cubre, no me muevo
                    if(bMeCubreParapeto)
                    {
                        break;
                    }
                }

                // -- En cualquier otro caso, me muevo
                PonEnModo_MOD_HERIDO(pMsgImpacto);

                break;

            case TMensaje.MSG_FINALIZA_SCRIPT:
                Pri_FinalizaScript();
                break;

            case TMensaje.MSG_PUEDES_MATAR_AL_BICHO:
                TMsgPuedesMatar pMsgPuedesMatar = (TMsgPuedesMatar)objParam;
                // Answers yes only when the character is independent and idle, or when it is
                // running a script; every other mode or state answers no.
                if ((m_ModoGlobal == TModoGlobal.MOD_INDEPENDIENTE && m_EstadoIndep == TEstadoIndep.STI_HACIENDO_NADA)
                    || m_ModoGlobal == TModoGlobal.MOD_SCRIPT)
                {
                    pMsgPuedesMatar.bPuedes = true;
                }
                else
                {
                    pMsgPuedesMatar.bPuedes = false;
                }
                break;

            case TMensaje.MSG_MATA_AL_BICHO:
                PonEnEstado_STI_MATANDO_A_BICHO((CBicho)objParam);
                break;

            case TMensaje.MSG_DIME_LO_QUE_HACES:
                TMsgDimeLoQueHaces pDimeLoQueHaces = (TMsgDimeLoQueHaces)objParam;
                // The reply is reset first, so any mode other than independent, or any state other
                // than the two posted states and the shooting state, answers ST_NINGUNO with both
                // targets null.
                pDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_NINGUNO;
                pDimeLoQueHaces.DummyVisto.pDummy = null;
                pDimeLoQueHaces.BichoVisto.pBicho = null;
                CTargetVisto pCurrentTargetvisto = null;
                if (m_ModoGlobal == TModoGlobal.MOD_INDEPENDIENTE)
                {
                    switch (m_EstadoIndep)
                    {
                        case TEstadoIndep.STI_APOSTADO:
                            pCurrentTargetvisto = m_TargetVisto_STI_APOSTADO;
                            break;
                        case TEstadoIndep.STI_APOSTADO_VENTANA:
                            pCurrentTargetvisto = m_TargetVisto_STI_APOSTADO_VENTANA;
                            break;

                        case TEstadoIndep.STI_DISPARANDO:
                            pCurrentTargetvisto = m_TargetVisto_STI_DISPARANDO;
                            break;
                    }
                }
                if(pCurrentTargetvisto != null)
                {
                    // The current target is either a creature or a dummy; the matching part of the
                    // reply is copied from it and the other part stays null.
                    if (pCurrentTargetvisto.EsBicho())
                    {
                        pDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO;
                        pDimeLoQueHaces.BichoVisto.CopyFrom(pCurrentTargetvisto.GetBichoVisto());
                    }
                    else
                    {
                        pDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY;
                        pDimeLoQueHaces.DummyVisto.CopyFrom(pCurrentTargetvisto.GetDummyVisto());
                    }
                }
                break;

            case TMensaje.MSG_EJECUTA_SCRIPT:
                {
                    // A new script is refused while any of flag bits 0x8, 0x40000, 0x80000 or
                    // 0x100000 is set, or while the character is writhing in pain. The same four
                    // bits also block run-over warnings further down.
                    bool bJugadorApostadoaDisparandoODiana =    (m_uFlagsChusma & 0x8) != 0 ||
                                                                (m_uFlagsChusma & 0x00040000) != 0 ||
                                                                (m_uFlagsChusma & 0x00080000) != 0 ||
                                                                (m_uFlagsChusma & 0x00100000) != 0 ||
                                                                m_EstadoIndep == TEstadoIndep.STI_RYAN_RETORCIENDOSE_DE_DOLOR;

                    if (bJugadorApostadoaDisparandoODiana)
                    {
                        break;
                    }
                    // Visibility flags are restored and any running script is finished before the
                    // new one is assigned, so AsignaScript always starts from a finished state.
                    m_pBicho.GetFlagsVisibilidad().Set(m_nFlagsVisibilidad);
                    Pri_FinalizaScript(); // -- Por si acaso

                    TMsgEjecutaScript pMsgEjecutaScript = (TMsgEjecutaScript)objParam;
                    m_pSigueScript.AsignaScript(pMsgEjecutaScript, m_StScript);

                    // Script mode here means a script was already running when this one arrived;
                    // m_bScriptTrasScript records that.
                    if (m_ModoGlobal == TModoGlobal.MOD_SCRIPT)
                    {
                        m_bScriptTrasScript = true;
                    }
                    
                    // -- Si me han pedido ejecutar un nuevo script, me preparo para ello.
                    if (m_StScript.bDisponibleParaScript)
                    {
                        PonEnEstado_STS_EJECUTANDO_LINEAS_SCRIPT();
                    }
                }
                break;

            case TMensaje.MSG_COLISION_DINAMICA:
                CBicho pBichoColision = (CBicho)objParam;
                // Collisions are forwarded to the senses component only when it exists and the
                // colliding creature is not the one currently stalking this character.
                if (pBichoColision != null &&
                    m_pSentidosCh != null &&
                    pBichoColision != m_pBichoAcechandoSigiloso )
                {
                    m_pSentidosCh.RecibeMensajeColisionDinamica((CBicho)objParam);
                }
                break;

            case TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO:
                // Every crowd type other than 7 ignores run-over warnings.
                if (m_iTipoChusma != 7)
                {
                    break;
                }// -- Solo RYAN te ayisa
                if(!EstadoFisicoAtiendeAtropellos())
                {
                    break;
                }

                if ((m_uFlagsChusma & 0x00000008) != 0 ||
                    (m_uFlagsChusma & 0x00040000) != 0 || 
                    (m_uFlagsChusma & 0x00080000) != 0 ||
                    (m_uFlagsChusma & 0x00100000) != 0)
                {
                    break;
                }

                // Warnings act only in script mode or while already fleeing, and other modes do
                // not touch the counter. BorraVars starts the counter at 5, so the first warning
                // triggers flight and resets it to 0. The next five warnings only count it up from
                // 0 to 5, and the sixth triggers flight again.
                if(m_ModoGlobal == TModoGlobal.MOD_SCRIPT || 
                    m_ModoGlobal == TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO)
                {
                    if (m_iTimerTicksIgnorarAvisoAtropello >= 5)
                    {
                        m_iTimerTicksIgnorarAvisoAtropello = 0;

                        PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO(((TDescriptorPosicion)objParam).Posicion);
                    }
                    else
                    {
                        m_iTimerTicksIgnorarAvisoAtropello++;
                    }
                }
                break;

            case TMensaje.MSG_TE_ACECHO_SIGILOSO:
                m_pBichoAcechandoSigiloso = (CBicho)objParam;
                break;

            case TMensaje.MSG_DEJO_DE_ACECHARTE_SIGILOSO:
                m_pBichoAcechandoSigiloso = null;
                break;

            case TMensaje.MSG_TE_QUITO_BICHO:
                CBicho pBicho = (CBicho)objParam;
                if (pBicho == null)
                {
                    break;
                }

                TipoBicho eTipoBicho = pBicho.GetTipoBicho();
                // For the generic suit, both removing and putting on only set flag bit 0x20, and
                // only when flag bit 0x800000 is set; no inventory update follows.
                if (      eTipoBicho == TipoBicho.TPB_TRAJEGENERICO)
                {
                    if ((m_uFlagsChusma & 0x800000) == 0)
                    {
                        break;
                    }
                    
                    // -- Me intentan quitar el traje
                    m_uFlagsChusma |= 0x20;
                    break;
                }
                

                // -- No tengo armatraje o no soy un bicho de arma, no me muevo
                if (m_pDisparador == null || (!m_pDisparador.IsOk()))
                {
                    break;
                }

                pBicho = (CBicho)objParam;
                if(pBicho == null || (!pBicho.GetFlagsCogible().IsSet( 0x10 )) )
                {
                    break;
                }
                // -- Se han quitado un arma
                m_pDisparador.RecibeMensaje(iMensaje, objParam); // -- Se lo retransmito
                ArmaInsertadaOSacadaDelInventario(pBicho, false);
                break;
            case TMensaje.MSG_TE_PONGO_BICHO:
                CBicho pBichoPuesto = (CBicho)objParam;
                if(pBichoPuesto == null)
                {
                    break;
                }

                // Putting on an item follows the same suit and weapon rules as removal, but the
                // inventory update receives true.
                eTipoBicho = pBichoPuesto.GetTipoBicho();
                if(eTipoBicho == TipoBicho.TPB_TRAJEGENERICO)
                {
                    if ((m_uFlagsChusma & 0x800000) == 0)
                    {
                        break;
                    }
                    
                    // -- Me han vestido
                    m_uFlagsChusma |= 0x20;
                    break;
                }
                    // -- No tengo armatraje o no soy un bicho de arma, no me muevo
                    if (m_pDisparador == null || (!m_pDisparador.IsOk()) )
                {
                    break;
                }

                if (!pBichoPuesto.GetFlagsCogible().IsSet(0x10))
                {
                    break;
                }

                m_pDisparador.RecibeMensaje(iMensaje, objParam); // -- Se lo retransmito
                ArmaInsertadaOSacadaDelInventario(pBichoPuesto, true);
                break;
            case TMensaje.MSG_TE_MUEVO_BICHO:
                // -- No tengo armatraje o no soy un bicho de arma, no me muevo
                if (m_pDisparador == null || (!m_pDisparador.IsOk()) )
                {
                    break;
                }

                CBicho pBichoMovido = (CBicho)objParam;
                if (pBichoMovido == null)
                {
                    break;
                }

                if (!pBichoMovido.GetFlagsCogible().IsSet(0x10))
                {
                    break;
                }

                m_pDisparador.RecibeMensaje(iMensaje, objParam); // -- Se lo retransmito
                ArmaInsertadaOSacadaDelInventario(pBichoMovido, true);
                break;
            case TMensaje.MSG_DAME_TU_STRUCT_ESTADO_SCRIPT:
                ((CListaMiembrosGrupoScript.TDatMiembro)objParam).pStScript = m_StScript;
                break;

            case TMensaje.MSG_ERES_ATONTADO:
                // Stunning and pushing share one dazed mode; only the stun type and the duration
                // passed in differ.
                m_TipoAtontamiento = TTipoAtontamiento.TA_ATONTADO;
                PonEnModo_MOD_ATONTADO( m_uTiempoEnModoAtontado);
                break;

            case TMensaje.MSG_TE_EMPUJO:
                m_TipoAtontamiento = TTipoAtontamiento.TA_EMPUJADO;
                PonEnModo_MOD_ATONTADO( m_uTiempoEnModoEmpujado);
                break;

            case TMensaje.MSG_ERES_ATADO_Y_AMORDAZADO:
                break;

            case TMensaje.MSG_TE_LIBERO:
                // Release counts only for a prisoner in independent mode. It sets flag bit 1<<10
                // and fires the release event if one is configured (nonzero).
                if (      m_ModoGlobal == TModoGlobal.MOD_INDEPENDIENTE &&
                          m_EstadoIndep == TEstadoIndep.STI_PRISIONERO )
                {
                    m_uFlagsChusma |= (1<<10);
                    // -- Si tengo un evento que se debe lanzar cuando me liberan, lo lanzo
                    if(m_uEventoQueLanzaAlSerLiberado!= 0)
                    {
                        Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoQueLanzaAlSerLiberado);
                    }
                }
                break;

            case TMensaje.MSG_TE_COJO_PARA_LLEVARTE:
                // A dead or dying body is handed to the death component. A live one has its dead
                // animation turned off and is hooked to the carrier passed in objParam.
                if(m_pBicho.EstaMuertoOMuriendo())
                {
                    m_pMuerte.RecibeMensaje(iMensaje, objParam);
                    break;
                }
                m_pBicho.Anim_Muerto(false);

                m_pBicho.Anim_Engancha((CBicho)objParam);
                break;

            case TMensaje.MSG_TE_COJO_PARA_ARRASTRARTE:
                // Dragging is treated exactly like carrying: the creature is hooked to the one
                // grabbing it.
                if (m_pBicho.EstaMuertoOMuriendo())
                {
                    m_pMuerte.RecibeMensaje(iMensaje, objParam);
                    break;
                }
                m_pBicho.Anim_Muerto(false);
                // -- Nosotros no arrastramos, de momento solo llevamos a la espalda.
                m_pBicho.Anim_Engancha((CBicho)objParam);
                break;

            case TMensaje.MSG_DEJO_DE_LLEVARTE:
                // Once the carrier lets go, a live character is unhooked and goes back to the
                // tied-up animation sequence.
                if (m_pBicho.EstaMuertoOMuriendo())
                {
                    m_pMuerte.RecibeMensaje(iMensaje, objParam);
                    break;
                }
                m_pBicho.Anim_Desengancha();
                m_pBicho.Anim_Muerto(false);
                m_pGestorAnim.PonSecuencia(Sequence.SEC_ESTAR_ATADO);
                break;

            case TMensaje.MSG_DEJO_DE_ARRASTRARTE:
                if (m_pBicho.EstaMuertoOMuriendo())
                {
                    m_pMuerte.RecibeMensaje(iMensaje, objParam);
                    break;
                }
                m_pBicho.Anim_Desengancha();
                m_pBicho.Anim_Muerto(false);
                m_pGestorAnim.PonSecuencia(Sequence.SEC_ESTAR_ATADO);
                break;

            case TMensaje.MSG_DEJAS_DE_ESTAR_ATONTADO:
                break;
            case TMensaje.MSG_DEJAS_DE_SER_CONTROLABLE:
                // Sets flag bit 0x02000000; nothing else reacts to this message here.
                m_uFlagsChusma |= 0x02000000;
                break;

            case TMensaje.MSG_INTERACTUO_CONTIGO:
                // Clears cursor flag 0x800, the same bit Attach sets for interactable characters,
                // and fires the interaction event if one is configured. If flag bit 0x10 is set,
                // it is consumed once and cursor bits 0xC0 are added and pushed to the creature.
                m_pBicho.GetFlagsCursor().Clear(0x800);
                // -- Si tengo un evento que se debe lanzar al interactuar conmigo, lo lanzo
                if (m_uEventoAlInteractuar != 0)
                {
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlInteractuar);
                }
                if ((m_uFlagsChusma & 0x10) != 0)
                {
                    m_uFlagsChusma &= ~0x10u;
                    m_uFlagsCursor |= 0xC0;
                    m_pBicho.GetFlagsCursor().Establecer(m_uFlagsCursor);
                }
                break;
        }
    }


    /**
   *  Infraestructura
  *****************************************/
    /* VIRTUAL */
    public override int Attach(CBicho pBicho)
    {
        // Returns 0 on success or the first nonzero error from the chained attach calls. Once an
        // error occurs, later component attaches are skipped, but the random seed, flag setup,
        // senses, cursor flags and the world list registration still run.
        int error = 0;
        TTipoTrazaBicho eTipoTrazaBicho = TTipoTrazaBicho.TRAZA_TT_NODEFINIDO;
        m_pBicho = pBicho;
        // -- OJO: Ryan y la cortesana son chusma, pero un poco más espabilados
        m_pBicho.SetTipoBicho(TipoBicho.TPB_CHUSMA, null);
        // Side 0 traces as an allied crowd member and side 1 as German; any other side keeps
        // TRAZA_TT_NODEFINIDO.
        if (pBicho.GetTipoBando() == 0)
        {
            eTipoTrazaBicho = TTipoTrazaBicho.TRAZA_TT_ALIADOCHUSMA;
        }
        else if (pBicho.GetTipoBando() == 1)
        {
            eTipoTrazaBicho = TTipoTrazaBicho.TRAZA_TT_ALEMAN;
        }

        m_pBicho.SetTipoTrazaBicho(eTipoTrazaBicho);

        m_pBicho.SetInfoAliado(m_InfoAliado);

        error = m_pSigueScript.Attach(pBicho);
        // The collision height is stored as the normal height before any later step can change the
        // collision volume.
        m_fAlturaColisionNormal = m_pBicho.GetVolColision().GetAltura();

        if (error == 0)
        {
            error = LigaAccionesScript(pBicho);
        }

        if (error == 0)
        {
            error = m_pMuerte.Attach(pBicho);
            m_pMuerte.LigaGestorMovimiento(m_pGMov);
        }

        if (error == 0)
        {
            error = m_pGestorAnim.Attach(pBicho);
        }

        if (error == 0 &&
          ( m_pVigilador != null ))
        {
            error = m_pVigilador.Attach(pBicho);
            m_pVigilador.LigaGestorMovimiento(m_pGMov);
            m_pVigilador.SetCabezaLibre();
        }

        if (error == 0)
        {
            // SetupChusma receives whether flag bit 0x10000 is set.
            error = SetupChusma(((m_uFlagsChusma & 0x00010000) != 0));

            if (error == 0)
            {
                // Attack flag bits 2 and 1<<12 are cleared only when a shooter exists but is
                // unarmed. They are set when it is armed and also when there is no shooter at all.
                if (m_pDisparador != null)
                {
                    // -- Si no esta equipado con arma, bórrame el flag de "ATACANDO"
                    if (!m_pDisparador.EstaArmado())
                    {
                        m_uFlagsChusma &= (~2u);
                        m_uFlagsChusma &= (~0x00001000u);
                        m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = false;
                    }
                    else
                    { // -- Siempre dispararé con arma
                        m_uFlagsChusma |= 2;
                        m_uFlagsChusma |= (1 << 12);
                        m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = true;
                    }

                    // The shooter's firing time is reset to TM_NULO whether or not it is armed.
                    m_pDisparador.SetTiempoDisparo(CTiemposDisparador.TTiempo.TM_NULO);
                }
                else
                {
                    m_uFlagsChusma |= 2;
                    m_uFlagsChusma |= (1 << 12);
                }
            }
        }
        // Flag bit 0x200 marks the character as having been in attack mode even if the armed check
        // above cleared that.
        if ((m_uFlagsChusma & 0x00000200) != 0)
        {
            m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = true;
        }
        if (error == 0)
        {
            error = m_pGMov.Attach(pBicho);
        }

        // The shooter is linked to the movement manager only after the manager itself attached
        // without error.
        if (error == 0 &&
          m_pDisparador != null )
        {
            error = m_pGMov.LigaDisparador(m_pDisparador);
        }

        // Seeds the random generator with the creature's token.
        m_pRandom.Init(m_pBicho.GetToken());

        SetFlagsSegunTipoChusma(m_iTipoChusma);

        PonFlagsEnBicho();

        if (m_pSentidosCh != null)
        {
            m_pSentidosCh.Attach(m_pBicho);
        }

        // The same bit 0x400000 that makes hits ignored also stops the creature's motor from dying
        // on its own initiative.
        if((m_uFlagsChusma & 0x00400000) != 0)
        {
            m_pBicho.GetMotor().MuerePorIniciativaPropia(false);
        }

        // The character is examinable unless it has no inventory; cursor bits 0x4 and 0x800 mark
        // it as knifeable and interactable.
        SetExaminable(!m_bSinInventario);
        if(m_bAcuchillable)
        { 
            m_pBicho.GetFlagsCursor().Set(0x4); 
        }
        if(m_bInteractuable)
        {
            m_pBicho.GetFlagsCursor().Set(0x800);
        }
        // An initial animation name, when given, selects the creature's position in the sound
        // table.
        if (m_szAniInicial.Length != 0)
        {
            m_pBicho.SetPosTablaSonidosESA(TablaRelacionSonidosESA.GetPosTablaPorAni(m_szAniInicial));
        }

        // The creature joins the world's crowd list even when error is nonzero, since this step is
        // not guarded.
        Globals.g_pMundo.MeteChusmaEnLista(m_pBicho);

        return error;
    }

    /// <summary>
    /// Undoes Attach: it clears cursor bits, detaches the subcomponents and leaves the view group
    /// when flag bit 0x20000 is set. m_pBicho is nulled last because every earlier step goes
    /// through it.
    /// </summary>
    override public void Detach()
    {
        // -- Si era un bicho agarrable, bórralo
        m_pBicho.GetFlagsCursor().Clear(0x40);

        // -- Si era aliado, no tienes por qué acosarte
        if (m_pBicho.GetTipoBando() == 1)
        {
            // Cursor bit 0x2 is cleared only for side 1.
            m_pBicho.GetFlagsCursor().Clear(0x2);
        }
        // The death component is unlinked from movement before it detaches. The watcher below does
        // it the other way round: it detaches first, then unlinks.
        m_pMuerte.DesligaGestorMovimiento();
        m_pMuerte.Detach();
        if (m_pDisparador != null)
        {
            m_pDisparador.Detach();
        }
        m_pGestorAnim.Detach();
        if (m_pVigilador != null)
        {
            m_pVigilador.Detach();
            m_pVigilador.DesligaGestorMovimiento();
        }
     
        if ((m_uFlagsChusma & 0x00020000) != 0)
        {
            vista_comp.SacaDeGrupo(m_uGrupoVistaGlobal, m_DCH);
        }

        m_pBicho = null;
    }

    /**
   * Funciones públicas
  *****************************************/
    public void BorraVars()
    {
        // Restores every field to its default before Attach. Component references are nulled here,
        // and Attach dereferences several of them, so they must be created after this call.
        m_iTipoChusma = 0;
        // The flag word is zeroed and then bit 1<<12 is set again further down, so a fresh
        // character starts with only that bit.
        m_uFlagsChusma = 0;
        m_TipoParametrico.SetString("");
        m_uGrupoVistaGlobal = 0;
        m_uFlagsAQuienVeo.ClearAll();
        m_uFlagsCursor = 0;
        m_uEventoCuracion = 0;

        m_pMuerte = null;
        m_pDisparador = null;
        m_pGestorAnim = null;
        m_pVigilador = null;
        m_pGMov = null;
        m_pRandom = null;
        m_pSentidosCh = null;

        m_szAniInicial = "";
        m_fAlturaColisionNormal = 0.0f;
        m_InfoAliado.RellenaValoresPorDefecto();
        m_InfoAliado.EstadoSalud = TEstadoSalud.NORMAL;
        m_uFlagsChusma |= 1 << 12;
        m_uFlagsListas = 0;
        m_bActivadoCache = false;
        m_DescPosOrigenImpacto.DP_NULL();
        m_pBichoOrigenImpacto = null;

        m_EstadoScript = TEstadoScript.STS_NULO;
        m_SubEstadoScript = TSubEstadoScript.SSTS_NULO;
        m_pSigueScript = null;
        m_bHeInterrumpidoScript = false;
        m_bNuncaMasVolverAlScript = false;

        m_nTimer_STS_ESPERANDO = 0;

        m_Angulo_STS_YENDO_A_POSICION = TAngulo.c_ZeroAng;
        m_bAnguloDefinido_STS_YENDO_A_POSICION = false;

        m_DescPos_STS_DISPARANDO.DP_NULL();
        m_pBicho_STS_DISPARANDO = null;

        m_pBichoTransfer_STS_APOSTANDOSE = null;
        m_EstadoLogico_STS_APOSTANDOSE = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

        m_nTiempo_STS_VIGILANDO_ZONA = 0;

        m_nTiempo_SSTS_VIG_ESPERANDO = 0;
        m_nDisparosQuedan = 0;
        m_TipoTiempoEspera_STS_VIGILANDO_ZONA = TTiempoEspera.TIEMPO_ESPERA_CORTO;


        m_EstadoIndep = TEstadoIndep.STI_NULO;
        m_SubEstadoIndep = TSubEstadoIndep.SSTI_NULO;

        // -- STI_APOSTADO
        m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
        m_Angulo_STI_APOSTADO = TAngulo.c_ZeroAng;
        m_TargetVisto_STI_APOSTADO.Clear();
        // The APO, GHS and PRI event masks start at 1 rather than 0.
        m_uEventosAPO = 1;
        m_TargetVisto_STI_APOSTADO.Clear();
        m_DescPosSonidoAPO.Posicion = TVector3.Zero;
        m_DescPosSonidoAPO.pSector = null;
        m_uTimerAPO = 0;
        m_uTiempoEsperaTrasDisparoGiro_APO = 0;


        m_DescPos_STI_APOSTADO_VENTANA.DP_NULL();
        m_nTiempo_STI_APOSTADO_VENTANA = 0;
        m_TargetVisto_STI_APOSTADO_VENTANA.Clear();
        m_pBichoVentana_STI_APOSTADO_VENTANA = null;
        
        m_TargetVisto_STI_DISPARANDO.Clear();
        m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO = 0;

        m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR = 0;

        m_nTiempoSec_STI_RYAN_SIENDO_CURADO = 0;

        m_pBicho_STI_MATANDO_A_BICHO = null;

        // -- Recuerda que esto va en las listas cada segundo (al meterme en las listas)
        m_uEventosGHS = 1;
        m_DescPosSonidoGHS.Posicion = TVector3.Zero;
        m_DescPosSonidoGHS.pSector = null;
        m_TargetVistoGHS.Clear();
        m_uTimerGHS = 0;

        // -- Preparando
        m_uEventosPRI = 1;
        m_uTimerPRI = 0;
        m_DescPosSonidoPRI.Posicion = TVector3.Zero;
        m_DescPosSonidoPRI.pSector = null;
        m_TargetVistoPRI.Clear();
        m_TargetALiberar.Clear();
        m_bTengoQueBorrarFlagLibre = true;
        // --

        m_EstadoEjecutandoOrden = TEstadoEjecutandoOrden.STE_NULO;
        m_SubEstadoEjecutandoOrden = TSubEstadoEjecutandoOrden.SSTE_NULO;
        m_pASActiva = null;
        m_OrdenUsuarioEnCola.RellenaValoresPorDefecto();

        m_ModoGlobal = TModoGlobal.MOD_INICIO;
        m_bFinDeEstado_Pendiente = false;

        m_bAvanzarScript = false;

        m_szPosPredefInicial = "";

        m_EstadoLogicoInicial = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

        m_pASActiva = null;

        m_bSoyBazokero = false;

        m_InfoChusma.Clear();

        m_bParapetoDestruido = false;

        m_bAcuchillable = false;

        m_pBichoAcechandoSigiloso = null;

        m_uTiempoEnModoAtontado = 0;

        m_uTiempoEnModoEmpujado = 0;

        m_uContadorTicksModoAtontado = 0;
        m_uTicksTotalesModoAtontado = 0;

        m_SiguienteEstado_MOD_ATONTADO = TEstadosAtontado.ATN_NULO;
        m_TipoAtontamiento = TTipoAtontamiento.TA_NINGUNO;

        m_SiguienteEstado_MOD_ATADO_Y_AMORDAZADO = TEstadosAtadoYAmordazado.AYA_NULO;

        m_uContadorTicksModoAtado = 0;


        m_pAnimCostumbrista = null;
        m_iContadorEjecucionPAC = 0;
        m_iContadorPAC = 0;
        m_iVeces1PAC = 0;
        m_iVeces2PAC = 0;

        m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = false;
        m_iContadorLSA = 0;
        m_bQuitarAlFinalLSA = false;

        m_bSinInventario = false;
        m_bInteractuable = false;
        m_uEventoAlInteractuar = 0;
        // Starting at 5 makes the first run-over warning act at once instead of being counted.
        m_iTimerTicksIgnorarAvisoAtropello = 5;
        m_uEventoQueLanzaAlSerLiberado = 0;

        // -- Huida local en civiles
        m_bCivilConHuidaLocal = false;

        m_sAniPosArma = "";

        // The disguised-flight countdown starts at the class constant
        // TICKS_ANTES_DE_HUIR_DISFRAZADO.
        m_iContadorTicksAntesDeHuirDisfrazado = TICKS_ANTES_DE_HUIR_DISFRAZADO;

        // -- OX_MANCO
        m_ModoGlobalEstadoAnterior = TModoGlobal.MOD_INICIO;
        m_szPosHuida = "";
        m_bScriptTrasScript = false;

        // -- CURACIÓN
        m_bComienzaRezando = false;
        m_nTimerLamaRezo = 0;

}

    /// <summary>
    /// Enabling always goes through; disabling is skipped while the creature is crouched, so a
    /// crouched creature keeps its own initiative.
    /// </summary>
    public void ActivaIniciativaPropia(bool bActiva)
    {
        // -- Que no me quite la iniiciativa propia nadie que se encuentre agachado
        if (bActiva ||
          !m_pBicho.EstaAgachado() )
        {
            m_pBicho.ActivaIniciativaPropia(bActiva);
        }
    }

    public void LiberaVars()
    {
        // Destroys the posted-cover data and drops every component reference and the script action
        // list. After this, PostInit and the action lookups would dereference a null list.
        m_InfoChusma.DatosApostado.DestruyeVD();
        m_ListaAcScript = null;

        m_pMuerte = null;
        m_pSentidosCh = null;
        m_pDisparador = null;
        m_pGestorAnim = null;
        m_pSigueScript = null;
        m_pVigilador = null;
        m_pGMov = null;
        m_pRandom = null;
        m_pAnimCostumbrista = null;
    }

    /* VIRTUAL */
    public override void PostCarga()
    {
        // After loading, the script follower, if present, resolves its creature references.
        if (m_pSigueScript != null)
        {
            m_pSigueScript.PostCargaBichos();
        }
    }

    /* VIRTUAL */
    public override void PostInit()
    {
        // Applies whichever weapon the creature reports as valid for crowd use, then lets each
        // script action in the list finish its own initialisation.
        SetArma(m_pBicho.CompruebaHayArmaValidaParaChusma());
        for (LinkedListNode<CAcScript> pNode = m_ListaAcScript.realList.First; pNode != null; pNode = pNode.Next)
        {
            pNode.Value.PostInit();
        }
        if(m_szAniInicial.Length != 0)
        { 
            // A tooltip is set only when the initial animation name maps to a nonzero tooltip id.
            uint uIDTooltip = IdentificacionAni.AniIdentif_GetFliTooltip(m_szAniInicial);
            if(uIDTooltip != 0)
            {
                m_pBicho.SetToolTip(uIDTooltip);
            }
        }
    }

    /* VIRTUAL */
    public override bool GetStrNodoArmaQueLLevas(ref string szStringArma)
    {
        // Returns true only when a shooter exists, and in that case the shooter fills szStringArma
        // with its last weapon node name; otherwise the string is left unchanged.
        bool retorno = false;
        if (m_pDisparador != null)
        {
            m_pDisparador.GetNombreNodoUltimaArma(ref szStringArma);
            retorno = true;
        }
        return retorno;
    }

    /**
   *                ACCIONES SCRIPT
  *********************************************/
    public CAcScript BuscaASPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Maps the order's verb to an action id; a zero id or a null order yields null. Otherwise
        // the first action in the list with that id is returned.
        if(pOrdenUsuario != null)
        { 
            IdAS.Val ID = BuscaASPorVerbo(pOrdenUsuario.m_Verbo);
            if(ID != 0)
            {
                for (LinkedListNode<CAcScript> pNode = m_ListaAcScript.realList.First; pNode != null; pNode = pNode.Next)
                {
                    CAcScript pAcScript = pNode.Value;
                    if (pAcScript.GetId() == ID)
                    {
                        return pAcScript;
                    }
                }
            }
        }
        return null;
    }

    public CAcScript Ut_CreaASPorId(IdAS.Val ID)
    {
        CAcScript pAcScript = null;
        // Builds a new action from the token string registered for the id, or returns null if
        // there is none; the action is not added to m_ListaAcScript.
        string szTokensAS = FindTokenASPorId(ID);
        if(szTokensAS != null)
        {
            pAcScript = RegistroAcScript.CreaAcScript(szTokensAS);
        }
        return pAcScript;
    }

    public CAcScript Ut_BuscaASPorId(IdAS.Val ID)
    {
        // Linear search of the action list; the first action with a matching id wins and null
        // means no match.
        for (LinkedListNode<CAcScript> pNode = m_ListaAcScript.realList.First; pNode != null; pNode = pNode.Next)
        {
            CAcScript pAcScript = pNode.Value;
            if (pAcScript.GetId() == ID)
            {
                return pAcScript;
            }
        }
        return null;
    }       

    public int InsertaAcScript(CAcScript pAcScript)
    {
        int retorno = 0;
        // Returns 1 only when the list rejects a non-null action; a null action counts as success
        // and returns 0.
        if ( pAcScript != null  && 
             !m_ListaAcScript.Inserta(pAcScript))
        {
            retorno = 1;
            pAcScript = null;
        }
        
        return retorno;
    }

    public CAliadoScript.TEstadoMuerte GetEstadoMuerte()
    {
        // Returns MUERTE_CUMPLIDO on every call.
        return TEstadoMuerte.MUERTE_CUMPLIDO;
    }

    public CGestorMovimiento.TEstadoEjec GetEstadoMovimiento()
    {
        
        return m_pGMov.GetEstado();
    }

    public CGestorAnimPeaton.TEstadoEjecucion GetEstadoAnimacion()
    {
        return m_pGestorAnim.GetEstado();
    }

    /**
   *  Métodos compartidos (y privados a la vez)
   *  Pues chusma parece que se comporta de manera independiente pero siempre 
   *  quiere estar acosado                                            
  *********************************************/
     
    public CGestorEstadosLogicos.TEstadoLogico GetEstadoLogicoMasAdecuadoParaMoverse()
    {
        // Reduces the creature's current logical state to one it can move in. Kneeling, window and
        // parapet states become EL_NORMAL, lying down becomes EL_AGACHADO (so EL_TUMBADO gives
        // EL_AGACHADO), and any other state is returned unchanged.
        CGestorEstadosLogicos.TEstadoLogico enm = m_pBicho.GetGEL().GetEstadoLogico();


        CGestorEstadosLogicos.TEstadoLogico retorno = enm;

        switch (enm)
        {
            case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
            case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
            case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
            case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
            case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
            case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
            case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
                retorno = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
                break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
            case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                retorno = CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO;
                break;
        }

        return retorno;

    }

    /**
     *                       MOVIMIENTOS
    *****************************************/
    public int VeteAPunto(TVector3 PosDestino, 
                          TSector pSector, 
                          bool bCorriendo, 
                          CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
                          bool bFluido = false)
    {
        // Fills the shared VeteAPunto_DescPos field and reuses it, so each call overwrites the
        // descriptor left by the previous call.
        VeteAPunto_DescPos.Posicion = PosDestino;
        VeteAPunto_DescPos.pSector = pSector;
        return (VeteAPunto(VeteAPunto_DescPos, bCorriendo, EstadoLogico, bFluido));
    }

    public int VeteAPunto(TDescriptorPosicion DescPos, 
                          bool bCorriendo, 
                          CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
                          bool bFluido = false)
    {        
        // -- Si no estamos en modo normal, no nos dejamos ir corriendo
        bCorriendo = bCorriendo && EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

        // Returns the movement manager's result code, passing along this character's speed,
        // mobility type and movement flags.
        return m_pGMov.VeAPunto(DescPos, GetVel(bCorriendo,false), bCorriendo, EstadoLogico, bFluido, GetTipoMovilidad(), GetFlagsMovimiento() );
    }        
        
    public int VeteYEnganchaAPosicion(CPosicion pPosicion,
                                      bool bCorriendo,
                                      CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
    {
        // -- Si no estamos en modo normal, no nos dejamos ir corriendo
        bCorriendo = bCorriendo && EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

        // Same running rule as VeteAPunto; the manager moves the creature to the position and then
        // hooks it there.
        return m_pGMov.VeYEnganchaAPosicion(pPosicion, GetVel(bCorriendo,false), bCorriendo, EstadoLogico,GetTipoMovilidad(), GetFlagsMovimiento() );
    }
    public int EnganchaAPosicion(CPosicion pPosicion)
    {
        // Hooks to the position directly, with no travel step and no speed or posture choice.
        return m_pGMov.EnganchaAPosicion(pPosicion);
    }
}
