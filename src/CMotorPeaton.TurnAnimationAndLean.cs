/*
 * Picks the animation modes of a ground-moving character. The modes cover turning, walking,
 * running, stairs, stealth, side-stepping and diving, and the code also keeps a running lean, a
 * slope lean and a point line for cables, poles and gutters. Turn methods take the signed gap
 * between the desired and current heading and choose a 180 or 90 degree turn animation, stand
 * still, or keep ordinary movement. GestionaAnimAdicional dispatches each tick by activity type.
 * The horizontal handler first steps m_fInclinacionCorriendo toward m_fInclinacionCorriendoDeseada
 * and then calls UpdateAnimCorriendo, which may latch m_bPreGirandoGotoBuscador and set a new
 * desired lean near a goto destination. The RecalculaEstadoFisico methods pick the physical state
 * from the terrain of a sector.
 */
using UnityEngine;

//CMotorPeaton. Movimiento básico terrestre de un humano
public partial class CMotorPeaton : CMotor
{
    // ------------------ GIROS ---------------

    private void SetAnimModoGiro(TAngulo AnguloDeseado)
    {
        // The flag is cleared first, so it stays true only when a branch below actually starts a
        // turn animation; every fallback path leaves it false.
        m_bGirandoConAnim = false;
        switch (m_ModoHorizontalMotor)
        {
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
                // Characters without walking-turn animations skip all angle checks and go straight
                // to the standing-still horizontal mode.
                if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_GIRO_ANDANDO))
                {
                    // Head angling is inhibited as soon as a turn is considered, and this happens
                    // even when the angle then turns out too small for a turn animation;
                    // DesactivaModoGiro is what turns it back on.
                    m_pBicho.Anim_SetInhibeAngulaCabeza(true);

                    TAngulo AngDif = new TAngulo();
                    // AngDif keeps the sign of desired minus current heading, and that signed
                    // value is passed to the turn so the animation knows which side to turn
                    // toward.
                    AngDif.SetResta(AnguloDeseado, m_pBicho.GetAngulo());

                    TAngulo AngDifAbs = TAngulo.c_ZeroAng;
                    // The distance from zero to AngDif gives the size of the gap, which the
                    // thresholds below compare against; for example a gap of -120 degrees counts
                    // as 120.
                    AngDifAbs = AngDifAbs.GetDistancia(AngDif);

                    // Moving thresholds: above 110 degrees plays a 180 turn, above 45 plays a 90
                    // turn, anything smaller stands still. A 70 degree gap, for example, fails the
                    // first test and passes the second, so it gets the 90 variant.
                    if (AngDifAbs.EsMayorQue(TAngulo.MakeAnguloGrados(110f)))
                    {
                        m_bGirandoConAnim = true;
                        // The turn mode comes from the walking variation, and SetModoGiroSafe
                        // covers the case where that variation has no such turn.
                        TModoGiro ModoGiro = ClassVariacionesAndar.GetMGiro180VariacionAndar(m_uVariacionAndar);
                        SetModoGiroSafe(ModoGiro, AngDif);
                    }
                    else
                    {
                        if (AngDifAbs.EsMayorQue(TAngulo.c_45_Ang))
                        {
                            m_bGirandoConAnim = true;
                            TModoGiro ModoGiro = ClassVariacionesAndar.GetMGiro90VariacionAndar(m_uVariacionAndar);
                            SetModoGiroSafe(ModoGiro, AngDif);
                        }
                        else SetAnimModoHorizontalParado();
                    }
                }
                else
                {
                    //por ejemplo un robot sin animaciones de giro
                    SetAnimModoHorizontalParado();
                }
                break;

