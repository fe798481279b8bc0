/*
 * Drives a pedestrian character motor through several states: diving into water, facing and
 * jumping off a cliff, backing against and walking along a wall, and three kinds of falling. Each
 * state has a SetEstado method and a SubRun method. The SetEstado method records the state with
 * ActualizaEstado and primes timers, animation modes and physical state. The SubRun method runs
 * once per tick, moves m_EstadoEstaticoDinamico as a candidate and commits it through the Confirma
 * calls. The cliff states run in a fixed order: facing computes the jump and fills
 * m_pSectorDondeCaigo, m_vPosicionCaida, m_vRetrocesoSaltoAcantilado and m_vPosRefSaltoAcantilado,
 * the jump state reads them, and its last tick hands over to a falling state. The falling states
 * detect landing by comparing the candidate's z with the height of the sector under it, and they
 * measure the fall height from m_fZInicioCaida.
 */
using Unity.Mathematics;
using UnityEngine;

/*****************************************************************************/
public partial class CMotorPeaton : CMotor
{
    /////////////////////////////////////////////////////////////////////////////

    void SubRunSTIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM()
    {
        // Counts the dive down, and the tick that reaches zero ends it through AcabaDeZambullirse
        // before any movement. Standing case traced: timer 2, mark 1, braking 1; on tick one the
        // timer is 1, so a splash is made and one full step taken; on tick two the timer is 0 and
        // the dive ends.
        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            AcabaDeZambullirse();
            return;
        }

        // The splash fires only when the countdown equals the mark. In the crouched setup the mark
        // is the largest uint, which a countdown from 20 never reaches, so only the standing dive
        // makes a splash.
        if (m_uTimerAnim == m_uTickMarcaTiempo)
        {
            CreaChofAgua(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
        }

        // While the timer is at or above m_uTimerFrenando, the character moves one precomputed
        // step. TraceLineMove clips that segment against the map and writes the reached sector and
        // position back into the candidate state.
        if (m_uTimerAnim >= m_uTimerFrenando)
        {
            m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_PasoPrecalculado.x;
            m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_PasoPrecalculado.y;
            m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 2.0f, 2.0f, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion);

            // The step is committed only if it ends on aquatic terrain, with z set to that
            // sector's height. Otherwise the tick ends with nothing confirmed and the countdown
            // simply goes on.
            if (m_EstadoEstaticoDinamico.pSector != null && m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
            {
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

                // Si falta poco para terminar, hago el último pequeño desplazamiento rápido
                if (m_uTimerAnim <= m_uTickMarcaTiempo)
                {
                    // The sort position is pushed 50 units below the real one. With the crouched
                    // mark at the uint maximum, this runs on every moving tick of a crouched dive.
                    TVector3 PosTmp = m_EstadoEstaticoDinamico.Posicion;
                    PosTmp.z += -50.0f;

                    m_pBicho.Anim_FuerzaPosOrdenacion(PosTmp);
                }

                ConfirmaEstaticoDinamicoLineal();
                return;
            }
        }
        else if (m_bEstabaAgachado == true)
        {
            // A crouched dive ends as soon as the timer drops below m_uTimerFrenando. Starting
            // from 20 with braking 10, the ticks at 19 down to 10 make ten steps, and the tick at
            // 9 ends the dive here without waiting for zero.
            AcabaDeZambullirse();
        }
    }//


