/*
 * Runs the patrol group's decision logic: following a script line by line, stepping through the
 * steps of a route, taking invasion operations and reacting to sensed events. Each reaction picks
 * the next state with the same three calls: QuitaTrazaSegunEstado, the matching EntraEn method,
 * then CambiaAEstado. These methods share state: the script follower and its m_pStScript record,
 * the route recorder m_RecPatrulla with m_EstadoRec, the current step action m_pAccion and
 * m_EventoInteresante. The file also creates patrol members in a grid around the director and
 * corrects each spot against the map. It ranks targets through a static comparator that relies on
 * statics set just before sorting, and it picks the best patroller or detainee by distance.
 */
using UnityEngine;

public partial class CEntePatrulla : CEnte
{
   /// <summary>
   /// Moves the script on by one line. It resumes an interrupted script, finishes and regroups at
   /// the end, or turns the current line type into a state. Then it advances the script so the next
   /// call reads the following line.
   /// </summary>
   private void SigueScript()
   {
      // GestionoEvento reads this flag right after AsignaScript to decide whether a new script
      // starts now or is skipped. SigueInvasion clears it, and this line sets it again.
      m_pStScript.bDisponibleParaScript = true;

      // Pairs with PausaScript. The flag makes the resume happen once per interruption, and it is
      // cleared before RecontinuaScript runs.
      if (m_bScriptInterrumpido)
      {
         m_bScriptInterrumpido = false;
         m_pSigueScript.RecontinuaScript();
      }

      // At the end of the script the method returns early, so AvanzarScript is not called for a
      // finished script.
      if (m_pSigueScript.IsAtEnd)
      {
         m_pSigueScript.FinalizaScript(m_pStScript);
         SetEstadoGeneral(TEstadoGeneral.STG_Independiente);
         QuitaTrazaSegunEstado();
         EntraEnReagrupando();
         CambiaAEstado(TEstado.ST_Reagrupando);
         return;
      }

      // Every case that changes state removes the current state's trace before entering the new
      // state and switching to it. That order is kept in every branch of this file.
      switch (m_pSigueScript.LineaAct_GetTipo())
      {
         case CScript.TTipoLinea.TL_ESPERAR_TIEMPO:
            QuitaTrazaSegunEstado();
            EntraEnScriptEsperando();
            CambiaAEstado(TEstado.ST_ScriptEsperando);
            break;
         case CScript.TTipoLinea.TL_ESPERAR_INFINITO:
            QuitaTrazaSegunEstado();
            EntraEnScriptEsperandoInfinito();
            CambiaAEstado(TEstado.ST_ScriptEsperandoInfinito);
            break;
         // The named route comes from the world's intendencia and replaces the recorder's route.
         // The broken-patrol flag is cleared so the new route is stepped from scratch by
         // SigueRutaScript.
         case CScript.TTipoLinea.TL_USA_RUTA:
            m_RecPatrulla.CambiaARutaExterna(Globals.g_pMundo.GetIntendencia().GetRuta(m_pSigueScript.LineaAct_GetNombreRuta_UsaRuta()), m_EstadoRec);
            ClrPatrullajeJodido();
            SigueRutaScript();
            break;
         case CScript.TTipoLinea.TL_DISPARA_POS:
            QuitaTrazaSegunEstado();
            EntraEnScriptDisparandoPos();
            CambiaAEstado(TEstado.ST_ScriptDisparandoPos);
            break;
         case CScript.TTipoLinea.TL_IRAPOS:
         case CScript.TTipoLinea.TL_IRAPOSPREDEF:
            QuitaTrazaSegunEstado();
            EntraEnScriptYendo();
            CambiaAEstado(TEstado.ST_ScriptYendo);
            break;
         case CScript.TTipoLinea.TL_SE_FANTASMA:
            QuitaTrazaSegunEstado();
            EntraEnScriptFantasma();
            CambiaAEstado(TEstado.ST_ScriptFantasma);
            break;
         case CScript.TTipoLinea.TL_NOSEAS_FANTASMA:
            QuitaTrazaSegunEstado();
            EntraEnScriptDejandoDeSerFantasma();
            CambiaAEstado(TEstado.ST_ScriptDejandoDeSerFantasma);
            break;
         case CScript.TTipoLinea.TL_SEGUIR_MAPA_INVASION:
            QuitaTrazaSegunEstado();
            EntraEnScriptInvasion();
            CambiaAEstado(TEstado.ST_ScriptInvasion);
            break;
         case CScript.TTipoLinea.TL_SET_INVISIBLE:
            QuitaTrazaSegunEstado();
            EntraEnScriptCambiandoVisibilidad();
            CambiaAEstado(TEstado.ST_ScriptCambiandoVisibilidad);
            break;
         // Scan start and stop lines only send an order to all members. The state does not change,
         // and the script advances below.
         case CScript.TTipoLinea.TL_PONTE_A_ESCANEAR:
            MandaATodos(Escanea());
            break;
         case CScript.TTipoLinea.TL_DEJA_DE_ESCANEAR:
            MandaATodos(DejaDeEscanear());
            break;
         // Any line type not listed above puts the patrol into the ignoring state for that line.
         default:
            QuitaTrazaSegunEstado();
            EntraEnScriptIgnorando();
            CambiaAEstado(TEstado.ST_ScriptIgnorando);
            break;
      }

      // Runs for every line that is not the end of the script, after the new state has been
      // entered.
      m_pSigueScript.AvanzarScript(m_pStScript);
   }

