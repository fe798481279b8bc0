/*
 * Computes the next-tick candidate motion for a CMotor-based character in special situations, and
 * closes finished orders. Every routine starts from the committed position in m_pBicho.m_DescPos
 * and the bicho's current sector, and writes its proposal into m_EstadoEstaticoDinamico: position,
 * sector, velocity, angle, with m_fVelZ carrying vertical speed across ticks. Map queries
 * (FindSectorDirec, FindSectorCercano, TraceLineMove, TraceLineMoveCriteria, CTraceline) decide
 * which sector a proposed point lands in and whether walls block the path. The cable and facade
 * helpers search a few candidate directions for a reachable landing sector, then simulate a
 * fixed-gravity fall to derive a per-tick horizontal velocity. The order helpers set an internal
 * state before marking the public state ST_CUMPLIDO.
 */
using System;
using UnityEngine;

public partial class CMotorPeaton : CMotor
{
    #region Funciones Privadas
    /// <summary>
    /// Corrects the proposed vertical move between a floor limit (sector height plus one unit) and
    /// an upper surface limit from the scenario descriptor. It then applies m_fVelZ, or rejects the
    /// whole move and steers toward lower ground when the floor pokes above the surface. It ends by
    /// easing the body pitch toward the pitch implied by m_fVelZ.
    /// </summary>
    void CalculaDesplazamientoEnZ_3DFREE()
    {
        // Lowest allowed z at the proposed point: the floor height there plus a one-unit margin.
        float fZSectorActual = 1.0f + m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        if (m_EstadoEstaticoDinamico.Posicion.z < fZSectorActual)
        {
            // After raising z to the floor limit, the step is rescaled so its 3D length matches
            // the planar speed.
            m_EstadoEstaticoDinamico.Posicion.z = fZSectorActual;
            {
                TVector3 VecOrigenDestino;
                VecOrigenDestino = new TVector3();
                GlobalMembers.SubVector(ref VecOrigenDestino, m_EstadoEstaticoDinamico.Posicion, m_pBicho.m_DescPos.Posicion);
                float fModCuadradoVelPlanoOriginalProyectado;
                fModCuadradoVelPlanoOriginalProyectado = GlobalMembers.Mod2Vector(m_EstadoEstaticoDinamico.VecVel);
                float fModCuadradoVelFinalProyectado;
                // Squared length of the step once the vertical part is included. E.g. planar speed
                // 3 (squared 9) and a z change of 4 gives 25, so the factor below is sqrt(9/25) =
                // 0.6 and a step (3,0,4) becomes (1.8,0,2.4), of length 3.
                fModCuadradoVelFinalProyectado = fModCuadradoVelPlanoOriginalProyectado + (VecOrigenDestino.z * VecOrigenDestino.z);
                // Skipped when the combined squared length does not exceed MATH_SQRT_0_1, which
                // keeps the ratio below away from a near-zero divisor.
                if (fModCuadradoVelFinalProyectado > MATH_SQRT_0_1)
                {
                    GlobalMembers.AddScaledVector(ref m_EstadoEstaticoDinamico.Posicion, m_pBicho.m_DescPos.Posicion, VecOrigenDestino, (float)Math.Sqrt(fModCuadradoVelPlanoOriginalProyectado / fModCuadradoVelFinalProyectado));
                    // The shortened step may end in a different sector than the one found before,
                    // so the sector is looked up again along the new path from the committed
                    // position.
                    m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
                }
            }
        }
        // Upper z limit for the sector now holding the proposed point, taken from the scenario the
        // sector belongs to.
        float fZSectorAlcanzado = Globals.g_pMundo.GetDescEscenario(m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario()).GetZSuperficie(m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion);
        // Caps the vertical speed so this tick cannot pass the surface. E.g. z 10, surface 12 and
        // m_fVelZ 5 leave m_fVelZ at 2.
        if ((m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ) > fZSectorAlcanzado)
        {
            m_fVelZ = (fZSectorAlcanzado - m_EstadoEstaticoDinamico.Posicion.z);

        }

        if (m_fVelZ < 0.0f)
        {
            // The floor itself (without the one-unit margin) is above the surface here, so
            // descending is not possible at this spot.
            if ((fZSectorActual - 1.0f) > fZSectorAlcanzado)
            {
                float sinang, cosang;
                float fZFrontal, fZPorLaIzquierda, fZPorLaDerecha;
                TAngulo AngTemp;
                AngTemp = new TAngulo();
                // Probes floor heights one unit away in three directions: straight ahead, turned
                // by +m_VelAngMax and turned by -m_VelAngMax.
                m_EstadoEstaticoDinamico.Ang.SinCos(out sinang, out cosang);
                fZFrontal = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x + cosang, m_EstadoEstaticoDinamico.Posicion.y + sinang);
                AngTemp.SetSuma(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);//angulo por la izquierda
                AngTemp.SinCos(out sinang, out cosang);
                fZPorLaIzquierda = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x + cosang, m_EstadoEstaticoDinamico.Posicion.y + sinang);
                AngTemp.SetResta(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);
                AngTemp.SinCos(out sinang, out cosang);
                fZPorLaDerecha = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x + cosang, m_EstadoEstaticoDinamico.Posicion.y + sinang);
                // Turns only toward a side strictly lower than both other probes; on ties, or when
                // the front probe is lowest, the heading stays as it is.
                if (fZPorLaIzquierda < fZPorLaDerecha && fZPorLaIzquierda < fZFrontal)
                {
                    m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);
                }
                else if (fZPorLaDerecha < fZPorLaIzquierda && fZPorLaDerecha < fZFrontal)
                {
                    m_EstadoEstaticoDinamico.Ang.SetResta(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);
                }
                // The move is cancelled: sector and position go back to the committed ones and
                // vertical speed stops, so only the heading change survives this tick.
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                m_fVelZ = 0.0f;
            }
            else
            {
                // Normal descent; landing on the floor limit stops vertical motion and clears
                // m_bZMovidaTeclas.
                m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
                if (m_EstadoEstaticoDinamico.Posicion.z < fZSectorActual)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fZSectorActual;
                    m_fVelZ = 0.0f;
                    m_bZMovidaTeclas = false;
                }
            }
        }

        else if (m_fVelZ > 0.0f)
        {
            // Ascent is capped at the surface; reaching it stops vertical motion and clears
            // m_bZMovidaTeclas.
            m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
            if (m_EstadoEstaticoDinamico.Posicion.z > fZSectorAlcanzado)
            {
                m_EstadoEstaticoDinamico.Posicion.z = fZSectorAlcanzado;
                m_fVelZ = 0.0f;
                m_bZMovidaTeclas = false;
            }
        }

        {
            TAngulo AngTemp;
            AngTemp = CalculaInclinacionPorVelZ(m_fVelZ);
            float fPitchInclinacionHumanoDeseado;
            fPitchInclinacionHumanoDeseado = AngTemp.GetRadianes();
            // Exponential smoothing of the pitch. If FACTOR_INERCIA_PITCH were 0.8, a target of
            // 0.5 rad from a current 0 would give 0.1 after one tick and 0.18 after two.
            m_fPitchInclinacionHumano = fPitchInclinacionHumanoDeseado * (1.0f - FACTOR_INERCIA_PITCH) + m_fPitchInclinacionHumano * FACTOR_INERCIA_PITCH;
            m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);
        }
    }

    /// <summary>
    /// Applies, step by step, the same floor clamp and rescale, surface cap, blocked-descent
    /// steering, vertical integration and pitch smoothing as CalculaDesplazamientoEnZ_3DFREE; any
    /// change to one should be weighed against the other.
    /// </summary>
    void CalculaDesplazamientoEnZ_SumergiendoseParaLuegoEmerger()
    {
        float fZSectorActual = 1.0f + m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        if (m_EstadoEstaticoDinamico.Posicion.z < fZSectorActual)
        {
            m_EstadoEstaticoDinamico.Posicion.z = fZSectorActual;

            {
                TVector3 VecOrigenDestino;
                VecOrigenDestino = new TVector3();
                GlobalMembers.SubVector(ref VecOrigenDestino, m_EstadoEstaticoDinamico.Posicion, m_pBicho.m_DescPos.Posicion);
                float fModCuadradoVelPlanoOriginalProyectado;
                fModCuadradoVelPlanoOriginalProyectado = GlobalMembers.Mod2Vector(m_EstadoEstaticoDinamico.VecVel);
                float fModCuadradoVelFinalProyectado;
                fModCuadradoVelFinalProyectado = fModCuadradoVelPlanoOriginalProyectado + (VecOrigenDestino.z * VecOrigenDestino.z);
                if (fModCuadradoVelFinalProyectado > MATH_SQRT_0_1)
                {
                    GlobalMembers.AddScaledVector(ref m_EstadoEstaticoDinamico.Posicion, m_pBicho.m_DescPos.Posicion, VecOrigenDestino, (float)Math.Sqrt(fModCuadradoVelPlanoOriginalProyectado / fModCuadradoVelFinalProyectado));
                    m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
                }
            }
        }
        // Surface limit for the sector now holding the proposed point; used both to cap m_fVelZ
        // and to detect a floor above the surface.
        float fZSectorAlcanzado = Globals.g_pMundo.GetDescEscenario(m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario()).GetZSuperficie(m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion);
        if ((m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ) > fZSectorAlcanzado)
        {
            m_fVelZ = (fZSectorAlcanzado - m_EstadoEstaticoDinamico.Posicion.z);
        }

        if (m_fVelZ < 0.0f)
        {
            // Floor above surface: probes ahead, left and right, turns toward a strictly lowest
            // side and reverts position and sector to the committed ones with m_fVelZ at zero.
            if ((fZSectorActual - 1.0f) > fZSectorAlcanzado)
            {
                float sinang, cosang;
                float fZFrontal, fZPorLaIzquierda, fZPorLaDerecha;
                TAngulo AngTemp;
                AngTemp = new TAngulo();
                m_EstadoEstaticoDinamico.Ang.SinCos(out sinang, out cosang);
                fZFrontal = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x + cosang, m_EstadoEstaticoDinamico.Posicion.y + sinang);
                AngTemp.SetSuma(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);//angulo por la izquierda
                AngTemp.SinCos(out sinang, out cosang);
                fZPorLaIzquierda = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x + cosang, m_EstadoEstaticoDinamico.Posicion.y + sinang);
                AngTemp.SetResta(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);
                AngTemp.SinCos(out sinang, out cosang);
                fZPorLaDerecha = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x + cosang, m_EstadoEstaticoDinamico.Posicion.y + sinang);
                if (fZPorLaIzquierda < fZPorLaDerecha && fZPorLaIzquierda < fZFrontal)
                {
                    m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);
                }
                else if (fZPorLaDerecha < fZPorLaIzquierda && fZPorLaDerecha < fZFrontal)
                {
                    m_EstadoEstaticoDinamico.Ang.SetResta(m_EstadoEstaticoDinamico.Ang, m_VelAngMax);
                }

                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                m_fVelZ = 0.0f;
            }
            else
            {
                // Descent lands on the floor limit, where vertical motion stops and
                // m_bZMovidaTeclas is cleared.
                m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
                if (m_EstadoEstaticoDinamico.Posicion.z < fZSectorActual)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fZSectorActual;
                    m_fVelZ = 0.0f;
                    m_bZMovidaTeclas = false;
                }
            }
        }

        else if (m_fVelZ > 0.0f)
        {
            // Ascent stops at the surface, clearing m_bZMovidaTeclas when it reaches it.
            m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
            if (m_EstadoEstaticoDinamico.Posicion.z > fZSectorAlcanzado)
            {
                m_EstadoEstaticoDinamico.Posicion.z = fZSectorAlcanzado;
                m_fVelZ = 0.0f;
                m_bZMovidaTeclas = false;
            }
        }

        {
            TAngulo AngTemp;
            AngTemp = CalculaInclinacionPorVelZ(m_fVelZ);
            float fPitchInclinacionHumanoDeseado;
            fPitchInclinacionHumanoDeseado = AngTemp.GetRadianes();
            // Same pitch easing as the 3D free variant, blending the target pitch for m_fVelZ into
            // m_fPitchInclinacionHumano.
            m_fPitchInclinacionHumano = fPitchInclinacionHumanoDeseado * (1.0f - FACTOR_INERCIA_PITCH) + m_fPitchInclinacionHumano * FACTOR_INERCIA_PITCH;
            m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);

        }
    }
    /// <summary>
    /// Scales the stored impulse velocity by the cube of the timer ratio and then moves with
    /// velocity only. At 5 of 10 ticks the factor is 0.125; at 10 of 10 it is the full stored
    /// velocity.
    /// </summary>
    void CalculaDesplazamientoTrasImpulsoForzoso()
    {
        float fFactor;
        fFactor = (float)m_uTimerAnim / (float)m_uTimerAnimTrasImpulsoForzoso;
        fFactor = fFactor * fFactor * fFactor;
        GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_VecVelTrasImpulsoForzoso, fFactor);
        CalculaDesplazamientoSoloVelocidad();
    }
    /// <summary>
    /// Same cubic scaling of the stored impulse as the ground variant, but hands off to the flying
    /// velocity-only movement.
    /// </summary>
    void CalculaDesplazamientoTrasImpulsoForzosoVolando()
    {
        float fFactor;
        fFactor = (float)m_uTimerAnim / (float)m_uTimerAnimTrasImpulsoForzoso;
        fFactor = fFactor * fFactor * fFactor;
        GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_VecVelTrasImpulsoForzoso, fFactor);
        CalculaDesplazamientoSoloVelocidadVolando();
    }

    /// <summary>
    /// Drifts a dead body with the water current of the bicho's sector, scaled by
    /// m_fMuertoVelCorriente, and moves z by m_fVelZ.
    /// </summary>
    void CalculaDesplazamientoMuriendoEnAgua()
    {
        m_pBicho.GetSector().GetVelCorriente(ref m_EstadoEstaticoDinamico.VecVel);
        // The current is written into VecVel first and then scaled in place, so VecVel ends up as
        // the drift step for this tick.
        GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_fMuertoVelCorriente);

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + m_fVelZ;
        // The sector is searched along the drift path from the committed position.
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());

        // If no sector is found or it is not transitable, horizontal drift is undone and the
        // bicho's own sector is kept; the vertical change from m_fVelZ still applies.
        if (m_EstadoEstaticoDinamico.pSector == null || !m_EstadoEstaticoDinamico.pSector.EsTransitable())
        {
            m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x;
            m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y;
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        }
        // A sector that is not aquatic is not kept as the result; pSector is reported as null
        // instead.
        if (m_EstadoEstaticoDinamico.pSector != null && !m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
        {
            m_EstadoEstaticoDinamico.pSector = null;
        }
        // Vertical speed changes only while m_bMuertoBajoAgua holds and it is still above
        // VEL_MAX_CAIDA_MUERTO_EN_AGUA. The change takes effect next tick, since z was already
        // computed above.
        if (m_bMuertoBajoAgua && m_fVelZ > VEL_MAX_CAIDA_MUERTO_EN_AGUA)
        {
            m_fVelZ += ACEL_CAIDA_MUERTO_EN_AGUA;
        }
    }

    /// <summary>
    /// Rotates toward m_AngDeseado for gamepad control. The first turn sets its turn speed from the
    /// remaining angle, at least 18 degrees. Later turns use a fixed 16 degrees, and the angle
    /// snaps once within 18 degrees.
    /// </summary>
    void CalculaGiroControlPad()
    {
        if (m_bPrimerGiroControlPad)
        {
            float VelAngGrados;
            TAngulo AngEsp;
            const float VEL_GIRO_MINIMA_INICIAL = 18.0f;
            const float FACTOR_GIRO_MINIMO_INICIAL = 1.0f;
            float fFactor = FACTOR_GIRO_MINIMO_INICIAL;
            AngEsp = m_pBicho.GetAngulo();
            AngEsp = AngEsp.GetDistancia(m_AngDeseado);
            // Turn speed equals the remaining angle, but never below 18 degrees. E.g. 90 degrees
            // left gives 90, while 10 degrees left gives 18.
            VelAngGrados = Mathf.Max(AngEsp.GetGrados() * fFactor, VEL_GIRO_MINIMA_INICIAL);
            SetVelGiro(TAngulo.MakeAnguloGrados(VelAngGrados));
        }
        else
        {
            SetVelGiro(TAngulo.MakeAnguloGrados(16.0f));
        }

        {
            TAngulo AngTemp;
            AngTemp = m_pBicho.GetAngulo();
            AngTemp = AngTemp.GetDistancia(m_AngDeseado);
            // Beyond 18 degrees the angle advances by m_VelAngDeseada in the shorter direction;
            // within it the angle is set exactly to the target.
            if (AngTemp.EsMayorQue(TAngulo.MakeAnguloGrados(18.0f)))
            {
                AngTemp = m_pBicho.GetAngulo();
                if (AngTemp.SentidoPositivoMasCercano(m_AngDeseado))
                {
                    m_EstadoEstaticoDinamico.VelAng.CopyFrom(m_VelAngDeseada);
                }
                else
                {
                    // Turning the other way uses the negated speed, formed as zero minus
                    // m_VelAngDeseada.
                    m_EstadoEstaticoDinamico.VelAng.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
                }
                m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);
            }
            else
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
                // From here on the fixed 16-degree speed is used, until m_bPrimerGiroControlPad is
                // set again elsewhere.
                m_bPrimerGiroControlPad = false; //Cuando está ya alineado a los grados pedidos, ponemos esto a false para que utilice la velocidad de giro estandard.
            }
        }
    }

    /// <summary>
    /// Moves forward along the facing for gamepad control. It accelerates m_VecVelocidad by
    /// m_fAcelMax along the facing and caps it at the desired speed. It keeps only the forward
    /// component, then validates the step against the map, sliding along a hit wall or stopping.
    /// </summary>
    void CalculaDesplazamientoControlPad()
    {
        TVector2 VecAcel;
        VecAcel = new TVector2();
        VecAcel.x = m_pBicho.GetAngulo().Cos() * m_fAcelMax;
        VecAcel.y = m_pBicho.GetAngulo().Sin() * m_fAcelMax;

        TVector2 VecVelFinalTemp;
        VecVelFinalTemp = new TVector2();
        GlobalMembers.AddVector(ref VecVelFinalTemp, m_VecVelocidad, VecAcel);
        float fModVelCorrigVelFinalTemp;
        fModVelCorrigVelFinalTemp = GlobalMembers.ModVector(VecVelFinalTemp);
        // Caps the speed at the magnitude of GetVelDeseada(). E.g. m_VecVelocidad (3,0) plus
        // acceleration (2,0) gives length 5; with a desired speed of 4 it is scaled to (4,0).
        if (fModVelCorrigVelFinalTemp > Mathf.Abs(GetVelDeseada()))
        {
            GlobalMembers.ScaleVector(ref VecVelFinalTemp, VecVelFinalTemp, Mathf.Abs(GetVelDeseada()) / fModVelCorrigVelFinalTemp);
        }

        float fProyeccion = 0;
        Geometry.geom2d_project_point_on_line(VecVelFinalTemp.x, VecVelFinalTemp.y, 0, 0, m_pBicho.GetAngulo().Cos(), m_pBicho.GetAngulo().Sin(), ref fProyeccion);
        // Only the forward part along the facing is kept; a result pointing backward or
        // sideways-only gives zero velocity, so this mode never moves the bicho backwards.
        if (fProyeccion > 0)
        {
            m_EstadoEstaticoDinamico.VecVel.x = m_pBicho.GetAngulo().Cos() * fProyeccion;
            m_EstadoEstaticoDinamico.VecVel.y = m_pBicho.GetAngulo().Sin() * fProyeccion;
        }
        else
        {
            m_EstadoEstaticoDinamico.VecVel.x = 0;
            m_EstadoEstaticoDinamico.VecVel.y = 0;
        }
        TVector3 velocidadTemp;
        velocidadTemp = new TVector3();
        velocidadTemp.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        velocidadTemp.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        TSector sectorAdelante;
        sectorAdelante = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, velocidadTemp, m_pBicho.GetSector());
        // A sector ahead that is EstaFueraDelMapa leaves the proposed x and y as they were; when
        // no sector is found at all, the step is still applied.
        if (sectorAdelante != null)
        {
            if (!sectorAdelante.EstaFueraDelMapa())
            {
                m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
                m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
            }
        }
        else
        {
            m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
            m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        }

        // Provisional height: the floor of the sector found along the step, or the current
        // sector's floor when none is found.
        TSector NuevoSectorFinalTemp = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
        if (NuevoSectorFinalTemp != null)
        {
            m_EstadoEstaticoDinamico.Posicion.z = NuevoSectorFinalTemp.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }
        else
        {
            m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }

        if (m_pBicho.GetSector() != null)
        {
            TSector pSectorAlcanzado = null;
            TPared pParedChocada = null;
            TVector3 vPosDummy = new TVector3();
            // A clear trace under m_pFCriterioSectorValido accepts the step and takes the reached
            // sector and its floor height.
            if (m_pBicho.GetSector().GetMapa().TraceLineMoveCriteria(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 10f, 10f, m_pFCriterioSectorValido, ref pSectorAlcanzado, ref vPosDummy, ref pParedChocada))
            {
                m_EstadoEstaticoDinamico.pSector = pSectorAlcanzado;
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            }
            else if (pParedChocada != null)
            {
                // On a wall hit, the proposed point is projected onto the wall line, so the bicho
                // slides along the wall instead of stopping dead.
                float VecParedX = pParedChocada.pV1.Coords.x - pParedChocada.pV0.Coords.x;
                float VecParedY = pParedChocada.pV1.Coords.y - pParedChocada.pV0.Coords.y;
                Geometry.geom2d_project_point_on_line(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y, pParedChocada.pV0.Coords.x, pParedChocada.pV0.Coords.y, VecParedX, VecParedY, ref fProyeccion);
                m_EstadoEstaticoDinamico.Posicion.x = pParedChocada.pV0.Coords.x + fProyeccion * VecParedX;
                m_EstadoEstaticoDinamico.Posicion.y = pParedChocada.pV0.Coords.y + fProyeccion * VecParedY;
                m_EstadoEstaticoDinamico.Posicion.z = pParedChocada.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
                // The point on the wall is pulled toward the centroid of the wall's sector so it
                // lies inside a sector rather than exactly on its edge.
                DefsMotores.TiraHaciaCentroide(ref m_EstadoEstaticoDinamico.Posicion, pParedChocada.GetSector());
                // The slide target is traced again, writing sector and position straight into the
                // proposed state; if this second trace also fails, the bicho is set to do nothing.
                if (m_pBicho.GetSector().GetMapa().TraceLineMoveCriteria(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 10f, 10f, m_pFCriterioSectorValido, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion, ref pParedChocada))
                {
                    m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                }
                else
                {
                    SetEstadoSTIN_SIN_HACER_NADA();
                }
            }
            else
            {
                SetEstadoSTIN_SIN_HACER_NADA();
            }
        }
        else
        {
            SetEstadoSTIN_SIN_HACER_NADA();
        }
    }
    /// <summary>
    /// One braking tick: counts m_uTimerFrenando down and moves by the current m_VecVelocidad. It
    /// then sets the next velocity as that velocity plus m_PasoPrecalculado times
    /// INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO.
    /// </summary>
    void CalculaFrenadaControlPad()
    {
        --(m_uTimerFrenando);
        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_VecVelocidad.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_VecVelocidad.y;
        m_EstadoEstaticoDinamico.VecVel.x = m_VecVelocidad.x + m_PasoPrecalculado.x * INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO;
        m_EstadoEstaticoDinamico.VecVel.y = m_VecVelocidad.y + m_PasoPrecalculado.y * INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO;

        // Cleared first so that, without a current sector, the proposed sector stays null and the
        // height below is not updated.
        m_EstadoEstaticoDinamico.pSector = null;
        if (m_pBicho.GetSector() != null)
        {
            // The trace may shorten the proposed position and fills in the reached sector.
            m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 10f, 10f, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion);
        }

        if (m_EstadoEstaticoDinamico.pSector != null)
        {
            m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }
    }
    /// <summary>
    /// Commits the current proposal, then teleports the bicho if its sector has an auto-transfer
    /// with a destination sector.
    /// </summary>
    void TransferirBicho()
    {
        m_bPrimerTickEnTransfer = true;

        // Must run before the auto-transfer lookup, which reads the sector from the proposed
        // state.
        ConfirmaEstaticoDinamicoLineal();

        CAutoTransfers.TATInfo pAutoTransferInfo = Globals.g_pMundo.GetAutoTransferInfo(m_EstadoEstaticoDinamico.pSector);
        if (pAutoTransferInfo != null && pAutoTransferInfo.GetSectorDestino() != null)
        {
            // The pre-transfer position, sector and view angle are copied before Transfer is
            // called, so the camera helper receives the values from before the transfer even if
            // Transfer moves the bicho.
            TDescriptorPosicion DescPosMundoOriginal;
            DescPosMundoOriginal = new TDescriptorPosicion();
            DescPosMundoOriginal.Posicion = m_pBicho.m_DescPos.Posicion;
            DescPosMundoOriginal.pSector = m_pBicho.GetSector();
            TAngulo AngulovistaOriginal = m_pBicho.GetAngulo();
            // primero dejo bien el destino
            m_EstadoEstaticoDinamico.pSector = pAutoTransferInfo.GetSectorDestino();
            m_EstadoEstaticoDinamico.Posicion = pAutoTransferInfo.GetPosicionDestino();
            m_EstadoEstaticoDinamico.Ang.CopyFrom(pAutoTransferInfo.GetAnguloDestino());
            //ya hago el transfer propiamente dicho
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            Misc.GestionaCamaraAlAutotransferir(m_pBicho, DescPosMundoOriginal, AngulovistaOriginal);
        }
    }
    /// <summary>
    /// Sinks the bicho by m_fVelZ, measured from the committed z, so a positive m_fVelZ moves it
    /// down. If that goes under the floor of its sector, it either clamps to the floor or pushes
    /// the bicho sideways.
    /// </summary>
    void CalculaDesplazamientoHundirse()
    {
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z - m_fVelZ;

        float Altura = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
        if (m_EstadoEstaticoDinamico.Posicion.z < Altura)
        {
            // With flag bit 4 set in the sector, the bicho simply rests on the floor.
            if ((m_pBicho.GetSector().GetFlags() & 4u) != 0u)
            {
                m_EstadoEstaticoDinamico.Posicion.z = Altura;
            }
            else
            {
                float fA = m_pBicho.GetSector().EcuacionPlano[0];
                float fB = m_pBicho.GetSector().EcuacionPlano[1];
                float fC = m_pBicho.GetSector().EcuacionPlano[2];
                // Builds a line of points where EcuacionPlano[0]·x + EcuacionPlano[1]·y +
                // EcuacionPlano[2] equals the committed z minus 100, by solving for x at y − 50
                // and y + 50 around the bicho.
                float fD = m_pBicho.m_DescPos.Posicion.z - 100.0f;
                TVector3 Punto0 = new TVector3();
                TVector3 Punto1 = new TVector3();
                GlobalMembers.SetVector(ref Punto0, 0, m_pBicho.m_DescPos.Posicion.y - 50, 0);
                GlobalMembers.SetVector(ref Punto1, 0, m_pBicho.m_DescPos.Posicion.y + 50, 0);
                Punto0.x = (fB * Punto0.y + fC - fD) / -fA;
                Punto1.x = (fB * Punto1.y + fC - fD) / -fA;
                float lambda = 0;
                float distsq = 0;
                Geometry.geom2d_project_point_on_line(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y, Punto0.x, Punto0.y, Punto1.x - Punto0.x, Punto1.y - Punto0.y, ref lambda, ref distsq);
                // The push happens only when distsq lies outside ±ACELERACION_MAX_DEFECTO, which
                // also keeps the 0.5 / distsq factor below away from a tiny divisor.
                if (distsq > ACELERACION_MAX_DEFECTO || distsq < -ACELERACION_MAX_DEFECTO)
                {
                    TVector3 PosPaso;
                    PosPaso = new TVector3();
                    PosPaso.x = Punto0.x + (Punto1.x - Punto0.x) * lambda;
                    PosPaso.y = Punto0.y + (Punto1.y - Punto0.y) * lambda;
                    float Factor = 0.5f / distsq;
                    // Moves away from the projected point, scaled by 0.5 / distsq. E.g. distsq 4
                    // and an offset to the projected point of (2,0) give a factor of 0.125, moving
                    // the bicho by (−0.25,0).
                    m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x - (PosPaso.x - m_pBicho.m_DescPos.Posicion.x) * Factor;
                    m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y - (PosPaso.y - m_pBicho.m_DescPos.Posicion.y) * Factor;
                    m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector(m_EstadoEstaticoDinamico.Posicion);
                    m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                }
            }
        }
    }
    /// <summary>
    /// Sends the bicho a CAIDA impact message when a fall of fAlturaCaida deserves damage. It
    /// returns true only when the message was sent.
    /// </summary>
    bool OstiaAlBichoPorCaidaSiSeLoMerece(float fAlturaCaida, TEstadoEstaticoDinamico EstEstDin)
    {
        bool resultado = false;
        // MePegareUnaHostia is checked last, so it is not consulted when the sector is null or
        // EsSectorColchoneta.
        if (EstEstDin.pSector != null && !EstEstDin.pSector.EsSectorColchoneta() && MePegareUnaHostia(fAlturaCaida))
        {
            CImpacto pImp = new CImpacto();
            pImp.Set(CImpacto.TTipoImpacto.CAIDA);
            TMsgImpacto Msg = new TMsgImpacto();
            Msg.pBicho = m_pBicho;
            Msg.DescPosOrigen.pSector = EstEstDin.pSector;
            // The impact origin is the landing state passed in, not the bicho's committed
            // position.
            Msg.DescPosOrigen.Posicion = EstEstDin.Posicion;
            Msg.pImpacto = pImp;
            m_pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, Msg);
            resultado = true;
        }
        return resultado;
    }
    /// <summary>
    /// Walks a traceline from PosOrigen to PosDestino, marking a hit at each sector that is
    /// transitable, not EsAlambrada and passes VolumenEnSectoresValidosSegunCanijez. pSecDestino
    /// receives the last sector visited, or pSecOrigen if the loop never ran.
    /// </summary>
    bool FindSectorTransitableParaCaerDesdeCable(TVector3 PosOrigen, TVector3 PosDestino, TSector pSecOrigen, ref TSector pSecDestino, ref TVector3 pPosDestinoMax)
    {
        TSector pSec = pSecOrigen;
        CTraceline trzl = new CTraceline();
        trzl.Init(PosOrigen, PosDestino, pSecOrigen);
        while (trzl.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior())
        {
            pSec = trzl.GetSectorActual();
            trzl.ChocaSi(pSec.EsTransitable() && !pSec.EsAlambrada() && VolumenEnSectoresValidosSegunCanijez(pSec));
        }

        // The exact 3D intersection is written to pPosDestinoMax only in the case where the method
        // returns true.
        if (!trzl.GetResult())
        {
            trzl.CalcInterseccionExacta3D(ref pPosDestinoMax);
        }
        pSecDestino = pSec;
        return !trzl.GetResult();
    }
    /// <summary>
    /// Only for m_uTipoActividad 5: picks where to land when letting go of the cable. It writes the
    /// per-tick horizontal velocity into VecVel and the landing spot into m_PosCaidaSafe, returning
    /// whether a spot was found.
    /// </summary>
    bool CalculaVecVelParaSoltarseDeCableYCaerEnPosicionValida(TVector2 VecVel, float fVelZIni)
    {
        bool resultado = false;
        if (m_uTipoActividad == 5u)
        {
            TVector3 PosalcanzableTemp;
            PosalcanzableTemp = new TVector3();
            TVector3 PosMaxDestinoTemp;
            PosMaxDestinoTemp = new TVector3();
            TSector pSectorDestino = null;
            CMapa pMapa = m_pBicho.GetSector().GetMapa();
            TVector2 VecCable;
            VecCable = new TVector2();
            // Rescales the cable direction to a length of 80, so each candidate landing lies 80
            // units from the bicho.
            float fFactor = 80.0f / m_pCable.GetLongCable();
            VecCable.x = (m_pCable.GetPosFin().x - m_pCable.GetPosIni().x) * fFactor;
            VecCable.y = (m_pCable.GetPosFin().y - m_pCable.GetPosIni().y) * fFactor;
            // Candidates are tried in order: one perpendicular side (−y,x), the other
            // perpendicular side (y,−x), forward along the cable, then backward; the first success
            // wins.
            TVector3 PosMovTemp = TVector3.Zero;
            {
                PosMovTemp.x = -VecCable.y;
                PosMovTemp.y = VecCable.x;
                GlobalMembers.AddVector(ref PosalcanzableTemp, m_pBicho.m_DescPos.Posicion, PosMovTemp);
                resultado = FindSectorTransitableParaCaerDesdeCable(m_pBicho.m_DescPos.Posicion, PosalcanzableTemp, m_pBicho.GetSector(), ref pSectorDestino, ref PosMaxDestinoTemp);
            }
            if (!resultado)
            {
                PosMovTemp.x = VecCable.y;
                PosMovTemp.y = -VecCable.x;
                GlobalMembers.AddVector(ref PosalcanzableTemp, m_pBicho.m_DescPos.Posicion, PosMovTemp);
                resultado = FindSectorTransitableParaCaerDesdeCable(m_pBicho.m_DescPos.Posicion, PosalcanzableTemp, m_pBicho.GetSector(), ref pSectorDestino, ref PosMaxDestinoTemp);
            }
            if (!resultado)
            {
                PosMovTemp.x = VecCable.x;
                PosMovTemp.y = VecCable.y;
                GlobalMembers.AddVector(ref PosalcanzableTemp, m_pBicho.m_DescPos.Posicion, PosMovTemp);
                resultado = FindSectorTransitableParaCaerDesdeCable(m_pBicho.m_DescPos.Posicion, PosalcanzableTemp, m_pBicho.GetSector(), ref pSectorDestino, ref PosMaxDestinoTemp);
            }
            if (!resultado)
            {
                PosMovTemp.x = -VecCable.x;
                PosMovTemp.y = -VecCable.y;
                GlobalMembers.AddVector(ref PosalcanzableTemp, m_pBicho.m_DescPos.Posicion, PosMovTemp);
                resultado = FindSectorTransitableParaCaerDesdeCable(m_pBicho.m_DescPos.Posicion, PosalcanzableTemp, m_pBicho.GetSector(), ref pSectorDestino, ref PosMaxDestinoTemp);
            }
            if (resultado && pSectorDestino != null)
            {
                // The landing point is pulled toward the sector centroid before its floor height
                // is read.
                pSectorDestino.TiraHaciaCentroide(ref PosMaxDestinoTemp);
                int Pasos = 0;

                float fAlturaAlcanzar = pSectorDestino.GetAltura(PosMaxDestinoTemp);
                float fAltActual = m_pBicho.m_DescPos.Posicion.z;
                float fVelZSup = fVelZIni;
                // Simulates the fall with gravity 3 per tick from fVelZIni, counting at least one
                // tick. E.g. z 20, target 10, start 0: heights 20, 17, 11, 2, so Pasos is 4 and an
                // offset of (40,0) gives VecVel (10,0).
                do
                {
                    Pasos++;
                    fAltActual += fVelZSup;
                    fVelZSup += -3.0f;
                } while (fAlturaAlcanzar < fAltActual);

                VecVel.x = (PosMaxDestinoTemp.x - m_pBicho.m_DescPos.Posicion.x) / Pasos;
                VecVel.y = (PosMaxDestinoTemp.y - m_pBicho.m_DescPos.Posicion.y) / Pasos;
                PosMaxDestinoTemp.z = fAlturaAlcanzar;
                m_PosCaidaSafe.pSector = pSectorDestino;
                m_PosCaidaSafe.Posicion = PosMaxDestinoTemp;
            }

        }
        return resultado;
    }
    /// <summary>
    /// Only for m_uTipoActividad 15 with a facade set: same landing search and fall simulation as
    /// for the cable, using the facade base. The search covers three candidates: one perpendicular
    /// (y,−x), forward along the base, then backward.
    /// </summary>
    bool CalculaVecVelParaSoltarseDeFachadaYCaerEnPosicionValida(TVector2 VecVel, float fVelZIni)
    {
        bool resultado = false;
        if (m_uTipoActividad == 15u && m_pFachada != null)
        {
            TVector3 PosalcanzableTemp;
            PosalcanzableTemp = new TVector3();
            TVector3 PosMaxDestinoTemp;
            PosMaxDestinoTemp = new TVector3();
            TSector pSectorDestino = null;
            CMapa pMapa = m_pBicho.GetSector().GetMapa();
            TVector2 VecBaseFachada;
            VecBaseFachada = new TVector2();
            TVector2 BaseInicioFachada;
            BaseInicioFachada = new TVector2();
            TVector2 BaseFinFachada;
            BaseFinFachada = new TVector2();
            m_pFachada.GetBaseFachada(ref BaseInicioFachada, ref BaseFinFachada);
            GlobalMembers.SubVector(ref VecBaseFachada, BaseFinFachada, BaseInicioFachada);
            // Rescales the base direction to a length of 80 for the candidate offsets.
            float fFactor = 80.0f / GlobalMembers.ModVector(VecBaseFachada);
            VecBaseFachada.x = (BaseFinFachada.x - BaseInicioFachada.x) * fFactor;
            VecBaseFachada.y = (BaseFinFachada.y - BaseInicioFachada.y) * fFactor;
            TVector3 PosMovTemp = TVector3.Zero;
            {
                PosMovTemp.x = VecBaseFachada.y;
                PosMovTemp.y = -VecBaseFachada.x;
                GlobalMembers.AddVector(ref PosalcanzableTemp, m_pBicho.m_DescPos.Posicion, PosMovTemp);
                resultado = FindSectorTransitableParaCaerDesdeCable(m_pBicho.m_DescPos.Posicion, PosalcanzableTemp, m_pBicho.GetSector(), ref pSectorDestino, ref PosMaxDestinoTemp);
            }
            if (!resultado)
            {
                PosMovTemp.x = VecBaseFachada.x;
                PosMovTemp.y = VecBaseFachada.y;
                GlobalMembers.AddVector(ref PosalcanzableTemp, m_pBicho.m_DescPos.Posicion, PosMovTemp);
                resultado = FindSectorTransitableParaCaerDesdeCable(m_pBicho.m_DescPos.Posicion, PosalcanzableTemp, m_pBicho.GetSector(), ref pSectorDestino, ref PosMaxDestinoTemp);
            }
            if (!resultado)
            {
                PosMovTemp.x = -VecBaseFachada.x;
                PosMovTemp.y = -VecBaseFachada.y;
                GlobalMembers.AddVector(ref PosalcanzableTemp, m_pBicho.m_DescPos.Posicion, PosMovTemp);
                resultado = FindSectorTransitableParaCaerDesdeCable(m_pBicho.m_DescPos.Posicion, PosalcanzableTemp, m_pBicho.GetSector(), ref pSectorDestino, ref PosMaxDestinoTemp);
            }
            if (resultado && pSectorDestino != null)
            {
                pSectorDestino.TiraHaciaCentroide(ref PosMaxDestinoTemp);
                int Pasos = 0;

                float fAlturaAlcanzar = pSectorDestino.GetAltura(PosMaxDestinoTemp);
                float fAltActual = m_pBicho.m_DescPos.Posicion.z;
                float fVelZSup = fVelZIni;
                do
                {
                    Pasos++;
                    fAltActual += fVelZSup;
                    fVelZSup += -3.0f;
                } while (fAlturaAlcanzar < fAltActual);

                VecVel.x = (PosMaxDestinoTemp.x - m_pBicho.m_DescPos.Posicion.x) / Pasos;
                VecVel.y = (PosMaxDestinoTemp.y - m_pBicho.m_DescPos.Posicion.y) / Pasos;
                PosMaxDestinoTemp.z = fAlturaAlcanzar;
                m_PosCaidaSafe.pSector = pSectorDestino;
                m_PosCaidaSafe.Posicion = PosMaxDestinoTemp;
            }

        }
        return resultado;
    }
    /// <summary>
    /// Reduces a planar step for slopes: squared planar length divided by the 3D length of the step
    /// to the floor point, with the floor read from the bicho's current sector. Taking Mod2Vector
    /// as the squared length, (3,0) over a 4-unit drop gives 9/5 = 1.8.
    /// </summary>
    private float LimitaVelRampas(TVector2 VecVel)
    {
        TVector3 destinoTemp = new TVector3();
        destinoTemp.x = m_pBicho.m_DescPos.Posicion.x + VecVel.x;
        destinoTemp.y = m_pBicho.m_DescPos.Posicion.y + VecVel.y;
        destinoTemp.z = m_pBicho.GetSector().GetAltura(destinoTemp);
        float fModPlanoOriginal = GlobalMembers.Mod2Vector(VecVel);
        float fAltDest = m_pBicho.m_DescPos.Posicion.z - destinoTemp.z;
        return fModPlanoOriginal / (float)Math.Sqrt(fAltDest * fAltDest + fModPlanoOriginal);
    }

    /// <summary>
    /// Shared final step of each Cumple* helper below; it marks the order as done in the public
    /// state.
    /// </summary>
    void DaOrdenPorCumplida()
    {
        SetEstadoPublico(TEstado.ST_CUMPLIDO);
    }

    /// <summary>
    /// The internal point-reached state is set before the public completion.
    /// </summary>
    void CumpleOrdenDesplazamientoHorizontal()
    {
        SetEstadoSTIN_PUNTOALCANZADO();

        DaOrdenPorCumplida();
    }
    /// <summary>
    /// Sets the facade point-reached state, then marks the order done.
    /// </summary>
    void CumpleOrdenDesplazamientoFachada()
    {
        SetEstadoSTIN_FACHADA_PUNTO_ALCANZADO();

        DaOrdenPorCumplida();
    }
    /// <summary>
    /// Drops the free animation sequence and switches animation to no advance and facade idle
    /// before entering the facade idle state.
    /// </summary>
    void CumpleOrdenPegarseAFachada()
    {
        QuitaSecuenciaLibre();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);
        SetEstadoSTIN_QUIETO_FACHADA();

        DaOrdenPorCumplida();
    }

    /// <summary>
    /// Runs the same steps as CumpleOrdenPegarseAFachada.
    /// </summary>
    void CumpleOrdenPegarseAFachadaPorArriba()
    {
        QuitaSecuenciaLibre();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);
        SetEstadoSTIN_QUIETO_FACHADA();

        DaOrdenPorCumplida();
    }
    #endregion
}
