public partial class CMotorPeaton : CMotor
{
/// <summary>
/// Applies a requested physical state through the motor's normal transition path. Once Muerete has
/// set m_bPalmando, it does nothing. Otherwise it finishes whatever state is in progress. Then,
/// only if ModoEstadoFisicoValido accepts the state, it routes the state by kind; a rejected state
/// sends the motor to the failed internal state instead.
/// </summary>
public override void SetModoEstadoFisico(CBicho.TEstadoFisico EstFis, CBicho pVentana = null)
{
    if (!m_bPalmando)
    {
        // Each order that gets past the m_bPalmando guard clears m_bOrdenActualFallara before
        // doing anything else.
        m_bOrdenActualFallara = false;
        // The interrupt runs before the validity check, so the current transition is finished even
        // when the requested state is then rejected.
        m_pBicho.GetMotor().InterrumpeEstadoActual();
        if (ModoEstadoFisicoValido(EstFis))
        {
            m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
            switch (EstFis)
            {
                case CBicho.TEstadoFisico.FST_ANDANDO:
                    PonteAAndar();
                    break;
                case CBicho.TEstadoFisico.FST_NADANDO:
                    {
                        TSector pSect = m_pBicho.GetSector();
                        // Swimming is entered only on shore or deep-water terrain. Elsewhere this
                        // case does nothing, yet still reaches the confirm below, so the order is
                        // neither failed nor completed here.
                        if (pSect.EsTerrenoOrilla() || pSect.EsTerrenoAguaProfunda())
                        {
                            // Swimming starts from the bicho's current position and sector.
                            PonteANadar(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
                        }
                    }
                    break;
                case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
                case CBicho.TEstadoFisico.FST_ENCORVADO:
                case CBicho.TEstadoFisico.FST_TUMBADO:
                case CBicho.TEstadoFisico.FST_AGACHADO:
                case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
                case CBicho.TEstadoFisico.FST_ARRODILLADO:
                case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
                case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
                case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
                case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
                case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
                case CBicho.TEstadoFisico.FST_BUSCANDO_EN_VENTANA:
                case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
                    // These postures go through CambiaAModo, which also receives pVentana; this is
                    // the only branch that uses it.
                    CambiaAModo(EstFis, pVentana);
                    break;
                case CBicho.TEstadoFisico.FST_ENHABITACULO:
                case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
                case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
                case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
                    // Cabin states are written directly onto the bicho with no transition. The
                    // motor then idles and the order is reported as done at once.
                    m_pBicho.SetEstadoFisico(EstFis);
                    SetEstadoSTIN_SIN_HACER_NADA();
                    DaOrdenPorCumplida();
                    break;
                // A valid FST_BUCEANDO request changes nothing here apart from the confirm below.
                case CBicho.TEstadoFisico.FST_BUCEANDO:
                    break;
                default:
                    // Any other valid state is written straight onto the bicho.
                    m_pBicho.SetEstadoFisico(EstFis);
                    break;
            }
            // Runs for every accepted state, including those that changed nothing.
            m_UsaAnim.Confirma();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
}

/// <summary>
/// Keeps the same guard and validation as SetModoEstadoFisico, but skips both the interrupt of the
/// current state and the per-state routing. It stores the target in m_EstadoFisicoDestino and runs
/// the start and finish of the mode change back to back within this one call, so no updates pass
/// between them.
/// </summary>
public override void SetModoEstadoFisicoInstantaneo(CBicho.TEstadoFisico EstFis, CBicho pVentana = null)
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        if (ModoEstadoFisicoValido(EstFis))
        {
            // The target is stored before the change starts.
            // EstadoActualEsInterrumpibleYTerminaHorizontal also reads this field while a mode
            // change is in progress.
            m_EstadoFisicoDestino = EstFis;
            ComienzaCambioDeModo();
            FinalizaCambioDeModo();
            m_UsaAnim.Confirma();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
}

/// <summary>
/// Both flags get the same value. GetSumergirse reports true only while both are true, so clearing
/// just one of them elsewhere makes it return false.
/// </summary>
public override void SetSumergirse(bool bSum)
{
    m_bOrdenPreviaSumergirse = bSum;
    m_bSumergirse = bSum;
}

public override bool GetSumergirse()
{
    return m_bSumergirse && m_bOrdenPreviaSumergirse;
}

/// <summary>
/// Accepts variants 0 through 6 only, and only when IsOk succeeds. Any other value is ignored and
/// the previous variant is kept.
/// </summary>
public override void SetVariacionModoAndar(uint uTipo)
{
    if (IsOk() && uTipo < 7)
    {
        m_uVariacionAndar = uTipo;
    }
}

public override void SetApartable(bool bApart)
{
    m_bApartable = bApart;
}

public override void SetNoEmpujarA(CBicho pBicho)
{
    m_pBichoQueNoDeboEmpujar = pBicho;
}

/// <summary>
/// Stores the requested turn speed in m_VelAngDeseada; BegControl routes its key-control turn speed
/// through here.
/// </summary>
public override void SetVelGiro(TAngulo VelAng)
{
    m_VelAngDeseada.CopyFrom(VelAng);
}

/// <summary>
/// Starts an in-place turn towards the absolute angle Ang. It is allowed only in horizontal,
/// static, free 3D or cabin activity, or while climbing a pole with m_bApostadoEnPoste set; any
/// other activity fails the order. If the bicho already faces within 1 degree of Ang, the order
/// completes at once. Otherwise the method records the target and current position, picks the
/// static or standing turn animation, chooses the turn rate and enters the turning state with the
/// public state set to executing.
/// </summary>
public override void Gira(TAngulo Ang, TipoGiro TGiro)
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL || m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_ESTATICA || m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_3DFREE || m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HABITACULO || (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_TREPANDO_POSTE && m_bApostadoEnPoste))
        {
            TAngulo AngDist = m_pBicho.GetAngulo();
            AngDist = AngDist.GetDistancia(Ang);
            // Example: facing 90 degrees and asked for 90.5, the distance is 0.5, which is below
            // 1, so the order counts as reached without any animation.
            if (AngDist.EsMenorQue(TAngulo.MakeAnguloGrados(1)))
            {
                SetEstadoSTIN_PUNTOALCANZADO();
                DaOrdenPorCumplida();
            }
            else
            {
                m_AngDeseado.CopyFrom(Ang);
                // The current sector and position become the static/dynamic state, so the turn
                // happens on the spot.
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                // Starting a turn clears running and m_bPreGirandoGotoBuscador.
                m_bPreGirandoGotoBuscador = false;
                m_bCorriendo = false;
                if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_ESTATICA)
                {
                    SetAnimModoGiroEstatico(m_AngDeseado);
                }
                else
                {
                    SetAnimModoGiroParado(m_AngDeseado);
                }
                // Slow turns use 4 degrees and any other TGiro uses 15 degrees, stored in
                // m_VelAngOrdenGira.
                if (TGiro == TipoGiro.TIPO_GIRO_LENTO)
                {
                    m_VelAngOrdenGira = TAngulo.MakeAnguloGrados(4);
                }
                else
                {
                    m_VelAngOrdenGira = TAngulo.MakeAnguloGrados(15);
                }
                SetEstadoSTIN_GIRANDO();
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
}

/// <summary>
/// This overload always uses the fast turn, which is 15 degrees in Gira.
/// </summary>
public override void Gira(TAngulo Ang)
{
    Gira(Ang, TipoGiro.TIPO_GIRO_RAPIDO);
}

/// <summary>
/// Turns the bicho inside a cabin until it faces the world point pPos. It fails unless the activity
/// is cabin, the bicho holds a seat as a passenger of the cabin it is in, and the vehicle either
/// has no TInfoVehiculo or has a turret turn manager. The turn step doubles as the completion
/// tolerance: when the remaining angle is smaller than one step, the order finishes immediately.
/// </summary>
public override void GiraEnHabHastaEncararPunto(TVector3 pPos, TipoGiro TGiro)
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        TVector3 v3_Dist = new TVector3(0,0,0);
        TAngulo ang = new TAngulo();
        TAngulo AngDist = new TAngulo();

        CBicho pVeh = m_pBicho.GetBichoHabitaculoEnElQueEsta();
        // pInfoV stays null when the bicho is not inside any cabin.
        TInfoVehiculo pInfoV = pVeh != null ? (TInfoVehiculo)pVeh.GetInfoEspecial() : null;
        TAsientoHabitaculo pAsiento = null;
        if (pVeh != null && pVeh.GetHabitaculo() != null)
        {
            TPasajero pCurrPas = pVeh.GetHabitaculo().GetPasajero(m_pBicho);
            pAsiento = pCurrPas != null ? pCurrPas.pAsiento : null;
        }

        if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HABITACULO && (pInfoV == null || pInfoV.GetGestorGirosTorreta() != null) && pAsiento != null)
        {
            // If TGiro is neither fast nor slow, m_VelAngOrdenGira keeps whatever value an earlier
            // order left in it.
            if (TGiro == TipoGiro.TIPO_GIRO_RAPIDO)
                m_VelAngOrdenGira = TAngulo.MakeAnguloGrados(15);
            else if (TGiro == TipoGiro.TIPO_GIRO_LENTO)
                m_VelAngOrdenGira = TAngulo.MakeAnguloGrados(4);
            
            if (pInfoV != null)
                pInfoV.GetGestorGirosTorreta().EstaGirando();

            // The heading towards pPos is built only from x and y of pPos minus the bicho
            // position, so the height difference plays no part.
            GlobalMembers.SubVector(ref v3_Dist, pPos, m_pBicho.m_DescPos.Posicion);
            ang.SetFromVector(v3_Dist.x, v3_Dist.y);
            AngDist.CopyFrom(m_pBicho.GetAngulo().GetDistancia(ang));
            // Example: with the fast 15-degree step and 10 degrees left, the order is reported as
            // reached; with 20 degrees left, the turn starts.
            if (AngDist.EsMenorQue(m_VelAngOrdenGira))
            {
                SetEstadoSTIN_PUNTOALCANZADO();
                DaOrdenPorCumplida();
            }
            else
            {
                // pPos is kept in m_v3PosFinal for the state that turns until facing that
                // position.
                m_v3PosFinal = pPos;
                m_AngDeseado.CopyFrom(ang);
                // The step sign follows the nearer direction. It is +step when the positive sense
                // is shorter, otherwise 0 minus step, so the increment in m_aIncAngulo already
                // carries the direction.
                if (m_pBicho.GetAngulo().SentidoPositivoMasCercano(m_AngDeseado))
                    m_aIncAngulo.CopyFrom(m_VelAngOrdenGira);
                else
                    m_aIncAngulo.SetResta(TAngulo.c_ZeroAng, m_VelAngOrdenGira);
                SetEstadoSTIN_GIRANDO_EN_HAB_HASTA_ENCARAR_POS();
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
}

/// <summary>
/// Works like GiraEnHabHastaEncararPunto, with the same cabin, seat and turret checks. The
/// differences are that the target is the absolute angle aAngulo rather than a point, and that it
/// enters the plain cabin turning state without storing a final position.
/// </summary>
public override void GiraEnHab(TAngulo aAngulo, TipoGiro TGiro)
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        TAngulo AngDist = new TAngulo();

        CBicho pVeh = m_pBicho.GetBichoHabitaculoEnElQueEsta();
        TInfoVehiculo pInfoV = pVeh != null ? pVeh.GetInfoEspecial() as TInfoVehiculo : null;
        TAsientoHabitaculo pAsiento = null;
        if (pVeh != null && pVeh.GetHabitaculo() != null)
        {
            TPasajero pCurrPas = pVeh.GetHabitaculo().GetPasajero(m_pBicho);
            pAsiento = pCurrPas != null ? pCurrPas.pAsiento : null;
        }

        if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HABITACULO && (pInfoV == null || pInfoV.GetGestorGirosTorreta() != null) && pAsiento != null)
        {
            if (TGiro == TipoGiro.TIPO_GIRO_RAPIDO)
                m_VelAngOrdenGira = TAngulo.MakeAnguloGrados(15);
            else if (TGiro == TipoGiro.TIPO_GIRO_LENTO)
                m_VelAngOrdenGira = TAngulo.MakeAnguloGrados(4);

            // Uses the same tolerance as the point version: a remaining angle below one step
            // counts as already facing.
            AngDist.CopyFrom(m_pBicho.GetAngulo().GetDistancia(aAngulo));
            if (AngDist.EsMenorQue(m_VelAngOrdenGira))
            {
                SetEstadoSTIN_PUNTOALCANZADO();
                DaOrdenPorCumplida();
            }
            else
            {
                m_AngDeseado.CopyFrom(aAngulo);
                if (m_pBicho.GetAngulo().SentidoPositivoMasCercano(m_AngDeseado))
                    m_aIncAngulo.CopyFrom(m_VelAngOrdenGira);
                else
                    m_aIncAngulo.SetResta(TAngulo.c_ZeroAng, m_VelAngOrdenGira);
                SetEstadoSTIN_GIRANDO_EN_HAB();
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
}

/// <summary>
/// Hands the bicho to key control and returns the result of BegControlTeclas, or false when
/// m_bPalmando is set. If the motor is sinking, it switches to the sinking state and the speeds and
/// flags below are not set, although the BegControlTeclas result is still returned.
/// </summary>
public override bool BegControl(TAngulo VelGiro, float fVelNormal, float fVelTurbo, float fVelSuperTurbo, float fVelMarchaAtras = 0)
{
    bool bRes = false;

    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        bRes = BegControlTeclas();

        if (EstaHundiendose())
        {
            SetEstadoSTIN_HUNDIENDO();
        }
        else if (bRes)
        {
            // The turn speed goes through SetVelGiro, so it lands in m_VelAngDeseada.
            SetVelGiro(VelGiro);
            m_bRunGiradoTeclas = false;
            m_bRunAceleradoTeclas = false;
            m_bTeclaTurbo = false;
            m_fVelTeclasNormal = fVelNormal;
            m_fVelTeclasTurbo = fVelTurbo;
            // The desired heading starts at the current one, so taking control does not by itself
            // cause a turn.
            m_AngDeseado.CopyFrom(m_pBicho.GetAngulo());
            m_bControlableTeclas = true;
            m_bInercias = true;

            // Granted control always enters the free 3D key-controlled state, whatever the current
            // activity was.
            SetEstadoSTIN_KEYCONTROLLED_3DFREE();
        }
    }
    return bRes;
}

/// <summary>
/// Releases key control through the base class, clears m_bControlableTeclas and returns the base
/// result. When m_bPalmando is set, it returns false and changes nothing.
/// </summary>
public override bool EndControl()
{
    bool bRes = false;
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        bRes = base.EndControl();
        m_bControlableTeclas = false;
    }
    return bRes;
}

/// <summary>
/// Saves the current internal state and m_bApartableInterno, then enters the paused state; Despausa
/// restores both. A second Pausa while already paused is ignored, so the saved state is never
/// overwritten with the paused state itself. Uninterruptible activity cannot be paused.
/// </summary>
public override void Pausa()
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        if (m_uEstado != (uint)EstadosMotorPeaton.STIN_PAUSADO && m_uTipoActividad != (uint)TipoActividad.ACTIVIDAD_ININTERRUMPIBLE)
        {
            m_uEstadoPausa = m_uEstado;
            m_bApartableInternoPrePausa = m_bApartableInterno;
            SetEstadoSTIN_PAUSADO();
        }
    }
}