   /// <summary>
   /// TerminaEscala returns false in every case, so this always tries to advance. If
   /// SiguienteEscala finds no actionable step, the patrol goes back to what it was doing.
   /// Otherwise the verb of m_pAccion picks the route sub-state.
   /// </summary>
   private void SigueRutaScript()
   {
      if (!TerminaEscala())
      {
         if (!SiguienteEscala())
         {
            VuelveALoQueHacias();
         }
         else
         {
            switch (m_pAccion.Verbo)
            {
               case CEscala.TVerbo.V_ESPERAR:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaEsperando();
                  CambiaAEstado(TEstado.ST_ScriptRutaEsperando);
                  break;
               case CEscala.TVerbo.V_IR_A_PUNTO:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaYendoAPunto();
                  CambiaAEstado(TEstado.ST_ScriptRutaYendoAPunto);
                  break;
               case CEscala.TVerbo.V_ENCARARSE:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaEncarando();
                  CambiaAEstado(TEstado.ST_ScriptRutaEncarando);
                  break;
               case CEscala.TVerbo.V_IR_A_TRANSFER:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaPasandoPorTransfer();
                  CambiaAEstado(TEstado.ST_ScriptRutaPasandoPorTransfer);
                  break;
               case CEscala.TVerbo.V_TIRARSE_AL_SUELO:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaTirandoseAlSuelo();
                  CambiaAEstado(TEstado.ST_ScriptRutaTirandoseAlSuelo);
                  break;
               case CEscala.TVerbo.V_LEVANTARSE:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaLevantandose();
                  CambiaAEstado(TEstado.ST_ScriptRutaLevantandose);
                  break;
               case CEscala.TVerbo.V_ARRODILLARSE:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaArrodillandose();
                  CambiaAEstado(TEstado.ST_ScriptRutaArrodillandose);
                  break;
               case CEscala.TVerbo.V_LANZAR_TRIGGER:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaLanzandoTrigger();
                  CambiaAEstado(TEstado.ST_ScriptRutaLanzandoTrigger);
                  break;
               case CEscala.TVerbo.V_ENLAZAR_CON_RUTA:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaEnlazandoConRuta();
                  CambiaAEstado(TEstado.ST_ScriptRutaEnlazandoConRuta);
                  break;
               case CEscala.TVerbo.V_POSE_COSTUMBRISTA:
                  QuitaTrazaSegunEstado();
                  EntraEnScriptRutaYendoPoseCostumbrista();
                  CambiaAEstado(TEstado.ST_ScriptRutaYendoPoseCostumbrista);
                  break;
               // Crouch, submerge, emerge and unknown verbs leave the state as it is.
               case CEscala.TVerbo.V_ENCORVARSE:
               case CEscala.TVerbo.V_SUMERGIR:
               case CEscala.TVerbo.V_EMERGER:
               default:
                  break;
            }
         }
      }
   }

   /// <summary>
   /// Takes the next invasion operation into m_Operacion and enters the walking state or the
   /// walking-through-transfer state. Any other operation type leaves the state unchanged. Script
   /// availability is cleared first, so a script arriving in GestionoEvento meanwhile is skipped.
   /// </summary>
   private void SigueInvasion()
   {
      m_pStScript.bDisponibleParaScript = false;
      m_pInvasion.SiguienteOperacion(m_Operacion);

      switch (m_Operacion.Tipo)
      {
         case CInvasion.TipoOperacion.ESCALA:
            QuitaTrazaSegunEstado();
            EntraEnInvasionYendo();
            CambiaAEstado(TEstado.ST_InvasionYendo);
            break;
         case CInvasion.TipoOperacion.ESCALA_CON_TRANSFER:
            QuitaTrazaSegunEstado();
            EntraEnInvasionYendoPorTransfer();
            CambiaAEstado(TEstado.ST_InvasionYendoPorTransfer);
            break;
         default:
            break;
      }
   }

   /// <summary>
   /// Interrupts only when a script is loaded and not already interrupted, so repeated calls
   /// interrupt once. SigueScript later resumes it.
   /// </summary>
   private void PausaScript()
   {
      if (!m_bScriptInterrumpido && m_pSigueScript.TieneScript())
      {
         m_bScriptInterrumpido = true;
         m_pSigueScript.InterrumpeScript();
      }
   }

