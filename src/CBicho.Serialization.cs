/*
 * Builds and restores the state of a CBicho: the Init_ functions each read one section of a parsed
 * description tree (CMsb), create the matching helper object through a registry or with new, and
 * attach it to the bicho, returning 0 on success and a nonzero code on failure. Serialise moves
 * the bicho's saved fields through one ISavRW object, using the same call sequence to write a save
 * and to read it back. The remaining methods keep derived state consistent: the final paint flag
 * combined from two sources, the "being seen" flag bits, the vehicle-driving bitmask, and a
 * replaceable 2D silhouette animator. CacheStrings fills static name hashes that
 * Init_PuedeConducir compares against, so it has to run before any vehicle list is parsed.
 */
using System;
using System.Collections.Generic;
using TVectorGfx = System.Collections.Generic.List<UnityEngine.SpriteRenderer>;
using TVectorGfx2D = System.Collections.Generic.List<UnityEngine.Sprite>;
using TVectorMateriales = System.Collections.Generic.List<UnityEngine.Material>;
using TVectorFloat = System.Collections.Generic.List<float>;
using TVectorShort = System.Collections.Generic.List<short>;

public partial class CBicho : CReceptorMensajes
{
   /// <summary>
   /// Each field goes through one savType/savPtr/Serialise call, which returns the stored value
   /// when reading and the current value when writing. Reading and writing therefore run this exact
   /// sequence, and inserting, removing or reordering a line changes the stream layout and breaks
   /// older saves. The method always returns 0.
   /// </summary>
   public int Serialise(ISavRW _pRW)
   {
      int retorno = 0;
      // On read, BorraVars clears the fields first, so anything not restored below keeps its
      // cleared value instead of leftover state.
      if (_pRW.IsReading())
      {
         BorraVars();
      }
      // m_bOk is saved first and controls everything after it. A bicho saved with m_bOk false
      // takes up only this one value in the stream.
      m_bOk = _pRW.savType(m_bOk);
      if (m_bOk)
      {
         m_Token.Serialise(_pRW);
         m_DescPos.Serialise(_pRW);
         m_bVisibleEnLibreta = _pRW.savType(m_bVisibleEnLibreta);
         m_iHTip = _pRW.savType(m_iHTip);
         m_bPintable = _pRW.savType(m_bPintable);
         m_bPintablePorVisibilidadAlemanes = _pRW.savType(m_bPintablePorVisibilidadAlemanes);
         m_bPintableDefinitivo = _pRW.savType(m_bPintableDefinitivo);
         // Enum fields are stored as a single byte and cast back on read, so each enum value must
         // fit in 0..255 to survive the round trip.
         m_nEstadoFisico = (CBicho.TEstadoFisico)_pRW.savType((byte)m_nEstadoFisico);
         m_uTipoColision = _pRW.savType(m_uTipoColision);
         m_eTipoBicho = (TipoBicho)_pRW.savType((byte)m_eTipoBicho);
         m_uTipoBandoInicial = _pRW.savType(m_uTipoBandoInicial);
         m_uTipoBandoActual = _pRW.savType(m_uTipoBandoActual);
         m_fRadioExtraManejo = _pRW.savType(m_fRadioExtraManejo);
         m_nEscenario = _pRW.savType(m_nEscenario);
         m_Angulo = _pRW.savType(m_Angulo);
         // savPtr handles references to other objects, as opposed to savType, which handles plain
         // values.
         m_pAristaRailes = _pRW.savPtr(m_pAristaRailes);
         m_fParamArista = _pRW.savType(m_fParamArista);
         m_pFachadaEnLaQueEsta = _pRW.savPtr(m_pFachadaEnLaQueEsta);
         m_bSentidoDefecto = _pRW.savType(m_bSentidoDefecto);
         m_EstadoListas.Serialise(_pRW);
         m_EstadoEnMundo.Serialise(_pRW);
         m_FlagsCursor.Serialise(_pRW);
         m_FlagsUsable.Serialise(_pRW);
         m_FlagsTarget.Serialise(_pRW);
         m_FlagsFlasheo.Serialise(_pRW);
         m_Flags.Serialise(_pRW);
         m_Flags2.Serialise(_pRW);
         m_FlagsCogible.Serialise(_pRW);
         m_FlagsVehiculosQueConduce.Serialise(_pRW);
         m_FlagsConducible.Serialise(_pRW);
         m_FlagsVisibilidad.Serialise(_pRW);
         m_FlagsEspecialMision.Serialise(_pRW);
         m_TipoTrazaBicho = (TTipoTrazaBicho)_pRW.savType((byte)m_TipoTrazaBicho);
         m_SubTipoTrazaBicho = (TSubTipoTrazaBicho)_pRW.savType((byte)m_SubTipoTrazaBicho);
         m_bIniciativaPropia = _pRW.savType(m_bIniciativaPropia);
         m_bPuedoSerDetenido = _pRW.savType(m_bPuedoSerDetenido);
         m_ColorPuntoLibreta = (CBicho.TColorPuntoLibreta)_pRW.savType((byte)m_ColorPuntoLibreta);
         m_pNewSectorSiguienteVuelta = _pRW.savPtr(m_pNewSectorSiguienteVuelta);
         // A constant false is written here and the value returned on read is ignored. The slot
         // has to stay so the following fields keep their positions in the stream.
         _pRW.savType(false);
         m_NewPosSiguienteVuelta = _pRW.savType(m_NewPosSiguienteVuelta);
         m_NewAnguloSiguienteVuelta = _pRW.savType(m_NewAnguloSiguienteVuelta);
         m_bRecienSumergido = _pRW.savType(m_bRecienSumergido);
         m_bRecienEmergido = _pRW.savType(m_bRecienEmergido);
         m_bEsFantasma = _pRW.savType(m_bEsFantasma);
         m_Rango = _pRW.savType(m_Rango);
         m_pBichoHabitaculoEnElQueEsta = _pRW.savPtr(m_pBichoHabitaculoEnElQueEsta);
         m_pBichoContenedorEnElQueEsta = _pRW.savPtr(m_pBichoContenedorEnElQueEsta);
         m_pBichoEsconditeEnElQueEsta = _pRW.savPtr(m_pBichoEsconditeEnElQueEsta);
         m_pBichoRemolqueEnElQueEsta = _pRW.savPtr(m_pBichoRemolqueEnElQueEsta);
         m_pTransferQueUsare = _pRW.savPtr(m_pTransferQueUsare);
         m_MotivoUsoTransfer = (CBicho.TUsoTransfer)_pRW.savType((byte)m_MotivoUsoTransfer);
         m_iVidaInicial = _pRW.savType(m_iVidaInicial);
         m_iVidaActual = _pRW.savType(m_iVidaActual);
         // miSav is called partway through, so whatever it reads or writes sits between
         // m_iVidaActual and m_bGfxEnCuadriculaDependeCompor in the stream.
         miSav(_pRW);
         m_bGfxEnCuadriculaDependeCompor = _pRW.savType(m_bGfxEnCuadriculaDependeCompor);
         m_bActualizaPosEnContenedor = _pRW.savType(m_bActualizaPosEnContenedor);
         m_DescPosDesdeLaQueMeMataron.Serialise(_pRW);
         m_DescPosVentanaDesdeLaQueMeMataron.Serialise(_pRW);
         m_pBichoQueMeMato = _pRW.savPtr(m_pBichoQueMeMato);
         m_uTipoAsesinato = _pRW.savType(m_uTipoAsesinato);
         m_uNumVisitado = _pRW.savType(m_uNumVisitado);
         m_pVentanaDesdelaQueMeMato = _pRW.savPtr(m_pVentanaDesdelaQueMeMato);
         m_pDummy = _pRW.savPtr(m_pDummy);
         m_pBichoTransferVentana = _pRW.savPtr(m_pBichoTransferVentana);
         m_pBichoTransferPuerta = _pRW.savPtr(m_pBichoTransferPuerta);
         m_pBichoTransferEscala = _pRW.savPtr(m_pBichoTransferEscala);
         m_pBichoTransferGancho = _pRW.savPtr(m_pBichoTransferGancho);
         m_pBichoTransferAccesoEscala = _pRW.savPtr(m_pBichoTransferAccesoEscala);
         m_pPosicion = _pRW.savPtr(m_pPosicion);
         m_iNumAtacantes = _pRW.savType(m_iNumAtacantes);
         m_bCambiandoPostura = _pRW.savType(m_bCambiandoPostura);
         m_pBichoVehiculoInteriorEnElQueEsta = _pRW.savPtr(m_pBichoVehiculoInteriorEnElQueEsta);
         m_pBichoAsientoArtilleroEnElQueEsta = _pRW.savPtr(m_pBichoAsientoArtilleroEnElQueEsta);
         m_pBichoAsientoConductorEnElQueEsta = _pRW.savPtr(m_pBichoAsientoConductorEnElQueEsta);
         m_bSoyTransferibleAAleman = _pRW.savType(m_bSoyTransferibleAAleman);
         m_bSoyTransferibleAChusma = _pRW.savType(m_bSoyTransferibleAChusma);
         m_bNoTransferiblePorUso = _pRW.savType(m_bNoTransferiblePorUso);
         m_uPesoEnGramos = _pRW.savType(m_uPesoEnGramos);
         m_pFocoAsociado = _pRW.savPtr(m_pFocoAsociado);
         m_pMuertoHeSidoAtendidoPor = _pRW.savPtr(m_pMuertoHeSidoAtendidoPor);
         // The string token goes through savStandardSerialise instead of savType.
         m_sTokenJPG = _pRW.savStandardSerialise(m_sTokenJPG);
         m_bHabloEnAleman = _pRW.savType(m_bHabloEnAleman);
         m_bHabloEnJapones = _pRW.savType(m_bHabloEnJapones);
         m_bEstoyCambiandoDeEscenario = _pRW.savType(m_bEstoyCambiandoDeEscenario);
         m_iEscenarioAlQueVoy = _pRW.savType(m_iEscenarioAlQueVoy);
         m_bNoPintableEnInventario = _pRW.savType(m_bNoPintableEnInventario);
         m_iTiempoFlasheadoPorClick = _pRW.savType(m_iTiempoFlasheadoPorClick);
         m_iTiempoFlasheadoPorContenedor = _pRW.savType(m_iTiempoFlasheadoPorContenedor);
         m_bPendienteLanzarFlasheadoPorSeleccion = _pRW.savType(m_bPendienteLanzarFlasheadoPorSeleccion);
         m_ColorSiluetaInteresante = _pRW.savType(m_ColorSiluetaInteresante);
         m_bTieneColorSiluetaInteresante = _pRW.savType(m_bTieneColorSiluetaInteresante);
         m_uTipoSiluetaVirtual = _pRW.savType(m_uTipoSiluetaVirtual);
         m_PosTablaSonidosESA = _pRW.savType(m_PosTablaSonidosESA);
      }

      return retorno;
   }