/// <summary>
/// Acts only when paused. It restores the saved m_bApartableInterno and writes the saved state
/// straight into m_uEstado without going through a state setter.
/// </summary>
public override void Despausa()
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        if (m_uEstado == (uint)EstadosMotorPeaton.STIN_PAUSADO)
        {
            m_bApartableInterno = true;
            m_bApartableInterno = m_bApartableInternoPrePausa;
            m_uEstado = m_uEstadoPausa;
        }
    }
}

/// <summary>
/// Stops all motion: zeroes the speed and the velocity vector and leaves the motor idle both
/// internally and publicly.
/// </summary>
public override void BorraFisica()
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        SetVel(0.0f);
        GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
        SetEstadoSTIN_SIN_HACER_NADA();
        SetEstadoPublico(TEstado.ST_SIN_HACER_NADA);
    }
}

/// <summary>
/// Starts death and sets m_bPalmando, so the orders here that check it are ignored until Resucita.
/// In cabin activity the bicho is marked dead at once, flag 2 is raised and the order completes.
/// Otherwise the dying sequence runs with the public state set to executing. For uninterruptible
/// activity only m_bPalmando, flag 2 and the public state change, and the current state keeps
/// running.
/// </summary>
public override void Muerete()
{
    if (!m_bPalmando)
    {
        m_bOrdenActualFallara = false;
        if (m_uTipoActividad != (uint)TipoActividad.ACTIVIDAD_ININTERRUMPIBLE)
        {
            m_bPalmando = true;
            if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HABITACULO || m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HABITACULO)
            {
                SetEstadoSTIN_MUERTO();
                ActivaFlags(2u);
                DaOrdenPorCumplida();
            }
            else
            {
                SetEstadoMuriendo();
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
        }
        else
        {
            m_bPalmando = true;
            ActivaFlags(2u);
            SetEstadoPublico(TEstado.ST_EJECUTANDO);
        }

        // Inside a hot-air balloon, the motor's MuereteDesdeGlobo is also called. It switches to
        // the dying state and completes the order, whichever branch ran above.
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null && m_pBicho.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO)
        {
            m_pBicho.GetMotor().MuereteDesdeGlobo();
        }
    }
}