   /// <summary>
   /// Función maestra para crear un patrullero.
   /// </summary>
   private CBicho CreaPatrullero(string szToken, int iEscenario, TVector3 vPos, float fAngulo, string szAnimacion)
   {
      // Builds a member from a text macro and inserts it into this ente and into the world. Its
      // type is set twice: first with null info, then, after it is linked to this ente, with the
      // info its own patroller returns. The loaded Msb is unloaded only after Init and world
      // insertion have used it.
      CBicho pPatrullero;

      string szMacro = "";

      // InvariantCulture keeps the decimal point a dot in every locale. The f format gives two
      // decimals, so 1.5 becomes 1.50. A null animation becomes MORADO.ANI. AMPL_NORMAL and
      // AMPL_LARGA are fixed at 40 rather than taken from constants.
      szMacro = string.Format(System.Globalization.CultureInfo.InvariantCulture, " MACRO " +
                                          "PATRULLE " +
                                          "Token {0} " +
                                          "PosMundo [ " +
                                          ".XYZ ( {1:f} {2:f} {3:f} ) " +
                                          ".ESC {4} ] " +
                                          "Angulo {5:f} " +
                                          "Anima {6} " +
                                          "Vigilador [ " +
                                          ".LONG_CORTA {7:f} " +
                                          ".LONG_NORMAL {8:f} " +
                                          ".LONG_LARGA {9:f} " +
                                          ".AMPL_CORTA {10:f} " +
                                          ".AMPL_NORMAL {11:f} " +
                                          ".AMPL_LARGA {12:f}] " +
                                          "ENDMACRO",
                                          szToken,
                                          vPos.x,
                                          vPos.y,
                                          vPos.z,
                                          Globals.g_pMundo.GetNameEscenarioMundoVisual(iEscenario),
                                          fAngulo, szAnimacion ?? "MORADO.ANI",
                                          RANGO_VIGILADOR_CORTO,
                                          RANGO_VIGILADOR_NORMAL,
                                          RANGO_VIGILADOR_LARGO,
                                          AMPLI_VIGILADOR_CORTO,
                                          40.0f,
                                          40.0f);

      CMsb pMsb;
      // When there is no game object, the load gets null instead of the mission macro manager.
      CInfoCMsb pInfoFantasma = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(szMacro), Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
      pMsb = pInfoFantasma.GetMsb();

      pPatrullero = new CBicho();
      MiembroInserta(pPatrullero, true);

      pPatrullero.Init(pMsb, null);

      Globals.g_pMundo.MeteBichoEnMundo(pPatrullero);
      Globals.g_pMundo.MeteBichoEnListas(pPatrullero, 0x14DU, true);

      pPatrullero.SetTipoBicho(TipoBicho.TPB_PATRULLERO, null);
      GetPatru(pPatrullero).LigaEntePatrulla(this);
      pPatrullero.SetTipoBicho(TipoBicho.TPB_PATRULLERO, GetPatru(pPatrullero).GetInfoAlescript());

      Globals.g_pGestorCMsb.UnLoadMsb(pInfoFantasma);

      return pPatrullero;
   }

   /// <summary>
   /// Creates a grid of uRows by uCols members placed relative to the director. Each member is
   /// named szToken_row_col. The result is 0, or has bit 0 set if any creation returned null.
   /// </summary>
   private uint CreaPatrullerosEnFormacionColumna(uint uRows, uint uCols, string szToken, int iEscenario, float fAngulo, string szAnimacion)
   {
      uint uRes = 0;
      string curToken = new string(new char[32]);

      float fSepX = GetSepX();
      float fSepY = GetSepY();

      float fPosY = fSepY;

      for (uint i = 0; i < uRows; ++i)
      {
         // Columns are centred on the director's axis. With 3 columns and fSepX 100, X runs 100,
         // 0, -100. The first row sits one fSepY away, and each row adds another fSepY.
         float fPosX = (0.5f * (uCols - 1)) * fSepX;

         for (uint j = 0; j < uCols; ++j)
         {
            curToken = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_{1:D}_{2:D}", szToken, i, j);

            // The descriptor starts with a null sector. PosicionaRespectoA fills only the
            // position, and CorrigePosicionParaBicho then sets a sector or falls back to the
            // director's own position.
            TDescriptorPosicion pDescPos = TDescriptorPosicion.MakeDescPos(TVector3.Zero, null);
            PosicionaRespectoA(GetBichoDirector(), pDescPos, fPosX, fPosY);
            CorrigePosicionParaBicho(pDescPos, GetBichoDirector());

            if (CreaPatrullero(curToken, iEscenario, pDescPos.Posicion, fAngulo, szAnimacion) == null)
            {
               uRes |= 1;
            }

            fPosX -= fSepX;
         }

         fPosY += fSepY;
      }

      return uRes;
   }

   /// <summary>
   /// Fits a proposed position to the map by tracing a move from the origin to it. If the trace
   /// returns false and the result is more than 1 from the origin, the point steps back one unit
   /// toward the origin and the nearest sector is looked up. Otherwise the origin is copied. A null
   /// result sector, or one that is invalid for the director with allied mobility, also falls back
   /// to the origin.
   /// </summary>
   private void CorrigePosicion(TDescriptorPosicion pDescPosRes, TDescriptorPosicion pDescPosOrig)
   {
      CMapa pMapa = pDescPosOrig.pSector.GetMapa();

      // The trace uses TMOV_ALEMAN mobility and may write both the sector and the position of the
      // result through its ref arguments.
      if (!pMapa.TraceLineMoveConMovilidadYEsquivables(pDescPosOrig.Posicion, pDescPosRes.Posicion, pDescPosOrig.pSector, TTipoMovilidad.TMOV_ALEMAN, ref pDescPosRes.pSector, ref pDescPosRes.Posicion, null, null))
      {
         if (GlobalMembers.Dist2Vector(pDescPosOrig.Posicion, pDescPosRes.Posicion) > 1.0f)
         {
            TVector3 v_inc = default;

            GlobalMembers.SubVector(ref v_inc, pDescPosOrig.Posicion, pDescPosRes.Posicion);
            GlobalMembers.NormalizeVector(ref v_inc);

            // Scaling the normalized vector by 1 keeps the step back at exactly one unit.
            GlobalMembers.ScaleVector(ref v_inc, v_inc, 1.0f);

            GlobalMembers.AddVector(ref pDescPosRes.Posicion, pDescPosRes.Posicion, v_inc);
            pDescPosRes.pSector = pMapa.FindSectorCercano(pDescPosOrig.Posicion, pDescPosRes.Posicion, pDescPosOrig.pSector);
         }
         else
         {
            pDescPosRes.CopyFrom(pDescPosOrig);
         }
      }

      if (pDescPosRes.pSector == null || !CSEC.SectorEsValido(pDescPosRes.pSector, (GetBichoDirector()), TTipoMovilidad.TMOV_ALIADO, 0))
      {
         // After this check the result always has the origin's values or a sector that passed
         // SectorEsValido.
         pDescPosRes.CopyFrom(pDescPosOrig);
      }
   }

