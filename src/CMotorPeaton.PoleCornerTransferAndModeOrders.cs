/*
 * Carries out the pedestrian motor's orders for poles, walls, corners, transfers, teleports and
 * posture or mode changes. Most orders do nothing while m_bPalmando is set. Otherwise they clear
 * m_bOrdenActualFallara and check m_uTipoActividad and the sector. They then write a target into
 * m_EstadoEstaticoDinamico, m_Destino or the precomputed steps and switch to an internal STIN_
 * state plus a public TEstado, and refused orders mostly end in SetEstadoSTIN_FALLADO. The pole
 * orders share m_pPoste, m_bSubiendo, m_fVelZ and m_bPosteColocado, and the corner orders share
 * m_pPared and the fixed corner position. Transfer and Teleport first resolve any auto-transfer
 * redirect, then move the bicho and clear velocity, animation and pole leftovers.
 */
using System;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Starts a pole climb from horizontal activity. It stores the pole and the start point and
    /// places the bicho at the pole's climb point. It then either turns to face the pole first or
    /// grabs it at once, and the public state stays EJECUTANDO until a later state reports the
    /// outcome.
    /// </summary>
    public override void TrepaPorPoste(CBicho pPoste, Boolean bEnganchateACable = false)
    {
        // While m_bPalmando is set the order is ignored entirely, with no state change and no
        // failure report; the other guarded orders below behave the same way.
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            // The previous state is interrupted before the new order builds its own state, so
            // leftovers of the old activity don't run alongside it.
            m_pBicho.GetMotor().InterrumpeEstadoActual();

            // Fails unless the bicho is in horizontal activity and pPoste is non-null and of type
            // TPB_POSTE; that type check is what guards the cast of GetInfoEspecial to TInfoPoste
            // below.
            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL && pPoste != null && pPoste.GetTipoBicho() == TipoBicho.TPB_POSTE)
            {
                TInfoPoste pInfoPoste = (TInfoPoste)pPoste.GetInfoEspecial();
                // A cable hook request is dropped on poles without a cable, so m_bEnganchateACable
                // can only end up true for cabled poles.
                if (!pInfoPoste.TieneCable())
                {
                    bEnganchateACable = false;
                }

                m_pPoste = pPoste;
                m_bSubiendo = true;
                // Climbing uses a vertical speed of +2; BajaPoste uses -2 and SueltaPoste -1 for
                // the slow fall.
                m_fVelZ = 2.0f;

                m_bEnganchateACable = bEnganchateACable;

                // Both the pole base and the spot the climb began from are kept, because BajaPoste
                // sends the bicho back to m_vPosTreparPoste when the sector under the pole can't
                // be stood on.
                m_vPosPoste = pPoste.m_DescPos.Posicion;
                m_vPosTreparPoste = m_pBicho.m_DescPos.Posicion;

                // Atan2 of the y and x offsets makes m_AngDeseado point from the bicho to the
                // pole; a pole 10 units along +x gives 0°, and one straight along +y gives 90°.
                m_AngDeseado.SetAtan2(pPoste.m_DescPos.Posicion.y - m_pBicho.m_DescPos.Posicion.y, pPoste.m_DescPos.Posicion.x - m_pBicho.m_DescPos.Posicion.x);

                TDescriptorPosicion Calculado = new TDescriptorPosicion();

                // The climb point is computed into a scratch descriptor and then copied into the
                // static-dynamic state and confirmed, so the bicho stands there before the climb
                // destination is worked out.
                pInfoPoste.CalculaPuntoParaSubir(pPoste, Calculado);
                m_EstadoEstaticoDinamico.Posicion = Calculado.Posicion;
                m_EstadoEstaticoDinamico.pSector = Calculado.pSector;

                ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);

                // Runs after the climb point is confirmed, so the destination is computed from the
                // bicho's new position and the cable flag set above.
                this.CalculaDestinoSubidaPoste();


                // Hands the occluding pole position and radius to the animation; the uint cast
                // drops any fraction, so a radius of 7.9 becomes 7. m_bPosteColocado lets Transfer
                // and Teleport remove it later.
                m_pBicho.Anim_SetPoste(pInfoPoste.GetPosPosteOclusor(), (uint)pInfoPoste.GetRadPosteOclusor());
                m_bPosteColocado = true;

                // The angular distance between the current facing and the direction to the pole
                // decides whether a turn is needed first.
                TAngulo AngDif = m_pBicho.GetAngulo();
                AngDif = AngDif.GetDistancia(this.m_AngDeseado);

                //Si hay que girarse antes, primero le giramos
                if (AngDif.EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
                {
                    // More than 1 degree off, the bicho first turns at the maximum angular speed
                    // in the facing-the-pole state.
                    this.SetVelGiro(m_VelAngMax);
                    this.SetEstadoSTIN_ENCARANDO_POSTE();
                }
                else
                {
                    // Within 1 degree the facing is set outright and confirmed, so the bicho goes
                    // straight to grabbing the pole without a turn.
                    m_EstadoEstaticoDinamico.Ang.Set(m_AngDeseado);
                    this.ConfirmaEstaticoDinamicoAngular();
                    SetEstadoSTIN_COGIENDO_POSTE();
                }

                this.SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
            else
            {
                // Reached for a null or non-pole target or when the bicho is not in horizontal
                // activity.
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Resumes climbing upward on the pole already held. It is only valid in the pole-climbing
    /// activity and relies on m_pPoste having been set by TrepaPorPoste.
    /// </summary>
    public override void SubePoste(Boolean bEnganchateACable)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_TREPANDO_POSTE)
            {
                // m_pPoste is dereferenced without a check, so the climbing activity is expected
                // to come with the pole stored by TrepaPorPoste.
                TInfoPoste pInfoPoste = (TInfoPoste)m_pPoste.GetInfoEspecial();
                if (!pInfoPoste.TieneCable())
                {
                    bEnganchateACable = false;
                }

                m_bEnganchateACable = bEnganchateACable;

                // The destination is recomputed after the cable flag is updated, so the choice
                // made in this order, and not the one from the first climb, decides where the
                // climb ends.
                CalculaDestinoSubidaPoste();

                m_bSubiendo = true;
                m_fVelZ = 2.0f;

                this.SetEstadoSTIN_TREPANDO_POSTE();
                this.SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Climbs back down the held pole. The target keeps the current static x/y, or the original
    /// start point when the current sector can't be stood on, and takes the height of the pole
    /// base.
    /// </summary>
    public override void BajaPoste()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_TREPANDO_POSTE)
            {
                if (!m_pBicho.GetSector().EsTransitable() || m_pBicho.GetSector().EsAlambrada())
                {
                    //Si el sector actual no es transitable, el destino debe serlo, así que al bajar, tiene que volver al punto del que estaba subiendo
                    m_vPosTreparPoste.z = m_pBicho.m_DescPos.Posicion.z;
                    // The start point first takes the bicho's current height, so the move back is
                    // horizontal. The facing is then set from the start point toward the pole,
                    // which is the facing the climb began with.
                    m_EstadoEstaticoDinamico.Ang.SetFromVector(m_vPosPoste.x - m_vPosTreparPoste.x, m_vPosPoste.y - m_vPosTreparPoste.y);
                    m_EstadoEstaticoDinamico.Posicion = m_vPosTreparPoste;
                    // The sector for that start point is looked up in 3D on the map of the bicho's
                    // own scenario, and both position and angle are confirmed at once.
                    m_EstadoEstaticoDinamico.pSector = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario).FindSector3D(m_vPosTreparPoste);
                    ConfirmaEstaticoDinamicoLineal();
                    ConfirmaEstaticoDinamicoAngular();
                }

                m_bSubiendo = false;
                m_fVelZ = -2.0f;

                // The descent target takes x/y from the static state, which may be the start point
                // just set, and z from the pole base.
                this.m_Destino = this.m_EstadoEstaticoDinamico.Posicion;
                this.m_Destino.z = this.m_pPoste.m_DescPos.Posicion.z;

                this.SetEstadoSTIN_TREPANDO_POSTE();
                this.SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Lets go of the pole and drops from where the bicho is. The sector must be walkable, must fit
    /// the bicho's size through VolumenEnSectoresValidosSegunCanijez, and must not be a fence;
    /// otherwise the order fails and the bicho stays on the pole.
    /// </summary>
    public override void SueltaPoste()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            m_pBicho.GetMotor().InterrumpeEstadoActual();
            //Sólo se puede saltar del poste si estamos en un sitio en el que no tenga que saltar a lo Peatonx o a lo Humanx, vamos que el destino es transitable, y que NO es Alambrada.
            //Si no lo es, se le puede seguir bajando encima de la alambrada y de la grúa del sumergible
            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_TREPANDO_POSTE && this.m_pBicho.GetSector().EsTransitable() && this.VolumenEnSectoresValidosSegunCanijez(this.m_pBicho.GetSector()) && !this.m_pBicho.GetSector().EsAlambrada())
            {

                // The pole reference and its animation occluder are cleared before falling, since
                // the bicho no longer hangs from it.
                m_pPoste = null;
                m_pBicho.Anim_QuitaPoste();

                // Together with the free sequence and SetSumergirse(true), the slow downward speed
                // feeds the falling state entered below.
                m_fVelZ = -1.0f;   //Para que caiga con poca velocidad, como normalmente se cae de una cantonada
                this.PonSecuenciaLibre(581, 0);
                TVector3 Posicion = m_pBicho.m_DescPos.Posicion;
                m_pBicho.SetPos(Posicion);

                SetSumergirse(true);
                SetEstadoSTIN_CAYENDO();
                this.SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Settles the bicho against the pole. It moves horizontally to the occluder position at its
    /// current height, marks the order done and enters the posted state with m_bApostadoEnPoste
    /// set.
    /// </summary>
    public override void ApostateEnPoste()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_TREPANDO_POSTE)
            {
                TInfoPoste pInfoPoste = (TInfoPoste)m_pPoste.GetInfoEspecial();

                m_EstadoEstaticoDinamico.Posicion = pInfoPoste.GetPosPosteOclusor();
                m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
                // The sector is searched from the bicho's current position toward the occluder,
                // starting at its current sector.
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, pInfoPoste.GetPosPosteOclusor(), m_pBicho.GetSector());
                ConfirmaEstaticoDinamicoLineal();
                // The order is reported done before the posted state is entered, and no EJECUTANDO
                // is published, so the order finishes at once.
                this.DaOrdenPorCumplida();
                m_bApostadoEnPoste = true;

                this.SetEstadoSTIN_TREPANDO_POSTE_APOSTADO();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Steps back off the pole into the stopped climbing state. Unlike the other pole orders it
    /// does not interrupt the current state first.
    /// </summary>
    public override void DesapostateDePoste()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_TREPANDO_POSTE)
            {
                TInfoPoste pInfoPoste = (TInfoPoste)m_pPoste.GetInfoEspecial();

                //Pongo el cálculo a ojo, son 18 unidades de distancia al poste usando el ángulo
                m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x - m_pBicho.GetAngulo().Cos() * 18.0f;
                m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y - m_pBicho.GetAngulo().Sin() * 18.0f;
                m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
                // The step is applied only when the sector found there is walkable. Otherwise the
                // order fails and the new static position is left unconfirmed, so the bicho stays
                // put.
                if (m_EstadoEstaticoDinamico.pSector.EsTransitable())
                {
                    this.DaOrdenPorCumplida();
                    ConfirmaEstaticoDinamicoLineal();
                    this.SetEstadoSTIN_TREPANDO_POSTE_DETENIDO();
                    this.m_bApostadoEnPoste = false;
                }
                else
                {
                    this.SetEstadoSTIN_FALLADO();
                }

            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Sidesteps toward Pos without turning, only while walking horizontally. It records which side
    /// the target lies on and finishes at once when the target is already within about 2 units.
    /// </summary>
    public override void GotoDeLado(TVector3 Pos, float fVel)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL && this.m_ModoHorizontalMotor == CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO)
            {
                this.SetVel(fVel);

                TVector2 Dif = new TVector2();

                Dif.x = Pos.x - this.m_pBicho.m_DescPos.Posicion.x;
                Dif.y = Pos.y - this.m_pBicho.m_DescPos.Posicion.y;

                TVector2 Dir = new TVector2();

                float fSen, fCos;

                this.m_pBicho.GetAngulo().SinCos(out fSen, out fCos);
                // Dir is the facing rotated by +90°, so with facing 0° it is (0,1). A target
                // offset of (0,5) then gives a product of 5 > 0 and sets m_bDeLadoDerecho.
                Dir.x = -fSen;
                Dir.y = fCos;

                // The sign of this product decides which side the step goes to.
                float Prod = Dir.x * Dif.x + Dir.y * Dif.y;
                this.m_bDeLadoDerecho = (Prod > 0.0f ? true : false);

                float fTIntersec = 0.0f;
                // The target is projected onto the line from the bicho along Dif, and the offset
                // to that projected point decides whether there is anything to walk.
                Geometry.geom2d_project_point_on_line(Pos.x, Pos.y, this.m_pBicho.m_DescPos.Posicion.x, this.m_pBicho.m_DescPos.Posicion.y, Dif.x, Dif.y, ref fTIntersec);

                TVector2 Proyectado = new TVector2();

                Proyectado.x = this.m_pBicho.m_DescPos.Posicion.x + Dif.x * fTIntersec;
                Proyectado.y = this.m_pBicho.m_DescPos.Posicion.y + Dif.y * fTIntersec;

                TVector2 Dif2 = new TVector2();

                Dif2.x = Proyectado.x - this.m_pBicho.m_DescPos.Posicion.x;
                Dif2.y = Proyectado.y - this.m_pBicho.m_DescPos.Posicion.y;

                // Squared length against 4 means a 2-unit threshold; a projected offset of (1,1)
                // gives 2 and counts as reached, while (3,0) gives 9 and starts the sidestep.
                if ((Dif2.x * Dif2.x + Dif2.y * Dif2.y) > 4.0f)
                {
                    // m_Destino takes the whole target including z, and the sidestep state then
                    // walks toward it.
                    this.m_Destino = Pos;

                    this.SetEstadoSTIN_ANDANDO_DE_LADO();
                    this.SetEstadoPublico(TEstado.ST_EJECUTANDO);
                }
                else
                {
                    this.SetEstadoSTIN_PUNTOALCANZADO();
                    this.DaOrdenPorCumplida();
                }
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Puts the bicho's back against a wall the wall reports as arrimable, only from horizontal
    /// activity. It either turns first or settles at once, and in that second case reports CUMPLIDO
    /// straight away.
    /// </summary>
    public override void PegateAPared(TPared pPared)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            //Parece que si el bicho está aguantando un objeto, no se pega a la pared
            if (pPared != null && pPared.EsParedArrimable() && this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL)
            {
                m_pPared = pPared;

                // The bicho is attached to the wall before the angle is computed, and the wall is
                // kept in m_pPared for the later wall orders.
                AdhiereBichoAPared(this.m_pPared);

                TAngulo Ang = new TAngulo();
                // Atan2 of (x, -y) of the wall vector gives the direction of the vector rotated by
                // +90°; a wall vector of (1,0) yields 90°.
                Ang.SetAtan2(m_pPared.VecPared.x, -m_pPared.VecPared.y);

                TAngulo AngDif = m_pBicho.GetAngulo();
                AngDif = AngDif.GetDistancia(Ang);

                // More than 1 degree away, the bicho turns at maximum angular speed toward
                // m_AngDeseado while the order stays EJECUTANDO.
                if (AngDif.EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
                {
                    this.SetVelGiro(m_VelAngMax);

                    m_AngDeseado.CopyFrom(Ang);
                    this.SetEstadoSTIN_ESPALDANDO_PEGADO_PARED();
                    this.SetEstadoPublico(TEstado.ST_EJECUTANDO);
                }
                else
                {
                    AngDif = m_pBicho.GetAngulo();
                    AngDif.Set(Ang);
                    // Within 1 degree no turn is made, and the order is complete as soon as the
                    // stopped state is set.
                    this.SetEstadoSTIN_PEGADO_PARED_DETENIDO();
                    this.SetEstadoPublico(TEstado.ST_CUMPLIDO);
                }
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Leaves the wall, but only from the wall activity; in any other activity nothing happens and
    /// no failure is reported.
    /// </summary>
    public override void DespegatePared()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_PEGADO_PARED)
            {
                // Activity and physical state go back to horizontal walking before the idle state
                // is set and the order is completed.
                this.m_uTipoActividad = (uint)TipoActividad.ACTIVIDAD_HORIZONTAL;

                this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);

                this.SetEstadoSTIN_SIN_HACER_NADA();
                this.DaOrdenPorCumplida();
            }
        }
    }

    /// <summary>
    /// Walks along the wall toward Destino while staying stuck to it. Direction and whether the
    /// target lies in front of the wall are worked out once here for the walking state to use.
    /// </summary>
    public override void GotoPegadoPared(TVector3 Destino)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_PEGADO_PARED)
            {
                TVector2 Normal = new TVector2();
                // The wall normal is used as the line direction, and projecting Destino onto the
                // line through the bicho along it yields two parameters. The sign of the second,
                // tb, picks the walking direction: negative means toward the left.
                MapaDefs.HallaNormal(ref Normal, this.m_pPared.VecPared);
                float t = 0;
                float tb = 0;
                Geometry.geom2d_project_point_on_line(Destino.x, Destino.y, m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y, Normal.x, Normal.y, ref t, ref tb);

                m_bPegadoParedHaciaIzquierda = tb < 0.0f;

                this.m_Destino = Destino;
                // Whether the target lies in front of m_pPared is computed once and stored for the
                // walking state.
                m_bDestinoDelantePared = PuntoDelantePared(m_pPared, m_Destino);


                //Hay que calcular los vectores del bicho según la pared que le pasen
                ActualizaVectoresPegadoPared(m_pPared);

                //Actualiza la posición para pegarla a la pared
                ActualizaPosicionPegadoPared(m_pBicho.m_DescPos.Posicion, m_pPared);

                // The vectors and position are refreshed for m_pPared before the walking state
                // starts, so it begins from a position already pressed to the wall.
                this.SetEstadoSTIN_PEGADO_PARED_ANDANDO();
                this.SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Takes cover at a wall corner from horizontal activity; the wall must have a twin. It stores
    /// the side and four sequence ids for the later peek and hide orders, and the fixed spot
    /// EscondeteEsquina returns to.
    /// </summary>
    public override void EnganchateEsquina(TPared pPared, Boolean bIzquierda, uint uSecAsomarse, uint uSecEsconderse, uint uSecAsomado, uint uSecEscondido)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (pPared != null && pPared.GetGemela() != null && this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL)
            {
                this.m_pPared = pPared;

                this.m_bApostadoEsquinaIzquierda = bIzquierda;
                this.m_uSecSalirEsquina = uSecAsomarse;
                // These sequence ids are only stored here; AsomateEsquina reads
                // m_uSecAsomadoEsquina to size the peek movement.
                this.m_uSecEsconderseEsquina = uSecEsconderse;

                this.m_uSecAsomadoEsquina = uSecAsomado;
                this.m_uSecEscondidoEsquina = uSecEscondido;

                AdhiereBichoAPared(this.m_pPared);

                TAngulo Ang = new TAngulo();

                // Same facing as PegateAPared, the wall vector rotated by +90°, so the bicho ends
                // with its back to the wall.
                Ang.SetAtan2(m_pPared.VecPared.x, -m_pPared.VecPared.y);

                TAngulo AngDif = m_pBicho.GetAngulo();
                AngDif = AngDif.GetDistancia(Ang);

                // More than 1 degree off, the bicho first turns in the corner-facing state;
                // otherwise it settles directly in the posted corner state.
                if (AngDif.EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
                {
                    this.m_AngDeseado.CopyFrom(Ang);
                    this.SetVelGiro(m_VelAngMax);
                    this.SetEstadoSTIN_ESPALDANDO_ESQUINA();
                }
                else
                {
                    AngDif = m_pBicho.GetAngulo();
                    AngDif.Set(Ang);
                    this.SetEstadoSTIN_APOSTADO_ESQUINA();
                }

                //Inicializando posición y sector de fijación de la esquina antes de comenzar
                this.m_PosFijaEsquina = m_pBicho.m_DescPos.Posicion;
                // The fixed position and sector are taken after attaching to the wall, so
                // EscondeteEsquina returns to the attached spot and not to where the order began.
                this.m_pSectorFijoEsquina = m_pBicho.GetSector();

                // Unlike PegateAPared, the public state is EJECUTANDO in both branches.
                this.SetEstadoPublico(TEstado.ST_EJECUTANDO);

            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Peeks out of the corner, only from the posted corner state; in any other state nothing
    /// happens, not even a failure. It precomputes a per-step move and a half turn spread over
    /// m_uTimerAnim steps.
    /// </summary>
    public override void AsomateEsquina()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_ESQUINA && this.m_uEstado == (uint)EstadosMotorPeaton.STIN_APOSTADO_ESQUINA)
            {
                //Calculando movimiento necesario
                this.SetEstadoSTIN_ASOMANDOSE_ESQUINA();
                //Leemos la secuencia del final de asomado de esquina
                TVectorCyl Relativo = new TVectorCyl();
                // Reads the displacement, as an angle and a distance, that the bicho has at the
                // end of the peeking sequence.
                m_pBicho.Anim_GetPosRelGenSecuencia(this.m_uSecAsomadoEsquina, ref Relativo);

                TAngulo Absoluto = new TAngulo();
                // The relative angle is added to the current facing to get the absolute direction
                // of the move.
                Absoluto.SetSuma(m_pBicho.GetAngulo(), Relativo.Ang);

                float CosAbs, SinAbs;
                Absoluto.SinCos(out SinAbs, out CosAbs);

                // The total move is split evenly over m_uTimerAnim; a distance of 30 at an
                // absolute angle of 0 with m_uTimerAnim 10 gives a step of (3,0).
                m_PasoPrecalculado.x = (CosAbs * Relativo.Dist) / m_uTimerAnim;
                m_PasoPrecalculado.y = (SinAbs * Relativo.Dist) / m_uTimerAnim;

                // 180° is split over the same number of steps (10 steps give 18° each), and the
                // sign is negated when the corner is on the right, so the turn direction depends
                // on the side.
                this.m_PasoAngularPrecalculado.Set(TAngulo.c_180_Ang);
                this.m_PasoAngularPrecalculado.SetDiv(m_uTimerAnim);

                if (!m_bApostadoEsquinaIzquierda)
                {
                    m_PasoAngularPrecalculado.SetResta(TAngulo.c_ZeroAng, m_PasoAngularPrecalculado);
                }

                this.SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
        }
    }

    /// <summary>
    /// Hides back behind the corner, only from the peeking state. It walks back to m_PosFijaEsquina
    /// and turns 180° with the opposite sign to AsomateEsquina, so the two half turns cancel.
    /// </summary>
    public override void EscondeteEsquina()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_ESQUINA && this.m_uEstado == (uint)EstadosMotorPeaton.STIN_ASOMADO_ESQUINA)
            {
                this.SetEstadoSTIN_APOSTANDOSE_ESQUINA();

                //Calculando movimiento necesario
                m_PasoPrecalculado.x = (m_PosFijaEsquina.x - m_pBicho.m_DescPos.Posicion.x) / m_uTimerAnim;
                m_PasoPrecalculado.y = (m_PosFijaEsquina.y - m_pBicho.m_DescPos.Posicion.y) / m_uTimerAnim;


                m_PasoAngularPrecalculado.Set(TAngulo.c_180_Ang);
                m_PasoAngularPrecalculado.SetDiv(m_uTimerAnim);
                // Here the left side is negated, the reverse of AsomateEsquina, so the bicho turns
                // back the way it came.
                if (m_bApostadoEsquinaIzquierda)
                {
                    this.m_PasoAngularPrecalculado.SetResta(TAngulo.c_ZeroAng, m_PasoAngularPrecalculado);
                }

                this.SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
        }
    }


    /// <summary>
    /// Leaves the corner from any corner state, returning to horizontal walking and restoring the
    /// horizontal animation mode before completing.
    /// </summary>
    public override void DesenganchateEsquina()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_ESQUINA)
            {
                this.SetEstadoSTIN_SIN_HACER_NADA();
                this.m_uTipoActividad = (uint)TipoActividad.ACTIVIDAD_HORIZONTAL;
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                this.SetAnimModoHorizontal();

                this.DaOrdenPorCumplida();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Moves the bicho to a sector, position and angle, or to the auto-transfer target if pSector
    /// redirects. EstFisDest picks how it is placed. Returns true when the move was applied, and
    /// false when it was refused or m_bPalmando was set.
    /// </summary>
    public override bool Transfer(TSector pSector, TVector3 Pos, TAngulo Ang, Boolean bChequeaFisica = true, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO)
    {
        bool bBlocked = false;

        if (!this.m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;


            //Primero miro a ver si ese sector es auto-transferidor
            Boolean bHacerTransferencia = true;
            {
                // An auto-transferring sector replaces the whole requested target (position,
                // sector and angle) with the redirect target.
                if (this.SectorMeAutoTransfiere(pSector))
                {
                    CAutoTransfers.TATInfo pInfo = Globals.g_pMundo.GetAutoTransferInfo(pSector);
                    if (pInfo != null)
                    {
                        bHacerTransferencia = false;
                        m_EstadoEstaticoDinamico.Posicion = pInfo.GetPosicionDestino();
                        m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestino();
                        m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfo.GetAnguloDestino());
                    }
                }
            }

            if (bHacerTransferencia)
            {
                m_EstadoEstaticoDinamico.Posicion = Pos;
                m_EstadoEstaticoDinamico.pSector = pSector;
                m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
            }

            // The null check uses the requested pSector, not the possibly redirected sector.
            if (pSector != null)
            {
                // With bChequeaFisica false the check for other bichos is skipped, and each branch
                // below also treats the target as valid.
                if (!bChequeaFisica || !this.OtrosBichosImpidenTeleportarme(m_EstadoEstaticoDinamico))
                {
                    // While diving, a scenario change resets the tilt at once; within the same
                    // scenario only the shadow is updated.
                    if (this.m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
                    {
                        if (pSector.GetIndiceEscenario() != this.m_pBicho.m_nEscenario)
                        {
                            this.AnulaInclinacionHumanoSubitamente();
                        }
                        else
                        {
                            this.UpdatePosSombra();
                        }
                    }


                    // The activity is read before any mode change below, so the cable release
                    // further down uses the activity the bicho had when the order arrived.
                    uint TActivity = this.m_uTipoActividad;
                    switch (EstFisDest)
                    {
                        case CBicho.TEstadoFisico.FST_BUCEANDO:
                            // Diving, walking and crouching each check the volume for their own
                            // posture and then place the bicho directly in that mode; only diving
                            // also confirms the animation here.
                            bBlocked = !bChequeaFisica || VolumenEnSectoresValidosBuceando(m_EstadoEstaticoDinamico.pSector);
                            if (bBlocked)
                            {
                                this.PonteABucear(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang, 0.0f);
                                this.m_UsaAnim.Confirma();
                            }
                            break;
                        case CBicho.TEstadoFisico.FST_ANDANDO:
                            bBlocked = !bChequeaFisica || VolumenEnSectoresValidosAndando(m_EstadoEstaticoDinamico.pSector);
                            if (bBlocked)
                            {
                                this.PonteAAndarDirectamente(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
                            }
                            break;
                        case CBicho.TEstadoFisico.FST_AGACHADO:
                            bBlocked = !bChequeaFisica || VolumenEnSectoresValidosAgachado(m_EstadoEstaticoDinamico.pSector);
                            if (bBlocked)
                            {
                                this.PonteAgachadoDirectamente(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
                            }
                            break;
                        default:
                            // Any other physical state only needs a legal map position, and the
                            // floor height under the target decides between falling and standing.
                            if (!bChequeaFisica || PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                            {
                                bBlocked = true;
                                float z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                                //Si la posición z del bicho es 1 metro o más superior a la del suelo, tiene que caer
                                if (z + 3.0f < m_EstadoEstaticoDinamico.Posicion.z)
                                {
                                    // With 3 units as the margin, a floor at z 10 and a target at
                                    // z 15 gives 13 < 15, so the bicho falls; a target at z 12 is
                                    // snapped down to 10 instead.
                                    m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
                                    this.PonSecuenciaLibre(581, 0);
                                    m_fVelZ = -1.0f;   //Para que caiga con poca velocidad, como normalmente se cae de una cantonada
                                    SetSumergirse(false);
                                    this.SetEstadoSTIN_CAYENDO();
                                    this.SetEstadoPublico(TEstado.ST_EJECUTANDO);

                                }
                                else
                                {
                                    // Close enough to the floor, the bicho is placed at floor
                                    // height rather than at the requested z.
                                    this.m_pBicho.Transfer(new TVector3(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y, z), m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
                                }
                            }
                            break;
                    }

                    // On success, animation fixes, inertia and both velocities are cleared, and
                    // the cable, free sequence and pole occluder are released before the order is
                    // completed.
                    if (bBlocked)
                    {

                        m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                        m_pBicho.Anim_QuitaFuerzaPosOrdenacion();

                        m_bInercias = false;
                        GlobalMembers.SetVector(ref this.m_VecVelocidad, 0.0f, 0.0f);
                        GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);

                        // Leaving while crossing a cable unhooks the bicho from m_pCable.
                        if (TActivity == (uint)TipoActividad.ACTIVIDAD_PASANDO_CABLE || TActivity == (uint)TipoActividad.ACTIVIDAD_PASANDO_CABLE)
                        {
                            this.m_pCable.DescuelgaBicho(m_pBicho);
                        }

                        if (RegistroEstados[this.m_uEstado].SecuenciaLibre())
                        {
                            this.QuitaSecuenciaLibre();
                        }

                        if (this.m_bPosteColocado)
                        {
                            this.m_pBicho.Anim_QuitaPoste();
                            this.m_bPosteColocado = false;
                        }

                        this.DaOrdenPorCumplida();
                    }
                }
                else
                {
                    // Reached when other bichos block the destination.
                    this.SetEstadoSTIN_FALLADO();
                }
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }

        return bBlocked;
    }

    /// <summary>
    /// Like Transfer but it doesn't check m_bPalmando: the bicho is still moved and the order
    /// completed. Only the activity cleanup and mode recalculation are skipped while it is set.
    /// Returns true when the teleport happened.
    /// </summary>
    public override Boolean Teleport(TSector pSector, TVector3 Pos, TAngulo Ang, Boolean bChequeaFisica = true)
    {
        Boolean bBlocked = false;
        this.m_bOrdenActualFallara = false;

        //Primero miro a ver si ese sector es auto-transferidor
        Boolean bHacerTransferencia = true;
        {
            if (this.SectorMeAutoTransfiere(pSector))
            {
                CAutoTransfers.TATInfo pInfoAutoTransfer = Globals.g_pMundo.GetAutoTransferInfo(pSector);

                if (pInfoAutoTransfer != null)
                {
                    bHacerTransferencia = false;
                    m_EstadoEstaticoDinamico.Posicion = pInfoAutoTransfer.GetPosicionDestino();
                    m_EstadoEstaticoDinamico.pSector = pInfoAutoTransfer.GetSectorDestino();
                    m_EstadoEstaticoDinamico.Ang = pInfoAutoTransfer.GetAnguloDestino();
                }
            }
        }

        if (bHacerTransferencia)
        {
            m_EstadoEstaticoDinamico.Posicion = Pos;
            m_EstadoEstaticoDinamico.pSector = pSector;
            m_EstadoEstaticoDinamico.Ang = Ang;
        }

        // With physics checks on, both the destination sector and the absence of other bichos must
        // allow the teleport.
        if (!bChequeaFisica || (PuedoTeleportarmeASector(m_EstadoEstaticoDinamico.pSector) && !this.OtrosBichosImpidenTeleportarme(m_EstadoEstaticoDinamico)))
        {
            // Inertia and velocities are cleared before the move so no leftover motion carries
            // into the new place.
            this.m_bInercias = false;
            GlobalMembers.SetVector(ref this.m_VecVelocidad, 0.0f, 0.0f);
            GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);

            if (!m_bPalmando)
            {
                if (this.m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
                {
                    if (pSector.GetIndiceEscenario() != this.m_pBicho.m_nEscenario)
                    {
                        this.AnulaInclinacionHumanoSubitamente();
                    }
                    else
                    {
                        this.UpdatePosSombra();
                    }
                }

                if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_PASANDO_CABLE || this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_PASANDO_CABLE)
                {
                    this.m_pCable.DescuelgaBicho(m_pBicho);
                }

                // Leaving a facade removes the bicho from it and clears the links on both sides.
                if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_FACHADA && m_pFachada != null)
                {
                    m_pFachada.DelBicho(m_pBicho);
                    m_pFachada = null;
                    m_pBicho.SetFachadaEnLaQueEsta(null);
                }

                if (RegistroEstados[this.m_uEstado].SecuenciaLibre())
                {
                    this.QuitaSecuenciaLibre();
                }

                if (this.m_bPosteColocado)
                {
                    this.m_pBicho.Anim_QuitaPoste();
                    this.m_bPosteColocado = false;
                }
            }

            // The move itself happens after the cleanup and before the post-move fixes, whatever
            // m_bPalmando is.
            this.m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);


            if (!m_bPalmando)
            {
                //Si estaba en un microcambio avisarle que ha acabado con su cambio
                if (this.m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_CAMBIANDO_MODO)
                {
                    this.FinalizaCambioDeModo();
                }

                // The physical state is recalculated only when the bicho is not inside another
                // bicho's habitáculo.
                if (this.m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                {
                    this.RecalculaEstadoFisico();
                }

                // In horizontal activity, running is stopped and the bicho goes idle at the new
                // place.
                if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_HORIZONTAL)
                {
                    m_bCorriendo = false;
                    SetEstadoSTIN_SIN_HACER_NADA();
                }
            }

            // Completion, animation confirmation and the release of the visual fixes happen on
            // every successful teleport, including while m_bPalmando is set.
            this.DaOrdenPorCumplida();
            this.m_UsaAnim.Confirma();
            bBlocked = true;
            this.m_pBicho.GetAnimador().Anim_QuitaFijarVisualDinamico_Ref();
            this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
        }
        else
        {
            this.SetEstadoSTIN_FALLADO();
        }

        return bBlocked;
    }

    /// <summary>
    /// Applies the auto-transfer of the sector the bicho stands in: it moves the bicho to the
    /// stored target, stops internal motion, completes the order and marks the action as recent.
    /// </summary>
    public override void Autotransfer()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.SectorMeAutoTransfiere(m_pBicho.GetSector()))
            {
                CAutoTransfers.TATInfo pInfo = Globals.g_pMundo.GetAutoTransferInfo(this.m_pBicho.GetSector());

                m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestino();
                m_EstadoEstaticoDinamico.Posicion = pInfo.GetPosicionDestino();
                m_EstadoEstaticoDinamico.Ang.Set(pInfo.GetAnguloDestino());

                m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
                // Internal motion is stopped after the move, so the bicho doesn't carry on its
                // previous walk at the target.
                this.ParaInterno();
                this.DaOrdenPorCumplida();

                //Marco el autotransfer como reciente, para que los hipperactividades no vuelvan a cambiarle al bicho de
                //hipperactividad a las primeras de cambio
                this.m_ucAccionesRecientes |= (byte)TAccionReciente.TAR_AUTO_TRANSFER; m_ucTimeAutotransferReciente = 2;
                this.m_pSectorAutotransfer = m_pBicho.GetSector();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Sets collision height, render height and puddle flag from the table entry for the given
    /// posture index.
    /// </summary>
    public override void SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura IndicePostura)
    {
        TInfoModoDestino pInfo = s_GestorCambioModo.GetInfoModoDestino(IndicePostura);
        CambiaAlturaBicho(pInfo.fAlturaBicho, pInfo.fAlturaBichoRender, pInfo.bCharco);
    }

    /// <summary>
    /// Restores the same values for the current physical state, undoing SetVolColisionYZonaSel.
    /// </summary>
    public override void RestauraVolColisionYZonaSel()
    {
        TInfoModoDestino pInfo = s_GestorCambioModo.GetInfoModoDestino(this.m_pBicho.GetEstadoFisico());
        CambiaAlturaBicho(pInfo.fAlturaBicho, pInfo.fAlturaBichoRender, pInfo.bCharco);
    }

    public override void Emerge(TVector3 Pos, int iEscenarioNadar)
    {
        // Surfaces at Pos in the given scenario with the flag true; SubeAProfundidadDePeriscopio
        // passes false.
        Emerge_Interna(Pos, true, iEscenarioNadar);
    }

    public override void SubeAProfundidadDePeriscopio()
    {
        // Without a scenario descriptor nothing happens. Otherwise the bicho rises in place to the
        // surface z of its sector.
        CDescEscenario pDesc = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario);
        if (pDesc != null)
        {
            TVector3 Pos = m_pBicho.m_DescPos.Posicion;
            Pos.z = pDesc.GetZSuperficie(m_pBicho.GetSector(), m_pBicho.m_DescPos.Posicion);
            Emerge_Interna(Pos, false, m_pBicho.m_nEscenario);
        }
    }

    /// <summary>
    /// Switches to swimming in place when the current sector allows it, confirming the animation
    /// and completing the order.
    /// </summary>
    public override void SetModoNadar()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.ModoNadarValido(this.m_pBicho.GetSector()))
            {
                this.PonteANadar(this.m_pBicho.m_DescPos.Posicion, this.m_pBicho.GetSector());

                this.m_UsaAnim.Confirma();

                this.DaOrdenPorCumplida();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    public override void SetModoNadar(ref TVector3 Pos, int iEscenarioNadar)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            // Pos is passed by ref into the check and the same variable is then given to
            // PonteANadar, so any value the check writes is used. Because the parameter is ref
            // itself, the caller sees it too.
            TSector pSector = this.ModoNadarValido(ref Pos, iEscenarioNadar);

            if (pSector != null)
            {
                this.PonteANadar(Pos, pSector);

                this.m_UsaAnim.Confirma();

                this.DaOrdenPorCumplida();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Switches to diving at Pos in the given scenario, keeping the current facing. The start
    /// height is lifted so that it is at least 20 units above the sector floor.
    /// </summary>
    public override void SetModoBucear(TVector3 Pos, int iEscenarioBuceo, float fVelZIni)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            TSector pSector = this.ModoBucearValido(Pos, iEscenarioBuceo);
            if (pSector != null)
            {
                float fMinZ = Pos.z;
                float fZSector;
                // A floor at 50 with Pos.z 60 gives 50 > 40, so the start rises to 70; with Pos.z
                // 80 the test fails and 80 is kept.
                if ((fZSector = pSector.GetAltura(Pos)) > (Pos.z - 20.0f))
                {
                    fMinZ = fZSector + 20.0f;
                }

                this.PonteABucear(new TVector3(Pos.x, Pos.y, fMinZ), pSector, m_pBicho.GetAngulo(), fVelZIni);

                this.m_UsaAnim.Confirma();

                this.DaOrdenPorCumplida();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Switches to walking when the current sector allows it. Unlike SetModoAndarDirectamente it
    /// does not mark the order done itself.
    /// </summary>
    public override void SetModoAndar()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.ModoAndarValido(this.m_pBicho.GetSector()))
            {
                this.PonteAAndar();


                this.m_UsaAnim.Confirma();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    public override void SetModoAndarDirectamente(TVector3 Pos, int iEscenarioAndar)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            // The sector is searched in 3D on the map of the requested scenario, which may differ
            // from the bicho's current one.
            TSector pSector = Globals.g_pMundo.GetMundoSectores().GetMapa(iEscenarioAndar).FindSector3D(Pos);
            if (VolumenEnSectoresValidosAndando(pSector) && this.VolumenEnSectoresValidosSegunCanijez(pSector))
            {
                this.PonteAAndarDirectamente(Pos, pSector, this.m_pBicho.GetAngulo());
                this.DaOrdenPorCumplida();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }


    /// <summary>
    /// Starts the change to crouching through the mode-change path; the forced ordering position is
    /// removed first.
    /// </summary>
    public override void SetModoAgachado()
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.ModoAgachadoValido(this.m_pBicho.GetSector()))
            {
                this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();


                this.CambiaAModo(CBicho.TEstadoFisico.FST_AGACHADO, null);


                this.m_UsaAnim.Confirma();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    public override void SetModoAgacharseDirectamente(TVector3 Pos, int iEscenarioAgacharse)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            // Crouches directly at Pos in the given scenario, without a transition, once the
            // crouching volume and size checks pass.
            TSector pSector = Globals.g_pMundo.GetMundoSectores().GetMapa(iEscenarioAgacharse).FindSector3D(Pos);
            if (VolumenEnSectoresValidosAgachado(pSector) && this.VolumenEnSectoresValidosSegunCanijez(pSector))
            {
                this.m_pBicho.Transfer(iEscenarioAgacharse, Pos, pSector);
                this.m_EstadoEstaticoDinamico.Posicion = Pos;
                this.m_EstadoEstaticoDinamico.pSector = pSector;
                this.ConfirmaEstaticoDinamicoLineal();

                this.m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_AGACHADO;
                // Starting and finishing the mode change back to back applies the crouch at once,
                // after the bicho has been transferred and its static position confirmed.
                this.ComienzaCambioDeModo();
                FinalizaCambioDeModo();

                this.m_UsaAnim.Confirma();
                this.DaOrdenPorCumplida();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }

    public override void SetModoLlevandoAlgo(VariacionLlevandoAlgo Algo)
    {
        if (!m_bPalmando)
        {
            this.m_bOrdenActualFallara = false;

            if (this.ModoLlevandoAlgoValido(this.m_pBicho.GetSector()))
            {
                // The carried-item variation is stored before the mode change starts, so it is
                // already set when the bicho enters the carrying mode.
                m_uVariacionLlevandoAlgo = Algo;

                this.CambiaAModo(CBicho.TEstadoFisico.FST_LLEVANDO_ALGO, null);

                this.m_UsaAnim.Confirma();
            }
            else
            {
                this.SetEstadoSTIN_FALLADO();
            }
        }
    }
}