/// <summary>
/// Reverses Muerete: clears m_bPalmando and flag 2, zeroes the desired speed, idles and reruns
/// PostInit. Calling it on a bicho whose m_bPalmando is not set puts the motor into the failed
/// state.
/// </summary>
public override void Resucita()
{
    if (m_bPalmando)
    {
        m_bPalmando = false;
        DesactivaFlags(2u);
        m_fVelDeseada = 0.0f;
        SetEstadoSTIN_SIN_HACER_NADA();
        PostInit();
    }
    else
    {
        SetEstadoSTIN_FALLADO();
    }
}

/// <summary>
/// Only while in STIN_PARADO, pushes this bicho with an impulse of size fFuerza pointing opposite
/// the puller's heading, applied from the puller's position. In any other state the call does
/// nothing.
/// </summary>
public override void EresArrastrado(CBicho pArrastrador, float fFuerza)
{
    if (m_uEstado == (uint)EstadosMotorPeaton.STIN_PARADO)
    {
        TVector2 v2ImpAng = new TVector2(0,0);
        pArrastrador.GetAngulo().SinCos(out float fSinBicho, out float fCosBicho);
        // Example: a puller facing 0 degrees (sin 0, cos 1) with fFuerza 2 gives an impulse of
        // (-2, 0).
        v2ImpAng.x = -fCosBicho * fFuerza;
        v2ImpAng.y = -fSinBicho * fFuerza;
        TImpulso imp = new TImpulso();
        imp.Init(pArrastrador, pArrastrador.m_DescPos.Posicion, v2ImpAng);
        RecibeImpulso(imp);
    }
}