   private void CorrigePosicionParaBicho(TDescriptorPosicion pDescPos, CBicho pBicho)
   {
      CorrigePosicion(pDescPos, pBicho.GetpDescPos());
   }

   private void PosicionaRespectoA(CBicho pBicho, TDescriptorPosicion Pos, float fOffsetX, float fOffsetY)
   {
      PosicionaRespectoAPosicion(Pos, pBicho.GetpDescPos(), pBicho.GetAngulo(), fOffsetX, fOffsetY);
   }

   /// <summary>
   /// Turns a local offset into a world position. fOffsetY goes along the negative local X axis and
   /// fOffsetX along local Y, then the vector is rotated about Z by the angle. At angle 0 with
   /// fOffsetX 100 and fOffsetY 50, the added vector is (-50, 100, 0). Only Posicion of the result
   /// is written.
   /// </summary>
   private void PosicionaRespectoAPosicion(TDescriptorPosicion pDescPosRes, TDescriptorPosicion pDescPosOrig, TAngulo Ang, float fOffsetX, float fOffsetY)
   {
      TVector3 Vec = new TVector3();
      Vec.x = -fOffsetY;
      Vec.y = fOffsetX;
      Vec.z = 0;

      TVector3 Vec2 = default;

      Ang.SinCos(out float fSin, out float fCos);
      GlobalMembers.RotateVectorZ(ref Vec2, Vec, fCos, fSin);
      GlobalMembers.AddVector(ref pDescPosRes.Posicion, Vec2, pDescPosOrig.Posicion);
   }

   /// <summary>
   /// Simple concepto de mantener la formación, será MANTENER A NUESTROS CHAVALES esperando a que lleguen a su posición
   /// </summary>
   private void MantenerFormacion()
   {
      uint uCurFila;
      // Keeps the modulo from dividing by zero.
      if ((1 + GetRows()) > 0)
      {
         uCurFila = (m_uContadorFormacion++) % (1 + GetRows());
      }
      else
      {
         uCurFila = 0;
      }

      if (uCurFila-- > 0)
      {
         uint Columna = GetCols();
         while (Columna-- != 0)
         {
            if (GetBicho(uCurFila, Columna) != null)
            {
               TDescriptorPosicion pDescPos = GetDescPosGuia(uCurFila, Columna);
               // Each present member in the row is sent to its guide point, with the director's
               // current running mode and posture.
               MandaABichoSiNoVaATransfer(uCurFila, Columna, VeAPuntoEnFormacion(pDescPos, 0, GetPatruDirector().GetCorriendo(), GetPatruDirector().GetPostura()));
            }
         }
      }
   }

   /// <summary>
   /// The event parameter is read as an event id. It is acted on only if it is in the route-change
   /// table and CambiaARutaPorEvento gives any result other than 1. An invalid new route is
   /// abandoned at once. A valid one clears the broken-patrol flag and is followed.
   /// </summary>
   private void CambiaARutaDeEvento()
   {
      uint uEvento = (uint)m_EventoInteresante.GetParam();

      if (EsEventoDeCambioDeRuta(uEvento) && (1 != m_RecPatrulla.CambiaARutaPorEvento(uEvento, m_EstadoRec)))
      {
         if (!m_RecPatrulla.GetRutaActual(m_EstadoRec).TestEsValida())
         {
            m_RecPatrulla.AbandonaRutaExterna(m_EstadoRec);
            return;
         }
         ClrPatrullajeJodido();
         SigueRuta();
      }
   }

   /// <summary>
   /// Advances the recorder and reports whether a step that is not a wait was reached. A wait step
   /// recurses to the next step, so consecutive waits are passed over. m_pAccion keeps the last
   /// step assigned. Exit, stopped and final-route outcomes return false.
   /// </summary>
   private bool SiguienteEscala()
   {
      bool bArremangate = false;

      switch (m_RecPatrulla.Avanzar(m_EstadoRec))
      {
         case CRuta.TAccionAlAvanzar.TA_SEGUIR:
            m_pAccion = m_RecPatrulla.GetEscala(m_EstadoRec).m_pAccion;
            bArremangate = (m_pAccion.Verbo != CEscala.TVerbo.V_ESPERAR) || SiguienteEscala();
            break;
         case CRuta.TAccionAlAvanzar.TA_EXIT:
            m_RecPatrulla.AbandonaRutaExterna(m_EstadoRec);
            break;
         // A stopped route marks the patrol as broken and stores the director's current position
         // and angle as its rest pose.
         case CRuta.TAccionAlAvanzar.TA_STOPPED:
            SetPatrullajeJodido();
            m_DescPosReposo.CopyFrom(GetDescPosDirector());
            m_AngReposo.CopyFrom(GetAnguloDirector());
            break;
         case CRuta.TAccionAlAvanzar.TA_RUTA_FINAL:
            QuitaTrazaSegunEstado();
            EntraEnPatrullandoEnlazandoConRutaFinal();
            CambiaAEstado(TEstado.ST_PatrullandoEnlazandoConRutaFinal);
            break;
         default:
            break;
      }

      return bArremangate;
   }

