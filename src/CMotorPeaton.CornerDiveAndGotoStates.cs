using Unity.Mathematics;
using UnityEngine;
using static CImpacto;
using static CMotor;
using static CMotorPeaton;
using static DefsMotores;
using static GlobalMembers;
using static SoltadorObjetos;



public partial class CMotorPeaton : CMotor
{

  private void SubRunSTIN_CAYENDO_MUERTO_POR_VENTANA_SUELO()
  {
    CalculaDesplazamientoCayendo();
    m_EstadoEstaticoDinamico.pSector = m_pBicho!.GetSector();

    m_pBichoImpideMoverme = null;
    m_pSectorDondeCaigo = null;
    if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
    {
      float zSueloNuevo = m_EstadoEstaticoDinamico.pSector!.GetAltura(m_EstadoEstaticoDinamico.Posicion);
      // Landing is only when the floor under the new position reaches or rises above our z; until
      // then the fall continues and only the move is confirmed.
      if (zSueloNuevo >= m_EstadoEstaticoDinamico.Posicion.z)
      {
        //Ha llegado al suelo nuevo
        uint uDupeTipo;
        // Side zero uses the first sound variant and every other side uses the second.
        if (m_pBicho!.GetTipoBando() == 0)
        {
          uDupeTipo = 1u;
        }
        else
        {
          uDupeTipo = 2u;
        }

        // Shore ground plays one landing sound and also makes a splash at the walker's current
        // position; any other ground plays the other sound.
        if (m_EstadoEstaticoDinamico.pSector!.EsTerrenoOrilla())
        {
          PrimSonidos.Play_SonidoFisicoPos(1313096756u,
            m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector!.GetIndiceEscenario(),
            uDupeTipo, null, 0.75f);

          CreaChofAgua(m_pBicho!.m_DescPos.Posicion, m_pBicho!.GetSector());
        }
        else
        {
          PrimSonidos.Play_SonidoFisicoPos(1396785481u,
            m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector!.GetIndiceEscenario(),
            uDupeTipo, null, 0.75f);
        }

        // Clamp z to the floor so the walker never ends up below the ground it landed on.
        m_EstadoEstaticoDinamico.Posicion.z = zSueloNuevo;

        // Open water that is not shore gets a puddle effect; the particle splash is made only when
        // that effect starts without error.
        if (!m_EstadoEstaticoDinamico.pSector.EsTerrenoOrilla() && m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
        {
          CEfectoVPSimple efVP = new CEfectoVPSimple();
          if (efVP.Init(m_pBicho!,
              m_EstadoEstaticoDinamico.Posicion,
              m_EstadoEstaticoDinamico.pSector,
              Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary()!,
              RADIO_CHARCO_PEATON_DEFECTO,
              Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary()!.GetBitmapIndex("JumpSplash01"),
              20u, 5u,
              1.0f) == 0)
          {
            CPSystemChapoteo pChap = new CPSystemChapoteo();
            if (pChap.Init(GameToUnity.ParticleSystem.SplashMedium,
              GameToUnity.UpdateToBodgedPos(m_EstadoEstaticoDinamico.Posicion),
              TVector3.Zero, ChapoteoType.CHAPOTEO_SUAVE,
              m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario()) != 1)
            {
              // A splash system whose Init does not return 1 is turned off, not left running.
              pChap.ActivarSistema(false);
            }

            efVP.Start();
            Globals.g_pMundo.MeteEfectoEnMundo(efVP);
          }
        }

        m_pSectorDondeCaigo = null;


        //Cumple la orden si hay...
        DaOrdenPorCumplida();
        //Pasa a estado simple tras cumplir la orden, para que no vuelva a su orden tras un choque
        SetEstadoSTIN_SIN_HACER_NADA();
      }
      ConfirmaEstaticoDinamicoLineal();
    }
    else
    {
      m_pSectorDondeCaigo = null;

      //Si ha habido contacto con otro bicho, intentamos soltarnos de él; si no se puede, recibimos un impacto.
      if (m_pBichoImpideMoverme != null)
      {
        TVector3 VPosAparecePropino = new TVector3();
        TSector? pSectorAparecePropino = null;

        TiposSuelta TipoSuelta;
        if (m_pBicho.GetSector()!.EsTerrenoAcuatico())
        {
          // A walker standing on water is released preferring a water spot; anywhere else it must
          // land on walkable ground.
          TipoSuelta = TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO;
        }
        else
        {
          TipoSuelta = TiposSuelta.SUELTA_EN_CAMINABLE;
        }

        TAngulo AngSoltar = new TAngulo();
        // The release angle points from the blocking walker toward this one, so the search pushes
        // us away from whoever we landed on.
        AngSoltar.SetFromVector(m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y);

        if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBichoImpideMoverme, m_pBicho, ref VPosAparecePropino, ref pSectorAparecePropino, TipoSuelta, (CVolColision?)null, false, AngSoltar))
        {
          ConfirmaEstadoEstaticoLineal(VPosAparecePropino, pSectorAparecePropino!);

          // The first confirm moves us into the release sector; the second snaps z to that
          // sector's floor, since the release point's height is not taken as ground level.
          VPosAparecePropino.z = pSectorAparecePropino!.GetAltura(VPosAparecePropino);
          ConfirmaEstadoEstaticoLineal(VPosAparecePropino, pSectorAparecePropino!);

          //Cumple la orden si hay...
          SetEstadoSTIN_SIN_HACER_NADA();
          DaOrdenPorCumplida();
        }
        else
        {
          //No ha habido suerte, matamos al bicho.
          CImpacto pImp = new CImpacto();
          pImp.Set(TTipoImpacto.IMPACTO_SALVAJE);
          TMsgImpacto Msg = new TMsgImpacto();
          Msg.pBicho = m_pBicho;
          Msg.pImpacto = pImp;
          Msg.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());

          m_pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, Msg);
        }
      }
      else
      {
        //Nos paramos...
        SetEstadoSTIN_SIN_HACER_NADA();
        //Cumple la orden si hay...
        DaOrdenPorCumplida();
      }
    }
  }

  private void SetEstadoSTIN_CAYENDO_MUERTO_POR_VENTANA_SUELO()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_CAYENDO_MUERTO_POR_VENTANA_SUELO);
  }

  void SubRunSTIN_ESPALDANDO_ESQUINA()
  {
    CalculaGiro();
    // The turn counts as done within one degree; after that the walker is set in its hiding pose.
    if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1)))
    {
      //Nos paramos...
      DesactivaModoGiro();
      SetEstadoSTIN_APOSTADO_ESQUINA();
      DaOrdenPorCumplida();
    }
    ConfirmaEstaticoDinamicoAngular();
  }
  void SetEstadoSTIN_ESPALDANDO_ESQUINA()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_ESPALDANDO_ESQUINA);
    SetAnimModoGiro(m_AngDeseado);
  }

  void SetEstadoSTIN_APOSTADO_ESQUINA()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_APOSTADO_ESQUINA);
    PonSecuenciaLibre(m_uSecEscondidoEsquina, 0);

    m_pBicho!.SetEstadoFisico(CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA);
  }

  void SetEstadoSTIN_ASOMADO_ESQUINA()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_ASOMADO_ESQUINA);
    PonSecuenciaLibre(m_uSecAsomadoEsquina, 0);
  }

  private void SubRunSTIN_APOSTANDOSE_ESQUINA()
  {
    // The timer counts frames of the move into cover; at zero the walker is placed exactly on the
    // stored corner point instead of wherever the precalculated steps left it.
    m_uTimerAnim--;
    if (m_uTimerAnim == 0)
    {
      SetEstadoSTIN_APOSTADO_ESQUINA();
      ConfirmaEstadoEstaticoLineal(m_PosFijaEsquina, m_pSectorFijoEsquina!);
      DaOrdenPorCumplida();
    }
    else
    {
      CalculaDesplazamientoPrecalculado();
      m_EstadoEstaticoDinamico.VelAng.Set(m_PasoAngularPrecalculado);
      // The heading is rebuilt each frame as the walker's current angle plus the precalculated
      // angular step.
      m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho!.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);
      // A blocked frame is skipped without failing the order; the timer still runs down and the
      // final snap puts the walker in place.
      if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
      {
        ConfirmaEstaticoDinamicoLineal();
        ConfirmaEstaticoDinamicoAngular();
      }
    }
  }

  private void SetEstadoSTIN_APOSTANDOSE_ESQUINA()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_APOSTANDOSE_ESQUINA);
    PonSecuenciaLibre(m_uSecEsconderseEsquina, -1);
  }

  private void SubRunSTIN_ASOMANDOSE_ESQUINA()
  {
    // Same timer scheme as going into cover, but there is no final snap; the walker stays where
    // the last legal step left it.
    m_uTimerAnim--;
    if (m_uTimerAnim == 0)
    {
      SetEstadoSTIN_ASOMADO_ESQUINA();
      DaOrdenPorCumplida();
    }
    else
    {
      CalculaDesplazamientoPrecalculado();
      m_EstadoEstaticoDinamico.VelAng.Set(m_PasoAngularPrecalculado);
      m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho!.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);
      if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
      {
        ConfirmaEstaticoDinamicoLineal();
        ConfirmaEstaticoDinamicoAngular();
      }
    }
  }

  private void SetEstadoSTIN_ASOMANDOSE_ESQUINA()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_ASOMANDOSE_ESQUINA);
    PonSecuenciaLibre(m_uSecSalirEsquina, -1);
  }

  private void SubRunSTIN_ANDANDO_DE_LADO()
  {
    CalculaDesplazamientoDeLado();

    if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
    {
      float Dist_bicho_destino = GlobalMembers.Dist2Vector(m_pBicho!.m_DescPos.Posicion, m_Destino);
      // The sidestep ends once this step would take us farther from the target than we already
      // are, which means we have passed it; the step is still confirmed.
      if (GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_Destino) > Dist_bicho_destino)
      {
        SetEstadoSTIN_PUNTOALCANZADO();
        DaOrdenPorCumplida();
      }
      ConfirmaEstaticoDinamicoLineal();
    }
    else
    {
      SetEstadoSTIN_FALLADO();
    }
  }

  void SetEstadoSTIN_ANDANDO_DE_LADO()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_ANDANDO_DE_LADO);

    if (m_bDeLadoDerecho)
    {
      m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO_DER);
    }
    else
    {
      m_UsaAnim.SetModoAvance(TModoAvance.MA_ANDANDO_IZQ);
    }
  }

  private void SubRunSTIN_SUMERGIENDOSE_PARA_EMERGER()
  {
    // Sinking starts while diving, so the stored surface point is stale. Failing first lets the
    // sink state take over cleanly.
    if (EstaHundiendose())
    {
      //Hemos cogido humedad en el tránsito. Nos hundimos. "m_v3PosFinalEmerger" es antigua, repetir la búsqueda en 3D.
      //Para que pase a hundimiento lo declaramos como fallado.
      SetEstadoSTIN_FALLADO();
      SetEstadoSTIN_HUNDIENDO();
      m_bAnteriorRunAceleradoTeclas = false;
      return;
    }
    CalculaDesplazamientoSumergiendoseParaEmerger();
    int iEsc;
    CVolColision vActual = m_pBicho!.GetVolColision();
    // When sliding along walls gives no legal position, all planar speed and turning is cleared so
    // the walker holds still while z still updates.
    if (!PuedeArrascarParedVolumenPuntual3D(m_EstadoEstaticoDinamico, vActual))
    {
      //No hay movimiento... vuelvo a poner el destino en las narices...
      m_EstadoEstaticoDinamico.Posicion = m_pBicho!.m_DescPos.Posicion;
      m_EstadoEstaticoDinamico.pSector = m_pBicho!.GetSector();
      m_AngDeseado.CopyFrom(m_pBicho!.GetAngulo());
      SetVector(ref m_VecVelocidad, 0, 0);
      SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0);
      m_VelAngActual = TAngulo.c_ZeroAng;
    }

    CalculaDesplazamientoEnZ_SumergiendoseParaLuegoEmerger();

    //Cap estado anterior, condición para actualizar luego la anim.
    if (m_bAnteriorRunAceleradoTeclas)
    {
      PonSecuenciaLibre(318u, 0);
    }

    //No me gusta mucho poner esto aquí... pero es que el GOTO3D no tiene como "Source" al idle_stand... hayq que ponerlo aquí.
    SetAnimModo3DFreeParado();

    // With no vertical key held, vertical speed decays each frame through the inertia factor.
    if (!m_bZMovidaTeclas)
    {
      m_fVelZ *= FACTOR_INERCIA_GOTOBUSC;
    }

    ConfirmaEstaticoDinamicoAngular();
    ConfirmaEstaticoDinamicoLineal();

    UpdatePosSombra();

    m_bAnteriorRunAceleradoTeclas = false;


    //Si nos hemos parado, nos ponemos a nadar en tierra
    if (math.abs(m_fVelZ) < ACELERACION_MAX_DEFECTO)
    {
      m_v3PosFinalEmerger = m_pBicho!.m_DescPos.Posicion;

      m_pSectorFinalEmerger = ModoNadarValido(ref m_v3PosFinalEmerger, m_iEscenarioAntesDeSumergirse);
      iEsc = m_pBicho!.GetSector()!.GetIndiceEscenario();

      if (m_pSectorFinalEmerger != null)
      {
        m_v3PosFinalEmerger.z = m_pSectorFinalEmerger.GetAltura(m_v3PosFinalEmerger);
        m_Destino = m_pBicho!.m_DescPos.Posicion;
        // The target keeps our x and y, and z goes to the water surface over the swim sector, so
        // surfacing is a straight rise.
        m_Destino.z = Globals.g_pMundo.GetDescEscenario(iEsc)!.GetZSuperficie(m_pSectorFinalEmerger, m_v3PosFinalEmerger);

        if (RegistroEstados[m_uEstado]!.SecuenciaLibre())
        {
          QuitaSecuenciaLibre();
        }

        SetVel(m_pBicho!.GetVelocidadBucear());
        // Three degrees per frame turns slowly enough to look like diving.
        SetVelGiro(TAngulo.MakeAnguloGrados(3)); //Un giro normal es de 10, eliminamos 7 para que sea bucear lento
        // If the surface is more than 4 units away we rise to it in the emerging state; closer
        // than that we switch straight to swimming.
        if (GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_Destino) > 4.0f)
        {
          m_bInercias = false;
          m_fInterpol3DZIni = m_pBicho!.m_DescPos.Posicion.z;
          m_fInterpol3DDistMax = 0.0f;
          m_AngDeseado.Set(m_pBicho!.GetAngulo());
          SetEstadoSTIN_EMERGIENDO();
          SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
        }
        else
        {
          //Para en seco y sin inercias... y directamente ponteanadar porque no hace un recorrido, está palante de la ribera.
          PonteANadar(m_v3PosFinalEmerger, m_pSectorFinalEmerger);
          m_UsaAnim.Confirma();
          DaOrdenPorCumplida();
        }
      }
      else
      {
        SetEstadoSTIN_FALLADO();
      }
    }
  }

  private void SetEstadoSTIN_SUMERGIENDOSE_PARA_EMERGER()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_SUMERGIENDOSE_PARA_EMERGER);
  }

  private void SubRunSTIN_KEYCONTROLLED_3DFREE()
  {
    //Si empieza a hundirse, pasamos directamente a hundimiento
    if (EstaHundiendose())
    {
      SetEstadoSTIN_FALLADO();
      SetEstadoSTIN_HUNDIENDO();
      m_bAnteriorRunAceleradoTeclas = false;
      return;
    }

    CalculaDesplazamientoKeyControlled();

    CVolColision vActual = m_pBicho!.GetVolColision();
    if (!PuedeArrascarParedVolumenPuntual3D(m_EstadoEstaticoDinamico, vActual))
    {
      //No hay movimiento... vuelvo a poner el destino en las narices...
      m_EstadoEstaticoDinamico.Posicion = m_pBicho!.m_DescPos.Posicion;
      m_EstadoEstaticoDinamico.pSector = m_pBicho!.GetSector();
      m_AngDeseado.CopyFrom(m_pBicho!.GetAngulo());
      SetVector(ref m_VecVelocidad, 0, 0);//Esto es para que se pare el tema si empieza a hundirse
      SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0);//Esto es para que se pare el tema si empieza a hundirse
      m_VelAngActual = TAngulo.c_ZeroAng;//Esto es para que se pare el tema si empieza a hundirse
    }

    CalculaDesplazamientoEnZ_3DFREE();

    // The stop sequence is queued only on the frame where accelerating stops, since the
    // previous-frame flag was true.
    if (!m_bRunAceleradoTeclas)
    {
      if (m_bAnteriorRunAceleradoTeclas)
      {
        //Si el estado anterior es volviendo al parado, ponemos la secuencia con la que vuelves a parado, la espero.
        PonSecuenciaLibre(318u, 0);
      }

      SetAnimModo3DFreeParado();
    }
    else
    {
      //Dejo que siga el movimiento.
      QuitaSecuenciaLibre();
      SetAnimModo3DFree();
    }

    if (!m_bZMovidaTeclas)
    {
      m_fVelZ *= FACTOR_INERCIA_GOTOBUSC;
    }

    ConfirmaEstaticoDinamicoAngular();
    ConfirmaEstaticoDinamicoLineal();

    UpdatePosSombra();

    // Keep this frame's accelerate flag so the next frame can see it stop.
    m_bAnteriorRunAceleradoTeclas = m_bRunAceleradoTeclas;
  }

  private void SetEstadoSTIN_KEYCONTROLLED_3DFREE()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_KEYCONTROLLED_3DFREE);
    SetAnimModo3DFree();
  }

  private void SubRunSTIN_GOTO3D()
  {
    //Si empieza a hundirse, pasamos directamente a hundimiento
    if (EstaHundiendose())
    {
      SetEstadoSTIN_FALLADO();
      SetEstadoSTIN_HUNDIENDO();
    }
    else
    {
      m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho!.m_DescPos.Posicion.y, m_Destino.x - m_pBicho!.m_DescPos.Posicion.x);
      SetVelGiro(TAngulo.MakeAnguloGrados(10f));
      CalculaGiro();
      CalculaDesplazamiento3D();

      if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
      {
        float DistBichoDestino = GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_Destino);
        // The target counts as reached when within 4 units, when passed, or when it is closer than
        // one frame's speed, so fast movement does not overshoot and swing back.
        if ((DistBichoDestino < 4f) || DefsMotores.DestinoRebasado3D(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho!.m_DescPos.Posicion) || (DistBichoDestino < GlobalMembers.Mod2Vector(m_EstadoEstaticoDinamico.VecVel)))
        {
          ConfirmaEstaticoDinamicoAngular();
          ConfirmaEstaticoDinamicoLineal();
          SetEstadoSTIN_KEYCONTROLLED_3DFREE();
          // Setting the previous-accelerate flag makes the next free-swim frame queue the stop
          // sequence.
          m_bAnteriorRunAceleradoTeclas = true;

          DaOrdenPorCumplida();
          m_fVelZ = 0;
        }
        else
        {
          //Calculamos la inclinación y aplicamos interpoladicos para suavizarlo respetando los valores.
          TAngulo pitchInclinacionRegulaHumano = CalculaInclinacionPorVelZ(m_fVelZ);

          float radsInclinacionHumano = pitchInclinacionRegulaHumano.GetRadianes();
          // The pitch is blended toward the one from vertical speed; with factor f the new pitch
          // is target times (1 - f) plus old pitch times f. For f = 0.8, old 0 and target 0.5 rad
          // this gives 0.1 rad.
          m_fPitchInclinacionHumano = radsInclinacionHumano * (1f - FACTOR_INERCIA_PITCH) + (m_fPitchInclinacionHumano * FACTOR_INERCIA_PITCH);

          m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);
          ConfirmaEstaticoDinamicoAngular();
          ConfirmaEstaticoDinamicoLineal();
        }
        UpdatePosSombra();
      }
      else
      {
        SetEstadoSTIN_FALLADO();
      }
    }

    Run_TorsionAnimal();
  }

  private void SetEstadoSTIN_GOTO3D()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_GOTO3D);

    SetAnimModo3DFree();
    GestionaCambioDeModoDeAvance_AnimalTorsionable();
  }

  private void SubRunSTIN_GOTOBUSCADOR3D()
  {
    //Si empieza a hundirse, pasamos directamente a hundimiento
    if (EstaHundiendose())
    {
      SetEstadoSTIN_FALLADO();
      SetEstadoSTIN_HUNDIENDO();
    }
    else
    {
      m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho!.m_DescPos.Posicion.y, m_Destino.x - m_pBicho!.m_DescPos.Posicion.x);
      SetVelGiro(TAngulo.MakeAnguloGrados(10f));
      CalculaGiro();
      CalculaDesplazamiento3D();

      if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
      {
        // A move into another sector counts only if it is the far side of the wall we are
        // crossing. Anything else keeps the angle only, drops inertia and keeps the old position.
        if (m_EstadoEstaticoDinamico.pSector != m_pBicho.GetSector())
        {
          //Comprobamos que el sector sea el otro sector de la pared y nos ponemos en PUNTOALCANZADO.
          if (m_EstadoEstaticoDinamico.pSector == m_pParedARebasar!.GetOtroSector())
          {
            //Aterrice en el sector...
            SetEstadoSTIN_PUNTOALCANZADO();
            DaOrdenPorCumplida();

            m_fVelZ = 0;
            ConfirmaEstaticoDinamicoAngular();
            ConfirmaEstaticoDinamicoLineal();
            UpdatePosSombra();
          }
          else
          {
            ConfirmaEstaticoDinamicoAngular();
            m_bInercias = false;
          }
        }
        else
        {
          ConfirmaEstaticoDinamicoAngular();
          ConfirmaEstaticoDinamicoLineal();
          //Calculamos la inclinación y aplicamos interpoladicos para suavizarlo respetando los valores.
          TAngulo pitchInclinacionRegulaHumano = CalculaInclinacionPorVelZ(m_fVelZ);

          float radsInclinacionHumano = pitchInclinacionRegulaHumano.GetRadianes();
          m_fPitchInclinacionHumano = radsInclinacionHumano * (1f - FACTOR_INERCIA_PITCH) + (m_fPitchInclinacionHumano * FACTOR_INERCIA_PITCH);

          m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);
          UpdatePosSombra();
        }
      }
      else
      {
        //Si como tal no puedo ponerme en la pared que se supone que voy a otro sector, dejaré el GOTOBUSCADOR vacío y de baja sin inercias
        //y acabaré en el sector anterior (así no me atranco, igual que en el GOTOBUSCADOR).
        m_bInercias = false;
      }
    }

    Run_TorsionAnimal();
  }

  private void SetEstadoSTIN_GOTOBUSCADOR3D()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_GOTOBUSCADOR3D);

    SetAnimModo3DFree();
    GestionaCambioDeModoDeAvance_AnimalTorsionable();
  }

  private void SubRunSTIN_HUNDIENDO()
  {
    if (EstaHundiendose())
    {
      CalculaDesplazamientoHundirse();
      ConfirmaEstaticoDinamicoLineal();
      // The flag stays set while sinking and is cleared as soon as the walker switches back to
      // free swimming.
      m_bResbalandoHundirse = true;
    }
    else
    {
      SetEstadoSTIN_KEYCONTROLLED_3DFREE();
      m_bAnteriorRunAceleradoTeclas = false;
      m_bResbalandoHundirse = false;
    }
  }

  private void SetEstadoSTIN_HUNDIENDO()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_HUNDIENDO);
    m_EstadoEstaticoDinamico.Posicion = m_pBicho!.m_DescPos.Posicion;
    m_EstadoEstaticoDinamico.pSector = m_pBicho!.GetSector();

    // This starting vertical speed lets even a slight touch of water start the walker sliding
    // down.
    m_fVelZ = 1.300f;//Con un simple choquecillo a la guarrada de agua ya deberíamos desplazarnos cojonudo
  }

  private void SubRunSTIN_EMERGIENDO()
  {
    TAngulo PitchInclinacionRegulaHumano = new TAngulo();

    m_AngDeseado.CopyFrom(m_pBicho!.GetAngulo());
    SetVelGiro(TAngulo.MakeAnguloGrados(10));
    CalculaGiro();
    CalculaDesplazamiento3D();

    if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
    {
      float DistBichoDestino = GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_Destino);

      //Si emerge (lo siguiente) por el Z y llega a un punto a menos de 4 lo consideramos super exacto.
      if ((m_EstadoEstaticoDinamico.Posicion.z > m_Destino.z) || (DistBichoDestino < 4f) || DefsMotores.DestinoRebasado3D(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho!.m_DescPos.Posicion) || (DistBichoDestino < GlobalMembers.Mod2Vector(m_EstadoEstaticoDinamico.VecVel)))
      {
        ConfirmaEstaticoDinamicoAngular();
        ConfirmaEstaticoDinamicoLineal();

        if (m_bTransferirAlEmerger)
        {
          // The move into swimming only happens when a transfer was asked for, and the
          // just-surfaced mark is set once per request.
          PonteANadar(m_v3PosFinalEmerger, m_pSectorFinalEmerger!);
        }

        m_UsaAnim.Confirma();
        DaOrdenPorCumplida();

        //Marcamos al bicho como recién emergido.
        if (m_bTransferirAlEmerger && m_bActualizarRecienEmergido)
        {
          m_pBicho.SetRecienEmergido(true);
          m_bActualizarRecienEmergido = false;
        }

        m_fVelZ = 0;
      }
      else
      {
        //Calculamos la inclinación y aplicamos interpoladicos para suavizarlo respetando los valores.
        PitchInclinacionRegulaHumano.CopyFrom(CalculaInclinacionPorVelZ(m_fVelZ));

        float radsInclinacionHumano = PitchInclinacionRegulaHumano.GetRadianes();
        m_fPitchInclinacionHumano = radsInclinacionHumano * (1f - FACTOR_INERCIA_PITCH) + (m_fPitchInclinacionHumano * FACTOR_INERCIA_PITCH);

        m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);
        ConfirmaEstaticoDinamicoAngular();
        ConfirmaEstaticoDinamicoLineal();
      }

      UpdatePosSombra();
    }
    else
    {
      SetEstadoSTIN_FALLADO();
    }

    Run_TorsionAnimal();
  }

  private void SetEstadoSTIN_EMERGIENDO()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_EMERGIENDO);

    SetAnimModo3DFree();
    GestionaCambioDeModoDeAvance_AnimalTorsionable();
  }





  private void SubRunSTIN_ENCARANDO_GOTOVEL()
  {

    //Los humanos cuando atraviesan dummys interactivos, no pasan por encima suyo sino que van directo al siguiente destino.
    IgnoraBichoFinGotoVel(m_pBicho!.GetSector());
    SiguienteSubDestinoEsquivarPeatones(m_pBicho.GetSector(), m_pBicho.m_DescPos.Posicion);

    // With more than one sidestep point left, the direction for the next order is worked out early
    // from the last point.
    if (m_SubDestinosEsquivarPeatones.Cuenta()>1)
    {
      TVector3 VDestinNuevo = m_SubDestinosEsquivarPeatones.GetUltimo();
      m_TipoFinGotoBuscador = CalculaDireccionSiguienteOrden(VDestinNuevo);
    }
    else
    {
      m_bPreGirandoGotoBuscador = false;
    }

    m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
    // Running gives a wider turn rate per frame than walking.
    SetVelGiro(m_bCorriendo ? TAngulo.MakeAnguloGrados(15) : TAngulo.MakeAnguloGrados(8)); //Corriendo a lo bestia no pueden girar la ostia de fino este peaton...


    CalculaGiro();
    ConfirmaEstaticoDinamicoAngular();

    TAngulo AngDif;

    //Si la animación de giro no está en marcha, calculamos el desplazamiento, si no, estamos parados.
    if (!m_bGirandoConAnim)
    {
      CalculaGotoVel(false);
    }

    if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
    {

      AjustaPosicionDentroSectorAnterior();

      // Within 4 units in the plane of the current point, we either go on to the next sidestep
      // point or snap to the target on the floor and finish.
      if (GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_Destino) < 4f)
      {
        if (m_SubDestinosEsquivarPeatones.Cuenta() > 1)
        {
          //Esto es para el GOTOVEL de los peatones, para cuando hay otro bicho, esquivarlo a la izq/derch y no provocar
          //una lipotimia al caernos en su sombra.
          SiguienteSubDestinoEsquivarPeatones(m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion);
          // Inertia stays on so walkers keep moving while they turn toward the next sidestep
          // point.
          m_bInercias = true;//Dejamos este bit muy feo para que siga palante sin dejar de girar como hacen los peatones.
          m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
          AngDif = m_pBicho.GetAngulo();
          AngDif = AngDif.GetDistancia(m_AngDeseado);

          // Walking starts only once we face within 15 degrees of the target.
          if (AngDif.EsMenorQue(TAngulo.MakeAnguloGrados(15f)))
          {
            SetEstadoSTIN_GOTOVEL();
            m_bPrimerTickTrasGiroComienzo = true;
          }


        }
        else
        {
          m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x;
          m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y;
          m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.GetSector()!.GetAltura(m_EstadoEstaticoDinamico.Posicion);
          QuitaSecuenciaLibre();
          CumpleOrdenDesplazamientoHorizontal();
        }
      }
      else
      {
        AngDif = m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado);

        if (AngDif.EsMenorQue(TAngulo.MakeAnguloGrados(15f)))
        {
          SetEstadoSTIN_GOTOVEL();
          m_bPrimerTickTrasGiroComienzo = true;
        }
      }
      ConfirmaEstaticoDinamicoLineal();
    }
    else if (m_pBichoImpideMoverme == null)
    {
      // Blocked by the map and not by a walker: with inertia on we walk when within 60 degrees.
      // Otherwise we are at the target, so we snap to it on our own sector's floor and finish.
      if (m_bInercias)
      {
        //Mantenemos el giro salvaje e inercias como PREGOTOVEL para los peatones, hasta que no encaren.
        m_bInercias = false;
        AngDif = m_pBicho.GetAngulo();
        AngDif = AngDif.GetDistancia(m_AngDeseado);

        if (AngDif.EsMenorQue(TAngulo.c_60_Ang))
        {
          SetEstadoSTIN_GOTOVEL();
        }
      }
      else
      {
        //Estamos llegando a donde...
        m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x;
        m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y;
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.GetSector()!.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        ConfirmaEstaticoDinamicoLineal();
        QuitaSecuenciaLibre();
        CumpleOrdenDesplazamientoHorizontal();
      }
    }
    else
    {
      SetEstadoSTIN_FALLADO();
    }

    Run_TorsionAnimal();
  }

  private void SetEstadoSTIN_ENCARANDO_GOTOVEL()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_ENCARANDO_GOTOVEL);
    m_EstadoEstaticoDinamico.Posicion = m_pBicho!.m_DescPos.Posicion;
    m_EstadoEstaticoDinamico.pSector = m_pBicho!.GetSector();

    GestionaCambioDeModoDeAvance_AnimalTorsionable();
  }


  private void SubRunSTIN_ENCARANDO_GOTOBUSCADOR()
  {
    RecalculaDestinoFinGotoBuscador(m_pBicho!.GetSector());
    SiguienteSubDestinoEsquivarPeatones(m_pBicho.GetSector(), m_pBicho.m_DescPos.Posicion);

    m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho!.m_DescPos.Posicion.x);

    SetVelGiro(m_bCorriendo ? TAngulo.MakeAnguloGrados(15) : TAngulo.MakeAnguloGrados(8)); //Corriendo a lo bestia no pueden girar la ostia de fino este peaton...

    CalculaGiro();
    ConfirmaEstaticoDinamicoAngular();

    //Si la animación de giro no está en marcha, calculamos el desplazamiento, si no, estamos parados.
    if (!m_bGirandoConAnim)
    {
      CalculaGotoBuscador(false);
    }

    if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
    {
      ConfirmaSTIN_ENCARANDO_GOTOBUSCADOR();
    }
    else
    {
      SetEstadoSTIN_FALLADO();
    }

    Run_TorsionAnimal();
  }

  private void SetEstadoSTIN_ENCARANDO_GOTOBUSCADOR()
  {
    ActualizaEstado((uint)EstadosMotorPeaton.STIN_ENCARANDO_GOTOBUSCADOR);
    m_EstadoEstaticoDinamico.Posicion = m_pBicho!.m_DescPos.Posicion;
    m_EstadoEstaticoDinamico.pSector = m_pBicho!.GetSector();

    GestionaCambioDeModoDeAvance_AnimalTorsionable();
  }
}