/// <summary>
/// Does not check m_bPalmando, so it still runs after Muerete, which calls it for a balloon cabin.
/// </summary>
public override void MuereteDesdeGlobo()
{ 
    SetEstadoSTIN_MURIENDO();
    DaOrdenPorCumplida();
}

/// <summary>
/// Computes the next parachute step into m_EstadoEstaticoDinamico. Horizontal velocity is zeroed,
/// so the target lies straight below the current position, 5.5 units lower in z. The map is asked
/// for the nearest sector between the current and target positions. If none is found, the current
/// sector is kept and x and y stay at the current position, while the lowered z target is kept.
/// </summary>
public override void CalculaDesplazamientoCayendoEnParacaidas()
{
    m_EstadoEstaticoDinamico.VecVel.x = 0.0f;
    m_EstadoEstaticoDinamico.VecVel.y = 0.0f;
    m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
    m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
    m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + -5.5f;
    m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
    if (m_EstadoEstaticoDinamico.pSector == null)
    {
        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
    }
}

/// <summary>
/// Has no body for this motor, so calls change nothing.
/// </summary>
public override void RecalculaGiroEnExtHab() { }

/// <summary>
/// Feeds pad input into the motor, but only for horizontal, cable and free 3D activity. In each of
/// these, a starting state switches into the matching pad-driven state and resets the inertia and
/// first-turn flag. The pad-driven state itself only refreshes heading and speed. Any other
/// activity or state ignores the input.
/// </summary>
public override void AvanzaControlPad(TAngulo Ang, float fVelDeseada, bool bCorriendo)
{
    if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL)
    {
        switch ((EstadosMotorPeaton)m_uEstado)
        {
            case EstadosMotorPeaton.STIN_SIN_HACER_NADA:
            case EstadosMotorPeaton.STIN_APARTANDOSE:
            case EstadosMotorPeaton.STIN_FALLADO:
            case EstadosMotorPeaton.STIN_CONTROLPAD_FRENANDO:
                // A free sequence registered for the current state is removed before switching.
                if (RegistroEstados[m_uEstado].SecuenciaLibre())
                    QuitaSecuenciaLibre();
                SetEstadoSTIN_CONTROLPAD_AVANZANDO();
                m_AngDeseado.CopyFrom(Ang);
                m_fVelDeseada = fVelDeseada;
                // A fresh start sets the maximum acceleration to FACTOR_INERCIA and marks the
                // first pad turn. Updates during an ongoing movement leave both unchanged.
                m_fAcelMax = FACTOR_INERCIA;
                m_bCorriendo = bCorriendo;
                m_bPrimerGiroControlPad = true;
                m_bMoviendoConControlPad = true;
                break;
            case EstadosMotorPeaton.STIN_CONTROLPAD_AVANZANDO:
                m_AngDeseado.CopyFrom(Ang);
                m_fVelDeseada = fVelDeseada;
                m_bCorriendo = bCorriendo;
                m_bMoviendoConControlPad = true;
                break;
        }
    }
    if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_PASANDO_CABLE)
    {
        switch ((EstadosMotorPeaton)m_uEstado)
        {
            case EstadosMotorPeaton.STIN_PASANDO_CABLE:
            case EstadosMotorPeaton.STIN_PASANDO_CABLE_LLEVANDO_ALGO:
                // On a cable the free sequence is removed without first checking the state
                // registry.
                QuitaSecuenciaLibre();
                SetEstadoSTIN_CONTROLPAD_AVANZANDO_CABLE();
                m_AngDeseado.CopyFrom(Ang);
                m_fVelDeseada = fVelDeseada;
                m_fAcelMax = FACTOR_INERCIA;
                m_bCorriendo = bCorriendo;
                m_bPrimerGiroControlPad = true;
                m_bMoviendoConControlPad = true;
                break;
            case EstadosMotorPeaton.STIN_CONTROLPAD_AVANZANDO_CABLE:
                m_AngDeseado.CopyFrom(Ang);
                m_fVelDeseada = fVelDeseada;
                // While already moving on the cable, this update leaves m_bCorriendo as it was.
                m_bMoviendoConControlPad = true;
                break;
        }
    }
    if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_3DFREE)
    {
        switch ((EstadosMotorPeaton)m_uEstado)
        {
            case EstadosMotorPeaton.STIN_SIN_HACER_NADA:
            case EstadosMotorPeaton.STIN_KEYCONTROLLED_3DFREE:
            case EstadosMotorPeaton.STIN_FALLADO:
                if (RegistroEstados[m_uEstado].SecuenciaLibre())
                    QuitaSecuenciaLibre();
                SetEstadoSTIN_CONTROLPAD_BUCEANDO();
                m_AngDeseado.CopyFrom(Ang);
                // Diving under pad control starts with the destination set to the current
                // position.
                m_Destino = m_pBicho.m_DescPos.Posicion;
                m_fVelDeseada = fVelDeseada;
                m_fAcelMax = FACTOR_INERCIA;
                m_bCorriendo = bCorriendo;
                m_bPrimerGiroControlPad = true;
                m_bMoviendoConControlPad = true;
                break;
            case EstadosMotorPeaton.STIN_CONTROLPAD_BUCEANDO:
                m_AngDeseado.CopyFrom(Ang);
                m_fVelDeseada = fVelDeseada;
                m_bCorriendo = bCorriendo;
                m_bMoviendoConControlPad = true;
                break;
        }
    }
}