   private bool TerminaEscala()
   {
      return false;
   }

   /// <returns>
   /// True si el evento interesante ha cambiado respecto al que había
   /// </returns>
   private bool GestionoEvento()
   {
      bool bVolverAEmpezar;
      CEvento Backup = new CEvento();
      Backup.CopyFrom(m_EventoInteresante);

      do
      {
         bVolverAEmpezar = false;
         m_EventoInteresante.CopyFrom(m_Sentidos.DameYSacaEventoInteresante());

         switch (m_EventoInteresante.GetTipo())
         {
            // NINGUNO restores the saved event, so an empty queue leaves m_EventoInteresante as it
            // was before the call.
            case CEvento.TTipoEvento.NINGUNO:
               m_EventoInteresante.CopyFrom(Backup);
               break;
            case CEvento.TTipoEvento.VEO_ESPIA:
            case CEvento.TTipoEvento.VEO_CHICA:
            case CEvento.TTipoEvento.VDU_ESPIA:
            case CEvento.TTipoEvento.VDU_CHICA:
               // A sighted spy or girl carrying the PAPALARGO visibility flag is skipped, and the
               // next event is read.
               if (!m_EventoInteresante.GetBicho().GetFlagsVisibilidad().IsSet(CBicho.FLAG_VISIBILIDAD_PAPALARGO))
               {
                  QuitaTrazaSegunEstado();
                  EntraEnConflictoApuntando();
                  CambiaAEstado(TEstado.ST_ConflictoApuntando);
               }
               else
               {
                  bVolverAEmpezar = true;
               }
               break;
            case CEvento.TTipoEvento.VEO_ALIADO:
            case CEvento.TTipoEvento.VEO_ALIADO_CHUSMA:
            case CEvento.TTipoEvento.VDU_ALIADO:
            case CEvento.TTipoEvento.VDU_ALIADO_CHUSMA:
            case CEvento.TTipoEvento.VEO_MORSA_AGRESIVA:
               QuitaTrazaSegunEstado();
               EntraEnConflictoApuntando();
               CambiaAEstado(TEstado.ST_ConflictoApuntando);
               break;
            case CEvento.TTipoEvento.VEO_VEHICULO_ALIADO:
               QuitaTrazaSegunEstado();
               EntraEnConflictoApuntando();
               CambiaAEstado(TEstado.ST_ConflictoApuntando);
               break;
            case CEvento.TTipoEvento.OIGO_SENUELO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoSenueloYendo();
               CambiaAEstado(TEstado.ST_AtendiendoSenueloYendo);
               break;
            case CEvento.TTipoEvento.OIGO_DISPARO_ALIADO:
            case CEvento.TTipoEvento.OIGO_EXPLOSION:
            case CEvento.TTipoEvento.OIGO_VOZ_ALARMA:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoSonidoEncarando();
               CambiaAEstado(TEstado.ST_AtendiendoSonidoEncarando);
               break;
            case CEvento.TTipoEvento.OIGO_GOLPE_PARED:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoGolpeEncarando();
               CambiaAEstado(TEstado.ST_AtendiendoGolpeEncarando);
               break;
            case CEvento.TTipoEvento.OIGO_CAER_CUERPO:
            case CEvento.TTipoEvento.OIGO_MOVIMIENTO_PERSONA:
            case CEvento.TTipoEvento.OIGO_MOVIMIENTO_PERRO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoMovimientoEncarando();
               CambiaAEstado(TEstado.ST_AtendiendoMovimientoEncarando);
               break;
            case CEvento.TTipoEvento.VEO_MUERTO_DESCONOCIDO:
            case CEvento.TTipoEvento.VEO_ALIADO_MUERTO_DESCONOCIDO:
            case CEvento.TTipoEvento.VEO_MUERTO_CONOCIDO:
            case CEvento.TTipoEvento.VEO_ALIADO_MUERTO_CONOCIDO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoCadaverYendo();
               CambiaAEstado(TEstado.ST_AtendiendoCadaverYendo);
               break;
            case CEvento.TTipoEvento.VEO_PISADAS:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoPisadas();
               CambiaAEstado(TEstado.ST_AtendiendoPisadas);
               break;
            case CEvento.TTipoEvento.MSG_TE_DISTRAIGO:
               QuitaTrazaSegunEstado();
               EntraEnDistraido();
               CambiaAEstado(TEstado.ST_Distraido);
               break;
            // A route change is applied inline and does not end the loop, so other events queued
            // behind it are still handled.
            case CEvento.TTipoEvento.MSG_CAMBIA_RUTA:
               CambiaARutaDeEvento();
               bVolverAEmpezar = true;
               break;
            case CEvento.TTipoEvento.VEO_MISIONERO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoCivilYendo();
               CambiaAEstado(TEstado.ST_AtendiendoCivilYendo);
               break;
            case CEvento.TTipoEvento.VEO_ATONTADO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoAtontadoYendo();
               CambiaAEstado(TEstado.ST_AtendiendoAtontadoYendo);
               break;
            case CEvento.TTipoEvento.VEO_ATADOYAMORDAZADO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoAtadoYAmordazadoYendo();
               CambiaAEstado(TEstado.ST_AtendiendoAtadoYAmordazadoYendo);
               break;
            case CEvento.TTipoEvento.VEO_TIOENPELOTAS:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoTioEnPelotasYendo();
               CambiaAEstado(TEstado.ST_AtendiendoTioEnPelotasYendo);
               break;
            case CEvento.TTipoEvento.VEO_TABACO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoTabacoYendo();
               CambiaAEstado(TEstado.ST_AtendiendoTabacoYendo);
               break;
            case CEvento.TTipoEvento.VEO_BOTELLA:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoBotellaYendo();
               CambiaAEstado(TEstado.ST_AtendiendoBotellaYendo);
               break;
            // If the script record is available after assignment, the general state switches to
            // script mode, every member is told to stop what it is doing, and the first line runs
            // now. Otherwise the message is dropped and the next event is read.
            case CEvento.TTipoEvento.MSG_EJECUTA_SCRIPT:
               m_pSigueScript.AsignaScript((TMsgEjecutaScript)(m_EventoInteresante.GetParam()), m_pStScript);

               if (m_pStScript.bDisponibleParaScript)
               {
                  SetEstadoGeneral(TEstadoGeneral.STG_SiguiendoScript);
                  MandaATodos(DejaLoQueHaces());
                  SigueScript();
               }
               else
               {
                  bVolverAEmpezar = true;
               }
               break;
            case CEvento.TTipoEvento.VEO_ALIADO_FACIL:
            case CEvento.TTipoEvento.VEO_ALIADO_CHUSMA_FACIL:
            case CEvento.TTipoEvento.VDU_ALIADO_FACIL:
            case CEvento.TTipoEvento.VDU_ALIADO_CHUSMA_FACIL:
               QuitaTrazaSegunEstado();
               EntraEnMirandoAliado();
               CambiaAEstado(TEstado.ST_MirandoAliado);
               break;
            case CEvento.TTipoEvento.MSG_FINALIZA_SCRIPT:
               SetEstadoGeneral(TEstadoGeneral.STG_Independiente);
               QuitaTrazaSegunEstado();
               EntraEnReagrupando();
               CambiaAEstado(TEstado.ST_Reagrupando);
               break;
            case CEvento.TTipoEvento.MSG_TROPEZADO_CON_CABLE:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoCable();
               CambiaAEstado(TEstado.ST_AtendiendoCable);
               break;
            case CEvento.TTipoEvento.VEO_TRAMPA_FOSO:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoFosoYendo();
               CambiaAEstado(TEstado.ST_AtendiendoFosoYendo);
               break;
            case CEvento.TTipoEvento.VEO_MOLOTOV:
               QuitaTrazaSegunEstado();
               EntraEnAtendiendoMolotov();
               CambiaAEstado(TEstado.ST_AtendiendoMolotov);
               break;
            // Event types not listed above are skipped.
            default:
               bVolverAEmpezar = true;
               break;
         }
      } while (bVolverAEmpezar);

      return !(Backup == m_EventoInteresante);
   }

