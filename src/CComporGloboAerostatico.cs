/*
 * Runs a vehicle body that climbs to a height of 500, hovers with a small bob, travels sideways to
 * ordered points and comes down to the ground, and while descending it hits any body its collision
 * volume overlaps. Init reads the setup and builds an impact manager and a passenger manager;
 * Attach binds these to the body; PostInit creates the body sprite and the shadow sprite; after
 * that, Run is called every tick. Commands arrive through RecibeMensaje. A command either changes
 * m_uEstado and sets the public result to E_ACTIVO, or it sets that result to E_FALLADO. Run
 * advances the active state. It finishes with E_CUMPLIDO or E_FALLADO, and it moves the body only
 * after a check of the sectors under it. Serialise writes and reads all state in a fixed order,
 * and MiSav rebuilds the impact manager from its saved type.
 */
using Unity.Mathematics;
using UnityEngine;

public class CComporGloboAerostatico : CCompor
{
    /// <summary>
    /// The info object and the sector-set iterator are created only here. BorraVars and LiberaVars
    /// never replace them, so they last through every Init/End cycle of this instance.
    /// </summary>
    public CComporGloboAerostatico() : base()
    {
        this.m_Info = new TInfoGloboAerostatico();
        this.m_TSector_Set_Iter = new CDynamicSetIterator<TSector>();
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure. To succeed it needs a non-empty animation name, a VEL
    /// block, a TIPO_RECEPCION_IMPACTO of ENERGIA or EXACTO, and a successful Init of both the
    /// impact manager and the passenger manager.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        // End does nothing unless IsOk, so a first Init passes straight through. Calling Init
        // again first releases what the previous Init built, and BorraVars then resets every state
        // field.
        this.End();
        this.BorraVars();
        int result = 1;
        if (base.Init(pMsb) == 0)
        {
            this.m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO", false);
            this.m_EventoActivacion = pMsb.FindKeyedStr("EVENTO_ACTIVACION", "");
            this.m_NombreAn2Globo = pMsb.FindKeyedStr("NOMBRE_AN2_GLOBO", "");
            if (this.m_NombreAn2Globo.Length == 0)
            {
                // Without an animation name PostInit would have no sprite to load, so Init fails
                // here and none of the other keys are read.
                result = 1;
            }
            else
            {
                CMsb cmsb = pMsb.FindKey("VEL");
                if (cmsb != null)
                {
                    this.m_fVelNormal = cmsb.FindKeyedFloat("NORMAL", 0f);
                    this.m_fVelRapida = cmsb.FindKeyedFloat("RAPIDA", 0f);
                    this.m_fVelSuperRapida = cmsb.FindKeyedFloat("SUPER_RAPIDA", 0f);
                    // GIRO is given in degrees and stored as a TAngulo.
                    this.m_angVelGiro = TAngulo.MakeAnguloGrados(cmsb.FindKeyedFloat("GIRO", 0f));
                    // This key is looked up in the outer block pMsb, not in VEL, although it is
                    // read only when VEL exists.
                    CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                    string str = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
                    if (str.Length != 0)
                    {
                        if (Base.strcmp(str, "ENERGIA") == 0)
                        {
                            this.m_pGestorImpactos = new CGestorImpactosEnergia();
                        }
                        else if (Base.strcmp(str, "EXACTO") == 0)
                        {
                            this.m_pGestorImpactos = new CGestorImpactosExacto();
                        }
                    }
                    // Any other impact type, or a missing one, leaves the manager null, so result
                    // stays 1 and Init fails.
                    if (this.m_pGestorImpactos != null)
                    {
                        CMsb msbReceptorImpactos = pMsb.FindKey("RECEPTOR_IMPACTOS");
                        if (this.m_pGestorImpactos.Init(msbReceptorImpactos) == 0)
                        {
                            // The manager type is kept because MiSav uses it to create the right
                            // manager class again when a save is loaded.
                            this.m_TipoGestor = this.m_pGestorImpactos.GetTipoGestor();
                            result = 0;
                        }
                    }
                }
            }
        }
        if (result == 0)
        {
            // The passenger manager is set up only after the impact side has succeeded, and its
            // Init result becomes the result of this Init.
            result = this.InitGestorPasajeros(pMsb);
        }
        // On failure base.End undoes base.Init. m_bActivo keeps the false value set by BorraVars,
        // so Run and RecibeMensaje stay inert.
        if (result != 0)
        {
            base.End();
        }
        else
        {
            this.m_bActivo = true;
        }
        return result;
    }