/// <summary>
/// Drives movement on a facade from pad input. bVertical selects climbing up or down over walking
/// right or left, and a true bAvance picks up or right. From a facade resting or moving state, it
/// sets speed 0.81 and switches to the pad facade state; once in that state, further calls only
/// refresh the direction. Both paths then run GestionaMovimientoFachadaConPAD immediately.
/// </summary>
public override void AvanzaControlPadFachada(bool bVertical, bool bAvance)
{
    if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_FACHADA)
    {
        switch ((EstadosMotorPeaton)m_uEstado)
        {
            case EstadosMotorPeaton.STIN_ENFACHADA_PUNTOFINALALCANZADO:
            case EstadosMotorPeaton.STIN_ENFACHADA_QUIETO:
            case EstadosMotorPeaton.STIN_ENFACHADA_ANDANDO:
            case EstadosMotorPeaton.STIN_ENFACHADA_TREPANDO:
            case EstadosMotorPeaton.STIN_ENFACHADA_DETENIDO:
                // Example: bVertical false and bAvance false give MA_CAMINANDO_IZQ.
                TModoAvance NuevoModAvance;
                if (bVertical)
                {
                    if (bAvance)
                        NuevoModAvance = TModoAvance.MA_TREPANDO_ARRIBA;
                    else
                        NuevoModAvance = TModoAvance.MA_TREPANDO_ABAJO;
                }
                else
                {
                    if (bAvance)
                        NuevoModAvance = TModoAvance.MA_CAMINANDO_DRCH;
                    else
                        NuevoModAvance = TModoAvance.MA_CAMINANDO_IZQ;
                }
                m_UsaAnim.SetModoAvance(NuevoModAvance);
                SetVel(.81f);
                m_bMoviendoConControlPad = true;
                m_bMoviendoConControlPadFachada_Vertical = bVertical;
                m_bMoviendoConControlPadFachada_Avance = bAvance;
                SetEstadoSTIN_CONTROLPAD_AVANZANDO_FACHADA();
                GestionaMovimientoFachadaConPAD();
                break;
            case EstadosMotorPeaton.STIN_CONTROLPAD_AVANZANDO_FACHADA:
                if (bVertical)
                {
                    if (bAvance)
                        NuevoModAvance = TModoAvance.MA_TREPANDO_ARRIBA;
                    else
                        NuevoModAvance = TModoAvance.MA_TREPANDO_ABAJO;
                }
                else
                {
                    if (bAvance)
                        NuevoModAvance = TModoAvance.MA_CAMINANDO_DRCH;
                    else
                        NuevoModAvance = TModoAvance.MA_CAMINANDO_IZQ;
                }
                // The speed is not set here, so an ongoing pad movement keeps its current speed.
                m_UsaAnim.SetModoAvance(NuevoModAvance);
                m_bMoviendoConControlPad = true;
                m_bMoviendoConControlPadFachada_Vertical = bVertical;
                m_bMoviendoConControlPadFachada_Avance = bAvance;
                GestionaMovimientoFachadaConPAD();
                break;
        }
    }
}