   /// <summary>
   /// Testea si un evento está en la tabla de eventos de cambio de ruta, con lo que se le
   /// puede hacer caso a dicho evento cambiando a ruta por evento
   /// </summary>
   /// <param name="uEvento">El evento en el que se está interesado</param>
   private bool EsEventoDeCambioDeRuta(uint uEvento)
   {
      return ElementoEnVector(uEvento, m_pauEventosCambioRuta, m_uCantEventosCambioRuta);
   }

   /// <summary>
   /// Calcula las posiciones alrededor de un punto central según un semicírculo, orientado respecto
   /// a la posición del jefe. Se colocan a una distancia aleatoria de 60--72 cm del centro
   /// </summary>
   /// <param name="pFinal">Descriptor de posición resultante</param>
   /// <param name="pCentro">La posición central</param>
   /// <param name="uNumPos">La posición dentro de la formación</param>
   /// <param name="uCantPos">La cantidad total de posiciones</param>
   /// <param name="bCercano">Verdad si el semicírculo se orienta hacia el jefe</param>
   private void CalculaFormacionEnSemicirculo(TDescriptorPosicion pFinal, TDescriptorPosicion pCentro, uint uNumPos, uint uCantPos, bool bCercano)
   {
      TVector3 v_inc = new TVector3();
      TDescriptorPosicion pDescPosDirector = GetDescPosDirector();

      if (bCercano)
      {
         GlobalMembers.SubVector(ref v_inc, pDescPosDirector.Posicion, pCentro.Posicion);
      }
      else
      {
         GlobalMembers.SubVector(ref v_inc, pCentro.Posicion, pDescPosDirector.Posicion);
      }

      GlobalMembers.NormalizeVector(ref v_inc);
      // entre 60 y 72 cm
      GlobalMembers.ScaleVector(ref v_inc, v_inc, 60.0f + m_Random.GetRandUnsigned(12, 0));

      float fSeno, fCoseno;
      Unity.Mathematics.math.sincos((Mathf.PI / 2.0f) - (Mathf.PI / uCantPos * uNumPos), out fSeno, out fCoseno);

      // transformación del vector de incremento y aplicacion de la misma con traslacion aniadida al punto origen
      GlobalMembers.RotateVectorZ(ref pFinal.Posicion, v_inc, fCoseno, fSeno);
      GlobalMembers.AddVector(ref pFinal.Posicion, pFinal.Posicion, pCentro.Posicion);
   }