   /// <summary>
   /// Called whenever the enemy-visibility condition changes. It recomputes the combined flag right
   /// away so the animator stays in step.
   /// </summary>
   private void SetPintablePorVisibilidadAlemanes(bool bPintable)
   {
      m_bPintablePorVisibilidadAlemanes = bPintable;
      ActualizarPintableDefinitivo();
   }

   /// <summary>
   /// The final paint flag is the AND of the base flag and the enemy-visibility flag. For example,
   /// m_bPintable true with m_bPintablePorVisibilidadAlemanes false gives false, and the bicho
   /// stops being painted. Only one animator receives the result: the 3D one if it exists,
   /// otherwise the 2D one.
   /// </summary>
   private void ActualizarPintableDefinitivo()
   {
      m_bPintableDefinitivo = m_bPintable && m_bPintablePorVisibilidadAlemanes;
      if (m_pAnimador != null)
      {
         m_pAnimador.SetPintable(m_bPintableDefinitivo);
      }
      else if (m_pAnimador2d != null)
      {
         m_pAnimador2d.SetPintable(m_bPintableDefinitivo);
      }
   }

   // Si el pintado por visibilidad para alemanes está activado y el bando ha de ser aliado, miramos de pintarlo en función de: ¿Ha sido visto el aliado por los alemanes?
   private void GestionPintabilidadPorVisibilidadAlemanes()
   {
      // Bando 0 is the value Init_Bando assigns for "ALIADO". If this condition is false, the
      // visibility flag is left as it is, not reset.
      if ((GetTipoBando() == 0u) && Globals.g_pInfoJuegoParticular.NoPintarAliadosNoVistosPorAlemanes())
      {
         // Pintamos o no en función de si ha sido vistp por borregos
         SetPintablePorVisibilidadAlemanes(EstaSiendoVistoPorAlemanes());
      }
   }