/// <summary>
/// When a dead bicho is released over water terrain, records its current position and sector and
/// enters the dying-in-water state. On other terrain, or with no sector, nothing changes apart from
/// clearing m_bOrdenActualFallara.
/// </summary>
public override void EresFiambreYTeHanSoltado()
{
    m_bOrdenActualFallara = false;
    if (m_pBicho.GetSector() != null && m_pBicho.GetSector().EsTerrenoAcuatico())
    {
        m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        SetEstadoSTIN_MURIENDO_EN_AGUA();
    }
}

/// <summary>
/// Zeroes the human pitch and vertical speed at once and pushes the zero pitch to the animation,
/// with no gradual change.
/// </summary>
public override void AnulaInclinacionHumanoSubitamente()
{
    m_fPitchInclinacionHumano = 0.0f;
    m_fVelZ = 0;
    m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);
}

/// <summary>
/// The m_bDerribandoPuerta guard stops repeated calls from restarting the free sequence and
/// animation; nothing here clears the flag.
/// </summary>
public override void SetDerribandoPuerta()
{
    if (!m_bDerribandoPuerta)
    {
        m_bDerribandoPuerta = true;
        PonSecuenciaLibre(727, 0);
        m_pBicho.Anim_SetModoAvance(TModoAvance.MA_DERRIBANDO_PUERTA);
    }
}

