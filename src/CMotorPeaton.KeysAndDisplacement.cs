/*
 * Turns key presses and movement targets into the next step of this motor's character: position,
 * velocity, facing and sector. The Key* handlers set flags and signed speed fields:
 * m_bRunAceleradoTeclas, m_bRunGiradoTeclas, m_fVelZ and the sign of m_VelAngDeseada. They switch
 * to the sinking state instead when EstaHundiendose reports sinking. Each Calcula* method reads
 * the body's current position, angle and sector from m_pBicho and the previous planar velocity
 * from m_VecVelocidad. It writes the proposed result into m_EstadoEstaticoDinamico, and several
 * also update m_fVelZ. Most of them scale toward GetVelDeseada, blend with the previous velocity
 * when m_bInercias is set, and clip the move against the map with trace or sector-lookup calls.
 */
using System;
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Stores the criterion id and binds m_pFCriterioSectorValido to the matching sector-volume
    /// check, so later validity tests call one delegate instead of switching on the id each time.
    /// </summary>
    private void SetCriterioValidezSectores(uint uIdPF)
    {
        m_uFuncValidezSectores = uIdPF;
        
        // An id that matches no case still updates m_uFuncValidezSectores but leaves the
        // previously bound delegate in place.
        switch ((TiposFuncionVolumenValido)uIdPF)
        {
            case TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO:
                m_pFCriterioSectorValido = VolumenEnSectoresValidosAndando;
                break;
            
            case TiposFuncionVolumenValido.PF_VOLVALIDO_NADANDO:
                m_pFCriterioSectorValido = VolumenEnSectoresValidosNadando;
                break;
            
            case TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO:
                m_pFCriterioSectorValido = VolumenEnSectoresValidosAgachado;
                break;
            
            case TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO_ALAMBRADA:
                m_pFCriterioSectorValido = VolumenEnSectoresValidosAgachadoYPuedeArrastrarseAlambradas;
                break;
            
            case TiposFuncionVolumenValido.PF_VOLVALIDO_BUCEANDO:
                m_pFCriterioSectorValido = VolumenEnSectoresValidosBuceando;
                break;
            
            case TiposFuncionVolumenValido.PF_VOLVALIDO_ALAMBRADA:
                m_pFCriterioSectorValido = VolumenEnSectoresValidosPuedeArrastrarseAlambradas;
                break;
        }
    }

    /// <summary>
    /// Starts key-driven forward motion. The turbo state at this moment decides which of the two
    /// key speeds GetVelDeseadaTeclas uses afterwards.
    /// </summary>
    protected override void KeyAcelera()
    {
        // While sinking, every key handler except KeyTurbo and KeyFrena diverts to the sinking
        // state and ignores the key.
        if (EstaHundiendose())
        {
            SetEstadoSTIN_HUNDIENDO();
            return;
        }

        if (!m_bControlableTeclas)
            return;

        SetEstadoSTIN_KEYCONTROLLED_3DFREE();

        // Latches the turbo choice, so releasing turbo later does not switch speed tables
        // mid-move.
        m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
        
        // Forces the chosen speed to be non-negative, e.g. -3 becomes 3, so accelerating always
        // drives forward along the facing.
        if (m_bTeclaTurbo)
        {
            if (m_fVelTeclasTurbo < 0f)
                m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
        }
        else if (m_fVelTeclasNormal < 0f)
        {
            m_fVelTeclasNormal = -m_fVelTeclasNormal;
        }

        m_bRunAceleradoTeclas = true;
    }

    protected override void KeyFrena()
    {
    }

    /// <summary>
    /// Requests a turn whose sign depends on the direction of travel. SetResta from c_ZeroAng
    /// negates the angle, so the sign is flipped rather than the magnitude changed.
    /// </summary>
    protected override void KeyIzquierda()
    {
        if (EstaHundiendose())
        {
            SetEstadoSTIN_HUNDIENDO();
            return;
        }

        if (!m_bControlableTeclas)
            return;
        
        SetEstadoSTIN_KEYCONTROLLED_3DFREE();

        m_bRunGiradoTeclas = true;

        // When the active speed is zero or forward, a left turn needs a positive desired angular
        // velocity. When reversing, it is made non-positive so the steering feels mirrored.
        if ((m_bTeclaTurbo && m_fVelTeclasTurbo >= 0f) || (!m_bTeclaTurbo && m_fVelTeclasNormal >= 0f))
        {
            if (!m_VelAngDeseada.EsPositivo())
                m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
        }
        else if (m_VelAngDeseada.EsPositivo())
        {
            m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
        }
    }

    /// <summary>
    /// Mirror of KeyIzquierda. Moving forward, the desired angular velocity is made non-positive;
    /// when reversing, it is made positive.
    /// </summary>
    protected override void KeyDerecha()
    {
        if (EstaHundiendose())
        {
            SetEstadoSTIN_HUNDIENDO();
            return;
        }

        if (!m_bControlableTeclas)
            return;
        
        SetEstadoSTIN_KEYCONTROLLED_3DFREE();

        m_bRunGiradoTeclas = true;

        if ((m_bTeclaTurbo && m_fVelTeclasTurbo >= 0f) || (!m_bTeclaTurbo && m_fVelTeclasNormal >= 0f))
        {
            if (m_VelAngDeseada.EsPositivo())
                m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
        }
        else if (!m_VelAngDeseada.EsPositivo())
        {
            m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
        }
    }

    protected override void KeyArriba()
    {
        if (EstaHundiendose())
        {
            SetEstadoSTIN_HUNDIENDO();
            return;
        }

        if (!m_bControlableTeclas)
            return;

        SetEstadoSTIN_KEYCONTROLLED_3DFREE();

        m_bZMovidaTeclas = true;

        // Each press raises the vertical speed by 0.2 with a cap of 2, e.g. 1.9 becomes 2 rather
        // than 2.1.
        float newVelZ = m_fVelZ + 0.2f;
        if (newVelZ > 2f)
            m_fVelZ = 2f;
        else
            m_fVelZ = newVelZ;
    }

    protected override void KeyAbajo()
    {
        if (EstaHundiendose())
        {
            SetEstadoSTIN_HUNDIENDO();
            return;
        }
        
        if (!m_bControlableTeclas)
            return;
        
        SetEstadoSTIN_KEYCONTROLLED_3DFREE();

        m_bZMovidaTeclas = true;

        // Each press lowers the vertical speed by 0.2 with a floor of -2, e.g. -1.9 becomes -2.
        float newVelZ = m_fVelZ - 0.2f;
        if (newVelZ < -2f)
            m_fVelZ = -2f;
        else
            m_fVelZ = newVelZ;
    }

    protected override void KeyTurbo()
    {
        m_bTeclaTurbo = true;
    }

    /// <summary>
    /// Returns the speed chosen by the turbo state latched in KeyAcelera, not the current turbo
    /// key. It can be negative, which later reverses the acceleration direction.
    /// </summary>
    private float GetVelDeseadaTeclas()
    {
        if (m_bIniciativaMovimientoTeclasTurbo)
            return m_fVelTeclasTurbo;
        
        return m_fVelTeclasNormal;
    }

    /// <summary>
    /// Turns the facing toward m_AngDeseado by at most |m_VelAngDeseada| per step and lands exactly
    /// on the target when the step would pass it.
    /// </summary>
    private void CalculaGiro()
    {
        if (!m_pBicho.GetAngulo().EsIgual(m_AngDeseado))
        {
            // The turn direction is whichever sense is shorter from the current angle to the
            // target; the other sense uses the negated desired velocity.
            if (m_pBicho.GetAngulo().SentidoPositivoMasCercano(m_AngDeseado))
                m_EstadoEstaticoDinamico.VelAng.CopyFrom(m_VelAngDeseada);
            else
                m_EstadoEstaticoDinamico.VelAng.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);

            // Tentative new facing: the current angle plus the signed angular step.
            m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);

            // Overshoot test: the new angle is within 90° of the target and the target's nearest
            // sense relative to the facing flipped between before and after the step. That means
            // the step crossed the target.
            if (m_AngDeseado.GetDistancia(m_EstadoEstaticoDinamico.Ang).EsMenorQue(TAngulo.c_90_Ang) && ((
                    m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) &&
                    !m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang)) || (
                    !m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) &&
                    m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang))))
            {
                // Snaps onto the target and rewrites VelAng as the exact remaining difference, so
                // the stored velocity matches the real rotation.
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);

                m_EstadoEstaticoDinamico.VelAng.SetResta(m_EstadoEstaticoDinamico.Ang, m_pBicho.GetAngulo());
            }
        }
        else
        {
            // Already facing the target: keep it and set VelAng to the difference from the current
            // angle.
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);

            m_EstadoEstaticoDinamico.VelAng.SetResta(m_EstadoEstaticoDinamico.Ang, m_pBicho.GetAngulo());
        }
    }

    /// <summary>
    /// Moves in 3D straight toward m_DestinoParcialFachada at GetVelDeseada per step. The planar
    /// part goes to VecVel and the vertical part to m_fVelZ.
    /// </summary>
    private void CalculaDesplazamientoEnFachada()
    {
        TVector3 vecDir = new TVector3();
        TVector3 vecPos = new TVector3();

        GlobalMembers.SubVector(ref vecDir, m_DestinoParcialFachada, m_pBicho.m_DescPos.Posicion);
        // Normalising and rescaling gives a step of length GetVelDeseada, e.g. a direction (3,0,4)
        // with speed 1 becomes (0.6,0,0.8).
        float factor = GetVelDeseada() / GlobalMembers.ModVector(vecDir);
        GlobalMembers.ScaleVector(ref vecDir, vecDir, factor);

        m_EstadoEstaticoDinamico.VecVel = new TVector2(vecDir.x, vecDir.y);
        m_fVelZ = vecDir.z;

        CMapa pMapa = m_pBicho.GetSector().GetMapa();

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + m_fVelZ;

        // When Dist2Vector to the partial destination falls below 2, the position snaps onto the
        // destination so the step ends exactly there.
        if (GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_DestinoParcialFachada) < 2f)
            m_EstadoEstaticoDinamico.Posicion = m_DestinoParcialFachada;

        vecPos = m_EstadoEstaticoDinamico.Posicion;
        // The sector is searched from a point 15 units above the new position rather than at the
        // position itself.
        vecPos.z += 15f;

        m_EstadoEstaticoDinamico.pSector = pMapa.FindSector3D(vecPos);
    }

    /// <summary>
    /// Same stepping as CalculaDesplazamientoEnFachada, but aimed at m_Destino.
    /// </summary>
    private void CalculaDesplazamientoEnFachadaVertical()
    {
        TVector3 vecDir = new TVector3();
        TVector3 vecPos = new TVector3();

        GlobalMembers.SubVector(ref vecDir, m_Destino, m_pBicho.m_DescPos.Posicion);
        float factor = GetVelDeseada() / GlobalMembers.ModVector(vecDir);
        GlobalMembers.ScaleVector(ref vecDir, vecDir, factor);

        m_EstadoEstaticoDinamico.VecVel = new TVector2(vecDir.x, vecDir.y);
        m_fVelZ = vecDir.z;

        CMapa pMapa = m_pBicho.GetSector().GetMapa();

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + m_fVelZ;

        if (GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_Destino) < 2f)
            m_EstadoEstaticoDinamico.Posicion = m_Destino;

        vecPos = m_EstadoEstaticoDinamico.Posicion;
        vecPos.z += 15f;

        m_EstadoEstaticoDinamico.pSector = pMapa.FindSector3D(vecPos);
    }

    /// <summary>
    /// Pad-driven facade motion at a fixed 0.81 per step. It moves either purely vertically or
    /// purely along m_v3VecAvanceHorizontal, with no destination snapping.
    /// </summary>
    private void CalculaDesplazamientoEnFachadaPad()
    {
        float factor;
        
        if (m_bMoviendoConControlPadFachada_Vertical)
        {
            m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;
            
            // Advancing climbs at 0.81 and retreating descends. m_bMovimientoRealInvertivo flips
            // the sign, e.g. advancing with inversion gives -0.81.
            m_fVelZ = m_bMoviendoConControlPadFachada_Avance ? 0.81f : -0.81f;
            
            if (m_bMovimientoRealInvertivo)
                m_fVelZ = -m_fVelZ;
        }
        else
        {
            // Only the XY of m_v3VecAvanceHorizontal is used, scaled by ±0.81. Its length
            // therefore sets the real step size, and vertical speed is zeroed.
            m_EstadoEstaticoDinamico.VecVel = new TVector2(m_v3VecAvanceHorizontal.x, m_v3VecAvanceHorizontal.y);
            
            factor = m_bMoviendoConControlPadFachada_Avance ? 0.81f : -0.81f;
            
            if (m_bMovimientoRealInvertivo)
                factor = -factor;

            GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, factor);
            
            m_fVelZ = 0f;
        }

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + m_fVelZ;
        
        TVector3 pos = m_EstadoEstaticoDinamico.Posicion;
        pos.z += 15f;
        
        // As in the other facade steps, the sector is found 15 units above the new position.
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(pos);
    }

    /// <summary>
    /// Ground move toward m_Destino. The step follows the destination direction but is limited by
    /// how closely the facing points there, then traced against the map.
    /// </summary>
    private void CalculaDesplazamiento()
    {
        TVector2 vecDir = new TVector2();
        vecDir.x = m_Destino.x - m_pBicho.m_DescPos.Posicion.x;
        vecDir.y = m_Destino.y - m_pBicho.m_DescPos.Posicion.y;
        // Ideal step: the planar direction to the destination rescaled to GetVelDeseada.
        float factor = GetVelDeseada() / GlobalMembers.ModVector(vecDir);

        GlobalMembers.ScaleVector(ref vecDir, vecDir, factor);
        
        // If the ideal step differs enough from the last velocity (Dist2Vector of at least 0.111),
        // the speed is instead derived from the facing. Otherwise the ideal step is taken
        // directly.
        if (GlobalMembers.Dist2Vector(vecDir, m_VecVelocidad) >= 0.111f)
        {
            TVector2 vecRef = new TVector2();
            // Reference step along the current facing at desired speed; on sloped sectors
            // LimitaVelRampas may shrink its magnitude.
            m_pBicho.GetAngulo().SinCos(out var sin, out var cos);
            vecRef.x = GetVelDeseada() * cos;
            vecRef.y = GetVelDeseada() * sin;

            if (!m_pBicho.GetSector().EsHorizontal())
            {
                float velMod = LimitaVelRampas(vecRef);
                vecRef.x = velMod * cos;
                vecRef.y = velMod * sin;
            }

            float alfaYaLoCalculare = 0f;
            // Projects the facing step onto the line from the origin along vecDir. alfa is the
            // resulting line parameter.
            Geometry.geom2d_project_point_on_line(vecRef.x, vecRef.y, 0f, 0f, vecDir.x, vecDir.y, ref alfaYaLoCalculare);

            // A positive alfa means the facing has a component toward the destination, and the
            // step is vecDir scaled by it. Otherwise the character does not advance this step.
            if (alfaYaLoCalculare > 0f)
                GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, vecDir, alfaYaLoCalculare);
            else
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
        }
        else
        {
            m_EstadoEstaticoDinamico.VecVel = vecDir;
        }

        // With inertia, the new velocity is blended with the previous one by FACTOR_INERCIA,
        // smoothing sharp changes.
        if (m_bInercias)
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);

        // The speed limit runs after inertia, so the blended velocity is what gets restricted.
        RestringeVelocidad();

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;

        TVector3 vecResultado = new TVector3();
        
        // Traces the move through the map from the current sector with 10-unit limits. The call
        // fills the landing sector and vecResultado.
        if (m_pBicho.GetSector() == null || !m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 10f, 10f, ref m_EstadoEstaticoDinamico.pSector, ref vecResultado))
        {
            // A blocked trace is accepted only when the stop point is near the destination
            // (Dist2VectorXY below 4) or has passed it; the z then comes from the landing sector's
            // height.
            if (GlobalMembers.Dist2VectorXY(vecResultado, m_Destino) < 4f || DefsMotores.DestinoRebasado(vecResultado, m_Destino, m_pBicho.m_DescPos.Posicion))
            {
                m_EstadoEstaticoDinamico.Posicion = vecResultado;
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            }
        }
        else if (!ReferenceEquals(m_EstadoEstaticoDinamico.pSector, m_pBicho.GetSector()) && DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.m_DescPos.Posicion))
        {
            // The trace passed the destination into another sector. The step lands exactly on
            // m_Destino, in the sector found along the path toward it, at that sector's height.
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, m_Destino, m_pBicho.GetSector());
            m_EstadoEstaticoDinamico.Posicion = m_Destino;
            m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x;
            m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y;
            m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }
        else
        {
            // Normal case: keep the planar step and set z to the floor height of the sector the
            // trace ended in.
            m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }
    }

    /// <summary>
    /// Strafes perpendicular to the facing at desired speed, then traces the move, writing the
    /// clipped position and sector straight into the state.
    /// </summary>
    private void CalculaDesplazamientoDeLado()
    {
        m_pBicho.GetAngulo().SinCos(out var sin, out var cos);

        // With facing 0° (sin 0, cos 1) and speed 2, this gives (0,2); the other side gives
        // (0,-2).
        if (m_bDeLadoDerecho)
        {
            m_EstadoEstaticoDinamico.VecVel.x = -sin * GetVelDeseada();
            m_EstadoEstaticoDinamico.VecVel.y = cos * GetVelDeseada();
        }
        else
        {
            m_EstadoEstaticoDinamico.VecVel.x = -(-sin * GetVelDeseada());
            m_EstadoEstaticoDinamico.VecVel.y = -(cos * GetVelDeseada());
        }

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        // The sector is cleared first, so with no current sector the state ends with no sector and
        // an untraced position.
        m_EstadoEstaticoDinamico.pSector = null;

        if (m_pBicho.GetSector() != null)
            m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 10f, 10f, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion);
    }

    /// <summary>
    /// Moves toward m_Destino while checking for crossing m_pParedARebasar. The step keeps the
    /// facing direction, scaled by how well it points at the destination.
    /// </summary>
    private void CalculaDesplazamientoRebasaPared()
    {
        TVector2 vecDir = new TVector2();
        vecDir.x = m_Destino.x - m_pBicho.m_DescPos.Posicion.x;
        vecDir.y = m_Destino.y - m_pBicho.m_DescPos.Posicion.y;
        
        float mod = GlobalMembers.ModVector(vecDir);

        // At the destination (zero length, or a non-finite length) nothing is computed and the
        // state keeps its previous values.
        if (!(mod > 0f))
            return;
        
        float factor = GetVelDeseada() / mod;

        GlobalMembers.ScaleVector(ref vecDir, vecDir, factor);

        TVector2 vecRef = new TVector2();
        m_pBicho.GetAngulo().SinCos(out var sin, out var cos);

        vecRef.x = GetVelDeseada() * cos;
        vecRef.y = GetVelDeseada() * sin;

        if (!m_pBicho.GetSector().EsHorizontal())
        {
            float velMod = LimitaVelRampas(vecRef);
            vecRef.x = velMod * cos;
            vecRef.y = velMod * sin;
        }

        float alfaYaLoCalculare = 0f;
        // alfa measures how far the facing step reaches along the destination direction and scales
        // the final step below.
        Geometry.geom2d_project_point_on_line(vecRef.x, vecRef.y, 0f, 0f, vecDir.x, vecDir.y, ref alfaYaLoCalculare);

        // Unlike CalculaDesplazamiento, inertia here blends the facing step with the previous
        // velocity at a fixed 0.6 before alfa is applied.
        if (m_bInercias)
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, vecRef, m_VecVelocidad, 0.6f);
        else
            m_EstadoEstaticoDinamico.VecVel = vecRef;

        // The velocity keeps the facing direction. Only its size depends on alfa, and a
        // non-positive alfa stops the move.
        if (alfaYaLoCalculare > 0f)
            GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, alfaYaLoCalculare);
        else
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);

        RestringeVelocidad();

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        // Both outputs are reset so that only this trace's findings about the specific wall
        // remain.
        m_EstadoEstaticoDinamico.pSector = null;
        m_bParedRebasada = false;

        // Traces the move and reports through m_bParedRebasada whether m_pParedARebasar was
        // crossed.
        if (m_pBicho.GetSector() == null || !m_pBicho.GetSector().GetMapa().TraceLineMoveBuscaParedConcreta(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 10f, 10f, m_pParedARebasar, ref m_bParedRebasada, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion))
        {
            if (m_bParedRebasada)
            {
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            }
            else
            {
                // Blocked without crossing the wall: no sector is reported for this step.
                m_EstadoEstaticoDinamico.pSector = null;
            }
        }
        else
        {
            m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }
    }

    /// <summary>
    /// Free key-driven motion: eases angular velocity toward the desired turn rate and accelerates
    /// along the facing. The vertical position is left unchanged.
    /// </summary>
    private void CalculaDesplazamientoKeyControlled()
    {
        if (m_bRunGiradoTeclas)
        {
            // Outside a 2° tolerance, the angular velocity changes by one m_AcelAng3DFree step per
            // tick in the shorter sense; within it, it snaps to the desired value.
            if (m_VelAngActual.GetDistancia(m_VelAngDeseada).EsMayorQue(TAngulo.MakeAnguloGrados(2f)))
            {
                if (m_VelAngActual.SentidoPositivoMasCercano(m_VelAngDeseada))
                    m_EstadoEstaticoDinamico.VelAng.SetSuma(m_VelAngActual, m_AcelAng3DFree);
                else
                    m_EstadoEstaticoDinamico.VelAng.SetResta(m_VelAngActual, m_AcelAng3DFree);
            }
            else
            {
                m_EstadoEstaticoDinamico.VelAng.CopyFrom(m_VelAngDeseada);
            }
        }
        else
        {
            // With no turn key, the spin halves every step, e.g. 8° then 4° then 2°.
            m_EstadoEstaticoDinamico.VelAng = TAngulo.MakeAnguloGrados(m_EstadoEstaticoDinamico.VelAng.GetGrados() * 0.5f);
        }

        m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);

        if (m_bRunAceleradoTeclas)
        {
            TVector2 vecAcel = new TVector2();
            m_pBicho.GetAngulo().SinCos(out var sin, out var cos);
            // Acceleration along the facing is 1.5 times m_fAcelMax and is reversed when the
            // latched key speed is negative.
            vecAcel.x = cos * m_fAcelMax * 1.5f;
            vecAcel.y = sin * m_fAcelMax * 1.5f;

            if (GetVelDeseadaTeclas() < 0f)
            {
                vecAcel.x = -vecAcel.x;
                vecAcel.y = -vecAcel.y;
            }

            TVector2 vecResultante = new TVector2();
            GlobalMembers.AddVector(ref vecResultante, m_VecVelocidad, vecAcel);

            // The summed velocity is clamped to |GetVelDeseadaTeclas|, e.g. a result of length 5
            // with speed 3 is scaled by 0.6.
            float vecMod = GlobalMembers.ModVector(vecResultante);
            float velDeseada = math.abs(GetVelDeseadaTeclas());
            if (vecMod > velDeseada)
                GlobalMembers.ScaleVector(ref vecResultante, vecResultante, velDeseada / vecMod);

            float alfaYaLoCalculare = 0f;
            // Projecting onto the facing axis keeps only the part along the facing, so sideways
            // drift from the previous velocity is removed.
            Geometry.geom2d_project_point_on_line(vecResultante.x, vecResultante.y, 0f, 0f, cos, sin, ref alfaYaLoCalculare);

            m_EstadoEstaticoDinamico.VecVel.x = cos * alfaYaLoCalculare;
            m_EstadoEstaticoDinamico.VecVel.y = sin * alfaYaLoCalculare;
        }
        else
        {
            // Without acceleration, the last computed velocity decays by FACTOR_INERCIA_GOTOBUSC
            // each step.
            GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, FACTOR_INERCIA_GOTOBUSC);
        }

        if (m_bInercias)
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        // z stays at the current height. The sector is found by walking from the current position
        // toward the new one.
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
    }

    /// <summary>
    /// Coasting step: spin halves, velocity decays by FACTOR_INERCIA_GOTOBUSC and optionally blends
    /// with the previous velocity. Height and sector handling match the key-controlled step.
    /// </summary>
    private void CalculaDesplazamientoSumergiendoseParaEmerger()
    {
        m_EstadoEstaticoDinamico.VelAng = TAngulo.MakeAnguloGrados(m_EstadoEstaticoDinamico.VelAng.GetGrados() * 0.5f);

        m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);

        GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, FACTOR_INERCIA_GOTOBUSC);

        if (m_bInercias)
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);

        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_EstadoEstaticoDinamico.VecVel.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_EstadoEstaticoDinamico.VecVel.y;
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
    }

    /// <summary>
    /// Swimming move in 3D toward m_Destino, bounded above by the water surface and below by the
    /// sector floor, and clipped against m_pParedARebasar.
    /// </summary>
    private void CalculaDesplazamiento3D()
    {
        TVector3 vecVel = new TVector3();
        TVector3 vecDir = new TVector3();
        GlobalMembers.SubVector(ref vecDir, m_Destino, m_pBicho.m_DescPos.Posicion);
        // A zero distance gives a zero direction, so no division by zero occurs.
        float mod = GlobalMembers.ModVector(vecDir);
        if (mod > 0f)
            GlobalMembers.ScaleVector(ref vecVel, vecDir, 1f / mod);
        else
            GlobalMembers.SetVector(ref vecVel, 0f, 0f, 0f);
        
        if (GlobalMembers.Mod2VectorXY(vecVel) > 1f)
        {
            float alfaYaLoCalculare = 0f;
            m_pBicho.GetAngulo().SinCos(out var sin, out var cos);
            Geometry.geom2d_project_point_on_line(cos, sin, 0f, 0f, vecVel.x, vecVel.y, ref alfaYaLoCalculare);
            
            if (alfaYaLoCalculare > ACELERACION_MAX_DEFECTO)
                GlobalMembers.ScaleVector(ref vecVel, vecVel, alfaYaLoCalculare * m_fVelDeseada);
            else
                GlobalMembers.SetVector(ref vecVel, 0f, 0f, 0f);
        }
        else
        {
            // The step is the unit direction times m_fVelDeseada, e.g. a destination straight up
            // with speed 1.5 gives (0,0,1.5).
            GlobalMembers.ScaleVector(ref vecVel, vecVel, m_fVelDeseada);
        }

        TVector3 vecLast3D = new TVector3();
        GlobalMembers.SetVector(ref vecLast3D, m_VecVelocidad.x, m_VecVelocidad.y, m_fVelZ);

        // Blends with the last 3D velocity (m_VecVelocidad plus m_fVelZ). When inertia was off, it
        // is switched on, so only this first step is unblended.
        if (m_bInercias)
            GlobalMembers.LerpVector(ref vecVel, vecVel, vecLast3D, FACTOR_INERCIA);
        else
            m_bInercias = true;

        // Vertical speed is clamped to ±2 per step, the same range the Up/Down keys allow.
        if (vecVel.z > 2f)
            vecVel.z = 2f;
        
        if (vecVel.z < -2f)
            vecVel.z = -2f;

        GlobalMembers.AddVector(ref m_EstadoEstaticoDinamico.Posicion, m_pBicho.m_DescPos.Posicion, vecVel);

        int escenarioIndex = m_pBicho.GetSector().GetIndiceEscenario();
        float zSuperficie = Globals.g_pMundo.GetDescEscenario(escenarioIndex).GetZSuperficie(m_pBicho.GetSector(), m_EstadoEstaticoDinamico.Posicion);

        // Rising cannot exceed the scenario's water surface at the new point.
        if (vecVel.z > 0f && m_EstadoEstaticoDinamico.Posicion.z > zSuperficie)
            m_EstadoEstaticoDinamico.Posicion.z = zSuperficie;

        float zAltura = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y);

        // Descending cannot go below the current sector's floor.
        if (vecVel.z < 0f && m_EstadoEstaticoDinamico.Posicion.z < zAltura)
            m_EstadoEstaticoDinamico.Posicion.z = zAltura;
        
        // A failed trace that did not cross the wall leaves no sector for this step.
        if ((m_pBicho.GetSector() == null || !m_pBicho.GetSector().GetMapa().TraceLineMoveBuscaParedConcreta(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 1E+08f, 1E+08f, m_pParedARebasar, ref m_bParedRebasada, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion)) && !m_bParedRebasada)
        {
            m_EstadoEstaticoDinamico.pSector = null;
        }

        // After crossing the wall with the destination still more than 2 above, the character
        // rises straight up by m_fVelDeseada in its current sector instead of moving sideways.
        if (m_bParedRebasada && m_Destino.z - m_EstadoEstaticoDinamico.Posicion.z > 2f)
        {
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
            m_EstadoEstaticoDinamico.Posicion.z += m_fVelDeseada;
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        }
        else
        {
            // Otherwise the position is lifted to the current sector's floor if it ended below it.
            float zSuelo = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
            if (zSuelo > m_EstadoEstaticoDinamico.Posicion.z)
                m_EstadoEstaticoDinamico.Posicion.z = zSuelo;
        }

        GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, vecVel.x, vecVel.y);
        
        // m_fVelZ becomes the real height change after all clamps. For example, with z 10, surface
        // 11 and vertical speed 2, m_fVelZ is 1, which feeds the next step's inertia.
        m_fVelZ = m_EstadoEstaticoDinamico.Posicion.z - m_pBicho.m_DescPos.Posicion.z;
    }

    /// <summary>
    /// Pad swimming: sets m_Destino 20 units ahead along the facing at a chosen depth, then
    /// delegates to CalculaDesplazamiento3D.
    /// </summary>
    private void CalculaDesplazamiento3DPad()
    {
        TVector3 vecDir = new TVector3(m_pBicho.GetAngulo().Cos(), m_pBicho.GetAngulo().Sin(), 0f);
        GlobalMembers.ScaleVector(ref vecDir, vecDir, 20f);
        GlobalMembers.AddVector(ref m_Destino, m_pBicho.m_DescPos.Posicion, vecDir);
        
        int escenarioIndex = m_pBicho.GetSector().GetIndiceEscenario();
        CDescEscenario escenario = Globals.g_pMundo.GetDescEscenario(escenarioIndex);
        float floorSwimmingOffset = escenario.GetFloorSwimmingOffset();
        
        // A floor swimming offset of about zero selects the midpoint between floor and surface;
        // otherwise the offset divides the water depth.
        if (Math.Abs(floorSwimmingOffset) < float.Epsilon)
        {
            TSector modoNadarValido = ModoNadarValido(ref m_Destino, m_iEscenarioAntesDeSumergirse);
            TSector pSector = Globals.g_pMundo.GetMapaSectoresById(escenarioIndex).FindSector(m_Destino);
            float zActual = m_pBicho.m_DescPos.Posicion.z;
            
            if (modoNadarValido != null && pSector != null)
            {
                float zSuperficie = escenario.GetZSuperficie(modoNadarValido, m_Destino);
                float zSuelo = pSector.GetAlturaUnsafe(m_Destino.x, m_Destino.y);
                float alturaSobreSuelo = (zSuperficie - zSuelo) / 2f;
                // Example: floor 0, surface 10 gives a target height of 5. Without a valid swim
                // sector or map sector, the current height is kept.
                m_Destino.z = zSuelo + alturaSobreSuelo;
            }
            else
            {
                m_Destino.z = zActual;
            }
        }
        else
        {
            TSector pSector2 = m_pBicho.GetSector().GetMapa().FindSector(m_Destino);
            
            if (pSector2 != null)
            {
                float zSuperficie = escenario.GetZSuperficie(pSector2, m_Destino);
                float zSuelo = pSector2.GetAlturaUnsafe(m_Destino.x, m_Destino.y);
                // Example: floor 0, surface 10, offset 4 gives 2.5. If no sector is found, z keeps
                // the current height from the vector sum above.
                float alturaSobreSuelo = (zSuperficie - zSuelo) / floorSwimmingOffset;
                m_Destino.z = zSuelo + alturaSobreSuelo;
            }
        }
        CalculaDesplazamiento3D();
    }

    /// <summary>
    /// Climbing step: XY stays fixed and z moves up or down by m_fVelEscalada depending on
    /// m_bSubiendo, within the current sector.
    /// </summary>
    private void CalculaEscalada()
    {
        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y;

        if (m_bSubiendo)
            m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + m_fVelEscalada;
        else
            m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z - m_fVelEscalada;
        
        // m_fVelZ stores the signed climb, e.g. -0.5 when descending at speed 0.5.
        m_fVelZ = m_EstadoEstaticoDinamico.Posicion.z - m_pBicho.m_DescPos.Posicion.z;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
    }

    /// <summary>
    /// Only the height advances by m_fVelZ. XY, velocity and sector in the state are not touched
    /// here.
    /// </summary>
    private void CalculaTrepada()
    {
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + m_fVelZ;
    }
}