    public override void End()
    {
        // LiberaVars drops the manager and sprite references before base.End runs, and nothing
        // happens at all on an instance that is not IsOk.
        if (this.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Called once per tick. The state machine moves the body only while m_bActivo is set, but
    /// ActualizaInfoCache at the end runs on every call, even after an explosion has cleared
    /// m_bActivo.
    /// </summary>
    public override void Run()
    {
        if (this.m_bActivo)
        {
            TVector3 pos = this.m_pBicho.m_DescPos.Posicion;
            TVector3 vector = default(TVector3);
            TSector sector = this.m_pBicho.GetSector();
            // This flag goes true when a state has computed a new position. Only then does the
            // sector check after the switch run and apply the position with SetPos.
            bool actualizarPosicion = false;
            TEstadoInternoGloboAerostatico tanteo_uEstado = this.m_uEstado;
            switch (tanteo_uEstado)
            {
                case TEstadoInternoGloboAerostatico.E_GA_INACTIVO:
                {
                    // While idle, the bob counter and the braking flag are held at rest, so a
                    // later hover starts at zero offset.
                    this.m_AngContador = TAngulo.c_ZeroAng;
                    this.m_bFrenando = false;
                    break;
                }
                case TEstadoInternoGloboAerostatico.E_GA_SUBIENDO:
                {
                    this.m_bFrenando = false;
                    this.m_AngContador = TAngulo.c_ZeroAng;
                    // The speed rule is shared by climbing, descending and travel. Speed goes up
                    // by 0.25 while ten times the remaining distance is more than 180 times the
                    // speed, and down by 0.25 otherwise. Example: 100 units below 500, 1000 >
                    // 180·v holds while v is below about 5.55, so speed climbs to about 5.5 and
                    // then swings around it. With 20 units left, the limit falls to about 1.1 and
                    // the balloon slows.
                    if ((500f - pos.z) * 10f > 180f * this.m_fVelocidad)
                    {
                        this.m_fVelocidad += 0.25f;
                    }
                    else
                    {
                        this.m_fVelocidad -= 0.25f;
                    }
                    // Speed is capped at 10. A value of 0 or less becomes 0.25, so the balloon
                    // always creeps toward its target and never stalls.
                    if (this.m_fVelocidad > 10f)
                    {
                        this.m_fVelocidad = 10f;
                    }
                    else if (this.m_fVelocidad <= 0f)
                    {
                        this.m_fVelocidad = 0.25f;
                    }
                    // The step may overshoot, so z is clamped to exactly 500. From then on the
                    // body hovers, and the climb is reported as done.
                    if ((pos.z += this.m_fVelocidad) >= 500f)
                    {
                        this.m_fVelocidad = 0f;
                        pos.z = 500f;
                        this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_FLOTANDO;
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_CUMPLIDO;
                        // The sprite is switched to the TVD_ULTIMO visual for the hover.
                        // MSG_GLOBO_BAJAR switches it back to normal when it leaves E_GA_FLOTANDO.
                        this.m_pAnimador.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_ULTIMO);
                        this.m_pBicho.GetAnimador().Anim_SetVisualComoUltimo(true);
                    }
                    actualizarPosicion = true;
                    break;
                }
                case TEstadoInternoGloboAerostatico.E_GA_BAJANDO:
                {
                    this.m_AngContador = TAngulo.c_ZeroAng;
                    this.m_bFrenando = false;
                    // While descending, every body in the hash cells covered by this body's
                    // bounding box is tested for overlap with its collision volume.
                    if (this.m_pBicho.GetVolColision() != null)
                    {
                        CVolColision volumen = (this.m_pBicho != null) ? this.m_pBicho.GetVolColision() : null;
                        if (this.m_pBicho != null && volumen != null)
                        {
                            CHashBicho hashBichos = this.m_pBicho.GetSector().GetMapa().GetHashBichos();
                            float minX = 0f;
                            float maxX = 0f;
                            float minY = 0f;
                            float maxY = 0f;
                            Globals.g_pMundo.GetDetectorColisiones().CalcBoundingBox(volumen, this.m_pBicho, ref minX, ref maxX, ref minY, ref maxY);
                            // These are the cells of the two corners of the box. i runs from the
                            // min-corner cell to the max-corner cell, and j runs from the
                            // max-corner y cell up to the min-corner y cell.
                            TVectorI2 ijcelda = hashBichos.GetIJCelda(minX, minY);
                            TVectorI2 ijcelda2 = hashBichos.GetIJCelda(maxX, maxY);
                            for (int i = ijcelda.x; i <= ijcelda2.x; i++)
                            {
                                for (int j = ijcelda2.y; j <= ijcelda.y; j++)
                                {
                                    CDynamicSet<CBicho> bichosCelda = hashBichos.GetBichosCelda(new TVectorI2(i, j));
                                    if (bichosCelda != null && !bichosCelda.IsVacio())
                                    {
                                        // The set's backing array is read directly, and only the
                                        // first Cuenta() entries are visited. Null slots are
                                        // skipped.
                                        CBicho[] elementos = bichosCelda.m_paElementos;
                                        int cuenta = bichosCelda.Cuenta();
                                        int k = 0;
                                        while (k < cuenta)
                                        {
                                            CBicho cbicho = elementos[k];
                                            if (cbicho != null)
                                            {
                                                CVolColision volColision = (cbicho != null) ? cbicho.GetVolColision() : null;
                                                if (volColision != null && CVolColision.SiIntersecanVolumenes(volumen, this.m_pBicho.m_DescPos.Posicion, this.m_pBicho.GetAngulo(), volColision, cbicho.m_DescPos.Posicion, cbicho.GetAngulo()))
                                                {
                                                    // Each body that overlaps gets message 5 carrying an
                                                    // IMPACTO_SALVAJE impact, with the origin copied
                                                    // from that body's own position. If this body has a
                                                    // cabin, the cabin is then told which body was hit.
                                                    // This happens on every tick the overlap lasts.
                                                    CImpacto cimpacto = new CImpacto();
                                                    cimpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
                                                    TMsgImpacto tmsgImpacto = new TMsgImpacto();
                                                    tmsgImpacto.pBicho = cbicho;
                                                    tmsgImpacto.pImpacto = cimpacto;
                                                    tmsgImpacto.DescPosOrigen.CopyFrom(cbicho.GetpDescPos());
                                                    cbicho.RecibeMensaje(5, tmsgImpacto);
                                                    CHabitaculo habitaculo = this.m_pBicho.GetHabitaculo();
                                                    if (habitaculo != null)
                                                    {
                                                        habitaculo.TuVehiculoHaAtropelladoAUnPeaton(cbicho);
                                                    }
                                                }
                                            }
                                            k++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Same speed rule as the climb, but the remaining distance is the height above
                    // the ground at the current x,y.
                    float altura = this.m_pBicho.GetSector().GetAltura(pos.x, pos.y);
                    if ((pos.z - altura) * 10f > 180f * this.m_fVelocidad)
                    {
                        this.m_fVelocidad += 0.25f;
                    }
                    else
                    {
                        this.m_fVelocidad -= 0.25f;
                    }
                    if (this.m_fVelocidad > 10f)
                    {
                        this.m_fVelocidad = 10f;
                    }
                    else if (this.m_fVelocidad <= 0f)
                    {
                        this.m_fVelocidad = 0.25f;
                    }
                    // The ground height is read again after z has dropped. Reaching it or going
                    // below it snaps z onto the ground and ends the descent as E_GA_INACTIVO.
                    if ((pos.z -= this.m_fVelocidad) <= (altura = this.m_pBicho.GetSector().GetAltura(pos.x, pos.y)))
                    {
                        this.m_fVelocidad = 0f;
                        pos.z = altura;
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_CUMPLIDO;
                        this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_INACTIVO;
                        actualizarPosicion = true;
                        // A landed body is put into the lists selected by 32. MSG_GLOBO_SUBIR
                        // removes it from them with the same value when it leaves E_GA_INACTIVO.
                        Globals.g_pMundo.MeteBichoEnListas(this.m_pBicho, 32U, true);
                    }
                    else if (!this.EsPosibleBajar(this.m_Destino, this.m_pBicho.GetSector().GetMapa().FindSector3D(this.m_Destino)))
                    {
                        // The landing spot at m_Destino is checked again on every tick of the
                        // descent. Once it can no longer be used, the command fails and the
                        // balloon climbs back. actualizarPosicion stays false, so the lowered z
                        // from this tick is not applied.
                        this.m_fVelocidad = 0f;
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                        this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_SUBIENDO;
                    }
                    else
                    {
                        actualizarPosicion = true;
                    }
                    break;
                }
                case TEstadoInternoGloboAerostatico.E_GA_FLOTANDO:
                {
                    // The counter grows by c_10_Ang each tick, and 0.7 times its sine is added to
                    // z. Because z itself is updated each time, the height swings up and down
                    // around the point where hovering began.
                    this.m_AngContador.SetSuma(TAngulo.c_10_Ang, this.m_AngContador);
                    pos.z += this.m_AngContador.Sin() * 0.7f;
                    actualizarPosicion = true;
                    this.m_bFrenando = false;
                    break;
                }
                case TEstadoInternoGloboAerostatico.E_GA_YENDO:
                {
                    this.m_AngContador = TAngulo.c_ZeroAng;
                    // Only the horizontal offset to the destination matters. z is zeroed, so
                    // travel keeps the current height and the distance measured is flat.
                    GlobalMembers.SubVector(ref vector, this.m_Destino, pos);
                    vector.z = 0f;
                    float distancia = GlobalMembers.DistVector(vector, TVector3.Zero);
                    if (this.m_bFrenando && this.m_fFactorFrenadaObjetivo != 1f)
                    {
                        // While a redirect is braking toward a factor below 1, the balloon keeps
                        // moving along the offset to the old destination that was saved when the
                        // new order came. It turns only after the slowdown.
                        vector = this.m_DestinoAnterior;
                        vector.z = 0f;
                    }
                    if (distancia * 10f > 180f * this.m_fVelocidad)
                    {
                        this.m_fVelocidad += 0.25f;
                    }
                    else
                    {
                        this.m_fVelocidad -= 0.25f;
                    }
                    if (this.m_fVelocidad > 10f)
                    {
                        this.m_fVelocidad = 10f;
                    }
                    if (this.m_bFrenando)
                    {
                        // While braking, speed is multiplied by the current factor every tick, so
                        // the slowdown compounds. The factor is updated only after it has been
                        // applied.
                        this.m_fVelocidad *= this.m_fFactorFrenadaActual;
                        if (this.m_fFactorFrenadaObjetivo == 1f)
                        {
                            // Recovery phase: the factor grows as x·2.11 + 0.09, and braking ends
                            // once it reaches 1. Example: 0.5624 becomes 1.2767 in one step, so
                            // recovery normally takes a single tick.
                            this.m_fFactorFrenadaActual *= 2.11f;
                            this.m_fFactorFrenadaActual += 0.089999996f;
                            if (this.m_fFactorFrenadaActual >= 1f)
                            {
                                this.m_bFrenando = false;
                            }
                        }
                        else
                        {
                            // Slowdown phase: the factor shrinks as x·0.94786733 − 0.045 until it
                            // reaches the target, and then the target is set to 1 to start
                            // recovery. Example with target 0.6: 1 → 0.9029 → 0.8108 → 0.7236 →
                            // 0.6408 → 0.5624, which is five ticks.
                            this.m_fFactorFrenadaActual *= 0.94786733f;
                            this.m_fFactorFrenadaActual -= 0.044999998f;
                            if (this.m_fFactorFrenadaActual <= this.m_fFactorFrenadaObjetivo)
                            {
                                this.m_fFactorFrenadaObjetivo = 1f;
                            }
                        }
                    }
                    if (this.m_fVelocidad <= 0f)
                    {
                        this.m_fVelocidad = 0.25f;
                    }
                    // Arrival is declared once the flat distance is no more than the speed plus 1.
                    // This stops the balloon from oscillating around the point. x,y snap to the
                    // destination and are applied right away, before the sector check.
                    if (distancia <= this.m_fVelocidad + 1f)
                    {
                        pos.x = this.m_Destino.x;
                        pos.y = this.m_Destino.y;
                        this.m_pBicho.SetPos(pos);
                        this.m_pBicho.SetSector(sector);
                        this.m_fVelocidad = 0f;
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_CUMPLIDO;
                        this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_FLOTANDO;
                    }
                    else
                    {
                        // Otherwise the balloon moves one step of length m_fVelocidad along the
                        // unit direction, which is the old-destination direction while braking.
                        GlobalMembers.NormalizeVector(ref vector);
                        GlobalMembers.AddScaledVector(ref pos, pos, vector, this.m_fVelocidad);
                    }
                    // The sector is looked up again at the new point. If it is null, the code
                    // after the switch fails the travel instead of moving the balloon.
                    sector = this.m_pBicho.GetSector().GetMapa().FindSector3D(pos);
                    actualizarPosicion = true;
                    break;
                }
            }
            if (actualizarPosicion)
            {
                if (sector != null)
                {
                    CVolColisionCilindro cvolColisionCilindro = new CVolColisionCilindro();
                    cvolColisionCilindro.Init(ALTURA_GloboAerostatico, RADIO_GloboAerostatico);
                    // Travel and hover use the looser sector rule, which only bans sectors closed
                    // to vehicles. Climbing and descending use the strict rule. In either case
                    // every sector under a cylinder of the balloon's size at the new position must
                    // pass.
                    if (((this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_YENDO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_FLOTANDO) && CVolColision.VolumenEstaSobreSectoresCorrectos(cvolColisionCilindro, pos, sector, this.m_pBicho.GetAngulo(), new FN_SECTOR_CRITERIA(CComporGloboAerostatico.CondicionesValidezSectoresGloboMoviendose), 500f, true)) || (this.m_uEstado != TEstadoInternoGloboAerostatico.E_GA_YENDO && this.m_uEstado != TEstadoInternoGloboAerostatico.E_GA_FLOTANDO && CVolColision.VolumenEstaSobreSectoresCorrectos(cvolColisionCilindro, pos, sector, this.m_pBicho.GetAngulo(), new FN_SECTOR_CRITERIA(CComporGloboAerostatico.CondicionesValidezSectoresGlobo), 500f, true)))
                    {
                        this.m_pBicho.SetPos(pos);
                        this.m_pBicho.SetSector(sector);
                    }
                    else
                    {
                        // A rejected move keeps the old position and zeroes speed. Only travel is
                        // reported as failed, and it falls back to hovering. A climb or descent
                        // tries again next tick, starting from speed 0.
                        if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_YENDO)
                        {
                            this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                            this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_FLOTANDO;
                        }
                        this.m_fVelocidad = 0f;
                    }
                }
                else
                {
                    if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_YENDO)
                    {
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                        this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_FLOTANDO;
                    }
                    this.m_fVelocidad = 0f;
                }
            }
            TVector3 a = default(TVector3);
            // The sprite is drawn m_fOffsetZ above the body position. PostInit sets that offset to
            // 50.
            GlobalMembers.AddVector(ref a, this.m_pBicho.m_DescPos.Posicion, new TVector3(0f, 0f, this.m_fOffsetZ));
            if (this.m_pAnimador != null)
            {
                this.m_pAnimador.SetPosicion(a, -1);
                this.m_pAnimador.Run(0f);
            }
            if (this.m_pSombra != null && this.m_pBicho.GetSector() != null)
            {
                CDescEscenario descEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(this.m_pBicho.m_nEscenario);
                float alturaSuelo = this.m_pBicho.GetSector().GetAltura(this.m_pBicho.m_DescPos.Posicion);
                // The shadow shrinks with height above the ground by 1/600 per unit. Example: 300
                // above the ground gives 0.5, and 600 or more gives 0 or less, which is raised to
                // the 0.05 floor.
                float zoomSombra = 1f - (this.m_pBicho.m_DescPos.Posicion.z - alturaSuelo) * 0.0016666667f;
                a.z = alturaSuelo;
                this.m_pSombra.SetZoom((zoomSombra < 0.05f) ? 0.05f : zoomSombra);
                this.m_pSombra.SetPosicion(a, -1);
                // The shadow sequence is chosen again each tick, because the sector under the body
                // may switch between normal and alternate shadow sectors.
                this.m_pSombra.SetSecuencia(this.m_pBicho.GetSector().EsSectorDeSombraAlternativa(descEscenario) ? this.m_pszSecSombraAlt : this.m_pszSecSombra, 0f);
                this.m_pSombra.Run(0f);
            }
            // The info object attached to the body through SetTipoBicho gets both states each
            // tick, so others can read the current order's result.
            this.m_Info.EstadoPublico = this.m_uEstadoPublico;
            this.m_Info.EstadoInterno = this.m_uEstado;
            this.ReadVarsGestorAnims();
            if (this.m_pGestorPasajerosEstandar != null)
            {
                this.m_pGestorPasajerosEstandar.Run();
            }
        }
        this.ActualizaInfoCache();
    }

    /// <summary>
    /// Handles commands and events. While m_bActivo is false, after an explosion or a failed Init,
    /// every message is ignored.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        TSector tsector = null;
        MsgTypeContainer msgTypeContainer = objParam as MsgTypeContainer;
        if (this.m_bActivo)
        {
            TMensaje tmensaje = (TMensaje)iMensaje;
            switch (tmensaje)
            {
                case TMensaje.MSG_GLOBO_BAJAR:
                    {
                        // The target is the ground point straight below the current position, in
                        // whatever sector FindSector3D finds there.
                        tsector = this.m_pBicho.GetSector().GetMapa().FindSector3D(this.m_pBicho.m_DescPos.Posicion);
                        TVector3 vector = this.m_pBicho.m_DescPos.Posicion;
                        if (tsector != null)
                        {
                            vector.z = tsector.GetAltura(vector.x, vector.y);
                        }
                        // If the current destination already has this x,y, the request fails when
                        // its z is not ground level or when the spot there cannot be used. An
                        // earlier travel order that ended here does not count as a valid landing
                        // spot unless that check passes.
                        if (this.m_Destino.x == vector.x && this.m_Destino.y == vector.y && (this.m_Destino.z != vector.z || !this.EsPosibleBajar(this.m_Destino, tsector)))
                        {
                            this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                        }
                        else if ((this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_FLOTANDO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_YENDO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_SUBIENDO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_BAJANDO) && this.EsPosibleBajar(vector, tsector))
                        {
                            // Any moving or hovering state can switch to a descent, but only if
                            // the ground spot below passes EsPosibleBajar. From E_GA_INACTIVO the
                            // request always fails.
                            if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_FLOTANDO)
                            {
                                this.m_pAnimador.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_NORMAL);
                                this.m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
                            }
                            this.m_Destino = vector;
                            this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_BAJANDO;
                            this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_ACTIVO;
                        }
                        else
                        {
                            this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                        }
                        this.m_Info.EstadoPublico = this.m_uEstadoPublico;
                        this.m_Info.EstadoInterno = this.m_uEstado;
                        break;
                    }
                case TMensaje.MSG_GLOBO_IR_POSICION:
                    {
                        // objParam must be a boxed TVector3; any other type makes this cast throw.
                        TVector3 destino = (TVector3)objParam;
                        tsector = this.m_pBicho.GetSector().GetMapa().FindSector3D(destino);
                        // Travel orders are accepted only while hovering and only toward a point
                        // inside a known sector.
                        if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_FLOTANDO && tsector != null)
                        {
                            // Braking is planned only when no slowdown is running. A new order
                            // during a slowdown changes the destination but keeps the old
                            // direction and target factor.
                            if (this.m_fFactorFrenadaObjetivo == 1f)
                            {
                                GlobalMembers.SubVector(ref this.m_DestinoAnterior, this.m_Destino, this.m_pBicho.m_DescPos.Posicion);
                                TAngulo tangulo = default(TAngulo);
                                TAngulo tangulo2 = default(TAngulo);
                                TAngulo tangulo3 = default(TAngulo);
                                tangulo.SetFromVector(this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x, this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y);
                                tangulo2.SetFromVector(destino.x - this.m_pBicho.m_DescPos.Posicion.x, destino.y - this.m_pBicho.m_DescPos.Posicion.y);
                                tangulo3.CopyFrom(tangulo2.GetDistancia(tangulo));
                                tangulo3.SetShiftR(1);
                                this.m_bFrenando = true;
                                // The target factor comes from the cosine of the shifted angle
                                // between the old heading and the new one. A cosine of 0.7 gives
                                // sqrt(0.85) ≈ 0.92. A cosine of 0 gives sqrt(0.15) ≈ 0.39. A
                                // cosine of 0.85 or more is clamped to 1, and Run then ends
                                // braking within one tick.
                                this.m_fFactorFrenadaObjetivo = tangulo3.Cos() + 0.15f;
                                if (this.m_fFactorFrenadaObjetivo > 1f)
                                {
                                    this.m_fFactorFrenadaObjetivo = 1f;
                                }
                                this.m_fFactorFrenadaObjetivo = math.sqrt(this.m_fFactorFrenadaObjetivo);
                                this.m_fFactorFrenadaActual = 1f;
                            }
                            this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_YENDO;
                            this.m_Destino = destino;
                            this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_ACTIVO;
                        }
                        else
                        {
                            this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                        }
                        this.m_Info.EstadoPublico = this.m_uEstadoPublico;
                        this.m_Info.EstadoInterno = this.m_uEstado;
                        break;
                    }
                // Impacts go through OnEresImpactado. The dynamic collision and teleport handlers
                // have empty bodies.
                case TMensaje.MSG_ERES_IMPACTADO:
                    this.OnEresImpactado((TMsgImpacto)objParam);
                    break;
                case TMensaje.MSG_COLISION_DINAMICA:
                    this.OnColisionDinamica((CBicho)objParam);
                    break;
                case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO:
                    this.OnHasSidoTeletransportado();
                    break;
                case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                    // All three entry variants take the same path, with false as the second
                    // argument. Without a passenger manager these messages are dropped.
                    if (this.m_pGestorPasajerosEstandar != null)
                    {
                        if (tmensaje == TMensaje.MSG_PASAJERO_RECIENENTRADO || tmensaje == TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT || tmensaje == TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA)
                        {
                            this.m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                        }
                        else if (tmensaje == TMensaje.MSG_PASAJERO_RECIENSALIDO)
                        {
                            this.m_pGestorPasajerosEstandar.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
                        }
                    }
                    break;
                case TMensaje.MSG_GLOBO_PARAR:
                    // Stopping always succeeds from idle, which stays idle, and from travel or
                    // hover, which both end as hovering. It fails during a climb or a descent,
                    // which continue.
                    if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_INACTIVO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_YENDO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_FLOTANDO)
                    {
                        if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_INACTIVO)
                        {
                            this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_INACTIVO;
                        }
                        else
                        {
                            this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_FLOTANDO;
                        }
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_CUMPLIDO;
                    }
                    else
                    {
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                    }
                    this.m_Info.EstadoPublico = this.m_uEstadoPublico;
                    this.m_Info.EstadoInterno = this.m_uEstado;
                    break;
                case TMensaje.MSG_GLOBO_SUBIR:
                    // A climb can start from idle, and it can also interrupt a descent. When the
                    // balloon leaves the ground, it is taken out of the lists it joined on
                    // landing.
                    if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_INACTIVO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_BAJANDO || this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_SUBIENDO)
                    {
                        if (this.m_uEstado == TEstadoInternoGloboAerostatico.E_GA_INACTIVO)
                        {
                            Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, 32U, true);
                        }
                        this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_SUBIENDO;
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_ACTIVO;
                    }
                    else
                    {
                        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_FALLADO;
                    }
                    this.m_Info.EstadoPublico = this.m_uEstadoPublico;
                    this.m_Info.EstadoInterno = this.m_uEstado;
                    break;
                case TMensaje.MSG_GLOBO_PUEDE_ATERRIZAR:
                    if (msgTypeContainer != null)
                    {
                        // This is a query only. The answer is written into the container's m_bool
                        // for the ground point below the body in its current sector, and no state
                        // changes.
                        msgTypeContainer.m_bool = this.EsPosibleBajar(new TVector3(this.m_pBicho.m_DescPos.Posicion.x, this.m_pBicho.m_DescPos.Posicion.y, this.m_pBicho.GetSector().GetAltura(this.m_pBicho.m_DescPos.Posicion)), this.m_pBicho.GetSector());
                    }
                    break;
                case TMensaje.MSG_TRIGGER:
                    // This reads msgTypeContainer without a null test. The event name is hashed
                    // with Str2Fli, just as PostInit did when it registered the body.
                    if (msgTypeContainer.m_uint == Base.Str2Fli(this.m_EventoActivacion))
                    {
                        // This reverses PostInit's deferred setup: the body goes back into the
                        // lists and the body, its sprite and its shadow become visible again.
                        Globals.g_pMundo.MeteBichoEnListas(this.m_pBicho, 1U, true);
                        Globals.g_pMundo.MeteBichoEnListas(this.m_pBicho, 511U, true);
                        this.m_pBicho.SetPintable(true);
                        this.m_pAnimador.SetPintable(true);
                        this.m_pSombra.SetPintable(true);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Returns 0 only if the base, the impact manager and the passenger manager all attach. The
    /// body is typed as this vehicle, with its info object, as soon as the base attach succeeds.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        int result = 1;
        if (base.Attach(pBicho) == 0)
        {
            pBicho.SetTipoBicho(TipoBicho.TPB_GLOBOAEROSTATICO, this.m_Info);
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_1);
            if (this.m_pGestorImpactos.Attach(this.m_pBicho) == 0 && this.m_pGestorPasajerosEstandar.Attach(this.m_pBicho) == 0)
            {
                result = 0;
            }
        }
        return result;
    }

    public override void Detach()
    {
        // The body's type is cleared before the base detach, and the managers are released after
        // it.
        this.m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();
        this.m_pGestorImpactos.Detach();
        this.m_pGestorPasajerosEstandar.Detach();
    }

    /// <summary>
    /// Reports the last command's result: E_ACTIVO while the command runs, then E_CUMPLIDO or
    /// E_FALLADO.
    /// </summary>
    public TEstadoPublicoGloboAerostatico GetEstadoPublico()
    {
        return this.m_uEstadoPublico;
    }

    /// <summary>
    /// This checks the footprint of a standard-size cylinder, 115 by 265, placed at Pos. Every
    /// sector under it must be walkable, uncovered, not deep water, open to vehicles and not about
    /// to close. No other body may block the spot. A null sector, or a footprint that leaves known
    /// sectors (fueraDeSectores), gives false.
    /// </summary>
    public bool EsPosibleBajar(TVector3 Pos, TSector pSec)
    {
        // Starts as true and is cleared by the first failing test. With a null sector there is
        // nothing to test, so the answer is false.
        bool result = true;
        if (pSec != null)
        {
            CDynamicSet<TSector> cdynamicSet = new CDynamicSet<TSector>(8);
            cdynamicSet.Init(10);
            bool fueraDeSectores = false;
            CVolColisionCilindro volumen = new CVolColisionCilindro();
            volumen.Init(ALTURA_GloboAerostatico, RADIO_GloboAerostatico);
            // Fills the set with the sectors under the cylinder at Pos, and sets fueraDeSectores
            // when part of the footprint falls outside them.
            CVolColision.CalcSectoresBajoVolumen(volumen, Pos, pSec, this.m_pBicho.GetAngulo(), cdynamicSet, ref fueraDeSectores);
            if (!fueraDeSectores)
            {
                this.m_TSector_Set_Iter.Set(cdynamicSet, false);
                // The loop condition includes result, so the scan stops at the first sector that
                // fails.
                while (!this.m_TSector_Set_Iter.IsAtEnd && result)
                {
                    TSector tsector = (TSector)this.m_TSector_Set_Iter;
                    if (!tsector.EsTransitable() || tsector.EstaCubierto() || tsector.EsTerrenoAguaProfunda() || !tsector.EsTransitable() || tsector.EsIntransitableVehiculos() || tsector.EsProximamenteIntransitable())
                    {
                        result = false;
                    }
                    this.m_TSector_Set_Iter++;
                }
                // The iterator is a shared member reused by every call, so it is ended here and
                // left ready for the next call.
                this.m_TSector_Set_Iter.End();
            }
            else
            {
                result = false;
            }
            if (result)
            {
                TEstadoEstaticoDinamico estadoEstaticoDinamico = new TEstadoEstaticoDinamico();
                estadoEstaticoDinamico.Ang.CopyFrom(this.m_pBicho.GetAngulo());
                estadoEstaticoDinamico.Posicion = Pos;
                estadoEstaticoDinamico.pSector = pSec;
                // The motor is asked about a stationary state at Pos, with the body's current
                // angle and the given sector, rather than about the body's real position.
                result = !this.m_pBicho.GetMotor().OtrosBichosImpidenMoverme(estadoEstaticoDinamico);
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Puts every behaviour field back to its default: idle, result E_CUMPLIDO, no speed, no
    /// braking, not active. The managers and sprites are set to null. Destinations, the shadow
    /// position, the height offset and the manager type keep their values; Serialise and PostInit
    /// set those.
    /// </summary>
    private void BorraVars()
    {
        this.m_NombreAn2Globo = "";
        this.m_EventoActivacion = "";
        this.m_pAnimador = null;
        this.m_pSombra = null;
        this.m_uEstado = TEstadoInternoGloboAerostatico.E_GA_INACTIVO;
        this.m_uEstadoPublico = TEstadoPublicoGloboAerostatico.E_CUMPLIDO;
        this.m_fVelNormal = 0f;
        this.m_fVelRapida = 0f;
        this.m_fVelSuperRapida = 0f;
        this.m_fVelocidad = 0f;
        this.m_angVelGiro.SetZero();
        this.m_pGestorImpactos = null;
        this.m_vec3UltimaPos = TVector3.Zero;
        this.m_angUltimoAngulo.SetZero();
        this.m_pGestorPasajerosEstandar = null;
        this.m_bActivo = false;
        this.m_bEsperandoActivacionCache = false;
        this.m_uCacheTicksRetardoActivacion = 0U;
        this.m_bUltimoEstadoCache = false;
        this.m_bEstropeado = false;
        this.m_AngContador = TAngulo.c_ZeroAng;
        this.m_bFrenando = false;
        this.m_fFactorFrenadaActual = 1f;
        this.m_fFactorFrenadaObjetivo = 1f;
    }

    /// <summary>
    /// Only the references are dropped here. Any release work inside the managers or sprites is
    /// left to the objects themselves.
    /// </summary>
    private void LiberaVars()
    {
        this.m_pGestorImpactos = null;
        this.m_pGestorPasajerosEstandar = null;
        this.m_pAnimador = null;
        this.m_pSombra = null;
    }

    public override void PostInit()
    {
        TVector3 tvector = default(TVector3);
        // The sprite hovers 50 above the body position. Run adds the same offset every tick.
        this.m_fOffsetZ = 50f;
        GlobalMembers.AddVector(ref tvector, this.m_pBicho.m_DescPos.Posicion, new TVector3(0f, 0f, this.m_fOffsetZ));
        TVector3 posicion = this.m_pBicho.m_DescPos.Posicion;
        posicion.z = this.m_pBicho.GetSector().GetAltura(this.m_vPosSombra);
        this.m_pAnimador = new CAnm2D();
        // The name GloboAerostaticoColditz.an2 gets the larger sprite size, 148 by 300, which
        // matches the Colditz constants. Every other name gets 115 by 265.
        if (Base.strcmp(this.m_NombreAn2Globo, "GloboAerostaticoColditz.an2") == 0)
        {
            this.m_pAnimador.Init(this.m_pBicho.m_nEscenario, 148f, 300f, this.m_NombreAn2Globo);
        }
        else
        {
            this.m_pAnimador.Init(this.m_pBicho.m_nEscenario, 115f, 265f, this.m_NombreAn2Globo);
        }
        this.m_pAnimador.SetPosicion(tvector, -1);
        this.m_pAnimador.SetAngulo(TAngulo.c_ZeroAng);
        this.m_pSombra = new CAnm2D();
        // The shadow uses its own animation file, 80 wide. Its zoom of 0.07 lasts only until the
        // first Run works out a zoom from the height.
        this.m_pSombra.Init(this.m_pBicho.m_nEscenario, 80f, 0f, "SOMBRAS.AN2");
        this.m_pSombra.SetPosicion(posicion, -1);
        this.m_pSombra.SetAngulo(TAngulo.c_ZeroAng);
        this.m_pSombra.SetZoom(0.07f);
        this.m_pSombra.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_PREFERENTE);
        // Both sprites need the cursor modes in place before they are drawn. Serialise calls this
        // again after it has loaded the sprites.
        this.MoveAboveWater();
        CDescEscenario descEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(this.m_pBicho.m_nEscenario);
        // A scene whose shadow colour is all zeros uses the SOMBRA sequence, and any other colour
        // uses SOMBRAHL. The alternate colour is chosen the same way for alternate-shadow sectors.
        if (descEscenario.GetSombraColorR() == 0 && descEscenario.GetSombraColorG() == 0 && descEscenario.GetSombraColorB() == 0)
        {
            this.m_pszSecSombra = "SOMBRA";
        }
        else
        {
            this.m_pszSecSombra = "SOMBRAHL";
        }
        if (descEscenario.GetSombraColorRAlternativo() == 0 && descEscenario.GetSombraColorGAlternativo() == 0 && descEscenario.GetSombraColorBAlternativo() == 0)
        {
            this.m_pszSecSombraAlt = "SOMBRA";
        }
        else
        {
            this.m_pszSecSombraAlt = "SOMBRAHL";
        }
        this.m_pSombra.SetSecuencia(this.m_pBicho.GetSector().EsSectorDeSombraAlternativa(descEscenario) ? this.m_pszSecSombraAlt : this.m_pszSecSombra, 0f);
        // Without an activation event the body goes into lists 1 at once and is active from the
        // start.
        if (this.m_EventoActivacion.Length == 0)
        {
            Globals.g_pMundo.MeteBichoEnListas(this.m_pBicho, 1U, true);
            return;
        }
        // With an event, the body is registered under the hashed event name, taken out of lists
        // 511, has its flags cleared and is hidden. A matching MSG_TRIGGER undoes this.
        Globals.g_pMundo.GetIntendencia().Registra(Base.Str2Fli(this.m_EventoActivacion), this.m_pBicho);
        Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, 511U, true);
        this.m_pBicho.GetFlags().ClearAll();
        this.m_pBicho.SetPintable(false);
        this.m_pAnimador.SetPintable(false);
        this.m_pSombra.SetPintable(false);
    }

    /// <summary>
    /// Sets the shadow's cursor mode to Standard2D_ReceiveShadows and the body sprite's to
    /// KY_TrainBodge. Each sprite is skipped if it is null.
    /// </summary>
    private void MoveAboveWater()
    {
        if (this.m_pSombra != null)
        {
            this.m_pSombra.GetSpriteInstance().ChangeCursorMode(SpriteInstance.CursorMode.Standard2D_ReceiveShadows);
        }
        if (this.m_pAnimador != null)
        {
            SpriteInstance spriteInstance = this.m_pAnimador.GetSpriteInstance();
            if (spriteInstance != null)
            {
                spriteInstance.ChangeCursorMode(SpriteInstance.CursorMode.KY_TrainBodge);
            }
        }
    }

    /// <summary>
    /// The shadow sequence names are not saved, so after a load they are chosen again from the
    /// scene colours and the current sector, as in PostInit.
    /// </summary>
    public override void PostCarga()
    {
        CDescEscenario descEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(this.m_pBicho.m_nEscenario);
        if (descEscenario.GetSombraColorR() == 0 && descEscenario.GetSombraColorG() == 0 && descEscenario.GetSombraColorB() == 0)
        {
            this.m_pszSecSombra = "SOMBRA";
        }
        else
        {
            this.m_pszSecSombra = "SOMBRAHL";
        }
        if (descEscenario.GetSombraColorRAlternativo() == 0 && descEscenario.GetSombraColorGAlternativo() == 0 && descEscenario.GetSombraColorBAlternativo() == 0)
        {
            this.m_pszSecSombraAlt = "SOMBRA";
        }
        else
        {
            this.m_pszSecSombraAlt = "SOMBRAHL";
        }
        this.m_pSombra.SetSecuencia(this.m_pBicho.GetSector().EsSectorDeSombraAlternativa(descEscenario) ? this.m_pszSecSombraAlt : this.m_pszSecSombra, 0f);
    }

    private void OnHasSidoTeletransportado()
    {
    }

    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        // Hits are ignored while the game is invulnerable, the body is on side 0, and it either
        // has no cabin or its cabin counts at least one ally.
        if (Globals.g_pJuego.IsInvulnerable() && this.m_pBicho.GetTipoBando() == 0 && (this.m_pBicho.GetHabitaculo() == null || this.m_pBicho.GetHabitaculo().CalcNumAliados() != 0U))
        {
            return;
        }
        // The impact manager built in Init, ENERGIA or EXACTO, decides what the hit does. This
        // code only checks whether the hit caused an explosion.
        this.m_pGestorImpactos.RecibeImpacto(pImpacto);
        // An explosion happens only once: m_bActivo is cleared first so later hits cannot repeat
        // it. A balloon without a cabin skips the cabin notification.
        if (this.m_bActivo && this.m_pGestorImpactos.HayExplosion())
        {
            this.m_bActivo = false;
            CHabitaculo habitaculo = this.m_pBicho.GetHabitaculo();
            if (habitaculo != null)
            {
                habitaculo.InformaExplosion();
            }
            // After an explosion the death is reported to the survey and the motor, the body is
            // taken out of lists 5, and its side is changed to 2.
            this.m_pBicho.GetEncuesta().MeHeMuerto();
            this.m_pBicho.GetMotor().Muerete();
            uint uVal = 5U;
            Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, uVal, true);
            this.m_pBicho.SetTipoBando(2U);
        }
    }

    private void OnColisionDinamica(CBicho pColision)
    {
    }

    /// <summary>
    /// Returns the passenger manager's Init result, 0 on success. If the GESTOR_PASAJEROS key is
    /// missing, FindKey's result is passed to Init as it is.
    /// </summary>
    private int InitGestorPasajeros(CMsb pMsb)
    {
        int result = 1;
        CMsb cmsb = pMsb.FindKey("GESTOR_PASAJEROS");
        this.m_pGestorPasajerosEstandar = new CGestorPasajerosEstandar();
        if (this.m_pGestorPasajerosEstandar != null)
        {
            result = this.m_pGestorPasajerosEstandar.Init(cmsb);
        }
        return result;
    }

    private void ReadVarsGestorAnims()
    {
    }

    private void ActualizaInfoCache()
    {
        // The body counts as still only if its position and angle match last tick's exactly and
        // the passenger manager also reports still. Even the hover bob therefore counts as
        // movement.
        bool bQuieto = false;
        if (this.m_vec3UltimaPos.x == this.m_pBicho.m_DescPos.Posicion.x && this.m_vec3UltimaPos.y == this.m_pBicho.m_DescPos.Posicion.y && this.m_vec3UltimaPos.z == this.m_pBicho.m_DescPos.Posicion.z && this.m_angUltimoAngulo.EsIgual(this.m_pBicho.GetAngulo()))
        {
            bQuieto = true;
        }
        // The snapshot is taken on every call, so the comparison is always against the previous
        // tick.
        this.m_vec3UltimaPos = this.m_pBicho.m_DescPos.Posicion;
        this.m_angUltimoAngulo.Set(this.m_pBicho.GetAngulo());
        bQuieto = (bQuieto && this.m_pGestorPasajerosEstandar.Quieto());
        this.PonQuieto(bQuieto);
    }

    /// <summary>
    /// Delays reporting stillness, but reports movement at once. Trace: on the first still tick
    /// after motion, waiting starts with the counter at 6 and false is sent. On the next six still
    /// ticks the counter goes 6→0 and false is still sent. On the eighth consecutive still tick
    /// true is reported. Any moving tick in between cancels the wait.
    /// </summary>
    private void PonQuieto(bool bQuieto)
    {
        bool quieto = bQuieto;
        if (this.m_bEsperandoActivacionCache)
        {
            if (!quieto)
            {
                this.m_bEsperandoActivacionCache = false;
            }
            else if (this.m_uCacheTicksRetardoActivacion-- > 0U)
            {
                quieto = false;
            }
            else
            {
                this.m_bEsperandoActivacionCache = false;
            }
        }
        else if (quieto && !this.m_bUltimoEstadoCache)
        {
            this.m_bEsperandoActivacionCache = true;
            this.m_uCacheTicksRetardoActivacion = 6U;
            quieto = false;
        }
        this.m_pBicho.Anim_Quieto(quieto);
        this.m_bUltimoEstadoCache = quieto;
    }

    /// <summary>
    /// Must run after m_TipoGestor has been read. When loading, it creates a fresh manager of the
    /// saved type and re-types the body, because the manager object itself is not saved as an
    /// instance. The manager's own data then follows in the stream.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            switch (this.m_TipoGestor)
            {
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                    this.m_pGestorImpactos = new CGestorImpactosEnergia();
                    break;
                case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                    this.m_pGestorImpactos = new CGestorImpactosExacto();
                    break;
            }
            this.m_pBicho.SetTipoBicho(TipoBicho.TPB_GLOBOAEROSTATICO, this.m_Info);
        }
        if (this.m_pGestorImpactos != null)
        {
            this.m_pGestorImpactos.Serialise(_pRW);
        }
        return 0;
    }

    /// <summary>
    /// Saving and loading share this one sequence, so the field order is the file format. Any
    /// change must be made in the same place for both directions. When loading, BorraVars runs
    /// first so fields that are not in the stream start from their defaults.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            // The enums are stored as single bytes, so their values must fit in 0–255.
            this.m_uEstado = (TEstadoInternoGloboAerostatico)_pRW.savType((byte)this.m_uEstado);
            this.m_Destino = _pRW.savType(this.m_Destino);
            this.m_DestinoAnterior = _pRW.savType(this.m_DestinoAnterior);
            this.m_uEstadoPublico = (TEstadoPublicoGloboAerostatico)_pRW.savType((byte)this.m_uEstadoPublico);
            this.m_fVelocidad = _pRW.savType(this.m_fVelocidad);
            this.m_vPosSombra = _pRW.savType(this.m_vPosSombra);
            this.m_fOffsetZ = _pRW.savType(this.m_fOffsetZ);
            _pRW.savSerialiseInstance<CAnm2D>(ref this.m_pAnimador);
            _pRW.savSerialiseInstance<CAnm2D>(ref this.m_pSombra);
            this.m_fVelNormal = _pRW.savType(this.m_fVelNormal);
            this.m_fVelRapida = _pRW.savType(this.m_fVelRapida);
            this.m_fVelSuperRapida = _pRW.savType(this.m_fVelSuperRapida);
            this.m_angVelGiro = _pRW.savType(this.m_angVelGiro);
            this.m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)this.m_TipoGestor);
            this.m_vec3UltimaPos = _pRW.savType(this.m_vec3UltimaPos);
            this.m_angUltimoAngulo = _pRW.savType(this.m_angUltimoAngulo);
            this.m_NombreAn2Globo = _pRW.savStandardSerialise(this.m_NombreAn2Globo);
            this.m_EventoActivacion = _pRW.savStandardSerialise(this.m_EventoActivacion);
            _pRW.savSerialiseInstance<CGestorPasajerosEstandar>(ref this.m_pGestorPasajerosEstandar);
            this.m_bActivo = _pRW.savType(this.m_bActivo);
            this.m_Info.Serialise(_pRW);
            this.m_bEsperandoActivacionCache = _pRW.savType(this.m_bEsperandoActivacionCache);
            this.m_uCacheTicksRetardoActivacion = _pRW.savType(this.m_uCacheTicksRetardoActivacion);
            this.m_bUltimoEstadoCache = _pRW.savType(this.m_bUltimoEstadoCache);
            this.m_AngContador = _pRW.savType(this.m_AngContador);
            this.m_bFrenando = _pRW.savType(this.m_bFrenando);
            this.m_fFactorFrenadaActual = _pRW.savType(this.m_fFactorFrenadaActual);
            this.m_fFactorFrenadaObjetivo = _pRW.savType(this.m_fFactorFrenadaObjetivo);
            this.m_bEstropeado = _pRW.savType(this.m_bEstropeado);
            // This runs after the sprite instances have been restored, because their cursor modes
            // are not part of the saved data.
            this.MoveAboveWater();
            this.MiSav(_pRW);
        }
        return 0;
    }

    /// <summary>
    /// Looser rule used while travelling or hovering: the only requirement is that the sector
    /// exists and is not closed to vehicles.
    /// </summary>
    private static bool CondicionesValidezSectoresGloboMoviendose(TSector pSector)
    {
        return pSector != null && !pSector.EsIntransitableVehiculos();
    }

    /// <summary>
    /// Strict rule used for climbing, descending and idle: the sector must also be walkable and not
    /// about to close.
    /// </summary>
    private static bool CondicionesValidezSectoresGlobo(TSector pSector)
    {
        return pSector != null && pSector.EsTransitable() && !pSector.EsIntransitableVehiculos() && !pSector.EsProximamenteIntransitable();
    }

    /// <summary>
    /// Same value as the literal 6 that PonQuieto uses for its delay.
    /// </summary>
    public const uint CACHE_TICKS_RETARDO_ACTIVACION = 6U;

    public const string AN2_SOMBRA = "SOMBRAS.AN2";

    /// <summary>
    /// These sizes are used for the collision cylinder in EsPosibleBajar and Run, and for the
    /// sprite size of ordinary balloons.
    /// </summary>
    public const float RADIO_GloboAerostatico = 115f;

    public const float ALTURA_GloboAerostatico = 265f;

    public const float RADIO_GloboAerostaticoColditz = 148f;

    public const float ALTURA_GloboAerostaticoColditz = 300f;

    /// <summary>
    /// Width of the shadow sprite created in PostInit.
    /// </summary>
    public const float RADIO_SOMBRA_GloboAerostatico = 80f;

    /// <summary>
    /// Internal state machine advanced by Run: idle on the ground, climbing, hovering at 500,
    /// travelling, or descending.
    /// </summary>
    private TEstadoInternoGloboAerostatico m_uEstado;

    /// <summary>
    /// Travel target or landing point. Its z is the ground height for a landing and is ignored
    /// during travel.
    /// </summary>
    private TVector3 m_Destino;

    /// <summary>
    /// Offset from the body to the old destination, saved when a redirect starts braking. Run moves
    /// along it until the slowdown ends.
    /// </summary>
    private TVector3 m_DestinoAnterior;

    private TInfoGloboAerostatico m_Info;

    private TEstadoPublicoGloboAerostatico m_uEstadoPublico;

    private TVector3 m_vPosSombra;

    private float m_fOffsetZ;

    /// <summary>
    /// Current speed per tick, from 0.25 up to 10 while moving and 0 once a target is reached or a
    /// move is rejected.
    /// </summary>
    private float m_fVelocidad;

    private CAnm2D m_pAnimador;

    private CAnm2D m_pSombra;

    private float m_fVelNormal;

    private float m_fVelRapida;

    private float m_fVelSuperRapida;

    private TAngulo m_angVelGiro;

    private CGestorImpactosBase.TTipoGestor m_TipoGestor;

    /// <summary>
    /// Built by Init or MiSav from m_TipoGestor, and attached to the body in Attach.
    /// </summary>
    private CGestorImpactosBase m_pGestorImpactos;

    private TVector3 m_vec3UltimaPos;

    private TAngulo m_angUltimoAngulo;

    private string m_NombreAn2Globo;

    private string m_EventoActivacion;

    private CGestorPasajerosEstandar m_pGestorPasajerosEstandar;

    /// <summary>
    /// Gate for Run's movement and for every message. It is set by a successful Init and cleared by
    /// an explosion.
    /// </summary>
    private bool m_bActivo;

    /// <summary>
    /// These three fields hold PonQuieto's delay: whether a wait is running, the ticks left, and
    /// the last value sent to Anim_Quieto.
    /// </summary>
    private bool m_bEsperandoActivacionCache;

    private uint m_uCacheTicksRetardoActivacion;

    private bool m_bUltimoEstadoCache;

    /// <summary>
    /// Replaced by SOMBRA or SOMBRAHL in PostInit and PostCarga before any use.
    /// </summary>
    private string m_pszSecSombra = new string(new char[32]);

    private string m_pszSecSombraAlt = new string(new char[32]);

    /// <summary>
    /// Phase of the hover bob, reset to zero in every state except hovering.
    /// </summary>
    private TAngulo m_AngContador;

    private bool m_bEstropeado;

    private CDynamicSetIterator<TSector> m_TSector_Set_Iter;

    /// <summary>
    /// Braking runs while m_bFrenando is set. The current factor multiplies speed each tick and
    /// moves toward the target; a target of 1 means recovery or no slowdown.
    /// </summary>
    private bool m_bFrenando;

    private float m_fFactorFrenadaActual;

    private float m_fFactorFrenadaObjetivo;
}