   /// <summary>
   /// Añade a la lista de DETENIDOS
   /// </summary>
   /// <param name="pBichoDetenido"></param>
   private void InsertarDetenido(CBicho pBichoDetenido)
   {
      MiembroInserta(pBichoDetenido, 1);
   }

   /// <summary>
   /// Saca un miembro de las listas del ente
   /// </summary>
   /// <param name="pBichoDetenido"></param>
   private void EliminarDetenido(CBicho pBichoDetenido)
   {
      MiembroSaca(pBichoDetenido);
   }

   /// <summary>
   /// Cambia el estado de nerviosos de la patrulla y lo propaga a sus miembros
   /// </summary>
   /// <param name="bNerviosos"></param>
   private void SetNerviosos(bool bNerviosos)
   {
      bool bOldNerviosos = m_bNerviosos;
      m_bNerviosos = bNerviosos;
      m_Sentidos.SetIgnoraTipo(CEvento.TTipoEvento.VEO_TRANSFER, !m_bNerviosos);

      if (bNerviosos)
      {
         m_iTimerNerviosos = m_iParGlobalTiempoNerviosos;
      }
      else
      {
         m_iTimerNerviosos = 0;
      }

      if (m_bNerviosos != bOldNerviosos)
      {
         uint i = GetCantBichos();
         while (i-- != 0)
         {
            if (bNerviosos)
            {
               GetBicho(i).GetFlags2().Set(CBicho.TFlags2.FL_ESTOY_NERVIOSO);
            }
            else
            {
               GetBicho(i).GetFlags2().Clear(CBicho.TFlags2.FL_ESTOY_NERVIOSO);
            }
         }
      }
   }

   /// <summary>
   /// Scans all member indexes and considers only those with a detainee. If none exists, the
   /// returned target is left as newly constructed. Indexes run downward and the comparison is
   /// strict, so on equal distances the higher index wins.
   /// </summary>
   private CTargetVisto DetenidoMasCercanoADirector()
   {
      CTargetVisto resTarget = new CTargetVisto();

      float fDistMin = float.MaxValue;

      uint i = GetCantBichos();
      while (i-- != 0)
      {
         CBicho pBichoDetenido = GetDetenido(i);

         if (pBichoDetenido != null)
         {
            float fCurrDist = Misc.Dist2Bichos(GetBichoDirector(), pBichoDetenido);

            if (fCurrDist < fDistMin)
            {
               fDistMin = fCurrDist;
               resTarget.Asigna(pBichoDetenido);
            }
         }
      }

      return resTarget;
   }

   /// <summary>
   /// True once targets plus detainees reach the number of patrollers. With 3 patrollers, 2 targets
   /// and 1 detainee, it returns true.
   /// </summary>
   private bool HayDemasiadosTargets()
   {
      return GetCantPatrulleros() <= (m_Sentidos.GetTargets().Cuenta() + GetCantDetenidos());
   }

   /// <summary>
   /// ORs over every seen target with no early exit. A target with its own initiative, one that
   /// cannot be detained or one being shot at makes the result true. An empty list gives false.
   /// </summary>
   private bool AlgunTargetNoPuedeSerDetenido()
   {
      bool bNoPuedeSerDetenido = false;

      for (CLinkedListIterator<CTargetVisto> itTargetVisto = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true); !itTargetVisto.IsAtEnd; itTargetVisto++)
      {
         CBicho pTargetVistoBicho = ((CTargetVisto)itTargetVisto).GetBichoAunqueSeaDummy();

         bNoPuedeSerDetenido |= pTargetVistoBicho.CompruebaTienesIniciativaPropia() || !pTargetVistoBicho.CompruebaPuedesSerDetenido() || pTargetVistoBicho.GetEncuesta().CompruebaTeEstanDisparando();
      }