   /// <summary>
   /// Expects index 0 to hold the behaviour name and index 1 its parameters. A missing name or
   /// missing parameters, or a nonzero return from the behaviour's Init, gives a failure code. If
   /// the registry does not know the name, the method returns 0 without setting any behaviour.
   /// </summary>
   private int Init_Comportamiento(CMsb pMsb)
   {
      int retorno = 0;
      string pszComporName = "";

      if (retorno == 0)
      {
         // When index 0 is missing, the name falls back to "Desconocido". It is never used,
         // though, because retorno is already set to a failure code.
         CMsb pMsbComportamiento = pMsb.GetByIndex(0);
         pszComporName = pMsbComportamiento != null ? pMsbComportamiento.GetStr() : "Desconocido";
         if (pMsbComportamiento == null)
         {
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      if (retorno == 0)
      {
         CCompor pComp = RegistroCompor.CreaCompor(pszComporName);
         if (pComp != null)
         {
            if (retorno == 0)
            {
               CMsb pMsbParams = pMsb.GetByIndex(1);
               int res = 1;
               if (pMsbParams != null)
               {
                  res = pComp.Init(pMsbParams);
               }
               if (pMsbParams != null && res != 0)
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
               if (pMsbParams == null)
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
            }
            if (retorno == 0)
            {
               // The behaviour is attached through PonCompor only after its parameters
               // initialised, so the bicho never holds a half-initialised behaviour.
               if (PonCompor(pComp) != 0)
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
            }
            else
            {
               pComp = null;
            }
         }
      }

      return retorno;
   }

   /// <summary>
   /// Index 0 names the collision volume type and index 1 holds its parameters. A nonzero Init
   /// result is returned as is instead of being replaced by RET_FAIL_TRAP. If the registry returns
   /// null for the name, the method returns 0 without setting a volume.
   /// </summary>
   private int Init_VolColision(CMsb pMsb)
   {
      int retorno = 0;
      CMsb pMsbVolCol = pMsb.GetByIndex(0);
      if (pMsbVolCol != null)
      {
         CVolColision pVolCol = RegistroVolColision.CreaVolColision(pMsbVolCol.GetStr());
         if (pVolCol != null)
         {
            pMsbVolCol = pMsb.GetByIndex(1);
            if (pMsbVolCol != null)
            {
               retorno = pVolCol.Init(pMsbVolCol);
               if (retorno == 0)
               {
                  PonVolColision(pVolCol);
               }
               else
               {
                  pVolCol = null;
               }
            }
            else
            {
               retorno = Base.RET_FAIL_TRAP();
            }
         }
      }
      else
      {
         retorno = Base.RET_FAIL_TRAP();
      }

      return retorno;
   }


   /// <summary>
   /// Turns a keyword into the numeric collision type stored in m_uTipoColision. VEHICULO gives 3
   /// while VEHICULO_PESADO gives 2, so the numbers do not follow the order of the cases. A null
   /// node returns 1 and leaves the field unchanged.
   /// </summary>
   private int Init_TipoColision(CMsb pMsb)
   {
      int retorno = 1;
      if (pMsb != null)
      {
         string pszVolCol = pMsb.GetStr();
         switch (pszVolCol)
         {
            case "CONSTRUCCION":
               m_uTipoColision = 0u;
               break;
            case "EXPLOSION":
               m_uTipoColision = 1u;
               break;
            case "VEHICULO":
               m_uTipoColision = 3u;
               break;
            case "VEHICULO_PESADO":
               m_uTipoColision = 2u;
               break;
            case "PEATON":
               m_uTipoColision = 4u;
               break;
            case "ATRAVESABLE":
               m_uTipoColision = 7u;
               break;
            default:
               // Any keyword not listed above, including a misspelled one, quietly maps to 5
               // rather than failing.
               m_uTipoColision = 5u;
               break;
         }
         retorno = 0;
      }

      return retorno;
   }

   /// <summary>
   /// Follows the same two-index pattern as Init_Comportamiento, but the motor's Init also receives
   /// this bicho. If the registry does not know the motor name, the method returns 0 without
   /// setting a motor.
   /// </summary>
   private int Init_Motor(CMsb pMsb)
   {
      int retorno = 0;
      string pszMotorName = "";

      if (retorno == 0)
      {
         CMsb pMsbMotor = pMsb.GetByIndex(0);
         pszMotorName = pMsbMotor != null ? pMsbMotor.GetStr() : "Desconocido";
         if (pMsbMotor == null)
         {
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      if (retorno == 0)
      {
         CMotor pMotorN = RegistroMotores.CreaMotor(pszMotorName);
         if (pMotorN != null)
         {
            if (retorno == 0)
            {
               CMsb pMsbParams = pMsb.GetByIndex(1);
               int res = 1;
               if (pMsbParams != null)
               {
                  res = pMotorN.Init(pMsbParams, this);
               }
               if ((pMsbParams != null) && (res != 0))
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
               if (pMsbParams == null)
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
            }
            if (retorno == 0)
            {
               PonMotor(pMotorN);
            }
            else
            {
               pMotorN = null;
            }
         }
      }

      return retorno;
   }

   /// <summary>
   /// Builds the view the same way Init_Motor builds the motor: index 0 is the name, index 1 the
   /// parameters, and both must be present. The view is attached with PonVista only when its Init
   /// returns 0.
   /// </summary>
   private int Init_Vista(CMsb pMsb)
   {
      int retorno = 0;
      string pszVistaName = "";

      if (retorno == 0)
      {
         CMsb pMsbVista = pMsb.GetByIndex(0);
         pszVistaName = pMsbVista != null ? pMsbVista.GetStr() : "Desconocido";
         if (pMsbVista == null)
         {
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      if (retorno == 0)
      {
         CVista pVista = RegistroVistas.CreaVista(pszVistaName);
         if (pVista != null)
         {
            if (retorno == 0)
            {
               CMsb pMsbParams = pMsb.GetByIndex(1);
               int res = 1;
               if (pMsbParams != null)
               {
                  res = pVista.Init(pMsbParams, this);
               }
               if ((pMsbParams != null) && (res != 0))
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
               if (pMsbParams == null)
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
            }
            if (retorno == 0)
            {
               PonVista(pVista);
            }
            else
            {
               pVista = null;
            }
         }
      }

      return retorno;
   }

   /// <summary>
   /// Looks up the OIDO key. If it is present, the hearing object named at its index 0 is created,
   /// initialised and attached, and hearing is enabled. If it is absent, hearing is disabled. The
   /// method always returns 0.
   /// </summary>
   private int Init_Oido(CMsb pMsb)
   {
      CMsb pOjdo = pMsb.FindKey("OIDO");
      if (pOjdo != null)
      {
         COido pOido = RegistroOidos.CreaOido(pOjdo.GetByIndex(0).GetStr());
         pOido.Init(this);
         PonOido(pOido);
         PermiteOido(true);
      }
      else
      {
         PermiteOido(false);
      }
      return 0;
   }

   /// <summary>
   /// Does the same as Init_Oido for the OLFATO key. The smell object's Init is given this bicho
   /// and a fixed value of 50.
   /// </summary>
   private int Init_Olfato(CMsb pMsb)
   {
      CMsb pMsbDatosOluscar = pMsb.FindKey("OLFATO");
      if (pMsbDatosOluscar != null)
      {
         COlfato pOlfato = RegistroOlfatos.CreaOlfato(pMsbDatosOluscar.GetByIndex(0).GetStr());
         pOlfato.Init(this, 50f);
         PonOlfato(pOlfato);
         PermiteOlfato(true);
      }
      else
      {
         PermiteOlfato(false);
      }
      return 0;
   }

   /// <summary>
   /// The type at index 0 decides the animator: "Animador2d" creates a CAnm2D directly, and any
   /// other name goes through the animator registry. The parameters at index 1 are passed to
   /// whichever animator is created.
   /// </summary>
   private int Init_Animador(CMsb pMsbAnim)
   {
      int retorno = 0;

      if (pMsbAnim != null)
      {
         string pszTipo = pMsbAnim.GetByIndex(0).GetStr();
         if (Base.strcmp(pszTipo, "Animador2d") == 0)
         {
            m_pAnimador2d = new CAnm2D();
            retorno = m_pAnimador2d.Init(m_nEscenario, pMsbAnim.GetByIndex(1));
         }
         else
         {
            m_pAnimador = RegistroAnimadores.CreaAnimador(pszTipo);
            if (m_pAnimador != null)
            {
               // The 3D animator's Init takes the token, the parameters, the scenario and true. A
               // nonzero result is turned into RET_FAIL_TRAP.
               if (m_pAnimador.Init(GetToken(), pMsbAnim.GetByIndex(1), m_nEscenario, true) != 0)
               {
                  retorno = Base.RET_FAIL_TRAP();
               }
               else
               {
                  m_pAnimador.SetBichoSonidosLogicos(this);
                  IdAliado.Val idAliado = IdAliado.GetIdAliadoPorToken(GetToken());
                  // Two specific ally identities, found from the token, get the animation node
                  // "fusil" switched off right after the animator is set up.
                  if (idAliado == IdAliado.Val.ID_FRANCOTIRADOR || idAliado == IdAliado.Val.ID_NATACHA)
                  {
                     Anim_ApagaNodo("fusil");
                  }
               }
            }
         }
      }
      else
      {
         retorno = Base.RET_FAIL_TRAP();
      }

      // A final check that runs on every path: if neither animator field is set at this point, the
      // method reports failure even when the branch above returned 0.
      if (m_pAnimador == null && m_pAnimador2d == null)
      {
         retorno = Base.RET_FAIL_TRAP();
      }

      return retorno;
   }

   /// <summary>
   /// If index 0 is missing, the else branch at the end installs a default cylinder zone sized 10
   /// by 50 and returns 0, so a bicho always gets a selection zone in that case. If the registry
   /// does not know a name that was given, the method returns 0 and sets no zone.
   /// </summary>
   private int Init_ZonaSeleccion(CMsb pMsb)
   {
      int retorno = 0;
      string pszZonaSelName = "";

      if (retorno == 0)
      {
            CMsb pZonaSelMsb = pMsb.GetByIndex(0);
            pszZonaSelName = (pZonaSelMsb != null) ? pZonaSelMsb.GetStr() : "Desconocido";
            if (pZonaSelMsb == null)
         {
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      if (retorno == 0)
      {
         CZonaSeleccion pZonaSeleccion = RegistroZonaSeleccion.CreaZonaSeleccion(pszZonaSelName);
         if (pZonaSeleccion != null)
         {
            // For one specific token, the zone parameters come from an inline description string
            // parsed by the CMsb manager instead of from the node's own index 1.
            if (Base.stricmp(GetToken(), "PUS_HLD14_8") == 0)
            {
               ByteBuffer pInfo = new ByteBuffer();
               pInfo.SetString("(  Puertas   [     .P1  ( -114 -85 -41 )     .P2  ( -147 -85 -41 )     .ALTURA            71     .DOBLE              0     .OCULTAR_INVERTIDO  0   ])");
               CInfoCMsb pInfoNvox = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(pInfo, null);
               if (pInfoNvox != null)
               {
                  if (retorno == 0)
                  {
                     // Index 1 of the parsed inline description is used as the zone parameters,
                     // the same index the normal path reads from pMsb.
                     CMsb pMsbZonaSelNvox = pInfoNvox.GetMsb().GetByIndex(1);
                     int res = 1;
                     if (pMsbZonaSelNvox != null)
                     {
                        res = pZonaSeleccion.Init(pMsbZonaSelNvox);
                     }
                     if (pMsbZonaSelNvox != null && res != 0)
                     {
                        retorno = Base.RET_FAIL_TRAP();
                     }

                     if (pMsbZonaSelNvox == null)
                     {
                        retorno = Base.RET_FAIL_TRAP();
                     }
                  }

                  if (retorno == 0)
                  {
                     SetZonaSeleccion(pZonaSeleccion);
                  }
                  else
                  {
                     m_pZonaSeleccion = null;
                  }

                  // The temporary description is unloaded whatever the outcome, after Init has
                  // already read from it.
                  Globals.g_pGestorCMsb.UnLoadMsb(pInfoNvox);
               }
            }
            else
            {
               if (retorno == 0)
               {
                     CMsb pZonaSelMsb = pMsb.GetByIndex(1);
                     int res = 1;
                  if (pZonaSelMsb != null)
                  {
                     res = pZonaSeleccion.Init(pZonaSelMsb);
                  }
                  if (pZonaSelMsb != null && res != 0)
                  {
                     retorno = Base.RET_FAIL_TRAP();
                  }
                  if(pZonaSelMsb == null)
                  {
                     retorno = Base.RET_FAIL_TRAP();
                  }
               }
               if (retorno == 0)
               {
                  SetZonaSeleccion(pZonaSeleccion);
               }
               else
               {
                  m_pZonaSeleccion = null;
               }
            }
         }
      }
      else
      {
         // The registry result is cast straight to CZonaSelCilindro, which relies on "Cilindro"
         // producing that type.
         CZonaSelCilindro pZonaSelCilindro = (CZonaSelCilindro)RegistroZonaSeleccion.CreaZonaSeleccion("Cilindro");
         pZonaSelCilindro.Init(10.0f, 50.0f);
         SetZonaSeleccion(pZonaSelCilindro);
         retorno = 0;
      }

      return retorno;
   }

   /// <summary>
   /// Turns the side name into a number, 1 for ALEMAN, 0 for ALIADO and 2 for NEUTRAL, and sets
   /// both the initial and the current side. Unknown names return 1.
   /// </summary>
   private int Init_Bando(string pszBando)
   {
      int retorno = 0;

      if (Base.strcmp("ALEMAN", pszBando) == 0)
      {
         m_uTipoBandoInicial = m_uTipoBandoActual = 1u;
      }
      else if (Base.strcmp("ALIADO", pszBando) == 0)
      {
         m_uTipoBandoInicial = m_uTipoBandoActual = 0u;
      }
      else if (Base.strcmp("NEUTRAL", pszBando) == 0)
      {
         m_uTipoBandoInicial = m_uTipoBandoActual = 2u;
      }
      else
      {
         retorno = 1;
      }

      // After the side is set, bando 0 bichos are added to the world's ally list and bando 1
      // bichos to the German list. Neutral bichos join neither list.
      if (0u == m_uTipoBandoActual)
      {
         Globals.g_pMundo.MeteBichoEnListaBandoAliado(this);
      }

      if (1u == m_uTipoBandoActual)
      {
         Globals.g_pMundo.MeteBichoEnListaBandoAleman(this);
      }

      return retorno;
   }

   /// <summary>
   /// Places the bicho in a sector of its scenario's map, trying three things in turn: the sector
   /// that contains the position, then a sector found above the position, then sector 0. Returns 1
   /// only when the world has no sector data or no map for m_nEscenario.
   /// </summary>
   private int Init_Sector()
   {
      int retorno = 1;
      CMundoSectores pMundoSect = Globals.g_pMundo.GetMundoSectores();
      if (pMundoSect != null)
      {
         CMapa pMapa = pMundoSect.GetMapa((uint)m_nEscenario);
         if (pMapa != null)
         {
            TVector3 vPos = m_DescPos.Posicion;
            TSector vpSect = pMapa.FindSector3D(vPos);
            if (vpSect != null)
            {
               SetSector(vpSect);
               retorno = 0;
            }
            else
            {
               vpSect = pMapa.FindSector3DPorEncima(vPos);
               if (vpSect != null)
               {
                  SetSector(vpSect);
               }
               else
               {
                  // In this last fallback the bicho is also moved to the centroid of sector 0, at
                  // the floor height there, so its position matches the sector it is given.
                  vpSect = pMapa.GetSector(0);
                  TVector3 vCentroide = vpSect.GetCentroide();
                  float zAltura = vpSect.GetAltura(vCentroide.x, vCentroide.y);
                  SetPos(new TVector3(vCentroide.x, vCentroide.y, zAltura));
                  SetSector(vpSect);
               }
               retorno = 0;
            }
         }
      }
      return retorno;
   }

   /// <summary>
   /// Creates the cabin object and keeps it only if its Init, given this bicho and the node,
   /// returns 0. On failure the field is set back to null and the method returns 1.
   /// </summary>
   private int Init_Habitaculo(CMsb pMsb)
   {
      int retorno = 1;
      m_pHabitaculo = new CHabitaculo();
      if (m_pHabitaculo != null)
      {
         if (m_pHabitaculo.Init(this, pMsb) == 0)
         {
            retorno = 0;
         }
         else
         {
            m_pHabitaculo = null;
         }
      }

      return retorno;
   }

   /// <summary>
   /// The handling point is created and stays in m_pPuntoManejo whatever its Init returns. Only the
   /// return value, 0 or 1, shows the result.
   /// </summary>
   private int Init_PuntoManejo(CMsb pMsb)
   {
      int retorno = 1;
      m_pPuntoManejo = new CPuntoManejo();
      if (m_pPuntoManejo != null)
      {
         if (m_pPuntoManejo.Init(pMsb) == 0)
         {
            retorno = 0;
         }
      }
      return retorno;
   }

   /// <summary>
   /// Mirrors Init_Habitaculo for CUsaHab: the field keeps the object only when its Init returns 0,
   /// and failure returns 1.
   /// </summary>
   private int Init_UsaHab(CMsb pMsb)
   {
      int retorno = 1;
      m_pUsaHab = new CUsaHab();
      if (m_pUsaHab != null)
      {
         if (m_pUsaHab.Init(this, pMsb) == 0)
         {
            retorno = 0;
         }
         else
         {
            m_pUsaHab = null;
         }
      }

      return retorno;
   }

   /// <summary>
   /// Each indexed child is one action, with its type name at index 0 and its parameters at index
   /// 1. The loop stops at the first failure. Actions already attached and inserted into
   /// m_ListaAcciones stay there.
   /// </summary>
   private int Init_Acciones(CMsb pMsb)
   {
      int retorno = 0;
      int numAcciones = pMsb.GetNumIndexed();
      for (int i = 0; i < numAcciones && retorno == 0; i++)
      {
         CMsb pMsbAccion = pMsb.GetByIndex(i);
         string pszAccionNombre;
         CMsb pMsbCon = pMsbAccion.GetByIndex(0);
         pszAccionNombre = pMsbCon != null ? pMsbCon.GetStr() : "Desconocido";
         if (pMsbCon == null)
         {
            retorno = Base.RET_FAIL_TRAP();
         }
         if (retorno == 0)
         {
            CAccion pNuevaAccion = RegistroAccion.CreaAccion(pszAccionNombre);
            if (pNuevaAccion != null)
            {
               if (retorno == 0)
               {
                  pMsbCon = pMsbAccion.GetByIndex(1);
                  int res = 1;
                  if (pMsbCon != null)
                  {
                     res = pNuevaAccion.Init(pMsbCon);
                  }
                  if ((pMsbCon != null) && (res != 0))
                  {
                     retorno = Base.RET_FAIL_TRAP();
                  }

                  if (pMsbCon == null)
                  {
                     retorno = Base.RET_FAIL_TRAP();
                  }
               }
               if (retorno == 0)
               {
                  // Attach binds the action to this bicho before it goes into the list.
                  pNuevaAccion.Attach(this);
                  m_ListaAcciones.Inserta(pNuevaAccion);
               }
               else
               {
                  pNuevaAccion = null;
               }
            }
         }
      }

      return retorno;
   }

   /// <summary>
   /// Stores the hash of each vehicle name in a static field, once for all bichos.
   /// Init_PuedeConducir compares against these fields, so this has to run first.
   /// </summary>
   public static void CacheStrings()
   {
      m_WILLIS = Globals.StringHash("WILLIS");
      m_CAMION = Globals.StringHash("CAMION");
      m_TANQUE = Globals.StringHash("TANQUE");
      m_ZODIAK = Globals.StringHash("ZODIAK");
      m_CANON = Globals.StringHash("CANON");
      m_ASCENSOR = Globals.StringHash("ASCENSOR");
      m_MONTA = Globals.StringHash("MONTA");
      m_MONTA_ALEMAN = Globals.StringHash("MONTA_ALEMAN");
      m_LANCHA_MOTORA = Globals.StringHash("LANCHA_MOTORA");
      m_NIDO_AMETRALLADORAS = Globals.StringHash("NIDO_AMETRALLADORAS");
      m_PATRULLERA = Globals.StringHash("PATRULLERA");
      m_BARCAZA = Globals.StringHash("BARCAZA");
      m_GLOBO = Globals.StringHash("GLOBO");
      m_ELEFANTE = Globals.StringHash("ELEFANTE");
      m_SILLA = Globals.StringHash("SILLA");
      m_SILLA_ALIADA = Globals.StringHash("SILLA_ALIADA");
      m_MESA = Globals.StringHash("MESA");
      m_CAMA = Globals.StringHash("CAMA");
      m_CABALLO = Globals.StringHash("CABALLO");
      m_AVIONETA = Globals.StringHash("AVIONETA");
   }

   /// <summary>
   /// Each indexed entry is a vehicle name. Its hash is compared with the cached hashes, and a
   /// match sets that vehicle's bit in m_FlagsVehiculosQueConduce. Names with no match are skipped
   /// without error. A null node returns 1.
   /// </summary>
   private int Init_PuedeConducir(CMsb pMsb)
   {
      int retorno = 1;

      if (pMsb != null)
      {
         uint uNumIndexed = (uint)pMsb.GetNumIndexed();
         for (uint i = 0; i < uNumIndexed; i++)
         {
            // For example, the list WILLIS, TANQUE sets bits 1 and 2 here. MONTA and MONTA_ALEMAN
            // use the two top bits, 2147483648 (bit 31) and 1073741824 (bit 30).
            int iVehiculoConducido = Globals.StringHash(pMsb.GetByIndex((int)i).GetStr());
            if (iVehiculoConducido == m_WILLIS)
            {
               m_FlagsVehiculosQueConduce.Set(1);
            }
            else if (iVehiculoConducido == m_CAMION)
            {
               m_FlagsVehiculosQueConduce.Set(8);
            }
            else if (iVehiculoConducido == m_TANQUE)
            {
               m_FlagsVehiculosQueConduce.Set(2);
            }
            else if (iVehiculoConducido == m_ZODIAK)
            {
               m_FlagsVehiculosQueConduce.Set(4);
            }
            else if (iVehiculoConducido == m_CANON)
            {
               m_FlagsVehiculosQueConduce.Set(16);
            }
            else if (iVehiculoConducido == m_ASCENSOR)
            {
               m_FlagsVehiculosQueConduce.Set(32);
            }
            else if (iVehiculoConducido == m_MONTA)
            {
               m_FlagsVehiculosQueConduce.Set(2147483648);
            }
            else if (iVehiculoConducido == m_MONTA_ALEMAN)
            {
               m_FlagsVehiculosQueConduce.Set(1073741824);
            }
            else if (iVehiculoConducido == m_LANCHA_MOTORA)
            {
               m_FlagsVehiculosQueConduce.Set(128);
            }
            else if (iVehiculoConducido == m_NIDO_AMETRALLADORAS)
            {
               m_FlagsVehiculosQueConduce.Set(256);
            }
            else if (iVehiculoConducido == m_PATRULLERA)
            {
               m_FlagsVehiculosQueConduce.Set(64);
            }
            else if (iVehiculoConducido == m_BARCAZA)
            {
               m_FlagsVehiculosQueConduce.Set(16384);
            }
            else if (iVehiculoConducido == m_GLOBO)
            {
               m_FlagsVehiculosQueConduce.Set(8192);
            }
            else if (iVehiculoConducido == m_ELEFANTE)
            {
               m_FlagsVehiculosQueConduce.Set(32768);
            }
            else if (iVehiculoConducido == m_SILLA)
            {
               m_FlagsVehiculosQueConduce.Set(512);
            }
            else if (iVehiculoConducido == m_SILLA_ALIADA)
            {
               m_FlagsVehiculosQueConduce.Set(1024);
            }
            else if (iVehiculoConducido == m_MESA)
            {
               m_FlagsVehiculosQueConduce.Set(2048);
            }
            else if (iVehiculoConducido == m_CAMA)
            {
               m_FlagsVehiculosQueConduce.Set(4096);
            }
            else if (iVehiculoConducido == m_CABALLO)
            {
               m_FlagsVehiculosQueConduce.Set(65536);
            }
            else if (iVehiculoConducido == m_AVIONETA)
            {
               m_FlagsVehiculosQueConduce.Set(131072);
            }
         }
         retorno = 0;
      }

      return retorno;
   }

   /// <summary>
   /// Gives the bicho an inventory grid. A container is created first, only if there is none yet,
   /// and the grid is built only if that step succeeded. A null node returns 0 and creates nothing.
   /// </summary>
   private int Init_MiCuadricula(CMsb pMsb)
   {
      int retorno = 0;

      if (pMsb != null)
      {
         if (m_pContenedor == null)
         {
            m_pContenedor = new CContenedor();
            if (m_pContenedor != null)
            {
               retorno = m_pContenedor.Init(this);
               if (retorno != 0)
               {
                  m_pContenedor = null;
               }
            }
            else
            {
               retorno = Base.RET_FAIL_TRAP();
            }
         }
         if (retorno == 0)
         {
            m_pCuadricula = new CCuadriculaInv();
            // DIMCUADX and DIMCUADY default to 0 when absent. Without GFXCUAD the grid type is
            // looked up from an empty string.
            int iDimCuadX = pMsb.FindKeyedInt("DIMCUADX", 0);
            int iDimCuadY = pMsb.FindKeyedInt("DIMCUADY", 0);
            CMsb pMsbAux = pMsb.FindKey("GFXCUAD");
            if (pMsbAux != null)
            {
               retorno = m_pCuadricula.Init(this, iDimCuadX, iDimCuadY, InfoCuadricula.FindTipoCuadriculaPorGFX(pMsbAux.GetStr()));
            }
            else
            {
               retorno = m_pCuadricula.Init(this, iDimCuadX, iDimCuadY, InfoCuadricula.FindTipoCuadriculaPorGFX(string.Empty));
            }

            if (retorno != 0)
            {
               m_pCuadricula = null;
            }
         }
      }

      return retorno;
   }

   /// <summary>
   /// Describes how this bicho sits inside another one's grid: its size in cells, from DIMBICHOX
   /// and DIMBICHOY with a default of 0, and its graphic id, which starts as INV_NULO.
   /// </summary>
   private int Init_BichoEnCuadricula(CMsb pMsb)
   {
      int retorno = 0;

      if (pMsb != null)
      {
         m_pInfoBichoEnCuadricula = new TInfoBichoEnCuadricula();
         m_pInfoBichoEnCuadricula.iDimCX = 0;
         m_pInfoBichoEnCuadricula.iDimCY = 0;
         m_pInfoBichoEnCuadricula.IdGfxEnCuad = IdGfxEnCuad.Val.INV_NULO;

         m_pInfoBichoEnCuadricula.iDimCX = pMsb.FindKeyedInt("DIMBICHOX", 0);
         m_pInfoBichoEnCuadricula.iDimCY = pMsb.FindKeyedInt("DIMBICHOY", 0);

         CMsb pItemLibreria = pMsb.FindKey("LIBRERIA");
         if (pItemLibreria != null)
         {
            m_pInfoBichoEnCuadricula.IdGfxEnCuad = InfoCuadricula.FindIdBichoEnCuadPorGFX(pItemLibreria.GetStr());
         }
         // GFX is checked after LIBRERIA, so when both keys are present the GFX value overwrites
         // the LIBRERIA result.
         CMsb pItemGfxCuadricula = pMsb.FindKey("GFX");
         if (pItemGfxCuadricula != null)
         {
            m_pInfoBichoEnCuadricula.IdGfxEnCuad = InfoCuadricula.FindIdBichoEnCuadPorGFX(pItemGfxCuadricula.GetStr());
         }
         else
         {
            m_bGfxEnCuadriculaDependeCompor = true; // Si no se define el item de propiedad "GFX" es que el GFX depende de la postura del CCompor
         }
      }

      return retorno;
   }

   /// <summary>
   /// Compares the name with each notebook colour name, ignoring case, and keeps the first match.
   /// The loop ends at the first hit. If nothing matches, m_ColorPuntoLibreta is left unchanged,
   /// and the method returns 0 in every case.
   /// </summary>
   private int Init_ColorPuntoLibreta(CMsb pMsb)
   {
      int retorno = 0;
      string pszColorPuntoLibreta = pMsb.GetStr();
      Boolean bEncontrado = false;
      for (int i = 0, numColoresLibreta = GetNColoresLibreta(); i < numColoresLibreta && !bEncontrado; i++)
      {
         string pszNombreColorLIbreta = GetNombreColorLibreta(i);
         if (Base.stricmp(pszColorPuntoLibreta, pszNombreColorLIbreta) == 0)
         {
            m_ColorPuntoLibreta = GetColorLibreta(i);
            bEncontrado = true;
         }
      }
      return retorno;
   }

   /// <summary>
   /// Needs an ESC key naming the scenario and an XYZ key with the position, and reports failure
   /// when either one is missing. When XYZ is missing the position is reset to zero.
   /// </summary>
   private int Init_Posicion(CMsb pMsb)
   {
      int retorno = 0;

      CMsb pMsbEscenario = pMsb.FindKey("ESC");
      if (pMsbEscenario != null)
      {
         string pszEsc = pMsbEscenario.GetStr();
         m_nEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszEsc);
         pMsbEscenario = pMsb.FindKey("XYZ");
         if (pMsbEscenario != null)
         {
            pMsbEscenario.GetVector3(ref m_DescPos.Posicion);
         }
         else
         {
            m_DescPos.Posicion = TVector3.Zero;
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      else
      {
         retorno = Base.RET_FAIL_TRAP();
         // Without ESC, the scenario is still given the id that the world returns for the name
         // "Desconocido", so m_nEscenario always receives a value.
         m_nEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("Desconocido");
      }

      return retorno;
   }

   /// <summary>
   /// Creates the logical state manager when a node is given. Attach runs whatever Init returned,
   /// so the manager is bound to the bicho even when the method reports failure.
   /// </summary>
   private int Init_GestorEstadosLogicos(CMsb pMsb)
   {
      int retorno = 0;
      if (pMsb != null)
      {
         m_pGEL = new CGestorEstadosLogicos();
         if (m_pGEL != null)
         {
            retorno = m_pGEL.Init(pMsb);
            m_pGEL.Attach(this);
         }
         else
         {
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      return retorno;
   }

   /// <summary>
   /// SetDebugDummy and ClearDebugDummy wrap the whole body, including the null-node path. The
   /// dummy is registered with the world only when its Init returns 0, but it stays in m_pDummy in
   /// either case.
   /// </summary>
   private int Init_Dummy(CMsb pMsb)
   {
      SetDebugDummy();
      int retorno = 0;
      if (pMsb != null)
      {
         m_pDummy = new CDummy();
         if (m_pDummy != null)
         {
            retorno = m_pDummy.Init(this, pMsb);
            if (retorno == 0)
            {
               Globals.g_pMundo.InsertaDummy(m_pDummy);
            }
         }
         else
         {
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      ClearDebugDummy();
      return retorno;
   }

   /// <summary>
   /// Creates the trailer object for a non-null node and returns the result of its Init. The object
   /// stays in m_pRemolque whatever Init returns.
   /// </summary>
   private int Init_Remolque(CMsb pMsb)
   {
      int retorno = 0;
      if (pMsb != null)
      {
         m_pRemolque = new CRemolque();
         if (m_pRemolque != null)
         {
            retorno = m_pRemolque.Init(this);
         }
         else
         {
            retorno = Base.RET_FAIL_TRAP();
         }
      }
      return retorno;
   }

   private void Init_AlFinalDeTodo()
   {
   }

   /// <summary>
   /// Forwards a message to the current behaviour. If there is none, the message is dropped without
   /// notice.
   /// </summary>
   private void ComporRecibeMensaje(int iMensaje, object objParam)
   {
      if (m_pCompor != null)
      {
         m_pCompor.RecibeMensaje(iMensaje, objParam);
      }
   }

   /// <summary>
   /// Hands the calculation to the object-dropping helper in walkable-drop mode and returns its
   /// answer. That helper takes the position before the sector, the reverse of this method's
   /// parameters, and both are passed by reference so the caller gets the results.
   /// </summary>
   private bool CalculaPosSalidaDeContenedor(CBicho pBicho, ref TSector ppDestSector, ref TVector3 pPos, TAngulo pAng)
   {
      bool retorno = SoltadorObjetos.CalcPosicionSoltarObjeto(this, pBicho, ref pPos, ref ppDestSector, TiposSuelta.SUELTA_EN_CAMINABLE, null, true);
      return retorno;
   }

   /// <summary>
   /// Bit 2 records that the bicho was seen since the last call, and bit 4 holds the published
   /// "being seen" state. Each call copies bit 2 into bit 4 and then clears bit 2. So if bit 2 is
   /// set only before the first call, bit 4 is set after that call and cleared again by the next
   /// one.
   /// </summary>
   private void ActualizaEstoySiendoVisto()
   {
      if (m_Flags.IsSet(2u))
      {
         m_Flags.Set(4u);
      }
      else
      {
         m_Flags.Clear(4u);
      }
      m_Flags.Clear(2u);
   }

   /// <summary>
   /// Replaces the 2D silhouette animator. The previous one is ended first, then a new one is set
   /// up from the node. On success it is made paintable and not maskable, set to use a silhouette,
   /// and m_uTipoSiluetaVirtual becomes 1. On a null node or a failed Init the field becomes null
   /// and m_uTipoSiluetaVirtual is left as it was.
   /// </summary>
   private void CreaSiluetaVirtual_BitmapDummy(CMsb pMsb)
    {
        if (m_pAnimadorSilueta != null)
        {
            m_pAnimadorSilueta.End();
        }
        m_pAnimadorSilueta = new CAnm2D();
        if (pMsb != null && m_pAnimadorSilueta.Init(m_nEscenario, pMsb) == 0)
        {
            m_pAnimadorSilueta.SetPintable(true);
            m_pAnimadorSilueta.SetEsEnmascarable(false);
            m_pAnimadorSilueta.SetVisualGraficoNoPintable(0);
            m_pAnimadorSilueta.SetUsaSilueta();
            m_uTipoSiluetaVirtual = 1u;
        }
        else
        {
            m_pAnimadorSilueta = null;
        }

    }
}
