/*
 * Answers queries about a pedestrian motor's state and adjusts that motor: where it will stop when
 * braking, whether it slows behind another pedestrian, and how a received impulse is added up.
 * PostInit records which animation sequences the creature has as bits in m_FlagsAnims and as
 * boolean fields; CalcPosFinalFrenado later reads bit 512. MiSav reads and writes member state
 * through one ISavRW in a fixed order, including the position of the last dodged item.
 * RecargaEsquivableDespuesPostCarga then uses that position to find the matching object again in
 * the current sector.
 */
using System;
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// True only while the activity type is 6 and the creature's current sector reports itself as
    /// transitable; any other activity returns false without looking at the sector.
    /// </summary>
    public override bool PodriaSoltarCanalon()
    {
        if (m_uTipoActividad != 6)
        {
            return false;
        }
        return m_pBicho.GetSector().EsTransitable();
    }
    /// <summary>
    /// Moves the descriptor to the predicted stop point: along the unit velocity direction by
    /// CalcDistanciaFrenada, cut short against the map by TraceLineMove, with the height taken from
    /// the sector the trace ends in. Only the swimming and walking modes can change pDescPos; every
    /// other mode leaves it as it was.
    /// </summary>
    public override void CalcPosFinalFrenado(TDescriptorPosicion pDescPos)
    {
        float fDist;

        switch (m_ModoHorizontalMotor)
        {
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
                {
                    fDist = GlobalMembers.Mod2Vector(m_VecVelocidad);
                    // fDist is the squared speed, as the 1/sqrt normalisation below shows; a
                    // squared speed below 9 (speed under 3) leaves the descriptor unchanged, and
                    // this guard also keeps the division below away from zero.
                    if (fDist < 9.0f)
                        break;

                    TSector pSector = null;
                    TVector3 vFinal = new TVector3();

                    TVector2 vPos = m_VecVelocidad;
                    // Normalises the velocity. For example, velocity (6,8) gives fDist 100 and
                    // scale 0.1, so the direction is (0.6,0.8); with a braking distance of 20,
                    // vFinal becomes the position plus (12,16).
                    GlobalMembers.ScaleVector(ref vPos, m_VecVelocidad, 1.0f / math.sqrt(fDist));
                    float fVecDist = CalcDistanciaFrenada();
                    vFinal.x = pDescPos.Posicion.x + vPos.x * fVecDist;
                    vFinal.y = pDescPos.Posicion.y + vPos.y * fVecDist;

                    // The trace may shorten vFinal and returns the sector where the line ends
                    // through pSector, which starts out null and is read on the next line.
                    m_pBicho.GetSector().GetMapa().TraceLineMove(
                        pDescPos.Posicion, vFinal, pDescPos.pSector,
                        10, 10, ref pSector, ref vFinal);

                    // The height is recomputed in the end sector because the start sector's floor
                    // need not hold at the shortened end point.
                    vFinal.z = pSector.GetAltura(vFinal);
                    pDescPos.CopyFrom(TDescriptorPosicion.MakeDescPos(vFinal, pSector));
                }
                break;
            case ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
                {
                    // Walking projects a stop point only when animation bit 512 was set in
                    // PostInit (sequence 32 is present) and the speed is at least 5.5 (squared
                    // 30.25); otherwise the stop point is the current position.
                    if (m_FlagsAnims.IsSet(512))
                    {
                        fDist = GlobalMembers.Mod2Vector(m_VecVelocidad);

                        if (fDist >= (5.5f * 5.5f))
                        {
                            TSector pSector = null;
                            TVector3 vFinal = new TVector3();
                            TVector2 vPos = m_VecVelocidad;
                            GlobalMembers.ScaleVector(ref vPos, m_VecVelocidad, 1.0f / math.sqrt(fDist));
                            float fVecDist = CalcDistanciaFrenada();
                            vFinal.x = pDescPos.Posicion.x + vPos.x * fVecDist;
                            vFinal.y = pDescPos.Posicion.y + vPos.y * fVecDist;

                            m_pBicho.GetSector().GetMapa().TraceLineMove(
                                pDescPos.Posicion, vFinal, pDescPos.pSector,
                                10, 10, ref pSector, ref vFinal);

                            vFinal.z = pSector.GetAltura(vFinal);
                            pDescPos.CopyFrom(TDescriptorPosicion.MakeDescPos(vFinal, pSector));
                        }
                    }
                }
                break;
        }
    }
    public override string GetNomSecuenciaMuerte()
    {
        // The death sequence is whichever explosion sequence was stored in m_uSecExplosionUsada,
        // turned into a name by CInfoAnim.
        return CInfoAnim.GetSecuenciaNombre(m_uSecExplosionUsada);
    }

    public override uint GetSecuenciaMuerte()
    {
        return m_uSecExplosionUsada;
    }
    public override bool HaTerminadoDeMorir()
    {
        return m_bHaTerminadoDePalmar;
    }
    public override bool DespegadoDeSuelo()
    {
        // Per-state behaviour comes from RegistroEstados indexed by m_uEstado, so m_uEstado must
        // be a valid index there.
        return RegistroEstados[m_uEstado].DespegadoSuelo();
    }
    public override bool EstaPausado()
    {
        // Only state 142 counts as paused.
        return (m_uEstado == 142);
    }
    public override bool PausarPorHerido()
    {
        // The starting value is replaced straight away by the current state's own rule.
        bool bPausarPorHerido = true;
        bPausarPorHerido = RegistroEstados[m_uEstado].PausarHerido();
        // When the state says not to pause and an animator exists, the motor still pauses if the
        // wound mode is MH_ESTATICO or the animator cannot play the sequence for that mode; with
        // no animator, the state's answer stands.
        if (!bPausarPorHerido && m_pBicho.GetAnimador() != null)
        {
            // Miro el modo herido que me toca y a ver si en mi situacion actual tengo anim para eso
            TModoHerido eModoHerido = m_pBicho.GetAnimador().QueModoHeridoCorresponde();
            if ((eModoHerido == TModoHerido.MH_ESTATICO) ||
                (!m_pBicho.GetAnimador().PodriaPonerSecuenciaAsociadaModoHerido(eModoHerido)))
                bPausarPorHerido = true;
        }
        return bPausarPorHerido;
    }
    public override bool DeboPonerSecuenciaHerido()
    {
        // Bit 256 in the current state's flags suppresses the wound sequence.
        if (((RegistroEstados[m_uEstado].uFlags) & 256u) != 0)
            return false;
        return true;
    }
    public bool EsRestringibleVelocidad()
    {
        if (!RegistroEstados[m_uEstado].RestringirVelocidad())
            return false;
        return true;
    }
    /// <summary>
    /// Slows this pedestrian when it is behind another pedestrian going the same way at almost the
    /// same desired speed. The other must lie within 60 degrees of our facing, and its heading must
    /// be within RADIO_CHARCO_PEATON_DEFECTO degrees of ours. If so, both velocity components of
    /// the dynamic state are multiplied by FACTOR_RESTRICCION_VELOCIDAD; each call multiplies
    /// again.
    /// </summary>
    public void RestringeVelocidad()
    {
        bool bRestringirVelocidad = false;
        if (EsRestringibleVelocidad())
        {
            // The collision list takes priority; the single creature in the crash zone is checked
            // only when that list is empty.
            if (GetColisionesPeatones().Cuenta() > 0)
            {
                CBicho[] apElem = GetColisionesPeatones().m_paElementos;
                // The loop stops at the first pedestrian that qualifies.
                for (int ui = 0, nCuenta = GetColisionesPeatones().Cuenta(); (ui < nCuenta) && (!bRestringirVelocidad); ui++)
                {
                    CBicho pElem = apElem[ui];
                    CMotorPeaton pMotorPeatonColision = (CMotorPeaton)pElem.GetMotor();
                    // Tengo que comprobar que el esta caminando no nadando
                    if ((pMotorPeatonColision != null) && ((pMotorPeatonColision.GetTipoMotor() == CMotor.TIPO_MOTOR_PEATON))
                        && (pMotorPeatonColision.EsRestringibleVelocidad()) && (math.abs(pMotorPeatonColision.GetVelDeseada() - GetVelDeseada()) <= 1.5f))
                    {
                        TAngulo aAngulo = new TAngulo();
                        // Bearing from us to the other creature via atan2(dy, dx); its distance
                        // from our facing tells whether the other is in front of us.
                        aAngulo.SetAtan2(pElem.m_DescPos.Posicion.y - m_pBicho.m_DescPos.Posicion.y, pElem.m_DescPos.Posicion.x - m_pBicho.m_DescPos.Posicion.x);
                        TAngulo angDistancia = m_pBicho.GetAngulo();
                        angDistancia = angDistancia.GetDistancia(aAngulo);
                        if (angDistancia.EsMenorQue(TAngulo.c_60_Ang))
                        {
                            angDistancia = m_pBicho.GetAngulo();
                            // The second test compares headings, so a pedestrian in front but
                            // crossing our path does not slow us.
                            angDistancia = angDistancia.GetDistancia(pElem.GetAngulo());
                            bRestringirVelocidad = angDistancia.EsMenorQue(TAngulo.MakeAnguloGrados(RADIO_CHARCO_PEATON_DEFECTO));
                        }
                        else
                            bRestringirVelocidad = false;
                    }
                }
            }
            else if (m_pBichoEnColisionEnZonaChoque != null)
            {
                // Same two angle tests as in the loop, applied to the creature in the crash zone,
                // but without the motor-type or speed checks.
                CBicho pElem = m_pBichoEnColisionEnZonaChoque;
                TAngulo aAngulo = new TAngulo();
                aAngulo.SetAtan2(pElem.m_DescPos.Posicion.y - m_pBicho.m_DescPos.Posicion.y, pElem.m_DescPos.Posicion.x - m_pBicho.m_DescPos.Posicion.x);
                TAngulo angDistancia = m_pBicho.GetAngulo();
                angDistancia = angDistancia.GetDistancia(aAngulo);
                if (angDistancia.EsMenorQue(TAngulo.c_60_Ang))
                {
                    angDistancia = m_pBicho.GetAngulo();
                    angDistancia = angDistancia.GetDistancia(pElem.GetAngulo());
                    bRestringirVelocidad = angDistancia.EsMenorQue(TAngulo.MakeAnguloGrados(RADIO_CHARCO_PEATON_DEFECTO));
                }
                else
                    bRestringirVelocidad = false;
            }
            if (true == bRestringirVelocidad)
            {
                m_EstadoEstaticoDinamico.VecVel.x *= FACTOR_RESTRICCION_VELOCIDAD;
                m_EstadoEstaticoDinamico.VecVel.y *= FACTOR_RESTRICCION_VELOCIDAD;
            }
        }
    }
    public float GetRadioZonaChoque()
    {
        return m_fRadioZonaChoque;
    }

    public float GetOffsetZonaChoque()
    {
        return m_fOffsetZonaChoque;
    }

    public bool RecienAutotransferido()
    {
        // Bit 1 of m_ucAccionesRecientes marks a recent self-transfer.
        return ((m_ucAccionesRecientes & 1) != 0);
    }
    public TSector GetSectorAutotransfer()
    {
        return m_pSectorAutotransfer;
    }
    public override float GetVelDeseada()
    {
        return m_fVelDeseada;
    }
    public override bool IsOnlyAdvancing()
    {
        // True when the facing is within 30 degrees of the desired angle, so little turning is
        // left.
        TAngulo angulo = m_pBicho.GetAngulo();
        angulo = angulo.GetDistancia(m_AngDeseado);
        return angulo.EsMenorQue(TAngulo.c_30_Ang);
    }
    public override CCable GetCable()
    {
        // The cable is returned only while the activity is ACTIVIDAD_PASANDO_CABLE; otherwise the
        // result is null even if m_pCable still refers to one.
        if (m_uTipoActividad != (uint)TipoActividad.ACTIVIDAD_PASANDO_CABLE)
            return null;
        return m_pCable;
    }
    public override bool EstaEjecutandoGiroEnExtHab()
    {
        // States 47 and 48 are the ones reported as turning; the accumulated angle is read and
        // reset by the two methods below.
        return (m_uEstado == 47 || m_uEstado == 48);
    }
    public override TAngulo GetAnguloAcumuladoGiroEnExtHab()
    {
        return m_aAcumuladorAngulo;
    }
    public override void BorraAnguloAcumuladoGiroEnExtHab()
    {
        m_aAcumuladorAngulo = TAngulo.c_ZeroAng;
    }
    public override bool MotorAceptaOrdenes()
    {
        // Orders are accepted only while life is above zero and the activity is not the funeral
        // one.
        return (m_uTipoActividad != (uint)TipoActividad.ACTIVIDAD_FUNERARIA && m_pBicho.GetVidaActual() > 0);
    }
    public override bool EstaEnSombra()
    {
        // Shadow needs a sector that is either a shadow sector or off the map, plus an activity
        // other than 10, cable crossing or 6; with no sector the answer is false.
        bool bEnSombra = false;
        if (m_pBicho.GetSector() != null)
        {
            if (m_pBicho.GetSector().EsSectorSombra() || m_pBicho.GetSector().EstaFueraDelMapa())
                bEnSombra = m_uTipoActividad != 10 && m_uTipoActividad != (uint)TipoActividad.ACTIVIDAD_PASANDO_CABLE && m_uTipoActividad != 6;
        }
        return bEnSombra;
    }
    protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstEstDin)
    {
        // El peaton siempre asume todo tipo de impulsos
        return true;
    }

    public override void RecibeImpulso(TImpulso Impulso)
    {
        // m_uNumImpulsos counts every call, whatever the impulse's size or direction.
        m_uNumImpulsos++;
        // Acumulo el impulso en el vector impulso. Para eso lo proyecto en la dir del peaton.
        // Si en varios frames recibo impulsos se acumularan, aunque no en la misma direccion.
        // Esto es coherente con los impulsos, ya que el viento es 1-direccional.
        TVector2 vVecDir = new TVector2();
        float fSin, fCos;
        // The facing direction (cos, sin) is a unit vector, so fParam is the length of the impulse
        // projected on it; the part across the facing is dropped. For example, facing 0 degrees
        // gives direction (1,0), and impulse (3,4) gives fParam 3 and adds (3,0).
        m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
        vVecDir.x = fCos;
        vVecDir.y = fSin;
        float fParam = 0.0f;
        Geometry.geom2d_project_point_on_line(Impulso.VecImpulso.x, Impulso.VecImpulso.y, 0, 0, vVecDir.x, vVecDir.y, ref fParam);

        // No podemos asumir que la geometria no es degenerada (ej. cuando se recibe un impulso y esta anclado) por lo tanto no podemos
        // usar la funcion fuera degenerada
        m_Impulso.x += (vVecDir.x * fParam);
        m_Impulso.y += (vVecDir.y * fParam);
    }
    public override void PostInit()
    {
	    // Does nothing unless IsOk. Otherwise it seeds the dynamic state from the creature and
	    // records which animation sequences exist. It then sets the turning limits, the starting
	    // physical state, the crash zone and the sound timer.
	    if (IsOk())
		{

		    // Inicialización del estado estatico-dinamico
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            m_VelAngActual.SetGrados(0);
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0);
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;

            // Each bit records that sequences are present; grouped checks need every listed
            // sequence, so a partial set leaves the bit clear. Bit 512 is read by
            // CalcPosFinalFrenado, and bit 32 limits turning further down.
            if (m_pBicho.Anim_TieneSecuencia(40)) 
                m_FlagsAnims.Set(1);
            if (m_pBicho.Anim_TieneSecuencia(24)) 
                m_FlagsAnims.Set(2);
            if (m_pBicho.Anim_TieneSecuencia(36)) 
                m_FlagsAnims.Set(4);
            if (m_pBicho.Anim_TieneSecuencia(31)) 
                m_FlagsAnims.Set(8);
            if (m_pBicho.Anim_TieneSecuencia(275) &&
                m_pBicho.Anim_TieneSecuencia(276) &&
                m_pBicho.Anim_TieneSecuencia(278) &&
                m_pBicho.Anim_TieneSecuencia(279) &&
                m_pBicho.Anim_TieneSecuencia(280) &&
                m_pBicho.Anim_TieneSecuencia(281) &&
                m_pBicho.Anim_TieneSecuencia(274))
                m_FlagsAnims.Set(16);
            if (m_pBicho.Anim_TieneSecuencia(26) &&
                m_pBicho.Anim_TieneSecuencia(28) &&
                m_pBicho.Anim_TieneSecuencia(25) &&
                m_pBicho.Anim_TieneSecuencia(27))
                m_FlagsAnims.Set(32);
            if (m_pBicho.Anim_TieneSecuencia(10) &&
                m_pBicho.Anim_TieneSecuencia(12) &&
                m_pBicho.Anim_TieneSecuencia(9) &&
                m_pBicho.Anim_TieneSecuencia(11))
                m_FlagsAnims.Set(64);
            if (m_pBicho.Anim_TieneSecuencia(34) &&
                m_pBicho.Anim_TieneSecuencia(33))
                m_FlagsAnims.Set(128);
            if (m_pBicho.Anim_TieneSecuencia(220) && 
                m_pBicho.Anim_TieneSecuencia(214)) 
                m_FlagsAnims.Set(256);
            if (m_pBicho.Anim_TieneSecuencia(32))
                m_FlagsAnims.Set(512);
            if (m_pBicho.Anim_TieneSecuencia(693))
                m_FlagsAnims.Set(16384);
            if (m_pBicho.Anim_TieneSecuencia(688))
                m_FlagsAnims.Set(2048);
            if (m_pBicho.Anim_TieneSecuencia(687))
                m_FlagsAnims.Set(8192);
            if (m_pBicho.Anim_TieneSecuencia(21) &&
                m_pBicho.Anim_TieneSecuencia(23) &&
                m_pBicho.Anim_TieneSecuencia(20) &&
                m_pBicho.Anim_TieneSecuencia(22))
                m_FlagsAnims.Set(1024);

            m_bTieneSecuenciasSigiloso = m_pBicho.Anim_TieneSecuencia(16);
            m_bTieneNuevasSecuenciasNadar = m_pBicho.Anim_TieneSecuencia(562) && 
                                            m_pBicho.Anim_TieneSecuencia(561);
            m_bTieneSecuenciaNadarLento = m_pBicho.Anim_TieneSecuencia(558);

            m_bTieneSecuenciasInclinarseCorriendo = m_pBicho.Anim_TieneSecuencia(34) &&
                                                    m_pBicho.Anim_TieneSecuencia(34);

		    // The highest explosion sequence present wins: 453 gives 3, down to 450 giving 0; if
		    // none is present, m_uMaxSecExplosion keeps its previous value.
		    if (m_pBicho.Anim_TieneSecuencia(453))
				m_uMaxSecExplosion = 3;
			else if (m_pBicho.Anim_TieneSecuencia(452))
				m_uMaxSecExplosion = 2;
			else if (m_pBicho.Anim_TieneSecuencia(451))
				m_uMaxSecExplosion = 1;
			else if (m_pBicho.Anim_TieneSecuencia(450))
				m_uMaxSecExplosion = 0;

		    if (m_FlagsAnims.IsSet(32))
		    {
                // With bit 32 set, the maximum angular speed is capped at 7 degrees and the
                // angular acceleration at 1 degree; smaller existing values are kept.
                if (m_VelAngMax.EsMayorQue(TAngulo.MakeAnguloGrados(7.0f)))
					m_VelAngMax = TAngulo.MakeAnguloGrados(7.0f);
			    if (m_AcelAngMax.EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
					m_AcelAngMax = TAngulo.MakeAnguloGrados(1.0f);
		    }


		    // m_UsaAnim is reset, given the stopped horizontal animation, confirmed and then reset
		    // again, so later updates begin from a reset state.
		    m_UsaAnim.Reset();

		    m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);

		    // The standing height is read from the collision volume before a crouched start can
		    // run the mode change below.
		    m_fAlturaEnPie = m_pBicho.GetVolColision().GetAltura();

		    m_pBicho.Anim_GetRadioVolRender(ref m_fRadioVolRender);

		    m_Modo3DFreeMotor = Modo3DFreeMotor.MODO_3DFREE_MOTOR_NINGUNO;
		    // A crouched start forces the destination state and runs both halves of the mode
		    // change at once. The crash zone then gets radius 15 and offset -2, against 12 and 0
		    // when standing.
		    if (m_bComienzaAgachado)
		    {
			    m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_AGACHADO;	// Truco para que el inicializador de motores igual el volumen de colisión con el estado de física destino
			    // Esto quiere decir que el estado de fisica destino no se corresponde al actual.
			    ComienzaCambioDeModo();
			    FinalizaCambioDeModo();

				m_fRadioZonaChoque = 15.0f;
				m_fOffsetZonaChoque = -2.0f;
			}
		    else
		    {
				m_fRadioZonaChoque = 12.0f;
				m_fOffsetZonaChoque = 0.0f;

				// On a standing start, a scenario whose dive-exit destination is not -1 starts the
				// pedestrian in activity 10 and the diving 3D mode before the physical state is
				// recalculated.
				if (Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(m_pBicho.m_nEscenario).GetDestinoSalidaBuceo() != -1)
			    {
				    m_uTipoActividad = 10;
                    m_Modo3DFreeMotor = Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO;
			    }
				RecalculaEstadoFisico();
		    }

            SetAnimModoHorizontalParado();

		    m_UsaAnim.Confirma();

		    m_UsaAnim.Reset();

		    m_bEnHabitaculo = (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null);

		    // Being outside the vehicle overrides whatever activity was set above.
		    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
			    m_uTipoActividad = (uint)TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO;

			// The sound timer starts at CalcRandom(0, 75) cut down to an int, so pedestrians
			// created together need not share one timer value.
			m_iTimerSonido = (int)CalcRandom(0, 75);
        }
    }	
	public override void RecargaEsquivableDespuesPostCarga()
	{
		// Runs only when a last dodged item was loaded. Init empties it, and it is filled again
		// only by cloning the sector's dodgeable whose position equals
		// m_vUltimoEsquivablePosicion, so with no match it stays empty.
		if (IsOk() && (false == m_UltimoEsquivableEsquivado.EstaVacio()))
		{
            m_UltimoEsquivableEsquivado.Init();

			if ((m_pBicho.GetSector() != null) && (m_pBicho.GetSector().m_pEntesEsquivables != null) && (m_pBicho.GetSector().m_pEntesEsquivables.Cuenta() > 0))
			{
                m_TAlgoEsquivable_Set_itter.Set(m_pBicho.GetSector().m_pEntesEsquivables, false);

				// Cloning makes the item non-empty, which ends the loop at the first match.
				while ((m_TAlgoEsquivable_Set_itter.IsAtEnd == false) && (m_UltimoEsquivableEsquivado.EstaVacio()))
				{
					TAlgoEsquivable pAlgoEsquivable = (TAlgoEsquivable)m_TAlgoEsquivable_Set_itter;
					if (pAlgoEsquivable != null)
					{
						// The match needs exact float equality on all three coordinates, so the
						// saved position must be the very value the sector object reports.
						if ((pAlgoEsquivable.GetPosicion().x == m_vUltimoEsquivablePosicion.x) && (pAlgoEsquivable.GetPosicion().y == m_vUltimoEsquivablePosicion.y) && (pAlgoEsquivable.GetPosicion().z == m_vUltimoEsquivablePosicion.z))
						{
							m_UltimoEsquivableEsquivado.ClonaDesdeOtro(pAlgoEsquivable);
						}
					}
					m_TAlgoEsquivable_Set_itter++;
				}
				// Desbloqueo la lista
                m_TAlgoEsquivable_Set_itter.End();
			}
		}
	}
    /// <summary>
    /// One method serves both saving and loading through _pRW, so the order of the fields must stay
    /// the same in both directions; it always returns 0.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {


	    // Torsion arrays are saved only for the walrus type. When reading,
	    // m_enmTipoAnimalTorsionable must already hold the right type, because it picks what is
	    // read.
	    switch(m_enmTipoAnimalTorsionable)
	    {
            case TTipoAnimalTorsionable.TAT_MORSA:
                m_afDestTorsionMorsa = _pRW.savStandardSerialise(m_afDestTorsionMorsa);
			    m_afCurrTorsionMorsa = _pRW.savStandardSerialise(m_afCurrTorsionMorsa);
                m_afAceleracionTorsionMorsa = _pRW.savStandardSerialise(m_afAceleracionTorsionMorsa);
			    m_afMaxTorsionMorsa = _pRW.savStandardSerialise(m_afMaxTorsionMorsa);
			    m_afMaxVelAngTorsionMorsa = _pRW.savStandardSerialise(m_afMaxVelAngTorsionMorsa);
				break;

		    case TTipoAnimalTorsionable.TAT_NINGUNO:
		    case TTipoAnimalTorsionable.TAT_COCODRILO:
			     break;
	    }


	    // The rooftop element pointer is stored with savPtr, typed by m_enmTipoElementoEnTejado,
	    // which must already be set when reading. On reading, ELEMENTO_SALIDA clears the pointer
	    // while ELEMENTO_NINGUNO leaves it as it was; on writing, neither of these stores
	    // anything.
	    if (_pRW.IsReading())
	    {
		    switch (m_enmTipoElementoEnTejado)
		    {
			    case TTipoElementoEnTejado.ELEMENTO_NINGUNO:
				    break;
			    case TTipoElementoEnTejado.ELEMENTO_VALLA:
					CBicho pValla = _pRW.savPtr((CBicho)null);
					m_pElementoEnTejado = pValla;
				    break;
			    case TTipoElementoEnTejado.ELEMENTO_CANALON:
					CCable pCanalon = _pRW.savPtr((CCable)null);
                    m_pElementoEnTejado = pCanalon;
				    break;
			    case TTipoElementoEnTejado.ELEMENTO_SALIDA:
				    m_pElementoEnTejado = null;
				    break;
		    }
	    }
	    else
	    {
		    switch (m_enmTipoElementoEnTejado)
		    {
			    case TTipoElementoEnTejado.ELEMENTO_VALLA:
					_pRW.savPtr((CBicho)m_pElementoEnTejado);
				    break;
			    case TTipoElementoEnTejado.ELEMENTO_CANALON:
					_pRW.savPtr((CCable)m_pElementoEnTejado);
				    break;
			    case TTipoElementoEnTejado.ELEMENTO_NINGUNO:
				    break;
			    case TTipoElementoEnTejado.ELEMENTO_SALIDA:
				    break;
		    }
	    }

        // Lo recalculo en la carga para que no me haga reset de valores
        if(_pRW.IsReading())
            SetCriterioValidezSectores(m_uFuncValidezSectores);

        // Miembros para el transicionar de historias.
        if (_pRW.IsWriting())
        {
            // Each list is saved as a count followed by its vectors; two vehicle sub-destinations
            // write 2, v1, v2.
            _pRW.savType(m_SubDestinosEsquivarVehiculos.Cuenta());
			CLinkedListIterator<TVector3> itDestVehiculo = new CLinkedListIterator<TVector3>(m_SubDestinosEsquivarVehiculos, true);
			for (; false == itDestVehiculo.IsAtEnd; itDestVehiculo++)
			{
                TVector3 subDestino = (TVector3)itDestVehiculo;
                _pRW.savType(subDestino);
			}

			_pRW.savType(m_SubDestinosEsquivarPeatones.Cuenta());
			CLinkedListIterator<TVector3> itDestPersona = new CLinkedListIterator<TVector3>(m_SubDestinosEsquivarPeatones, true);
			for (; false == itDestPersona.IsAtEnd; itDestPersona++)
			{
                TVector3 subDestino = (TVector3)itDestPersona;
                _pRW.savType(subDestino);
			}
		}
        else
        {
            // On reading, each list is emptied first, so the loaded entries replace the old ones
            // instead of adding to them.
            VaciaSubDestinosEsquivarVehiculos();

			uint uSizeVehi = _pRW.savType(0u);
			for (uint ui = 0; ui < uSizeVehi; ++ui)
			{
				TVector3 subDestino = _pRW.savType(TVector3.Zero);
				m_SubDestinosEsquivarVehiculos.Inserta(subDestino);
			}

            VaciaSubDestinosEsquivarPeatones();

			uSizeVehi = _pRW.savType((uint)0);
            for (uint ui = 0; ui < uSizeVehi; ++ui)
			{
				TVector3 subDestino = _pRW.savType(TVector3.Zero);
				m_SubDestinosEsquivarPeatones.Inserta(subDestino);
			}
        }

		// After the item itself, its position is saved (zero when empty), and on reading it fills
		// m_vUltimoEsquivablePosicion for RecargaEsquivableDespuesPostCarga.
		m_UltimoEsquivableEsquivado.Serialise(_pRW);
		if (_pRW.IsWriting())
		{
			// Nos hacemos una copia de la posición del esquivable para poder recuperarlo del sector. Si está vacio metemos una posicion vacía
			m_vUltimoEsquivablePosicion = m_UltimoEsquivableEsquivado.EstaVacio() ? TVector3.Zero : m_UltimoEsquivableEsquivado.GetPosicion();
		}
		m_vUltimoEsquivablePosicion = _pRW.savType(m_vUltimoEsquivablePosicion);



        return 0;
    }
}