    /// <summary>
    /// Prepares the dive. It resets the height to standing and zeroes horizontal velocity. It
    /// captures the crouch flag before m_ModoHorizontalMotor is overwritten with swimming further
    /// down, because SubRun reads that flag to choose how the dive ends.
    /// </summary>
    void SetEstadoSTIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM);

        CambiaAlturaBicho(m_fAlturaEnPie, m_fAlturaEnPie, false);

        GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
        TVector3 Dir = new();
        float distTotal;

        m_bEstabaAgachado = m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO;

        if (!m_bEstabaAgachado)
        {
            // No existe la secuencia F3T17FZ_, así que añado un tick y al acabar se manda
            // la orden de ponerse de pie y agacharse.
            m_uTimerAnim = 2;
            // Standing start: two ticks, with the splash on the first.
            m_uTickMarcaTiempo = 1;
        }
        else
        {
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NADANDO);
            // Crouched start: twenty ticks, with the still mode set to swimming and sequence 561
            // started. The mark is put out of the countdown's reach.
            m_uTimerAnim = 20;
            m_uTickMarcaTiempo = 0xFFFFFFFF;
            PonSecuenciaLibre(561, 0);
        }

        // The low-bit test rounds an odd timer up to even so that halving it gives an exact
        // braking tick. Both values set above are already even.
        if ((m_uTimerAnim & 1) != 0) // Impar y funciona en lugar de modulo
        {
            m_uTimerAnim++;
        }

        // Movement lasts while the timer is at or above half its start, so the number of steps
        // equals m_uTimerFrenando: 1 when standing, 10 when crouched.
        m_uTimerFrenando = m_uTimerAnim / 2;

        m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
        GlobalMembers.SubVector(ref Dir, m_Destino, m_EstadoEstaticoDinamico.Posicion);
        distTotal = GlobalMembers.ModVectorXY(Dir);
        // The horizontal distance to m_Destino is split into m_uTimerFrenando equal steps along
        // the character's facing angle, not along the line to the destination. For example, 30
        // units over 10 steps gives 3 units per tick.
        m_PasoPrecalculado.x = fCos * distTotal / m_uTimerFrenando;
        m_PasoPrecalculado.y = fSin * distTotal / m_uTimerFrenando;

        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);

        m_ModoHorizontalMotor = ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO;

        SetCriterioValidezSectores(1);
    }//


    /// <summary>
    /// Runs one tick of the cliff jump. It advances the parabolic displacement, slides the visual
    /// reference by the stored per-tick offset, pins the visual to that reference and commits. When
    /// the countdown reaches 1, it hands over to a falling state chosen by the sector now under the
    /// character.
    /// </summary>
    void SubRunSTIN_SALTANDO_DE_ACANTILADO()
    {
        // El timer contabiliza el número de movimientos discretos que se harán según ataque en acantilado
        m_uTimerAnim--;
        if (m_pSectorDondeCaigo.EsTerrenoAguaProfunda())
        {
            // Both terrain cases pass m_uNumTicksParabola, which SetEstado set to the jump's full
            // tick count.
            CalculaDesplazamientoParabolico(m_uNumTicksParabola);
        }
        else
        {
            CalculaDesplazamientoParabolico(m_uNumTicksParabola);
        }

        // Cada vez que se ejecuta nos ajustamos a una nueva posición.
        m_vPosRefSaltoAcantilado.x += m_vRetrocesoSaltoAcantilado.x;
        // m_vRetrocesoSaltoAcantilado is zero unless the facing step left a residual. In that case
        // the reference slides back by a fraction of the forward step on every tick.
        m_vPosRefSaltoAcantilado.y += m_vRetrocesoSaltoAcantilado.y;

        m_pBicho.Anim_FijarVisualDinamico_Ref(m_vPosRefSaltoAcantilado); // Lo hacemos así porque si no le da un repiqueto por el cálculo del acantilado.
        ConfirmaEstaticoDinamicoLineal();
        if (m_uTimerAnim <= 1)
        {
            // Deep water: the visual pinning is released, and the visual angle is set to the
            // facing plus 90 degrees. Sequence 325 starts with a vertical speed of −13 and no
            // submerging, then STIN_CAYENDO_AGUA takes over.
            if (m_pBicho.GetSector().EsTerrenoAguaProfunda())
            {
                m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();

                // Obtengo el angulo de la perpendicular
                TAngulo ang = new TAngulo();
                ang.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_90_Ang);

                m_pBicho.Anim_FijarAnguloVisualDinamico_Ref(ang);
                m_pBicho.CambiaZonaSeleccionCharco(30);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);

                PonSecuenciaLibre(325, 0);
                m_fVelZ = -13.0f;
                SetSumergirse(false);
                SetEstadoSTIN_CAYENDO_AGUA();
                return;
            }
            else if (m_pBicho.GetSector().EsTransitable())
            {
                // Any other sector, transitable or not, gets the same handover but with sequence
                // 581, and moves into STIN_CAYENDO.
                m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();

                PonSecuenciaLibre(581, 0);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                m_fVelZ = -13.0f;
                SetSumergirse(false);

                SetEstadoSTIN_CAYENDO();
                return;
            }
            else
            {
                m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();

                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);

                PonSecuenciaLibre(581, 0);
                m_fVelZ = -13.0f;
                SetSumergirse(false);

                SetEstadoSTIN_CAYENDO();
            }
        }
    }//


    /// <summary>
    /// Starts the cliff jump. The facing state must run before this, because m_pSectorDondeCaigo,
    /// m_vPosicionCaida and the residual in m_vRetrocesoSaltoAcantilado.z are all read here.
    /// </summary>
    void SetEstadoSTIN_SALTANDO_DE_ACANTILADO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_SALTANDO_DE_ACANTILADO);

        // Marks the motor uninterruptible for the jump and sets the physical state to falling.
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_ACANTILADO;

        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);

        if (m_pSectorDondeCaigo.EsTerrenoAguaProfunda())
        {
            PonSecuenciaLibre(745, -1);
            // The jump lasts as many ticks as the chosen sequence is long; the sequence differs
            // only by whether the landing sector is deep water.
            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(745);
        }
        else
        {
            PonSecuenciaLibre(744, -1);
            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(744);
        }

        // Esto es por si me encara un acantilado muy pegado a mi bicho
        if (m_uTimerAnim < 10)
        {
            // A sequence shorter than 10 ticks is stretched to 10, which keeps the per-tick step
            // from getting too large on a very short take-off.
            m_uTimerAnim = 10;
        }

        m_uNumTicksParabola = m_uTimerAnim;

        float Dist = GlobalMembers.DistVectorXY(m_pBicho.m_DescPos.Posicion, m_vPosicionCaida);
        // The step is the horizontal distance to the landing point divided by the tick count plus
        // one, along the facing angle. For example, 44 units and 10 ticks give 4 units per tick.
        m_PasoPrecalculado.x = m_pBicho.GetAngulo().Cos() * Dist / (m_uTimerAnim + 1);
        m_PasoPrecalculado.y = m_pBicho.GetAngulo().Sin() * Dist / (m_uTimerAnim + 1);

        if (m_vRetrocesoSaltoAcantilado.z != 0)
        {
            // The residual fraction becomes a per-tick backward offset. For example, a residual of
            // 0.25 with a step x of 4 gives −1 per tick. z is then cleared, so SubRun only uses x
            // and y.
            m_vRetrocesoSaltoAcantilado.x = m_PasoPrecalculado.x * m_vRetrocesoSaltoAcantilado.z * -1;
            m_vRetrocesoSaltoAcantilado.y = m_PasoPrecalculado.y * m_vRetrocesoSaltoAcantilado.z * -1;
            m_vRetrocesoSaltoAcantilado.z = 0;
        }
        else
        {
            m_vRetrocesoSaltoAcantilado.x = 0;
            m_vRetrocesoSaltoAcantilado.y = 0;
            m_vRetrocesoSaltoAcantilado.z = 0;
        }

        // The jump's base height is the character's z at take-off.
        m_fZBaseSalto = m_pBicho.m_DescPos.Posicion.z;

        // Calculo la altura máxima del spawn de donde me tira en acantilado para que siempre sea real.
        float HAMax = math.min(23.5f, math.abs(m_fZBaseSalto - m_vPosicionCaida.z));
        // The parabola's height is the drop to the landing point, capped at 23.5. A base of 40
        // over a landing of 10 gives 23.5; a base of 15 over 10 gives 5. CalculaParabola fills the
        // A and B coefficients from the distance, the negated height and 2.5.
        CalculaParabola(Dist, -HAMax, 2.5f, ref m_fAParabola, ref m_fBParabola);
    }//


    /// <summary>
    /// Turns toward m_AngDeseado each tick. Once within one degree, it either computes the full
    /// cliff jump and starts it, or fails the order.
    /// </summary>
    void SubRunSTIN_ENCARANDO_ACANTILADO()
    {
        CalculaGiro();

        if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.0f)))
        {
            ConfirmaEstaticoDinamicoAngular();

            // The jump needs an unspecified activity, a stored cliff wall and a sector on the
            // wall's other side. Anything else drops through to STIN_FALLADO.
            if (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_NO_ESPECIFICA && m_pParedSaltoAcantilado != null
                && m_pParedSaltoAcantilado.GetOtroSector() != null)
            {
                TSector Sector = m_pBicho.GetSector();
                TVector2 ActualPos = new TVector2(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y); // Coordenadas de mi bicho

                // Salida del Acantilado
                TVector2 vNormal = new();
                TVector2 IntersectionPoint = new();
                float UA = 0, UB = 0; // Donde igual a 0 no hay interseccion

                // Builds the wall's unit normal. SetPos lies one unit along that normal from the
                // character, so ActualPos and SetPos form a probe line perpendicular to the wall.
                MapaDefs.HallaNormal(ref vNormal, m_pParedSaltoAcantilado.VecPared);
                GlobalMembers.NormalizeVector(ref vNormal);
                TVector2 SetPos;
                SetPos = new TVector2(ActualPos.x + vNormal.x, ActualPos.y + vNormal.y);  // Creo un vector en perpendicular desde el bicho, para calcular el punto de interseccion con el acantilado

                // Calculo el punto de interseccion de la posición del Bicho con la pared
                UtilGeometry.GEOM_CalculateLineLineIntersection(m_pParedSaltoAcantilado.GetCoordInicial(), m_pParedSaltoAcantilado.GetCoordFinal(), ActualPos, SetPos,
                                                               ref IntersectionPoint, ref UA, ref UB);

                // Paso la información de acantilado a TVector3 para que me halle la distancia
                TVector3 vInicioAcantilado = new TVector3(m_pParedSaltoAcantilado.GetCoordInicial().x, m_pParedSaltoAcantilado.GetCoordInicial().y, 0);
                TVector3 vFinAcantilado = new TVector3(m_pParedSaltoAcantilado.GetCoordFinal().x, m_pParedSaltoAcantilado.GetCoordFinal().y, 0);
                // UA is the parameter of the probe's intersection along the wall, from its start
                // coordinate to its end coordinate. The wall's length decides below between a
                // midpoint and an end-biased aim point.
                float DistAcantilado = GlobalMembers.DistVectorXY(vInicioAcantilado, vFinAcantilado);

                /*
                 * Criterio en caso de UA != 0
                 */
                TVector2 CentroCalculadoAcantilado = new();
                // UA of 1 or more: a wall up to 20 units long uses its midpoint, and a longer wall
                // uses its start plus VecPared times FACTOR_INERCIA_PITCH. For example, a 30-unit
                // wall with UA 1.2 takes the scaled start.
                if (UA >= 1)                                     // Esquina inicial
                {
                    if (DistAcantilado <= 20)                   // Si la distancia es menor a 20 unidades ==> Me coge el medio punto del acantilado
                    {
                        GlobalMembers.AddVector(ref CentroCalculadoAcantilado, m_pParedSaltoAcantilado.GetCoordInicial(), m_pParedSaltoAcantilado.GetCoordFinal());
                        GlobalMembers.ScaleVector(ref CentroCalculadoAcantilado, CentroCalculadoAcantilado, 0.5f);
                    }
                    else                                         // Si no ==> Me coge con inercia la punta.
                        GlobalMembers.AddScaledVector(ref CentroCalculadoAcantilado, m_pParedSaltoAcantilado.GetCoordInicial(), m_pParedSaltoAcantilado.VecPared, FACTOR_INERCIA_PITCH);
                }

                else if (UA <= 0) // Esquina final
                {
                    // UA of 0 or less: a short wall uses its midpoint, and a longer wall uses its
                    // final coordinate moved back by a tenth of VecPared.
                    if (DistAcantilado <= 20)                   // Si la distancia es menor a 20 unidades ==> Me coge el medio punto del acantilado.
                    {
                        GlobalMembers.AddVector(ref CentroCalculadoAcantilado, m_pParedSaltoAcantilado.GetCoordInicial(), m_pParedSaltoAcantilado.GetCoordFinal());
                        GlobalMembers.ScaleVector(ref CentroCalculadoAcantilado, CentroCalculadoAcantilado, 0.5f);
                    }
                    else                                        // Si no ==> Me coge con inercia la punta.
                        GlobalMembers.AddScaledVector(ref CentroCalculadoAcantilado, m_pParedSaltoAcantilado.GetCoordFinal(), m_pParedSaltoAcantilado.VecPared, -0.1f);
                }
                else  // Si es igual, iguala el vector calculado al del bicho para que no se mueva.
                {
                    // UA strictly between 0 and 1 keeps the character's own position as the aim
                    // point.
                    CentroCalculadoAcantilado = ActualPos;
                }


                /// Me lanza 12 unidades por la normal propia del acantilado
                TVector2 PosPenAlsec = new();
                // The line-point helper writes PosPenAlsec from the wall and the aim point. That
                // point is then pushed 12 units out along the normal.
                UtilGeometry.GEOM_CalcDistanciaLineaPunto(m_pParedSaltoAcantilado.GetCoordInicial(), m_pParedSaltoAcantilado.GetCoordFinal(), CentroCalculadoAcantilado, ref PosPenAlsec);
                GlobalMembers.AddScaledVector(ref PosPenAlsec, PosPenAlsec, vNormal, 12);

                /// Desde defino el punto de caida previa antes de entrar (hago una estimación del centroide del charco)
                TVector2 PuntoCae = new();
                // The provisional drop point lies 30.2 units back along the unit normal, so Dir is
                // 30.2 long and the lambdas below are fractions of that length.
                GlobalMembers.AddScaledVector(ref PuntoCae, PosPenAlsec, vNormal, -30.2f); // el -30.2f es la profundidad media en unidades del charco
                TVector2 Dir = new TVector2(PuntoCae.x - PosPenAlsec.x, PuntoCae.y - PosPenAlsec.y);

                /// Calcular punto de contacto con la pared sin invadir (antes de sumergirse); lo corrijo.
                TPared pPared = null;
                // If the ray enters the wall's sector, the start moves along Dir to the entry
                // point. The scale of 1.00001 puts it just past the boundary, and the drop point
                // and Dir are rebuilt from the new start.
                float Lambda = Sector.GetMapa().GetLambdaEntradaSector(m_pParedSaltoAcantilado.GetSector(), PosPenAlsec, Dir, ref pPared);
                if (Lambda >= 0)
                {
                    GlobalMembers.AddScaledVector(ref PosPenAlsec, PosPenAlsec, Dir, Lambda * 1.00001f);
                    GlobalMembers.AddScaledVector(ref PuntoCae, PosPenAlsec, vNormal, -30.2f);
                    Dir = new TVector2(PuntoCae.x - PosPenAlsec.x, PuntoCae.y - PosPenAlsec.y);
                }

                /// Caida parabólica, en el centroide del sector gemelo, razón LESS_1 para que no se salga del mismo
                m_vRetrocesoSaltoAcantilado = TVector3.Zero;
                // The residual was just zeroed, so if the ray hits no exit below, the jump has no
                // backward drift.
                TSector OtroSector = m_pParedSaltoAcantilado.GetGemela().GetSector();
                float Lambda2 = Sector.GetMapa().GetLambdaSalidaSector(OtroSector, PosPenAlsec, Dir, ref pPared);

                // If the ray leaves the twin sector within its length, Lambda2 is shrunk by
                // 0.999999 to stay inside and the drop point moves to that exit. The remainder, 1
                // − Lambda2, goes into z. For example, an exit at 0.6 stores about 0.4.
                if (Lambda2 >= 0 && Lambda2 <= 1.0f)
                {
                    Lambda2 *= 0.999999f;

                    GlobalMembers.AddScaledVector(ref PuntoCae, PosPenAlsec, Dir, Lambda2); // Calculo el vector final donde será de siguiente salto del spawn.
                    Dir = new TVector2(PuntoCae.x - PosPenAlsec.x, PuntoCae.y - PosPenAlsec.y);    // Calculo la dirección desde la savisor hacia el siguiente salto.

                    m_vRetrocesoSaltoAcantilado.z = 1.0f - Lambda2;                                    // Guardo el residuo del vector.

                }

                OtroSector = m_pParedSaltoAcantilado.GetGemela().GetSector();

                // The landing point takes its z from the twin sector's height at the drop point.
                TVector3 PosPUnto = new(PuntoCae.x, PuntoCae.y, OtroSector.GetAltura(PuntoCae));
                TAngulo Ang = new();

                // The character is turned to face along Dir. It is placed at the take-off point,
                // keeping its current z, after the current sector's TiraHaciaCentroide adjusts
                // that point.
                Ang.SetFromVector(Dir.x, Dir.y);

                // Convierto el Vector2 a TVector3 para tirarlo al centroide del sector.
                TVector3 pRes = new TVector3(PosPenAlsec.x, PosPenAlsec.y, m_pBicho.m_DescPos.Posicion.z);

                m_pBicho.SetAngulo(Ang);
                m_pBicho.GetSector().TiraHaciaCentroide(ref pRes);

                m_pBicho.SetPos(pRes);

                // The reference the jump slides from is read after SetPos, so it starts exactly at
                // the placed take-off point.
                m_vPosRefSaltoAcantilado = m_pBicho.m_DescPos.Posicion;

                m_pSectorCaida = OtroSector;
                m_vPosicionCaida = PosPUnto;

                // The public state goes back to executing; the uninterruptible mode set by the
                // jump applies only inside the motor.
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO); // El salto solo es ininterrumpible internamente
                m_pSectorDondeCaigo = m_pSectorCaida; // Asignamos el sector donde caera. 

                // This call must come after the landing sector, landing point and residual are
                // stored, because the jump setup reads all of them.
                SetEstadoSTIN_SALTANDO_DE_ACANTILADO();
                return;

            } //TipoActividad_XA
            // The character is aligned but there is no usable cliff, so the order fails.
            SetEstadoSTIN_FALLADO();
            return;

        }
        // else
        ConfirmaEstaticoDinamicoAngular();
        // Not yet aligned: the partial turn was committed just above, and the state waits for the
        // next tick.
        return;
    }//


    /// <summary>
    /// Syncs the candidate's position and sector with the character so the turn starts where it
    /// stands, then starts the turning animation toward m_AngDeseado.
    /// </summary>
    void SetEstadoSTIN_ENCARANDO_ACANTILADO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_ENCARANDO_ACANTILADO);

        m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        SetAnimModoGiro(m_AngDeseado);
    }//


    /// <summary>
    /// Uses the same one-degree alignment test as cliff facing. When it is met, the character is
    /// set stuck to the wall, turning stops, the state becomes stopped-against-wall and the order
    /// is reported done.
    /// </summary>
    void SubRunSTIN_ESPALDANDO_PEGADO_PARED()
    {
        CalculaGiro();

        if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.0f)))
        {
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_PEGADO_PARED);

            DesactivaModoGiro();
            SetEstadoSTIN_PEGADO_PARED_DETENIDO();

            DaOrdenPorCumplida();
        }

        // Runs on every tick, including the one that switches state, so the last bit of the turn
        // is always committed.
        ConfirmaEstaticoDinamicoAngular();

    }//


    void SetEstadoSTIN_ESPALDANDO_PEGADO_PARED()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_ESPALDANDO_PEGADO_PARED);

        SetAnimModoGiro(m_AngDeseado);
    }//


    /// <summary>
    /// Stopped against the wall: the character stops being pushable internally, has no advance
    /// mode, and uses the against-wall still mode and physical state.
    /// </summary>
    void SetEstadoSTIN_PEGADO_PARED_DETENIDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_PEGADO_PARED_DETENIDO);

        m_bApartableInterno = false;

        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PEGADO_PARED);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_PEGADO_PARED);
    }


    /// <summary>
    /// Runs one tick of sideways walking along a wall, ending it on arrival, on failure, or on
    /// entering an autotransfer sector.
    /// </summary>
    void SubRunSTIN_PEGADO_PARED_ANDANDO()
    {
        TSector SectorAntes = m_pBicho.GetSector();
        // PosicionAntes is read before CalculaDesplazamientoPegadoPared, so the two distances
        // below compare the wall position before and after this tick's step.
        TVector3 PosicionAntes = m_PosPegadoPared;

        CalculaDesplazamientoPegadoPared();

        CalculaGiro();

        if (m_pBicho.GetSector() != m_EstadoEstaticoDinamico.pSector)
        {
            // When the character's sector differs from the candidate's sector, whether m_Destino
            // lies in front of m_pPared is worked out again.
            m_bDestinoDelantePared = PuntoDelantePared(m_pPared, m_Destino);
        }

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false))
        {
            // Si estoy muy cerca del destino o me he alejado de él, paro
            float fDistFinalInicial = GlobalMembers.Dist2VectorXY(m_Destino, PosicionAntes);
            float fDistFinalActual = GlobalMembers.Dist2VectorXY(m_Destino, m_PosPegadoPared);

            // && binds tighter than ||. Walking therefore stops when the distance is under 4, or
            // when the distance grew while the destination is in front of the wall. Otherwise both
            // the linear and angular candidate parts are committed.
            if (fDistFinalActual < 4.0f || fDistFinalActual > fDistFinalInicial && m_bDestinoDelantePared == true)
            {
                SetEstadoSTIN_PEGADO_PARED_DETENIDO();
                DaOrdenPorCumplida();
                return;
            }
            else
            {
                ConfirmaEstaticoDinamicoLineal();
                ConfirmaEstaticoDinamicoAngular();
            }

            // si estoy entrando en el terreno colindante donde hay un autotransfer. Actualizo.
            if (SectorAntes != m_EstadoEstaticoDinamico.pSector && SectorMeAutoTransfiere(m_EstadoEstaticoDinamico.pSector)
                                                                && SectorMeAutoTransfiere(SectorAntes) == false)
            {
                // Stepping from a sector without autotransfer into one with it moves the
                // character. The pre-transfer position, sector and angle are saved for camera
                // handling, the candidate is replaced with the transfer destination, and Transfer
                // moves the character. SetModoAndar then ends wall-walking.
                CAutoTransfers.TATInfo pATInfo = Globals.g_pMundo.GetAutoTransferInfo(m_EstadoEstaticoDinamico.pSector);

                // Guardo la posición y sector originales para calcular luego el desplazamiento de la cámara en pantalla
                TDescriptorPosicion DescPosOri = new TDescriptorPosicion();
                DescPosOri.Posicion = m_pBicho.m_DescPos.Posicion;
                DescPosOri.pSector = m_pBicho.GetSector();
                TAngulo AngOri = m_pBicho.GetAngulo();

                m_EstadoEstaticoDinamico.pSector = pATInfo.GetSectorDestino();
                m_EstadoEstaticoDinamico.Posicion = pATInfo.GetPosicionDestino();
                m_EstadoEstaticoDinamico.Ang.CopyFrom(pATInfo.GetAnguloDestino());

                m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);

                Misc.GestionaCamaraAlAutotransferir(m_pBicho, DescPosOri, AngOri);

                SetModoAndar();
                return;
            }

        }
        else
        {
            // An illegal position, or a block by another character, fails the order.
            SetEstadoSTIN_FALLADO();
        }
    }//


    /// <summary>
    /// Sets the wall-walking animation: the left flag selects MA_PEGADO_PARED_DRH, and otherwise
    /// MA_PEGADO_PARED_IZQ is used.
    /// </summary>
    void SetEstadoSTIN_PEGADO_PARED_ANDANDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_PEGADO_PARED_ANDANDO);

        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
        if (m_bPegadoParedHaciaIzquierda)
            m_UsaAnim.SetModoAvance(TModoAvance.MA_PEGADO_PARED_DRH);
        else
            m_UsaAnim.SetModoAvance(TModoAvance.MA_PEGADO_PARED_IZQ);
    }


    /// <summary>
    /// Runs one tick of a normal fall, landing on solid ground or water, or resolving a collision
    /// with another character.
    /// </summary>
    void SubRunSTIN_CAYENDO()
    {
        TSector SectorAntes = m_pBicho.GetSector();

        CalculaDesplazamientoCayendo();

        // A preset landing sector overrides whatever sector the displacement found. Without one,
        // once the early landing animation has started, the sector stays the one held at the start
        // of the tick, so the faller cannot drift into another sector.
        if (m_pSectorDondeCaigo != null)
        {
            m_EstadoEstaticoDinamico.pSector = m_pSectorDondeCaigo;
        }
        // Esto es para evitar el caso de caerse al cruzar una baranda, que solo pueda atravesarla si es cruzando.
        else if (m_bLanzadaSALTO_BARANDA_T4)
        {
            m_EstadoEstaticoDinamico.pSector = SectorAntes;
        }

        // Cleared before the checks, so a blocker left over from an earlier tick is not read
        // below.
        m_pBichoImpideMoverme = null;

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false))
        {
            float fAlturaZ = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            // CAE SOBRE SUPERFICIE NO AGUA
            if (m_EstadoEstaticoDinamico.pSector.EsTerrenoAguaProfunda() == false
                && m_EstadoEstaticoDinamico.pSector.EsTerrenoSubmarino() == false)
            {
                // Ground above the candidate's z means the fall ended this tick.
                if (fAlturaZ > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    // GestionaFinalCaida receives the fall height. For example, a fall that
                    // started at z 60 onto ground at 20 gives 40.
                    bool bMuerePorCaida = GestionaFinalCaida(math.abs(m_fZInicioCaida - fAlturaZ), m_EstadoEstaticoDinamico);

                    m_EstadoEstaticoDinamico.Posicion.z = fAlturaZ;
                    // With a preset landing sector, this tick's horizontal move is discarded and
                    // the character lands at its current x and y.
                    if (m_pSectorDondeCaigo != null)
                    {
                        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x;
                        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y;
                    }

                    // Chooses the landing animation. A death plays 583 with the timer set one
                    // short of its length. A normal landing plays 582. If 582 already started
                    // early, only the timer is set to its length.
                    if (bMuerePorCaida == true)
                    {
                        PonSecuenciaLibre(583, -1);
                        m_uTimerAnim = (uint)(m_pBicho.Anim_GetLongitudSecuencia(583) - 1);
                    }
                    else if (m_bLanzadaSALTO_BARANDA_T4 == false)
                    {
                        PonSecuenciaLibre(582, -1);
                    }
                    else
                    {
                        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(582);
                    }

                    m_pSectorDondeCaigo = null;
                    SetEstadoSTIN_INCORPORANDOSE_CAIDA();
                }
                else
                {
                    // Esta variable m_bLanzadaSALTO_BARANDA_T4 solo se activa cuando el bicho está cayendo y cruza 1 barandilla, así evitamos que el objeto
                    // caiga dentro de floor/Terrenos no caminables y se pueda salir de el.
                    if (fAlturaZ >= m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ
                        && (MePegareUnaHostia(math.abs(m_fZInicioCaida - fAlturaZ)) == false))
                    {
                        // If the ground will be passed on the next step at the current vertical
                        // speed, and MePegareUnaHostia returns false for this height, sequence 582
                        // starts a tick early. For example, z 20, m_fVelZ −13 and ground 10 give
                        // 10 ≥ 7. The flag then keeps the landing branch from restarting the
                        // sequence.
                        PonSecuenciaLibre(582, -1);
                        m_bLanzadaSALTO_BARANDA_T4 = true;
                    }
                }
                // Every airborne tick on non-water terrain is committed.
                ConfirmaEstaticoDinamicoLineal();
                return;
            }
            // CAE SOBRE SUPERFICIE AGUA.
            else
            {
                // Water landing: z snaps to the surface, the position is committed, the landing
                // sector is cleared, and CaeSobreAgua runs with the current submerge flag.
                if (fAlturaZ > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    
                    m_EstadoEstaticoDinamico.Posicion.z = fAlturaZ;
                    ConfirmaEstaticoDinamicoLineal();
                    m_pSectorDondeCaigo = null;
                    CaeSobreAgua(GetSumergirse());
                }
                else
                {
                    ConfirmaEstaticoDinamicoLineal();
                }
                return;
            }
        }

        // The position was illegal or another character is in the way.
        m_pSectorDondeCaigo = null;
        if (m_pBichoImpideMoverme != null)
        {
            TVector3 pPosSueloObjeto = new();
            TSector pSectorSueloObjeto = null;
            TAngulo Angulo = new();
            Angulo.SetAtan2(m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y, m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x);
            TiposSuelta TipoSueloPref;
            // A drop position is sought around the blocker, preferring aquatic ground when the
            // character stands on aquatic terrain and walkable ground otherwise. SueltaAngulo
            // points from the blocker to the character.
            if (m_pBicho.GetSector().EsTerrenoAcuatico())
                TipoSueloPref = TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO;
            else
                TipoSueloPref = TiposSuelta.SUELTA_EN_CAMINABLE;

            TAngulo SueltaAngulo = new();
            SueltaAngulo.SetFromVector(m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x,
                                       m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y);

            if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBichoImpideMoverme, m_pBicho, ref pPosSueloObjeto, ref pSectorSueloObjeto, TipoSueloPref, null, false, SueltaAngulo))
            {
                // The drop spot is found, so the character is put at that spot's ground height.
                // The free sequence is removed, the order fails and is reported done, the activity
                // is cleared, the physics state is recomputed and the idle animation is set.
                pPosSueloObjeto.z = pSectorSueloObjeto.GetAltura(pPosSueloObjeto);
                ConfirmaEstadoEstaticoLineal(pPosSueloObjeto, pSectorSueloObjeto);

                QuitaSecuenciaLibre();

                SetEstadoSTIN_FALLADO();
                DaOrdenPorCumplida();
                m_uTipoActividad = 0;
                RecalculaEstadoFisico();
                SetAnimModoHorizontalParado();
            }
            else // ESTE ES EL GUAPO: ante esta situación me pongo a matar... ¿por? no lo sé
            {
                // No drop spot: the character sends itself MSG_HE_PEGADO_CON_ALGOOTROBICHO
                // carrying an IMPACTO_SALVAJE impact and its own position. No state change is made
                // here.
                CImpacto Impacto = new CImpacto();
                Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);

                TMsgImpacto MsgImpacto = new();
                MsgImpacto.pBicho = m_pBicho;
                MsgImpacto.pImpacto = Impacto;
                MsgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());

                m_pBicho.RecibeMensaje((int)TMensaje.MSG_HE_PEGADO_CON_ALGOOTROBICHO, MsgImpacto);
            }
        }
        else
        {
            // No blocker but an illegal map position: the fall ends as point reached and the order
            // is reported done.
            m_pSectorDondeCaigo = null;
            m_uTipoActividad = 0;
            SetEstadoSTIN_PUNTOALCANZADO();
            SetAnimModoHorizontal();
            DaOrdenPorCumplida();
        }

    }//


    /// <summary>
    /// Entering a fall clears the head-first and early-landing flags, makes the motor
    /// uninterruptible, and records the start z that later landing checks use as the fall height.
    /// </summary>
    void SetEstadoSTIN_CAYENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_CAYENDO);

        m_bCaeDeCabeza = false;
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO;
        m_bLanzadaSALTO_BARANDA_T4 = false;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);

        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);

        m_fZInicioCaida = m_pBicho.m_DescPos.Posicion.z;
    }//


    /// <summary>
    /// Runs a fall that passes through non-transitable terrain. There is no map legality check,
    /// only the check for other characters. The terrain type comes from m_pSectorDondeCaigo, which
    /// must be set on entry, while the height comes from the candidate's sector.
    /// </summary>
    void SubRunSTIN_CAYENDO_ATRAVESANDO_INTRANSITABLES()
    {
        // Este estado sirve para llevar al bicho de forma coordinada atravesando terrenos no transitables (chof en acantilado y pasarela)
        CalculaDesplazamientoCayendoAtravesandoIntransitables();

        // If another character is in the way, the tick does nothing and nothing is committed.
        if ((OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false))
        {
            // CAE SOBRE SUPERFICIE NO AGUA
            float fAlturaZ = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            if (m_pSectorDondeCaigo.EsTerrenoAguaProfunda() == false && m_pSectorDondeCaigo.EsTerrenoSubmarino() == false)
            {
                if (fAlturaZ > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fAlturaZ;
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                    // On landing, the whole position, z included, becomes m_Destino and the sector
                    // becomes m_pSectorDondeCaigo. The fall height still uses the ground height
                    // read above.
                    m_EstadoEstaticoDinamico.Posicion = m_Destino;
                    m_EstadoEstaticoDinamico.pSector = m_pSectorDondeCaigo;

                    bool bMuerePorCaida = GestionaFinalCaida(math.abs(m_fZInicioCaida - fAlturaZ), m_EstadoEstaticoDinamico);
                    if (bMuerePorCaida == true)
                    {
                        PonSecuenciaLibre(583, -1);
                        m_uTimerAnim = (uint)(m_pBicho.Anim_GetLongitudSecuencia(583) - 1);
                    }
                    else if (m_bLanzadaSALTO_BARANDA_T4 == false)
                    {
                        PonSecuenciaLibre(582, -1);
                    }
                    else
                    {
                        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(582);
                    }
                    m_pSectorDondeCaigo = null;
                    SetEstadoSTIN_INCORPORANDOSE_CAIDA();
                }
                else
                {
                    // Esta variable m_bLanzadaSALTO_BARANDA_T4 solo se activa cuando el bicho está cayendo y cruza 1 barandilla, así evitamos que el objeto
                    // caiga dentro de floor/Terrenos no caminables y se pueda salir de el.
                    if (fAlturaZ >= m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ
                        && (MePegareUnaHostia(math.abs(m_fZInicioCaida - fAlturaZ)) == false))
                    {
                        PonSecuenciaLibre(582, -1);
                        m_bLanzadaSALTO_BARANDA_T4 = true;
                    }
                }
                ConfirmaEstaticoDinamicoLineal();
                return;
            }
            // CAE SOBRE SUPERFICIE AGUA.
            else
            {
                if (fAlturaZ > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fAlturaZ;
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                    // A water landing puts the character at m_Destino in the same way before
                    // CaeSobreAgua.
                    m_EstadoEstaticoDinamico.Posicion = m_Destino;
                    m_EstadoEstaticoDinamico.pSector = m_pSectorDondeCaigo;
                    ConfirmaEstaticoDinamicoLineal();
                    m_pSectorDondeCaigo = null;
                    CaeSobreAgua(GetSumergirse());
                }
                else
                {
                    ConfirmaEstaticoDinamicoLineal();
                }
                return;
            }
        }
    }//


    /// <summary>
    /// Entering this fall sets up the same flags, modes and start z as STIN_CAYENDO.
    /// </summary>
    void SetEstadoSTIN_CAYENDO_ATRAVESANDO_INTRANSITABLES()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_CAYENDO_ATRAVESANDO_INTRANSITABLES);

        m_bCaeDeCabeza = false;
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO;
        m_bLanzadaSALTO_BARANDA_T4 = false;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);

        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);

        m_fZInicioCaida = m_pBicho.m_DescPos.Posicion.z;
    }//


    /// <summary>
    /// Runs one tick of a head-first fall into water, with the same blocker handling as
    /// STIN_CAYENDO.
    /// </summary>
    void SubRunSTIN_CAYENDO_AGUA()
    {
        CalculaDesplazamientoCayendo();
        m_pBichoImpideMoverme = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false))
        {
            float Altura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            if (Altura > m_EstadoEstaticoDinamico.Posicion.z)
            {
                m_EstadoEstaticoDinamico.Posicion.z = Altura;
                // On touching the surface, the visual angle pinning set during the cliff jump's
                // deep-water handover is released.
                m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                CaeSobreAgua(GetSumergirse());
                m_pSectorDondeCaigo = null;
            }
            else
            {
                ConfirmaEstaticoDinamicoLineal();
            }

            return;
        }
        if (m_pBichoImpideMoverme != null)
        {
            TVector3 pPosSueloObjeto = new();
            TSector pSectorSueloObjeto = null;
            TAngulo Angulo = new();
            Angulo.SetAtan2(m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y, m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x);
            TiposSuelta TipoSueloPref;
            if (m_pBicho.GetSector().EsTerrenoAcuatico())
                TipoSueloPref = TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO;
            else
                TipoSueloPref = TiposSuelta.SUELTA_EN_CAMINABLE;

            TAngulo SueltaAngulo = new();
            SueltaAngulo.SetFromVector(m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x,
                                       m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y);

            if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBichoImpideMoverme, m_pBicho, ref pPosSueloObjeto, ref pSectorSueloObjeto, TipoSueloPref, null, false, SueltaAngulo))
            {
                // CHAPUZA 02-02-99 PARA AVANZAR DIRECTAMENTE AL SUJETO MALVADO
                m_pSectorDondeCaigo = null;
                // FIN CHAPUZA 02-02-99 PARA AVANZAR DIRECTAMENTE AL SUJETO MALVADO
                ConfirmaEstadoEstaticoLineal(pPosSueloObjeto, pSectorSueloObjeto);
                // The drop spot is committed twice: first as found, then again with z set to that
                // spot's ground height.
                pPosSueloObjeto.z = pSectorSueloObjeto.GetAltura(pPosSueloObjeto);
                ConfirmaEstadoEstaticoLineal(pPosSueloObjeto, pSectorSueloObjeto);

                QuitaSecuenciaLibre();

                SetEstadoSTIN_FALLADO();
                DaOrdenPorCumplida();
                m_uTipoActividad = 0;
                RecalculaEstadoFisico();
                SetAnimModoHorizontalParado();
            }
            else // ESTE ES EL GUAPO: ante esta situación me pongo a matar... ¿por? no lo sé
            {
                CImpacto Impacto = new CImpacto();
                Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);

                TMsgImpacto MsgImpacto = new();
                MsgImpacto.pBicho = m_pBicho;
                MsgImpacto.pImpacto = Impacto;
                MsgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());

                m_pBicho.RecibeMensaje((int)TMensaje.MSG_HE_PEGADO_CON_ALGOOTROBICHO, MsgImpacto);
            }
        }
        else
        {
            // CHAPUZA 02-02-99 PARA AVANZAR DIRECTAMENTE AL SUJETO MALVADO
            m_pSectorDondeCaigo = null;
            // FIN CHAPUZA 02-02-99 PARA AVANZAR DIRECTAMENTE AL SUJETO MALVADO
            m_uTipoActividad = 0;
            // No blocker but an illegal position: submerging is reset and the fall ends as point
            // reached.
            SetSumergirse(false);
            SetEstadoSTIN_PUNTOALCANZADO();
            SetAnimModoHorizontal();
            m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref(); // No se si se está usando
            DaOrdenPorCumplida();
        }
    }//


    /// <summary>
    /// Entering a water fall marks the character head-first, saves the scenario it was in before
    /// submerging, zeroes horizontal velocity and records the start z.
    /// </summary>
    void SetEstadoSTIN_CAYENDO_AGUA()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_CAYENDO_AGUA);

        m_bCaeDeCabeza = true;
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_iEscenarioAntesDeSumergirse = m_pBicho.m_nEscenario;

        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);

        GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);

        m_fZInicioCaida = m_pBicho.m_DescPos.Posicion.z;
    }//

}// class CMotorPeaton