      return bNoPuedeSerDetenido;
   }

   /// <summary>
   /// True if any seen target is a vehicle. An empty list gives false.
   /// </summary>
   private bool AlgunTargetEsUnVehiculo()
   {
      bool bHayVehiculoEncima = false;
      for (CLinkedListIterator<CTargetVisto> itTargetVisto = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true); !itTargetVisto.IsAtEnd; itTargetVisto++)
      {
         CBicho pTargetVistoBicho = ((CTargetVisto)itTargetVisto).GetBichoAunqueSeaDummy();
         bHayVehiculoEncima |= pTargetVistoBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO;
      }

      return bHayVehiculoEncima;
   }

   /// <summary>
   /// The comparator is static, so the director's position and scenario index are stored in statics
   /// before sorting, and they must be set first. Without a director position the list is not
   /// sorted.
   /// </summary>
   private void OrdenaTargetsPorDistancia()
   {
      s_pDescPosDirector = GetpDescPosDirector();

      if (s_pDescPosDirector != null)
      {
         // los targets en el mismo escenario que el jefe se consideran más cercanos que los de otros escenarios
         s_IndiceEscenarioDirector = s_pDescPosDirector.pSector.GetIndiceEscenario();
         m_Sentidos.OrdenaTargets(distancia);
      }
   }

   /// <summary>
   /// When both targets are in the director's scenario, it returns true if Target1 is farther than
   /// Target2, for example 100 against 50. Otherwise it returns true exactly when Target2 is in the
   /// director's scenario, so two targets both outside that scenario give false.
   /// </summary>
   private static bool distancia(CTargetVisto Target1, CTargetVisto Target2)
   {
      int iIndiceTarget1 = Target1.GetpDescPos().pSector.GetIndiceEscenario();
      int iIndiceTarget2 = Target2.GetpDescPos().pSector.GetIndiceEscenario();
      bool bRes;

      if (iIndiceTarget1 == s_IndiceEscenarioDirector && iIndiceTarget2 == s_IndiceEscenarioDirector)
      {
         bRes = GlobalMembers.Dist2Vector(s_pDescPosDirector.Posicion, Target1.GetpDescPos().Posicion) > GlobalMembers.Dist2Vector(s_pDescPosDirector.Posicion, Target2.GetpDescPos().Posicion);
      }
      else
      {
         bRes = iIndiceTarget2 == s_IndiceEscenarioDirector;
      }

      return bRes;
   }

   /// <summary>
   /// Replaces the target with the last entry in the sensed list for the same creature, or keeps
   /// the argument if there is none. If that target stands in a pedestrian auto-transfer sector
   /// with transfer info, it is reassigned to the transfer's destination sector and position.
   /// </summary>
   private CTargetVisto ActualizaTarget(CTargetVisto Target)
   {
      CTargetVisto NewTarget = Target;

      // Miramos a ver si la info del Target está actualizada por el tema de los AT's
      CLinkedListIterator<CTargetVisto> Iter;
      for (Iter = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true); !Iter.IsAtEnd; Iter++)
      {
         if (Target.GetBichoAunqueSeaDummy() == ((CTargetVisto)Iter).GetBichoAunqueSeaDummy())
            NewTarget = (CTargetVisto)Iter;
      }

      // Miramos a ver si el target se ha metido en el AT (sólo para el caso de un AT de peatones)
      TSector pSector = NewTarget.GetpDescPos().pSector;
      if (pSector.EsAutoTransferPeatones())
      {
         CAutoTransfers.TATInfo pATInfo = Globals.g_pMundo.GetAutoTransferInfo(pSector);

         if (pATInfo != null)
         {
            TBichoVisto BichoAux = new TBichoVisto(NewTarget.GetBichoAunqueSeaDummy(), pATInfo.GetSectorDestino(), pATInfo.GetPosicionDestino());
            NewTarget.Asigna(BichoAux);
         }
      }

      return NewTarget;
   }

   /// <summary>
   /// m_pAccion must hold a trigger action. Otherwise the cast throws InvalidCastException. The
   /// trigger id is fired through the world's intendencia.
   /// </summary>
   private void LanzaTriggerRuta()
   {
      CEscala.TAcc_LanzarTrigger pAccLanzarTrigger = (CEscala.TAcc_LanzarTrigger)(object)(m_pAccion);
      Globals.g_pMundo.GetIntendencia().LanzarEvento(pAccLanzarTrigger.uTrigger);
   }

   /// <summary>
   /// m_pAccion must hold a route-link action. The recorder switches to the route it names.
   /// </summary>
   private void EnlazaConRuta()
   {
      CEscala.TAcc_EnlazarConRuta pAccEncadenarRuta = (CEscala.TAcc_EnlazarConRuta)(object)(m_pAccion);
      m_RecPatrulla.CambiaALaRuta(pAccEncadenarRuta.sRuta, m_EstadoRec);
   }

   private void EnlazaConRutaFinal()
   {
      m_RecPatrulla.EnlazaConRutaFinal(m_EstadoRec);
   }

   /// <summary>
   /// Returns the index of the patroller with the lowest metric below 1e8, skipping patrollers that
   /// were just given a target. It returns uint.MaxValue if none qualifies. On ties, the higher
   /// index wins because indexes run downward and the comparison is strict.
   /// </summary>
   private uint MejorPatrulleroParaTarget(CTargetVisto pTarget)
   {
      float minDist2 = 1e+08f;
      const uint KNingunPatrullero = uint.MaxValue;
      uint MejorMMAPat = KNingunPatrullero;

      uint i = GetCantBichos();
      while (i-- != 0)
      {
         float fDist2;
         CPatrullero pPatrullero = GetPatru(i);
         if (pPatrullero != null && !pPatrullero.TargetRecienAsignado())
         {
            if ((fDist2 = Metrica(pPatrullero, pTarget)) < minDist2)
            {
               minDist2 = fDist2;
               MejorMMAPat = i;
            }
         }
      }

      return MejorMMAPat;
   }

   /// <summary>
   /// Same search as MejorPatrulleroParaTarget, but without skipping patrollers that were just
   /// given a target.
   /// </summary>
   private uint PatrulleroMasCercanoA(CTargetVisto pTarget)
   {
      float minDist2 = 1e+08f;
      const uint KNingunPatrullero = uint.MaxValue;
      uint MejorMMAPat = KNingunPatrullero;

      uint i = GetCantBichos();
      while (i-- != 0)
      {
         float fDist2;
         CPatrullero pPatrullero = GetPatru(i);
         if (pPatrullero != null)
         {
            if ((fDist2 = Metrica(pPatrullero, pTarget)) < minDist2)
            {
               minDist2 = fDist2;
               MejorMMAPat = i;
            }
         }
      }

      return MejorMMAPat;
   }

   /// <summary>
   /// Outside script mode, corpses are always attended. While a script runs, its own flag decides.
   /// </summary>
   private bool AtiendoCadaveres()
   {
      return GetEstadoGeneral() != TEstadoGeneral.STG_SiguiendoScript || m_pSigueScript.Fl_AtenderCadaveres();
   }
}