/// <summary>
/// At difficulty level 0 the motor fails the order and the body is not allowed to sink. Any other
/// level only sets m_bMuertoAguaPuedeHundirse.
/// </summary>
public override void HundeteMuerto()
{
    if (Dificultad.GetNivelDificultadActual() != 0)
    {
        m_bMuertoAguaPuedeHundirse = true;
    }
    else
    {
        SetEstadoSTIN_FALLADO();
    }
}

/// <summary>
/// Completes a transition in progress at once by calling its matching finish routine. This covers
/// climbing, hook, fence, pole, cable, diving, gutter, facade, fall-recovery and mode-change
/// states; any other state is left untouched. SetModoEstadoFisico calls this through the bicho's
/// motor before applying a new state.
/// </summary>
public override void InterrumpeEstadoActual()
{
    switch ((EstadosMotorPeaton)m_uEstado)
    {
        case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR:
            AcabaDeEncaramarteEscalar();
            break;
        case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO:
            AcabaDeEncaramarteEscalarOtroEscenario();
            break;
        case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_VALLA:
            AcabaDeEncaramarteEscalarValla();
            break;
        case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR:
            AcabaDeDesencaramarteEscalar();
            break;
        case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA:
            AcabaDeDesencaramarteEscalarValla();
            break;
        case EstadosMotorPeaton.STIN_INCORPORANDOSE_ESCALAR:
            AcabaDeIncorporarteAEscalar();
            break;
        case EstadosMotorPeaton.STIN_DESINCORPORANDOSE_ESCALAR:
            AcabaDeDesincorporarteDeEscalar();
            break;
        case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_GANCHO:
            // The hook variants pass true to their finish routines.
            AcabaDeEncaramarteEscalarGancho(true);
            break;
        case EstadosMotorPeaton.STIN_INCORPORANDOSE_ESCALAR_GANCHO:
            AcabaDeIncorporarteAEscalarGancho(true);
            break;
        case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR_GANCHO:
            AcabaDeDesencaramarteEscalarGancho(true);
            break;
        case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA:
            AcabaDeDesencaramarteEscalarGanchoValla(true);
            break;
        case EstadosMotorPeaton.STIN_DESINCORPORANDOSE_ESCALAR_GANCHO:
            AcabaDeDesincorporarteDeEscalarGancho(true);
            break;
        case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA:
            AcabaDeEncaramarteEscalarGanchoValla(true);
            break;
        case EstadosMotorPeaton.STIN_COGIENDO_POSTE:
            AcabaDeCogerPoste();
            break;
        case EstadosMotorPeaton.STIN_COGIENDO_POSTE_PARA_TREPAR:
            AcabaDeCogerPoste();
            break;
        case EstadosMotorPeaton.STIN_SOLTANDO_POSTE:
            AcabaDeSoltarPoste();
            RecalculaEstadoFisico(); //recalcula por si necesita pisarse de alguna forma en especial
            break;
        case EstadosMotorPeaton.STIN_SALTANDO_DE_POSTE_A_CABLE:
            AcabaDeSaltarDePosteACable();
            break;
        case EstadosMotorPeaton.STIN_COGIENDO_POSTE_DESDE_CABLE:
            AcabaDeCogerPosteDesdeCable();
            break;
        case EstadosMotorPeaton.STIN_ENCARAMANDOSE:
            AcabaDeEncaramarte();
            break;
        case EstadosMotorPeaton.STIN_ZAMBULLENDOSE:
            AcabaDeZambullirse();
            break;
        case EstadosMotorPeaton.STIN_ZAMBULLENDOSE_BUSCADOR:
            AcabaDeZambullirse();
            break;
        case EstadosMotorPeaton.STIN_COLGANDOSE_DE_CANALON:
            AcabaDeColgarteDeCanalon();
            break;
        case EstadosMotorPeaton.STIN_SALTANDO_VENTANA_CANALON:
            AcabaDeSaltarVentanaACanalon();
            break;
        case EstadosMotorPeaton.STIN_PEGANDOSE_A_FACHADA:
            AcabaDePegarteAFachada();
            break;
        case EstadosMotorPeaton.STIN_PEGANDOSE_A_FACHADA_DESDE_AGUA:
            AcabaDePegarteAFachadaDesdeAgua();
            break;
        case EstadosMotorPeaton.STIN_PEGANDOSE_A_FACHADA_POR_ARRIBA:
            AcabaDePegarteAFachadaPorArriba();
            break;
        case EstadosMotorPeaton.STIN_PASANDO_VALLA_HASTA_FACHADA:
            AcabaDePasarVallaHastaFachada();
            break;
        case EstadosMotorPeaton.STIN_SALIENDO_POR_ARRIBA_DE_FACHADA:
            AcabaDeSalirDeFachadaPorArriba();
            break;
        case EstadosMotorPeaton.STIN_ESCALANDO_VALLA_DESDE_FACHADA:
            AcabaDeEscalarVallaDesdeFachada();
            break;
        case EstadosMotorPeaton.STIN_INCORPORANDOSE_CAIDA:
            AcabaDeIncorporarteDeCaida();
            break;
        // A pending mode change ends through FinalizaCambioDeModo, which completes the change
        // towards m_EstadoFisicoDestino.
        case EstadosMotorPeaton.STIN_CAMBIANDO_MODO:
            FinalizaCambioDeModo();
            break;
    }
}

/// <summary>
/// Reports whether the current state can be interrupted and ends in horizontal activity. During a
/// mode change, the answer comes from s_GestorCambioModo: true when the finishing activity of the
/// target physical state is horizontal. Otherwise the registry entry for the current state decides.
/// </summary>
public override bool EstadoActualEsInterrumpibleYTerminaHorizontal()
{
    bool bRes = false;
    if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_CAMBIANDO_MODO)
    {
        bRes = s_GestorCambioModo.GetInfoModoDestino(m_EstadoFisicoDestino).uActividadFinalizacion == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL;
    }
    else
    {
        bRes = RegistroEstados[m_uEstado].IntTerminaHorizontal();
    }
    return bRes;
}

/// <summary>
/// Asks the same question for ending on a facade, answered only by the state registry, with no
/// special case for mode changes.
/// </summary>
public override bool EstadoActualEsInterrumpibleYTerminaEnFachada()
{
    return RegistroEstados[m_uEstado].IntTerminaEnFachada();
}
}