            // Crouched turns need the crawling animations; without them the character just stands
            // still in its horizontal mode.
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO:
                if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_ARRASTRARSE))
                {
                    // The turn speed is set to 4 degrees before any threshold is checked, so it
                    // applies even when no crawl-turn animation ends up chosen.
                    SetVelGiro(TAngulo.MakeAnguloGrados(4f));

                    m_pBicho.Anim_SetInhibeAngulaCabeza(true);

                    TAngulo AngDif = new TAngulo();
                    AngDif.SetResta(AnguloDeseado, m_pBicho.GetAngulo());

                    TAngulo AngDifAbs = TAngulo.c_ZeroAng;
                    AngDifAbs = AngDifAbs.GetDistancia(AngDif);

                    if (AngDifAbs.EsMayorQue(TAngulo.MakeAnguloGrados(110f)))
                    {
                        m_bGirandoConAnim = true;
                        // The advance mode is cleared before the turn is set, as SetModoGiroSafe
                        // does. Here the crawl turns are fixed modes, so the walking fallback is
                        // not needed.
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                        m_UsaAnim.SetModoGiro(TModoGiro.MG_ARRASTRANDOSE_180, AngDif);
                    }
                    else
                    {
                        if (AngDifAbs.EsMayorQue(TAngulo.c_45_Ang))
                        {
                            m_bGirandoConAnim = true;
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                            m_UsaAnim.SetModoGiro(TModoGiro.MG_ARRASTRANDOSE_90, AngDif);
                        }
                        else SetAnimModoHorizontalParado();
                    }
                }
                else SetAnimModoHorizontalParado();
                break;

            // When carrying something, the same thresholds apply, but the 180 and 90 modes come
            // from the carrying variation rather than the walking one.
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO:
                if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_GIRO_ANDANDO))
                {
                    m_pBicho.Anim_SetInhibeAngulaCabeza(true);

                    TAngulo AngDif = new TAngulo();
                    AngDif.SetResta(AnguloDeseado, m_pBicho.GetAngulo());

                    TAngulo AngDifAbs = TAngulo.c_ZeroAng;
                    AngDifAbs = AngDifAbs.GetDistancia(AngDif);

                    if (AngDifAbs.EsMayorQue(TAngulo.MakeAnguloGrados(110f)))
                    {
                        m_bGirandoConAnim = true;
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                        m_UsaAnim.SetModoGiro(TVariacionLlevandoAlgo.GetModoGiro180(m_uVariacionLlevandoAlgo), AngDif);
                    }
                    else
                    {
                        if (AngDifAbs.EsMayorQue(TAngulo.c_45_Ang))
                        {
                            m_bGirandoConAnim = true;
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                            m_UsaAnim.SetModoGiro(TVariacionLlevandoAlgo.GetModoGiro90(m_uVariacionLlevandoAlgo), AngDif);
                        }
                        else SetAnimModoHorizontalParado();
                    }
                }
                else SetAnimModoHorizontalParado();
                break;

            // While swimming, nothing is changed: there is no turn animation and no standing
            // fallback, and m_bGirandoConAnim stays false.
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
                //nada
                break;

            // Any other horizontal mode, such as hunched, has no turn animation here and goes to
            // the standing-still horizontal mode.
            default:
                SetAnimModoHorizontalParado();
                break;
        }
    }

    /// <summary>
    /// This is the in-place version of the turn choice. It acts only during horizontal activity and
    /// uses lower thresholds than the moving version: above 90 degrees a 180 turn, above 45 a 90
    /// turn, above 6 ordinary horizontal movement, and otherwise stand still.
    /// </summary>
    private void SetAnimModoGiroParado(TAngulo AnguloDeseado)
    {
        m_bGirandoConAnim = false;
        // m_uTipoActividad is stored as a number and cast here; for any non-horizontal activity
        // the method only clears m_bGirandoConAnim.
        TipoActividad TipoAct = (TipoActividad)this.m_uTipoActividad;

        if (TipoAct == TipoActividad.ACTIVIDAD_HORIZONTAL)
        {
            switch (m_ModoHorizontalMotor)
            {
                case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
                    if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_GIRO_PARADO)) //con el flag de giro parado no hace falta más
                    {
                        m_pBicho.Anim_SetInhibeAngulaCabeza(true);

                        TAngulo AngDif = new TAngulo();
                        AngDif.SetResta(AnguloDeseado, m_pBicho.GetAngulo());

                        TAngulo AngDifAbs = TAngulo.c_ZeroAng;
                        AngDifAbs = AngDifAbs.GetDistancia(AngDif);

                        // The threshold is 90 here rather than the 110 used while moving, so a 100
                        // degree gap gives a standing 180 turn but a walking 90 turn.
                        if (AngDifAbs.EsMayorQue(TAngulo.c_90_Ang))
                        {
                            m_bGirandoConAnim = true;
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                            TModoGiro ModoGiro = ClassVariacionesAndar.GetMGiroParado180VariacionAndar(m_uVariacionAndar);
                            SetModoGiroSafe(ModoGiro, AngDif);
                        }
                        else
                        {
                            // The gap size is recomputed from the same AngDif, so it holds the
                            // same value as before.
                            AngDifAbs = TAngulo.c_ZeroAng;
                            AngDifAbs = AngDifAbs.GetDistancia(AngDif);
                            if (AngDifAbs.EsMayorQue(TAngulo.c_45_Ang))
                            {
                                m_bGirandoConAnim = true;
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                                TModoGiro ModoGiro = ClassVariacionesAndar.GetMGiroParado90VariacionAndar(m_uVariacionAndar);
                                SetModoGiroSafe(ModoGiro, AngDif);
                            }
                            else
                            {
                                AngDifAbs = TAngulo.c_ZeroAng;
                                AngDifAbs = AngDifAbs.GetDistancia(AngDif);
                                // Small gaps do not get a turn animation. A 20 degree gap, for
                                // example, uses ordinary horizontal movement to rotate, while a 4
                                // degree gap just stands still.
                                if (AngDifAbs.EsMayorQue(TAngulo.MakeAnguloGrados(6f))) SetAnimModoHorizontal();
                                else SetAnimModoHorizontalParado();
                            }
                        }
                    }
                    else SetAnimModoHorizontal();
                    break;

                case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO:
                    // The crouched in-place turn uses the same 90/45/6 degree ladder with the
                    // crawl animations; without the crawling flag it falls back to ordinary
                    // horizontal movement, not to standing still.
                    if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_ARRASTRARSE))
                    {
                        m_pBicho.Anim_SetInhibeAngulaCabeza(true);

                        TAngulo AngDif = new TAngulo();
                        AngDif.SetResta(AnguloDeseado, m_pBicho.GetAngulo());

                        TAngulo AngDifAbs = TAngulo.c_ZeroAng;
                        AngDifAbs = AngDifAbs.GetDistancia(AngDif);

                        if (AngDifAbs.EsMayorQue(TAngulo.c_90_Ang))
                        {
                            m_bGirandoConAnim = true;
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                            m_UsaAnim.SetModoGiro(TModoGiro.MG_ARRASTRANDOSE_180, AngDif);
                        }
                        else
                        {
                            AngDifAbs = TAngulo.c_ZeroAng;
                            AngDifAbs = AngDifAbs.GetDistancia(AngDif);
                            if (AngDifAbs.EsMayorQue(TAngulo.c_45_Ang)) //== MAKE_ANGULO_GRADOS(45) == 0.78539f
                            {
                                m_bGirandoConAnim = true;
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                                m_UsaAnim.SetModoGiro(TModoGiro.MG_ARRASTRANDOSE_90, AngDif);
                            }
                            else
                            {
                                AngDifAbs = TAngulo.c_ZeroAng;
                                AngDifAbs = AngDifAbs.GetDistancia(AngDif);
                                if (AngDifAbs.EsMayorQue(TAngulo.MakeAnguloGrados(6f))) SetAnimModoHorizontal();
                                else SetAnimModoHorizontalParado();
                            }
                        }
                    }
                    else SetAnimModoHorizontal();
                    break;

                default: //MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO y MODO_HORIZONTAL_MOTOR_ENCORVADO incluidos
                    SetAnimModoHorizontal(); //de momento aquí no diferenciamos "estático" del "ligeramente desplazándose" de los de siempre
                    break;
            }
        }
    }

    /// <summary>
    /// The static version only turns with animation when lying down with crawling animations
    /// available. Every other static case calls SetAnimModoEstatico, and non-static activity
    /// changes nothing but the flag.
    /// </summary>
    private void SetAnimModoGiroEstatico(TAngulo AnguloDeseado)
    {
        m_bGirandoConAnim = false;
        TipoActividad TipoAct = (TipoActividad)this.m_uTipoActividad;

        if (TipoAct == TipoActividad.ACTIVIDAD_ESTATICA)
        {
            switch (m_ModoEstaticoMotor)
            {
                case ModoEstaticoMotor.MODO_ESTATICO_MOTOR_TUMBADO:
                    if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_ARRASTRARSE))
                    {
                        m_pBicho.Anim_SetInhibeAngulaCabeza(true);

                        TAngulo AngDif = new TAngulo();
                        AngDif.SetResta(AnguloDeseado, m_pBicho.GetAngulo());

                        TAngulo AngDifAbs = TAngulo.c_ZeroAng;
                        AngDifAbs = AngDifAbs.GetDistancia(AngDif);

                        // Lying turns use the same 90 and 45 degree thresholds as crouched
                        // in-place turns, but below 45 they return to the static mode with no 6
                        // degree band.
                        if (AngDifAbs.EsMayorQue(TAngulo.c_90_Ang))
                        {
                            m_bGirandoConAnim = true;
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                            m_UsaAnim.SetModoGiro(TModoGiro.MG_ARRASTRANDOSE_180, AngDif);
                        }
                        else
                        {
                            AngDifAbs = TAngulo.c_ZeroAng;
                            AngDifAbs = AngDifAbs.GetDistancia(AngDif);

                            if (AngDifAbs.EsMayorQue(TAngulo.c_45_Ang))
                            {
                                m_bGirandoConAnim = true;
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                                m_UsaAnim.SetModoGiro(TModoGiro.MG_ARRASTRANDOSE_90, AngDif);
                            }
                            else SetAnimModoEstatico();
                        }
                    }
                    else SetAnimModoEstatico();
                    break;

                default:
                    SetAnimModoEstatico();
                    break;
            }
        }
    }

    /// <summary>
    /// Side-stepping cancels any turn, which also lets the head angle again, and clears the idle
    /// mode. m_bDeLadoDerecho then picks the right or left side-walk advance.
    /// </summary>
    private void SetAnimModoDeLado()
    {
        DesactivaModoGiro();
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
        if (m_bDeLadoDerecho) m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO_LADO_DER);
        else m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO_LADO_IZQ);
    }

    /// <summary>
    /// Stealth is decided by the character itself; this motor only reads it.
    /// </summary>
    private bool DeboPonermeSigiloso()
    {
        return m_pBicho.EstaSigiloso();
    }

    // ------------------ QUIETO DE PIE ---------------
    private void PonModoQuietoDePie()
    {
        //los modos especiales mandan!
        if (DeboPonermeSigiloso()) m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_SIGILOSO);
        else m_UsaAnim.SetModoQuieto(ClassVariacionesAndar.GetMQuietoVariacionAndar(m_uVariacionAndar));
    }

    /// <summary>
    /// This undoes the head-angle inhibition that every turn branch above sets, so it has to run
    /// when a turn ends or the head stays locked.
    /// </summary>
    private void DesactivaModoGiro()
    {
        m_UsaAnim.SetModoGiro(TModoGiro.MG_NINGUNO);
        m_pBicho.Anim_SetInhibeAngulaCabeza(false);
    }

    // ------------------ MOVIMIENTO LINEAL ANDANDO / CORRIENDO ---------------
    private void UpdateAnimCorriendo()
    {
        //para que se inclinen cuando van corriendo (ahora solo la varAndar default)

        if (!m_bPreGirandoGotoBuscador) //si no estoy pregirando en el gotoBusc es que estoy en la anim de correr (si estoy pregirando seguiré en anim es de giro y no debo tocarlas aún, pq entonces pierdo el giro y se incorpora antes de terminarlo)
        {
            // This happens only once: on the first tick after a turn animation starts, the walking
            // variation is set and the flag is cleared, so running variations take over from the
            // next tick.
            if (m_bPrimerTickTrasGiroComienzo && m_bGirandoConAnim) //si venimos de iniciar un giro con animación, no podemos poner ya las vars de correr, sino que deja de girar (solo la primerísima vez)!!!
            {
                m_bPrimerTickTrasGiroComienzo = false;
                PonAnimVariacionesAndando();
            }
            else
            {
                PonAnimVariacionesCorriendo();
            }
        }

        //por sectores interesantes
        if (m_pBicho.GetSector().EsEscalera()) //(y en espacio aéreo)
        {
            // A higher Z than on the previous tick means climbing, so equal or lower Z counts as
            // going down. This method calls GetSector without a null check and relies on its
            // caller having already checked it.
            if (m_fZAntigua < m_pBicho.m_DescPos.Posicion.z)
            {
                if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_CORRER_SUBIR_ESCALERAS))
                    m_UsaAnim.SetModoAvance(TModoAvance.MA_CORRIENDO_SUBIR_ESCALERAS);
            }
            else if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_CORRER_BAJAR_ESCALERAS))
                m_UsaAnim.SetModoAvance(TModoAvance.MA_CORRIENDO_BAJAR_ESCALERAS);
        }
        else
        {
            bool bSeteadoOk = false;
            // Running lean is only handled for walking variation 0.
            if (m_uVariacionAndar == 0)
            {
                //si estamos yendo a GOTOVEL GOTOBUSCADOR o HACIAPUNTO (intermedios esporádicos del BREAKING TRUST) y tenemos las inclinaciones al correr (aunque no estamos corriendo, pero no pasa nada, las ponemos igualmente) nos inclinamos
                EstadosMotorPeaton Estado = (EstadosMotorPeaton)m_uEstado;
                switch (Estado)
                {
                    // GOTOVEL allows leaning but never starts a pre-turn, so the check below
                    // always resets its desired lean to 0.
                    case EstadosMotorPeaton.STIN_GOTOVEL:
                        bSeteadoOk = true;
                        break;

                    case EstadosMotorPeaton.STIN_GOTOBUSCADOR:
                    case EstadosMotorPeaton.STIN_BREAKING_HACIAPUNTO:
                    case EstadosMotorPeaton.STIN_BREAKING_FIN:
                        //gotoBusc------
                        if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_GIRAR_CORRIENDO) && //bien!
                            !m_bPreGirandoGotoBuscador && //bien!

                            m_TipoFinGotoBuscador != TFinGotoBusc.FINGOTOBUSC_NINGUNO)
                        {
                            // NUM_FRAMES_PREGIRO_TUMBADO_2 is the limit that the ratio below is
                            // compared against.
                            float fNumFramesPreGiroTumbado2 = NUM_FRAMES_PREGIRO_TUMBADO_2;

                            // The Dist2VectorXY value between destination and position is divided
                            // by the square of the desired speed. For example, a value of 400 at
                            // speed 2 gives 100. With zero speed, float division gives infinity
                            // (or NaN when the distance term is also 0), and both make the test
                            // below false.
                            float fDistRecorrerInclinado = GlobalMembers.Dist2VectorXY(m_Destino, m_pBicho.m_DescPos.Posicion) / (GetVelDeseada() * GetVelDeseada());

                            // Once this is true, the outer guards skip both the running reset at
                            // the top and this branch, so the flag stays set; nothing in this
                            // method clears it.
                            m_bPreGirandoGotoBuscador = fDistRecorrerInclinado <= fNumFramesPreGiroTumbado2;

                            if (m_bPreGirandoGotoBuscador)
                            {
                                // Ending on the left asks for a lean of -1, and any other side
                                // asks for +1.
                                m_fInclinacionCorriendoDeseada = m_TipoFinGotoBuscador == TFinGotoBusc.FINGOTOBUSC_IZQ ? -1f : 1f;
                            }
                        }
                        bSeteadoOk = true;
                        //-----------
                        break;
                }

                // Leaning needs a leaning state and also running-lean sequences for this
                // character.
                if (bSeteadoOk && m_bTieneSecuenciasInclinarseCorriendo)
                {
                    // Unless a pre-turn toward a known side is in progress, the desired lean goes
                    // back to upright.
                    if (m_TipoFinGotoBuscador == TFinGotoBusc.FINGOTOBUSC_NINGUNO || !m_bPreGirandoGotoBuscador)
                    {
                        m_fInclinacionCorriendoDeseada = 0f;
                    }

                    // The advance mode follows the current lean, which is stepped toward the
                    // desired value before this method runs. When the lean is exactly 0, the
                    // running advance set earlier stays in place.
                    if (m_fInclinacionCorriendo > 0)
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_CORRIENDO_DER);
                    else if (m_fInclinacionCorriendo < 0)
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_CORRIENDO_IZQ);
                }
            }
        }
    }

    /// <summary>
    /// The walking variation is set on every tick, then stealth may replace it, and the stairs
    /// check comes last so it overrides both.
    /// </summary>
    private void UpdateAnimAndando()
    {
        //le setteamos o el sigilo o la de andar normal
        PonAnimVariacionesAndando();

        // Unlike the running version, the base walking variation above is applied even during a
        // pre-turn; only the stealth override is skipped.
        if (!m_bPreGirandoGotoBuscador) //si no estoy pregirando en el gotoBusc es que estoy en la anim de andar (si estoy pregirando seguiré en anim es de giro y no debo tocarlas aún, pq entonces pierdo el giro y se incorpora antes de terminarlo)
        {
            //me pongo sigiloso si debo!
            if (DeboPonermeSigiloso()) m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO_SIGILOSO);
        }

        //por sectores interesantes
        if (m_pBicho.GetSector() != null && m_pBicho.GetSector().EsEscalera()) // (y en espacio aéreo)
        {
            // As with running, equal Z counts as going down. Here the sector is null-checked
            // because this method does its own stairs test.
            if (m_fZAntigua < m_pBicho.m_DescPos.Posicion.z)
            {
                if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_ANDAR_SUBIR_ESCALERAS))
                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO_SUBIR_ESCALERAS);
            }
            else
            {
                if (m_FlagsAnims.IsSet(CDatosHumano.TOFAnim.ANIM_HUMANO_ANDAR_BAJAR_ESCALERAS))
                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO_BAJAR_ESCALERAS);
            }
        }
    }

    //les ponemos sus animaciones especiales si procede (cuidado con esto, que las estáticas se hacen a parte setteándolas fuera, y el resto SIEMPRE dependen de un tick de su update
    private void PonAnimVariacionesAndando()
    {
        // The mode is chosen only from the horizontal motor mode; static settings are applied
        // elsewhere, so this has to be repeated on every update tick.
        switch (m_ModoHorizontalMotor) //no me importa la maquina de estados interna
        {
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
                //según el tipo de variación de andar que tenga
                m_UsaAnim.SetModoAvance(ClassVariacionesAndar.GetMAndarVariacionAndar(m_uVariacionAndar));
                break;

            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ENCORVADO:
                m_UsaAnim.SetModoAvance(TModoAvance.MA_ENCORVADO);
                break;

            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO:
                m_UsaAnim.SetModoAvance(TVariacionLlevandoAlgo.GetModoAvance(m_uVariacionLlevandoAlgo));
                break;

            // Any mode not listed, crouched and swimming included, falls back to plain walking.
            default: //por ejemplo los estáticos
                m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO);
                break;
        }
    }

    /// <summary>
    /// Carrying and other unlisted modes run with plain MA_CORRIENDO, as they have no running
    /// variation here.
    /// </summary>
    private void PonAnimVariacionesCorriendo()
    {
        switch (m_ModoHorizontalMotor) //no me importa la maquina de estados interna
        {
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
                //según el tipo de variación de andar que tenga
                m_UsaAnim.SetModoAvance(ClassVariacionesAndar.GetMCorrerVariacionAndar(m_uVariacionAndar));
                break;

            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ENCORVADO:
                m_UsaAnim.SetModoAvance(TModoAvance.MA_ENCORVADO_CORRIENDO);
                break;

            default:
                m_UsaAnim.SetModoAvance(TModoAvance.MA_CORRIENDO);
                break;
        }
    }

    //todos los giros deben ser llamados con esta función, para que se seteen todas las cosas correctamente
    private void SetModoGiroSafe(TModoGiro ModoGiro, TAngulo GiroRealDeseado)
    {
        // A variation with no turn animation gives MG_NINGUNO. In that case walking is restored
        // and the turn cleared, so the character is not left with advance MA_NINGUNO.
        if (ModoGiro != TModoGiro.MG_NINGUNO)
        {
            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
            m_UsaAnim.SetModoGiro(ModoGiro, GiroRealDeseado);
        }
        else
        {
            m_UsaAnim.SetModoAvance(ClassVariacionesAndar.GetMAndarVariacionAndar(m_uVariacionAndar));
            m_UsaAnim.SetModoGiro(TModoGiro.MG_NINGUNO);
        }
    }

    private void GestionaAnimAdicional()
    {
        // Nothing is done without an animator, and an existing point line is then left untouched
        // as well.
        if (m_pBicho.GetAnimador() != null)
        {
            // Start by assuming any existing point line must be ended; only the cable, gutter and
            // pole branch clears this, so leaving those activities ends and drops the line.
            bool bSetearCordonUmbilical = m_pLineaPuntos != null;
            TipoActividad TipoAct = (TipoActividad)this.m_uTipoActividad;
            switch (TipoAct)
            {
                case TipoActividad.ACTIVIDAD_HORIZONTAL:
                    GestionaAnimAdicionalActividadHorizontal();
                    break;

                case TipoActividad.ACTIVIDAD_3DFREE:
                    GestionaAnimAdicionalActividad3DFree();
                    break;

                case TipoActividad.ACTIVIDAD_ESTATICA: //PELIGRO! CUIDADO CON ESTA
                    break;

                case TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO:
                    break;

                case TipoActividad.ACTIVIDAD_ESQUINA:
                    break;

                case TipoActividad.ACTIVIDAD_ESCALANDO:
                    break;

                case TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO:
                    break;

                case TipoActividad.ACTIVIDAD_PEGADO_PARED:
                    break;

                case TipoActividad.ACTIVIDAD_TREPANDO:
                    break;

                case TipoActividad.ACTIVIDAD_ARRASTRANDO_CABLE_GARFIO:
                    break;

                //cables, postes y canalones
                case TipoActividad.ACTIVIDAD_PASANDO_CABLE:
                case TipoActividad.ACTIVIDAD_PASANDO_CANALON:
                case TipoActividad.ACTIVIDAD_TREPANDO_POSTE:

                    // The line is anchored at the ground below the character. For example, with
                    // the character at z 300 and ground at 120, Pos.z becomes 120 and
                    // AlturaVertical 180.
                    TVector3 Pos = m_pBicho.m_DescPos.Posicion;
                    if (m_pBicho.GetSector() != null)
                    {
                        Pos.z = m_pBicho.GetSector().GetAltura(Pos);
                        float AlturaVertical = m_pBicho.m_DescPos.Posicion.z - Pos.z;

                        // The first tick creates and initialises the line; later ticks only move
                        // it, update its height and run it.
                        if (m_pLineaPuntos == null)
                        {
                            m_pLineaPuntos = new CLineaPuntos();
                            m_pLineaPuntos.Init(Pos, m_pBicho.m_nEscenario, AlturaVertical);
                        }
                        else
                        {
                            m_pLineaPuntos.SetPos(Pos);
                            m_pLineaPuntos.SetAltura(AlturaVertical);
                            m_pLineaPuntos.Run();
                        }

                        // With no sector this stays true, so the line is ended that tick.
                        bSetearCordonUmbilical = false; //en vez hacemos esto
                    }

                    break;
            }

            if (bSetearCordonUmbilical)
            {
                if (m_pLineaPuntos != null) m_pLineaPuntos.End();
                m_pLineaPuntos = null;
            }
        }
    }

    /// <summary>
    /// Only swimming, the upright walking modes and crouching have extra handling here; every other
    /// mode does nothing.
    /// </summary>
    private void GestionaAnimAdicionalActividadHorizontal()
    {
        switch (m_ModoHorizontalMotor)
        {
            default:
                //nada
                break;

            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
                TVector3 PosNadando = m_pBicho.m_DescPos.Posicion;
                // While swimming, the sort position is forced 50 units below the character.
                PosNadando.z += -50f;
                m_pBicho.Anim_FuerzaPosOrdenacion(PosNadando);
                // The render volume height uses the walking mode info.
                m_pBicho.Anim_SetAlturaVolRender(s_GestorCambioModo.GetInfoModoDestino(CBicho.TEstadoFisico.FST_ANDANDO).fAlturaBicho);
                break;

            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ENCORVADO:
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO:

                // When carrying, no running or walking advance update is done at all.
                if (this.m_pBicho.GetSector() != null && this.m_ModoHorizontalMotor != ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO) //si llevo algo, no me importa tanto el recorrido, paso de él
                {
                    // Updates happen only while an advance is playing and not about to be removed,
                    // or while one is wanted.
                    if ((m_pBicho.GetAnimador().GetModoAvanceActual() != TModoAvance.MA_NINGUNO && !m_UsaAnim.QuiereQuitarModoAvance()) || m_UsaAnim.GetModoAvanceDeseado() != TModoAvance.MA_NINGUNO)
                    {
                        if (m_bCorriendo)
                        {
                            // The lean before this step is kept so a change of sign can be
                            // detected.
                            float fPosIncorporacionCorriendo = this.m_fInclinacionCorriendo;
                            if (m_fInclinacionCorriendoDeseada != m_fInclinacionCorriendo)
                            {
                                // The lean moves 0.2 per tick toward the desired value, so 0 to 1
                                // takes about five ticks. Float rounding can leave it just past 1
                                // or -1, and the clamp catches that.
                                m_fInclinacionCorriendo += m_fInclinacionCorriendoDeseada > m_fInclinacionCorriendo ? 0.2f : -0.2f;
                                //seguridad
                                if (m_fInclinacionCorriendo > 1f) m_fInclinacionCorriendo = 1f;
                                if (m_fInclinacionCorriendo < -1f) m_fInclinacionCorriendo = -1f;

                                if (m_fInclinacionCorriendoDeseada == 0)
                                {
                                    // When returning upright, 0.2 steps may skip past zero or stop
                                    // just short of it. A sign change, or a size below
                                    // ACELERACION_MAX_DEFECTO, snaps the lean to exactly 0.
                                    if (m_fInclinacionCorriendo * fPosIncorporacionCorriendo < 0 || Unity.Mathematics.math.abs(m_fInclinacionCorriendo) < ACELERACION_MAX_DEFECTO)//estoy pasándome el setpoint postirada
                                    {
                                        m_fInclinacionCorriendo = 0;
                                    }
                                }

                            }

                            // The lean is stepped before this call so UpdateAnimCorriendo picks
                            // the advance from the updated value.
                            UpdateAnimCorriendo();
                        }
                        else UpdateAnimAndando();
                    }
                }
                break;

            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO:
                // Crouched characters only get the slope lean, and only when a sector is known.
                if (this.m_pBicho.GetSector() != null) GestionaInclinacion();
                break;
        }
    }

    private void GestionaAnimAdicionalActividad3DFree()
    {
        switch (m_Modo3DFreeMotor)
        {
            case Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO:
                // Diving counts as moving above speed 1 or while the accelerated-keys flag is set;
                // otherwise the diving idle is used.
                if (GetVel() > 1f || m_bRunAceleradoTeclas)
                {
                    switch (m_enmTipoAnimalTorsionable)
                    {
                        case TTipoAnimalTorsionable.TAT_MORSA:
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_MORSA);
                            break;
                        case TTipoAnimalTorsionable.TAT_COCODRILO:
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_COCODRILO);
                            break;

                        case TTipoAnimalTorsionable.TAT_NINGUNO:
                            // Characters with no torsion type switch to the fast dive above the
                            // normal key speed.
                            if (GetVel() > m_fVelTeclasNormal) m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_RAPIDO);
                            else m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO);
                            break;

                        // Other torsion types leave the advance mode unchanged.
                        default:
                            break;
                    }
                }
                else
                {
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
                }
                break;
        }

        // Slope lean runs after the diving choice in every 3D-free mode, not only when diving.
        GestionaInclinacion();
    }

    /// <summary>
    /// The pad-controlled path does the same extra animation handling as the normal one.
    /// </summary>
    private void GestionaAnimAdicionalControlPad()
    {
        GestionaAnimAdicional();
    }

    private void GestionaInclinacion()
    {
        if (m_pBicho.GetSector() != null)
        {
            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TUMBADO)
            {
                // Activity 11 is compared as a raw number; for it, as for any state other than
                // crouched or lying, the method goes on to the pitch decay below.
                if (m_uTipoActividad != 11) //ojo con la correspondencia de número con tipo enum
                {
                    //vector normalizado en la dirección del bicho
                    TVector2 vPosRelativaAdelante = new TVector2();
                    // Sine and cosine of the heading give a unit forward vector in XY.
                    m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
                    vPosRelativaAdelante.x = fCos;
                    vPosRelativaAdelante.y = fSin;

                    //altura del suelo en la posición del bicho
                    TVector3 vPosAdelanteBase = m_pBicho.m_DescPos.Posicion;
                    // This is the ground height right under the character, used as the base for
                    // both slope angles.
                    vPosAdelanteBase.z = m_pBicho.GetSector().GetAltura(vPosAdelanteBase);

                    TVector3 vPosAdelante = m_pBicho.m_DescPos.Posicion;
                    vPosAdelante.x += vPosRelativaAdelante.x * 10f;
                    vPosAdelante.y += vPosRelativaAdelante.y * 10f;

                    TVector3 vPosInicioSectorAdelante = new TVector3();
                    TSector pSectorAdelante = null;
                    // The front probe is 10 units ahead. If the trace returns false, the probe
                    // moves to vPosInicioSectorAdelante, and pSectorAdelante is the sector the
                    // trace reports.
                    if (!m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, vPosAdelante, m_pBicho.GetSector(), 10f, 10f, ref pSectorAdelante, ref vPosInicioSectorAdelante))
                        vPosAdelante = vPosInicioSectorAdelante;

                    // The rear probe uses the same facing vector, scaled by
                    // OFFSET_PARA_CALCULO_INCLINACION_ATRAS instead of 10.
                    TVector3 vPosRelativaAtras = new TVector3();
                    vPosRelativaAtras.x = fCos;
                    vPosRelativaAtras.y = fSin;

                    //altura del suelo en la posición del bicho
                    TVector3 vPosAtrasBase = m_pBicho.m_DescPos.Posicion;
                    vPosAtrasBase.z = m_pBicho.GetSector().GetAltura(vPosAtrasBase);

                    TVector3 vPosAtras = m_pBicho.m_DescPos.Posicion;
                    vPosAtras.x += vPosRelativaAtras.x * OFFSET_PARA_CALCULO_INCLINACION_ATRAS;
                    vPosAtras.y += vPosRelativaAtras.y * OFFSET_PARA_CALCULO_INCLINACION_ATRAS;

                    TVector3 vPosInicioSectorAtras = new TVector3();
                    TSector pSectorAtras = null;
                    if (!m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, vPosAtras, m_pBicho.GetSector(), 10f, 10f, ref pSectorAtras, ref vPosInicioSectorAtras))
                        vPosAtras = vPosInicioSectorAtras;

                    //si alguno de los dos no es horizontal
                    if (!(pSectorAdelante.EsHorizontal() && pSectorAtras.EsHorizontal()))
                    {
                        //adelante
                        float fDistAdelanteXY = GlobalMembers.DistVectorXY(vPosAdelante, vPosAdelanteBase);
                        // Each probe height is read from the sector found by its trace, while its
                        // XY distance is measured from the base point at the character.
                        vPosAdelante.z = pSectorAdelante.GetAltura(vPosAdelante);

                        //atrás
                        float fDistAtrasXY = GlobalMembers.DistVectorXY(vPosAtras, vPosAtrasBase);
                        vPosAtras.z = pSectorAtras.GetAltura(vPosAtras);

                        //angulito
                        TAngulo AngulitoAtras = new TAngulo();
                        // The rear angle is atan2 of base height minus rear height over their XY
                        // distance.
                        AngulitoAtras.SetAtan2(vPosAtrasBase.z - vPosAtras.z, fDistAtrasXY);

                        TAngulo Angulito = new TAngulo();
                        // The front angle is atan2 of front height minus base height over their XY
                        // distance. For example, ground 5 higher at 10 units gives about 26.6
                        // degrees.
                        Angulito.SetAtan2(vPosAdelante.z - vPosAtrasBase.z, fDistAdelanteXY);

                        // Different front and rear angles use the multi-part lean. Equal nonzero
                        // angles use a single lean, and equal zero angles set it flat.
                        if (!(Angulito.EsIgual(AngulitoAtras))) m_pBicho.Anim_SetInclinacionMultipleHumano(AngulitoAtras.GetRadianes(), Angulito.GetRadianes()); //nuevo sistema multi-inclinación peaton
                        else if (!AngulitoAtras.EsIgual(TAngulo.c_ZeroAng)) m_pBicho.Anim_SetInclinacionHumano(AngulitoAtras.GetRadianes());
                        else m_pBicho.Anim_SetInclinacionHumano(0f);
                    }
                    else m_pBicho.Anim_SetInclinacionHumano(0f);
                    // The return skips the pitch decay below, so the decay only runs when no slope
                    // lean was computed.
                    return;
                }
            }
        }

        // Outside activity 10, any leftover pitch shrinks by FACTOR_INERCIA_PITCH on each call.
        // With a factor of 0.5, for example, 10 would become 5, then 2.5.
        if (m_uTipoActividad != 10 && m_fPitchInclinacionHumano != 0f) //ojo con la correspondencia de número con tipo enum
        {
            m_fPitchInclinacionHumano *= FACTOR_INERCIA_PITCH;
            m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);
        }
    }

    // ------------------ ESTADOS FÍSICOS ---------------
    //recalcula el estado físico del bicho en la posición actual del bicho (cordura) (con todo lo que conlleva en cuanto a modos de avance, etc)
    private void RecalculaEstadoFisico()
    {
        //cambios de estado físico (si llego al sector correcto)
        if (m_pBicho.GetSector() != null)
        {
            // Deep water or underwater terrain means swimming, unless the activity is 10 in diving
            // 3D-free mode, in which case the diving state is kept.
            if (m_pBicho.GetSector().EsTerrenoAguaProfunda() || m_pBicho.GetSector().EsTerrenoSubmarino()) //nadando
            {
                if (this.m_uTipoActividad != 10 || this.m_Modo3DFreeMotor != Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO) //ojo con la correspondencia de número con tipo enum
                {
                    m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_NADANDO;
                    // Starting and finishing the mode change together applies the new physical
                    // state within this call.
                    ComienzaCambioDeModo();
                    FinalizaCambioDeModo();
                }
                else //modo submarino
                {
                    // Diving sets the physical state directly and confirms the diving animations,
                    // then still runs the mode change.
                    m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_BUCEANDO;
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_BUCEANDO);
                    m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO);
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
                    // While diving the character cannot be pushed aside.
                    m_bApartableInterno = false; //pierde la apartabilidad cuando está en modo submarino (incluye mapas aquáticos)
                    m_UsaAnim.Confirma();
                    ComienzaCambioDeModo();
                    FinalizaCambioDeModo(); //estado estacionario
                }
            }
            else //continuamos con más estados fisicos
            {
                // Crouching is forced by the current crouched state, the character's crouch
                // preference, or a fence or crouch-only sector.
                if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO ||
                    m_pBicho.EstaPreferentementeAgachado() || m_pBicho.GetSector().EsAlambrada() || m_pBicho.GetSector().EsSoloAgachado()) //agachado
                {
                    m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_AGACHADO;
                    ComienzaCambioDeModo();
                    FinalizaCambioDeModo(); //estado estacionario
                }
                else //espacio aéreo, etc
                {
                    // A character that is carrying something keeps its state; only the other cases
                    // may return to walking.
                    if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_LLEVANDO_ALGO) //lo llevo a mano
                    {
                        // Static and side-stepping activities keep their physical state; every
                        // other activity goes back to walking.
                        switch ((TipoActividad)this.m_uTipoActividad) //si estoy en modo estático o de lado, no hago ningún default andando
                        {
                            case TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO:
                            case TipoActividad.ACTIVIDAD_ESTATICA:
                                break;

                            default:
                                m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_ANDANDO;
                                ComienzaCambioDeModo();
                                FinalizaCambioDeModo(); //estado estacionario
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This makes the same choice as RecalculaEstadoFisico but reads terrain from the given
    /// position's sector. The crouch checks still read the character's own state, and early returns
    /// replace the nested else blocks.
    /// </summary>
    private void RecalculaEstadoFisicoPosicion(TDescriptorPosicion DescPos)
    {
        //cambios de estado físico (si llego al sector correcto)
        if (DescPos.pSector != null)
        {
            if (DescPos.pSector.EsTerrenoAguaProfunda() || DescPos.pSector.EsTerrenoSubmarino()) //nadando
            {
                // The non-diving case becomes swimming through a full mode change, just as in the
                // method above.
                if (this.m_uTipoActividad != 10 || this.m_Modo3DFreeMotor != Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO)
                {
                    m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_NADANDO;
                    ComienzaCambioDeModo();
                    FinalizaCambioDeModo();
                }
                else
                {
                    // Unlike RecalculaEstadoFisico, the diving branch here runs no mode change.
                    // Instead it sets the state, the 3D-free angular acceleration and the
                    // key-controlled 3D-free state itself.
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_BUCEANDO);
                    // The 3D-free angular acceleration is set to 0.5 degrees.
                    m_AcelAng3DFree = TAngulo.MakeAnguloGrados(0.5f);

                    //importante, hay q resetear la capacidad de giro
                    SetEstadoSTIN_KEYCONTROLLED_3DFREE();
                    SetCriterioValidezSectores(4u);

                    m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO);
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
                    m_bApartableInterno = false; //pierde la apartabilidad cuando está en modo submarino (incluye mapas aquáticos)
                    m_UsaAnim.Confirma();
                }
                // Water terrain ends the method here, so the crouch and walking checks never run
                // for it.
                return;
            }
            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO ||
                m_pBicho.EstaPreferentementeAgachado() || DescPos.pSector.EsAlambrada() || DescPos.pSector.EsSoloAgachado()) //agachado
            {
                m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_AGACHADO;
                ComienzaCambioDeModo();
                FinalizaCambioDeModo(); //estado estacionario
                return;
            }
            // With no sector in the descriptor, none of these checks run and the physical state
            // stays as it was.
            if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_LLEVANDO_ALGO) //lo llevo a mano
            {
                switch ((TipoActividad)this.m_uTipoActividad) //si estoy en modo estático o de lado, no hago ningún default andando
                {
                    case TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO:
                    case TipoActividad.ACTIVIDAD_ESTATICA:
                        break;

                    default:
                        m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_ANDANDO;
                        ComienzaCambioDeModo();
                        FinalizaCambioDeModo(); //estado estacionario
                        break;
                }
            }
            //espacio aéreo, etc
        }
    }
}
