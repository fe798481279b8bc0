/*
 * Handles how a soldier reacts to being hit, pushed, dazzled or made drunk, and how it leaves its
 * current global and independent states. The PonEnModo_* entry points stop or pause the helpers
 * (m_pVigilador, m_pDisparador, m_pGMov) and run the exit routines before assigning the new
 * m_EstadoGl, because AlSalirDelModo and AlSalirDelEstado both switch on the state value that is
 * still current. AlSalirDelEstado handles the global state and hands independent-state teardown to
 * AlSalirDelEstado_In, which switches on m_EstadoIn and calls the matching sub-state exit with
 * SSTI_NULO. The m_uFlags bitmask is shared across these methods: bits set on entry to a mode are
 * cleared by the exit routines.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

/*
=================
CAlemanScript
=================
*/
public partial class CAlemanScript : CCompor {

    /// <summary>
    /// Turns an impact message into the wounded reaction. It records or clears who fired, asks
    /// m_pMuerte for the life left after the hit, then either stops everything (lethal) or only
    /// pauses firing, and finally passes the same computed values to RecibeImpacto.
    /// </summary>
    private void PonEnModo_Herido(TMsgImpacto pMsgImpacto) {
        CBicho.TEstadoFisico estadoFisico = this.m_pBicho.GetEstadoFisico();
        // Only the three ladder states set bit 2048. Any other physical state leaves m_uFlags as
        // it was.
        switch (estadoFisico) {
        case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
        case CBicho.TEstadoFisico.FST_ESCALANDO:
        case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
            this.m_uFlags |= 2048;
            break;
        }
        this.m_pVigilador.PausaPorHerido();
        // This top bit (0x80000000) is cleared again further down for fireproof soldiers hit by a
        // flamethrower.
        this.m_uFlags |= 2147483648;
        this.SetNervioso();
        // The mask 4296448 is 0x418F00, which includes bit 2048. A hit taken while on a ladder
        // therefore always wipes the last-impact records instead of storing the shooter and
        // setting visibility flag 10.
        if ((this.m_uFlags & 4296448) == 0) {
            this.m_UltBichoImpacto.pBicho = pMsgImpacto.pBicho;
            this.m_UltBichoImpacto.DescPosVisto.CopyFrom(pMsgImpacto.DescPosOrigen);
            this.m_UltDummyImpacto.pDummy = pMsgImpacto.pDummy;
            this.m_UltDummyImpacto.DescPosVisto.CopyFrom(pMsgImpacto.DescPosOrigen);
            this.m_pBicho.GetFlagsVisibilidad().Set(10);
        } else {
            this.m_UltBichoImpacto.BorraVars();
            this.m_UltDummyImpacto.BorraVars();
        }
        // Only at difficulty level 2. The shooting creature is checked first, and the dummy's
        // owning creature only when no creature was recorded.
        if (Dificultad.GetNivelDificultadActual() == 2) {
            bool bestaApostado = false;
            if (this.m_UltBichoImpacto.pBicho != null) {
                bestaApostado = this.m_UltBichoImpacto.pBicho.EstaApostado();
            } else if (this.m_UltDummyImpacto.pDummy != null) {
                bestaApostado = this.m_UltDummyImpacto.pDummy.GetBicho().EstaApostado();
            }
            if (bestaApostado) {
                this.IniciaAtentoAApostados();
            }
        }
        CMuerte.TModoMuerte modoMuerte = CMuerte.TModoMuerte.M_NORMAL;
        int iVidaTrasImpacto = 0;
        // GetDatosImpacto fills both iVidaTrasImpacto and modoMuerte from the message. A value of 0 is
        // what the code below treats as the lethal case.
        this.m_pMuerte.GetDatosImpacto(pMsgImpacto, ref iVidaTrasImpacto, ref modoMuerte);
        // On a lethal hit, movement and firing are stopped outright rather than paused. If the
        // soldier was in the middle of throwing a grenade at a group, a grenade is inserted at his
        // own position and owned by him, using TICKS_HASTA_EXPLOSION and 100f.
        if (iVidaTrasImpacto == 0) {
            this.m_pDisparador.Para();
            this.m_pGMov.Para();
            if (this.m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE && this.m_EstadoIn == CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO && this.m_SubEstadoIn == CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO) {
                CLanzadorGranadas lanzadorGranadas = Globals.g_pMundo.GetLanzadorGranadas();
                if (lanzadorGranadas != null) {
                    lanzadorGranadas.InsertaGranada(this.m_pBicho.GetpDescPos(), CAlemanScript.TICKS_HASTA_EXPLOSION, 100f, this.m_pBicho);
                }
            }
        } else {
            this.m_pDisparador.Pausa();
        }
        // A non-fireproof soldier plays the AL14 sound at his position when the hit is a
        // flamethrower. A fireproof one instead drops the top flag bit set at the start of this
        // method.
        if (pMsgImpacto != null && pMsgImpacto.pImpacto != null) {
            CImpacto.TInfoImpacto info = pMsgImpacto.pImpacto.GetInfo();
            if (this.m_bSoyIgnifugo == false && info.TipoImpacto == CImpacto.TTipoImpacto.LANZALLAMAS) {
                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '1', '4'), this.m_pBicho.m_DescPos.Posicion, this.m_pBicho.m_nEscenario, "AL14", VOLUMEN_SONIDO);
            }
            if (this.m_bSoyIgnifugo && info.TipoImpacto == CImpacto.TTipoImpacto.LANZALLAMAS) {
                this.m_uFlags &= 2147483647;
            }
        }
        // RecibeImpacto must run after GetDatosImpacto, because it consumes the life and death
        // mode that call produced.
        this.m_pMuerte.RecibeImpacto(pMsgImpacto, iVidaTrasImpacto, modoMuerte);
        // All four conditions must hold: a lethal hit, a 3D scenario, a death caused by an enemy
        // group, and invasion behaviour already entered. The window search starts from the
        // position the killer fired from.
        if (iVidaTrasImpacto == 0 && Globals.g_pMundo.GetDescEscenario(this.m_pBicho.m_nEscenario).Is3D() && this.m_pBicho.TestMeMatoUnGrupoEnemigo() && this.m_bYaHeEntradoEnComportamientoInvasion) {
            CBicho window = this.BuscaVentanaConTracelineDirectoALaAlturaDelSuelo(this.m_pBicho.GetPosDesdeLaQueMeMataron());
            if (window != null) {
                // The grenadier is searched near the twin of the window that was found, not near
                // the window itself.
                TDescriptorPosicion twinWindowPos = this.DameVentanaGemela(window).GetDescPos_INSTANCE();
                CBicho grenadier = this.BuscaGranaderoCercano(twinWindowPos);
                TDobleDescPos windowAndShotPos = new TDobleDescPos();
                windowAndShotPos.DP1 = twinWindowPos;
                windowAndShotPos.DP2 = this.m_pBicho.GetPosDesdeLaQueMeMataron();
                // Message 210 carries the twin window position in DP1 and the killer's position in
                // DP2. If no window or no grenadier is found, nothing is sent.
                if (grenadier != null) {
                    grenadier.RecibeMensaje(210, windowAndShotPos);
                }
            }
        }
    }

    /// <summary>
    /// Both exit routines run before m_EstadoGl is overwritten, so they clean up the state being
    /// left. FL_ALS_NO_ENFUNDA keeps AlSalirDelEstado_In from returning ASR_ENFUNDAR, so the
    /// ignored return value can only be normal from that path.
    /// </summary>
    private void PonEnModo_Empujado() {
        this.AlSalirDelModo(CAlemanScript.TFlagAlSaModo.FLASM_NULO);
        this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA | CAlemanScript.TFlagAlSalir.FL_ALS_VA_A_EMPUJADO);
        this.SetFlagsDeEstado_Gl(CAlemanScript.TEstadoGlobal.STG_EMPUJADO);
        this.m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_EMPUJADO;
        // Bit 524288 (0x80000) is set only here in this file.
        this.m_uFlags |= 524288;
        this.m_pVigilador.SetCabezaLibre();
        this.m_pVigilador.Desactivar();
        this.m_pDisparador.Pausa();
        // Sequence 494 is removed again by the STG_EMPUJADO case of AlSalirDelModo, which also
        // reactivates the watcher that is deactivated here.
        this.PonSecuenciaAle(494, true);
        // The push lasts m_nTiempoEnModoEmpujado, copied into the countdown timer.
        this.m_iTimerGlEmpujado = this.m_nTiempoEnModoEmpujado;
    }

    /// <summary>
    /// Unlike the push, this does not call AlSalirDelModo. Movement and firing are stopped rather
    /// than paused, and the watcher stays off until the STG_DESLUMBRADO case of AlSalirDelModo
    /// reactivates it.
    /// </summary>
    private void PonEnModo_Deslumbrado(int _iNumTicks) {
        this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA | CAlemanScript.TFlagAlSalir.FL_ALS_VA_A_DESLUMBRADO);
        this.SetFlagsDeEstado_Gl(CAlemanScript.TEstadoGlobal.STG_DESLUMBRADO);
        this.m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_DESLUMBRADO;
        this.m_pGMov.Para();
        this.m_pDisparador.Para();
        this.m_pVigilador.SetCabezaLibre();
        this.m_pVigilador.Desactivar();
        // The duration comes from the caller in ticks.
        this.m_iTicksEnDeslumbrado = _iNumTicks;
    }

    /// <summary>
    /// Plays a voice line at 0.75 volume chosen by the soldier's language: AL15 for German and JP15
    /// for Japanese. A soldier with neither language plays no sound.
    /// </summary>
    private void PonEnModo_Emborrachado(int _iNumTicks) {
        this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA | CAlemanScript.TFlagAlSalir.FL_ALS_VA_A_EMBORRACHADO);
        this.SetFlagsDeEstado_Gl(CAlemanScript.TEstadoGlobal.STG_EMBORRACHADO);
        this.m_EstadoGl = CAlemanScript.TEstadoGlobal.STG_EMBORRACHADO;
        if (this.m_pBicho.GetHabloEnAleman()) {
            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '1', '5'), this.m_pBicho.m_DescPos.Posicion, this.m_pBicho.m_nEscenario, "AL15", 0.75f);
        } else if (this.m_pBicho.GetHabloEnJapones()) {
            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '1', '5'), this.m_pBicho.m_DescPos.Posicion, this.m_pBicho.m_nEscenario, "JP15", 0.75f);
        }
        this.m_pGMov.Para();
        this.m_pDisparador.Para();
        this.m_pVigilador.SetCabezaLibre();
        this.m_pVigilador.Desactivar();
        // The sequence depends on posture: normal gives 761, crouched or lying gives 763, kneeling
        // gives 762. Any other logical state keeps TIEMPO_INFINITO_BEBIENDO as the sequence value.
        uint secuencia = CAlemanScript.TIEMPO_INFINITO_BEBIENDO;
        switch (this.m_pBicho.GetGEL().GetEstadoLogico()) {
        case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
            secuencia = 761;
            break;
        case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
        case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
            secuencia = 763;
            break;
        case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
            secuencia = 762;
            break;
        }
        this.PonSecuenciaAle(secuencia, true);
        // The STG_EMBORRACHADO case of AlSalirDelModo later reactivates the watcher and removes
        // the sequence set here.
        this.m_iTicksEnEmborrachado = _iNumTicks;
    }

    /// <summary>
    /// Leaves flee behaviour first if it was entered. The mode-exit cleanup and the reset of the
    /// independent state and sub-state happen only when the soldier is not already independent, so
    /// repeated calls keep the current independent activity. m_EstadoGl itself is not assigned
    /// here.
    /// </summary>
    private void IniciaModoIndependiente() {
        if (this.m_bYaHeEntradoEnComportamientoHuida) {
            this.SalgoDelComportamientoHuida();
        }
        if (this.m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE) {
            this.AlSalirDelModo(CAlemanScript.TFlagAlSaModo.FLASM_NULO);
            this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_1);
            this.m_EstadoIn = CAlemanScript.TEstadoIndep.STI_NULO;
            this.m_SubEstadoIn = CAlemanScript.TSubEstadoIndep.SSTI_NULO;
        }
    }

    /// <summary>
    /// Resets sense priorities, then undoes whatever the current global mode set up. It does not
    /// change m_EstadoGl. Global states without a case here get only the priority reset.
    /// </summary>
    private void AlSalirDelModo(CAlemanScript.TFlagAlSaModo FlagModo = CAlemanScript.TFlagAlSaModo.FLASM_NULO) {
        this.m_pSentidos.ResetPrioridades();
        switch (this.m_EstadoGl) {
        case CAlemanScript.TEstadoGlobal.STG_EMPUJADO:
            this.QuitaSecuenciaAle();
            this.m_pDisparador.SetHacerEfectoDeDisparoFogueo(false);
            this.m_pVigilador.Activar();
            break;
        case CAlemanScript.TEstadoGlobal.STG_SCRIPT:
            // A transition that is going into script mode keeps a running script; any other
            // transition interrupts it.
            if ((FlagModo & CAlemanScript.TFlagAlSaModo.FLASM_VA_A_SCRIPT) == 0 && this.m_pSigueScript.TieneScript() == true) {
                this.InterrumpeScript();
            }
            break;
        case CAlemanScript.TEstadoGlobal.STG_ATONTADO:
            // When the soldier goes from stunned to wounded, the stunned setup is kept: visibility
            // flag 19, the collision volume and the flag bits all stay as they are.
            if ((FlagModo & CAlemanScript.TFlagAlSaModo.FLASM_VA_A_HERIDO) == 0) {
                this.m_bSaliendoDeAtontado = false;
                this.m_pVigilador.Activar();
                this.m_pBicho.GetFlagsVisibilidad().Clear(19);
                this.m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
                // The mask 4290771455U clears bits 0x400000, 0x400 and 0x200. All three lie inside
                // the mask that PonEnModo_Herido tests before recording the shooter.
                this.m_uFlags &= 4290771455U;
            }
            break;
        case CAlemanScript.TEstadoGlobal.STG_ATADO_Y_AMORDAZADO:
            // Same rule as the stunned case: going to wounded keeps the tied setup.
            if ((FlagModo & CAlemanScript.TFlagAlSaModo.FLASM_VA_A_HERIDO) == 0) {
                this.QuitaSecuenciaAleSiPuesta();
                this.m_pVigilador.Activar();
                this.m_pBicho.GetFlagsVisibilidad().Clear(27);
                this.m_pBicho.GetFlagsCogible().Clear(1U);
                this.m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
                // Clears bit 0x100, which also falls inside the mask PonEnModo_Herido tests.
                this.m_uFlags &= 4294967039U;
            }
            break;
        // Clears the same bits as the stunned case, but with no wounded exception.
        case CAlemanScript.TEstadoGlobal.STG_CAE_TRAMPA_CABLE:
            this.m_pVigilador.Activar();
            this.m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
            this.m_pBicho.GetFlagsVisibilidad().Clear(33);
            this.m_pBicho.GetFlagsVisibilidad().Clear(19);
            this.m_uFlags &= 4290771455U;
            break;
        case CAlemanScript.TEstadoGlobal.STG_EN_TRAMPA_FOSO:
            this.m_pVigilador.Activar();
            break;
        case CAlemanScript.TEstadoGlobal.STG_EMBORRACHADO:
            this.m_pVigilador.Activar();
            this.QuitaSecuenciaAleSiPuesta();
            break;
        case CAlemanScript.TEstadoGlobal.STG_DESLUMBRADO:
            this.m_pVigilador.Activar();
            break;
        }
    }

    /// <summary>
    /// Visibility flag 10, which PonEnModo_Herido sets when it records the shooter, is cleared on
    /// every state exit. Only the invasion, independent, script and patrol cases delegate and can
    /// return something other than ASR_NORMAL. m_EstadoGl is left for the caller to assign.
    /// </summary>
    private CAlemanScript.TAlSaRet AlSalirDelEstado(CAlemanScript.TFlagAlSalir uFlags = CAlemanScript.TFlagAlSalir.FL_ALS_NULO) {
        CAlemanScript.TAlSaRet result = CAlemanScript.TAlSaRet.ASR_NORMAL;
        this.m_pBicho.GetFlagsVisibilidad().Clear(10);
        switch (this.m_EstadoGl) {
        case CAlemanScript.TEstadoGlobal.STG_INVASION:
            // Clears bit 16 of Flags2 before delegating, and tells the senses the soldier is no
            // longer in invasion after the delegate returns.
            this.m_pBicho.GetFlags2().Clear(16U);
            result = this.AlSalirDelEstado_Iv(uFlags);
            this.m_pSentidos.SetEnInvasion(false);
            if (result == CAlemanScript.TAlSaRet.ASR_NORMAL) {
                this.QuitaSecuenciaAleSiPuesta();
            }
            break;
        case CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE:
            result = this.AlSalirDelEstado_In(uFlags);
            break;
        case CAlemanScript.TEstadoGlobal.STG_SCRIPT:
            result = this.AlSalirDelEstado_Sc(uFlags);
            // The walking variation is reset to 0 whatever the delegate returned.
            this.m_pBicho.GetMotor().SetVariacionModoAndar(0U);
            if (result == CAlemanScript.TAlSaRet.ASR_NORMAL) {
                this.QuitaSecuenciaAleSiPuesta();
            }
            break;
        case CAlemanScript.TEstadoGlobal.STG_PATRULLANDO:
            result = this.AlSalirDelEstado_Pa(uFlags);
            // A set stopped-cache flag is always cleared on leaving patrol.
            if (this.m_bStoppedCachePuesta) {
                this.m_bStoppedCachePuesta = false;
            }
            // With a normal result, a stored sequence is removed when m_uSecuenciaPuesta differs
            // from TIEMPO_INFINITO_BEBIENDO. Otherwise the free animation sequence is cleared, but
            // only for a soldier that is not dead or dying.
            if (result == CAlemanScript.TAlSaRet.ASR_NORMAL) {
                if (this.m_uSecuenciaPuesta != CAlemanScript.TIEMPO_INFINITO_BEBIENDO) {
                    this.QuitaSecuenciaAle();
                } else if (this.m_pBicho.EstaMuertoOMuriendo() == false) {
                    this.m_pBicho.Anim_QuitaSecLibre();
                }
            }
            break;
        case CAlemanScript.TEstadoGlobal.STG_ATONTADO:
            // Stunned and cable-trap exits restore the notebook dot colour and call PonPegote(0,
            // 1).
            this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
            this.PonPegote(0, 1);
            this.QuitaSecuenciaAleSiPuesta();
            this.m_bSaliendoDeAtontado = false;
            break;
        case CAlemanScript.TEstadoGlobal.STG_ATADO_Y_AMORDAZADO:
            this.QuitaSecuenciaAleSiPuesta();
            this.m_bSaliendoDeAtontado = false;
            break;
        case CAlemanScript.TEstadoGlobal.STG_CAE_TRAMPA_CABLE:
            this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
            this.PonPegote(0, 1);
            this.QuitaSecuenciaAleSiPuesta();
            break;
        }
        // Clears the flags belonging to the global state being left, then makes sure no soldier
        // sequence stays set.
        this.UnsetFlagsDeEstado_Gl(this.m_EstadoGl);
        this.QuitaSecuenciaAleSiPuesta();
        return result;
    }

    /// <summary>
    /// Tears down the current independent activity: it notifies targets, runs the matching
    /// sub-state exit with SSTI_NULO and releases any linked creature. Afterwards it clears the
    /// in-state flags and drops any pending cabin orientation. It returns ASR_ENFUNDAR only when
    /// the weapon is drawn and the caller did not pass FL_ALS_NO_ENFUNDA.
    /// </summary>
    private CAlemanScript.TAlSaRet AlSalirDelEstado_In(CAlemanScript.TFlagAlSalir uFlags) {
        CAlemanScript.TAlSaRet result = CAlemanScript.TAlSaRet.ASR_NORMAL;
        switch (this.m_EstadoIn) {
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO:
            // Notifies the target that it is no longer targeted before the sub-state exit runs.
            this.Notifica_TeDejoDeTarget(this.m_TargetVistoDisparadoInDIS);
            this.AlSalirDelSubEstadoActual_In_Disparando(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.m_pSentidos.SetDisparando(false);
            this.QuitaPegote();
            break;
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_MATA:
            this.AlSalirDelSubEstadoActual_In_DisparandoMata(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.m_pBicho.SetApartable(true);
            break;
        // Message 87 goes to the distracting target, which may be a dummy's creature. With no
        // target, nothing is sent.
        case CAlemanScript.TEstadoIndep.STI_DISTRAIDO:
            if (this.m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy() != null) {
                this.m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy().RecibeMensaje(87, null);
            }
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO:
            this.QuitaTrazaNaranja();
            this.AlSalirDelSubEstadoActual_In_AtendiendoAlemanAtontado(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            // The stunned soldier's flag 134217728 is cleared only if this soldier was the one
            // attending him. The record is wiped either way.
            if (this.m_bSiendoAtendidoPorMiATA) {
                this.m_bSiendoAtendidoPorMiATA = false;
                if (this.m_BichoAlemanAtontado_InATA.GetBicho() != null) {
                    this.m_BichoAlemanAtontado_InATA.GetBicho().GetFlags().Clear(134217728U);
                }
            }
            this.m_BichoAlemanAtontado_InATA.BorraVars();
            this.QuitaSecuenciaAleSiPuesta();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_VICTIMA:
            this.AlSalirDelSubEstadoActual_In_AtendiendoVictima(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_CADAVER:
            this.QuitaTrazaNaranja();
            this.AlSalirDelSubEstadoActual_In_AtendiendoCadaver(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.m_bHaMiradoCadaverInATC = false;
            this.QuitaPegote();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoEnemigoAgachado(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.QuitaPegote();
            break;
        case CAlemanScript.TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS:
            this.AlSalirDelSubEstadoActual_In_FrancotiradorGotoPos(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.QuitaPegote();
            this.SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_INICIAL);
            this.m_bModoFrancotiradorActivado = false;
            break;
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_QUIETO:
            // A linked spotlight receives message 218 only while m_bFocoAsociado is set and the
            // pointer is non-null.
            if (this.m_bFocoAsociado && this.m_pBichoFoco != null) {
                this.m_pBichoFoco.RecibeMensaje(218, null);
            }
            this.Notifica_TeDejoDeTarget(this.m_TargetVistoInDIQ);
            this.AlSalirDelSubEstadoActual_In_DisparandoQuieto(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.m_pBicho.SetApartable(true);
            this.QuitaPegote();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB:
            this.AlSalirDelSubEstadoActual_In_AtendiendoHab(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.QuitaPegote();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB_VACIO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoHabVacio(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_PISADAS:
            this.AlSalirDelSubEstadoActual_In_AtendiendoPisadas(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.QuitaPegote();
            this.m_pSentidos.m_Pisadas.SetPropietarioQueSigo(null);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoYendoASonido(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoEncarandoSonido(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_SENUELO:
            this.QuitaTrazaNaranja();
            this.AlSalirDelSubEstadoActual_In_AtendiendoSenuelo(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.QuitaPegote();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoNino(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO_VISTO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoNinoVisto(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_MISIONERO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoMisionero(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_EXPLOSION:
            this.QuitaPegote();
            this.AlSalirDelSubEstadoActual_In_AtendiendoExplosion(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_DISPARO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoDisparo(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_VIGIA:
            this.Notifica_TeDejoDeTarget(this.m_TargetVistoInDIV);
            this.AlSalirDelSubEstadoActual_In_DisparandoVigia(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        // Uses the same target record as quiet firing, and also clears flash flag 4.
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR:
            if (this.m_bFocoAsociado && this.m_pBichoFoco != null) {
                this.m_pBichoFoco.RecibeMensaje(218, null);
            }
            this.Notifica_TeDejoDeTarget(this.m_TargetVistoInDIQ);
            this.AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.m_pBicho.SetApartable(true);
            this.QuitaPegote();
            this.m_pBicho.FlagsFlash_Clear(4U);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_PERRO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoPerro(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_TABACO:
            this.QuitaTrazaNaranja();
            this.AlSalirDelSubEstadoActual_In_AtendiendoTabaco(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            // Message 168 carries this soldier's own creature and is skipped when he was only
            // smoking. The tobacco pointer is dropped in all cases.
            if (!this.m_bSoloFumarATT && this.m_pBichoTabaco != null) {
                this.m_pBichoTabaco.RecibeMensaje(168, this.m_pBicho);
            }
            this.m_pBichoTabaco = null;
            break;
        case CAlemanScript.TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON:
            // The facing angle comes from the x and y offset between the stored target and the
            // soldier. For example, a target at (10, 5) and a soldier at (4, 1) give the vector
            // (6, 4).
            if (this.m_bHayQueOrientarseAlSalirDeHabitaculo) {
                TAngulo angulo = default(TAngulo);
                float x = this.m_DescposOrientarseAlSalirDeHabitaculo.Posicion.x - this.m_pBicho.m_DescPos.Posicion.x;
                float y = this.m_DescposOrientarseAlSalirDeHabitaculo.Posicion.y - this.m_pBicho.m_DescPos.Posicion.y;
                angulo.SetFromVector(x, y);
                this.ArtilleroSalDelCanon(this.m_bHayQueOrientarseAlSalirDeHabitaculo, angulo);
            } else {
                this.ArtilleroSalDelCanon(false);
            }
            break;
        case CAlemanScript.TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON:
            this.AlSalirDelSubEstadoActual_In_ArtilleroVolviendoACanon(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA:
            // The stored orientation for this state is cleared first, and the sub-state exit runs
            // only after the soldier has left the weapon.
            this.m_DescPos_Orientar_In_CAE.DP_NULL();
            if (this.m_bHayQueOrientarseAlSalirDeHabitaculo) {
                TAngulo angulo = default(TAngulo);
                float x = this.m_DescposOrientarseAlSalirDeHabitaculo.Posicion.x - this.m_pBicho.m_DescPos.Posicion.x;
                float y = this.m_DescposOrientarseAlSalirDeHabitaculo.Posicion.y - this.m_pBicho.m_DescPos.Posicion.y;
                angulo.SetFromVector(x, y);
                this.ConductorArmaEstaticaSalDelArma(this.m_bHayQueOrientarseAlSalirDeHabitaculo, angulo);
            } else {
                this.ConductorArmaEstaticaSalDelArma(false);
            }
            this.AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA:
            this.AlSalirDelSubEstadoActual_In_GranaderoAtacaVentana(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            // Flag 16777216 is cleared only when no grenades are left, so a grenadier with
            // grenades keeps it. The same rule holds in the next two grenadier cases.
            if (this.m_uNumGranadas == 0U) {
                this.m_pBicho.GetFlags().Clear(16777216U);
            }
            break;
        case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO:
            this.AlSalirDelSubEstadoActual_In_GranaderoAtacaGrupo(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            if (this.m_uNumGranadas == 0U) {
                this.m_pBicho.GetFlags().Clear(16777216U);
            }
            break;
        case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS:
            this.AlSalirDelSubEstadoActual_In_GranaderoAtacaPosDesdePos(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            if (this.m_uNumGranadas == 0U) {
                this.m_pBicho.GetFlags().Clear(16777216U);
            }
            break;
        case CAlemanScript.TEstadoIndep.STI_ALEMAN_IR_PUNTOS:
            this.AlSalirDelSubEstadoActual_In_AlemanIrPuntos(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO:
            this.AlSalirDelSubEstadoActual_In_AlemanDormilonDurmiendo(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.QuitaPegote();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL:
            this.AlSalirDelSubEstadoActual_In_AtendiendoEnemigo_Facil(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_DOSIS_DE_VENENO:
            this.AlSalirDelSubEstadoActual_In_DosisDeVeneno(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            // Leaving the poison state turns the watcher and the senses back on.
            this.m_pVigilador.Activar();
            this.m_pSentidos.SetActivo();
            break;
        case CAlemanScript.TEstadoIndep.STI_CONTESTAR_EL_TELEFONO:
            this.AlSalirDelSubEstadoActual_In_ContestarElTelefono(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            if (this.m_pBichoTelefonoCET != null) {
                this.m_pBichoTelefonoCET.RecibeMensaje(237, null);
            }
            // Clears bits 0x100000 and 0x200000, then resets the destination, the phone pointer
            // and the timer. Message 237 is sent beforehand only if a phone was linked.
            this.m_uFlags &= 4293918719U;
            this.m_uFlags &= 4292870143U;
            this.m_descPosDestinoCET.DP_NULL();
            this.m_pBichoTelefonoCET = null;
            this.m_uTimerCET = 0U;
            break;
        case CAlemanScript.TEstadoIndep.STI_COGER_BOTELLA_TINTORRO:
            this.QuitaTrazaNaranja();
            this.AlSalirDelSubEstadoActual_In_CogerBotellaTintorro(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            break;
        case CAlemanScript.TEstadoIndep.STI_ATACAR_A_LECHES:
            this.AlSalirDelSubEstadoActual_In_AtacarALeches(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            // All AAL flags and the stored target are reset.
            this.m_uFlagsAAL = 0U;
            this.m_TargetVistoAAL.Clear();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_GARFIO:
            this.AlSalirDelSubEstadoActual_In_AtendiendoGarfio(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.m_descposTargetATG.DP_NULL();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_MOLOTOV:
            this.AlSalirDelSubEstadoActual_In_AtendiendoMolotov(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            this.m_DescposMolotovInATM.DP_NULL();
            break;
        case CAlemanScript.TEstadoIndep.STI_DANDO_ALARMA:
            this.QuitaSecuenciaAleSiPuesta();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_FOSO:
            this.QuitaTrazaNaranja();
            this.AlSalirDelSubEstadoActual_In_AtendiendoFoso(CAlemanScript.TSubEstadoIndep.SSTI_NULO);
            // Clears bit 0x800000 of m_uFlags.
            this.m_uFlags &= 4286578687U;
            break;
        case CAlemanScript.TEstadoIndep.STI_ENCOGIENDO_HOMBROS:
            this.QuitaSecuenciaAleSiPuesta();
            break;
        }
        this.UnSetFlagsDeEstado_In(this.m_EstadoIn);
        // With a drawn weapon and the default FL_ALS_NULO, the result becomes ASR_ENFUNDAR. With
        // FL_ALS_NO_ENFUNDA it stays normal.
        if ((uFlags & CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA) == 0 && this.m_pDisparador.TestArmaDesenfundada()) {
            result = CAlemanScript.TAlSaRet.ASR_ENFUNDAR;
        }
        // The cabin orientation request is dropped after any cannon or static-weapon exit has used
        // it.
        if (this.m_bHayQueOrientarseAlSalirDeHabitaculo) {
            this.m_bHayQueOrientarseAlSalirDeHabitaculo = false;
            this.m_DescposOrientarseAlSalirDeHabitaculo.DP_NULL();
        }
        // The soldier becomes movable aside only when no holstering is still pending.
        if (result == CAlemanScript.TAlSaRet.ASR_NORMAL) {
            this.m_pBicho.SetApartable(true);
        }
        return result;
    }
}
