/// <summary>
/// Parses a group script from the "ORDENES" list of a CMsb tree into an array of typed line
/// objects, resolves jump labels to line indices and serves as the interpreter's line source. Init
/// must run first: it releases any previous lines, clears the fields, builds one line per
/// "!"-started token run, appends a FIN line and sets IsOk only when everything parsed. At run
/// time, AvanzaHastaPrimLineaEjecutable skips labels and remarks, performs GOTO, GOSUB, RETURN and
/// the visor commands itself, and stops on any other line type. The caller then reads that line
/// through the Linea_Get accessors. GOSUB return points live in a fixed ten-entry stack shared by
/// that method and EjecutarLineaCambioFlujo. Serialise stores the flags, counters and stack but not
/// the parsed lines.
/// </summary>
public class CScriptDeGrupo
{
    /// <summary>
    /// Passed as the context name to the shared condition, criteria, flags and position parsers,
    /// together with the owning group's name.
    /// </summary>
    private const string NOMBRE = "SCRIPT_DE_GRUPO";
    /// <summary>
    /// The enum's single value sizes m_aPilaGosub, and MeterEnPilaGosub ignores any push once that
    /// many return points are stored.
    /// </summary>
    enum TAM_PILA_GOSUB   {TAM_PILA_GOSUB = 10}		// Es el máximo de SUB encadenadas posibles.

    /// <summary>
    /// Init_Linea turns a keyword's index in its aux table straight into this enum, so each value
    /// must keep the same position as its keyword there. TL_CANT_TIPOS_LINEA bounds that search,
    /// and TL_INDEFINIDO marks a keyword that matched nothing.
    /// </summary>
    public enum TTipoLinea : uint
    {
        /// <summary>
        /// Must stay 0 because aux[0] is "GOTO"; every following value relies on the same
        /// one-to-one ordering.
        /// </summary>
        TL_GOTO = 0
        , TL_GOSUB
        , TL_ETIQUETA
        , TL_REM
        , TL_RETURN
        , TL_ESPERAR_TIEMPO
        , TL_ESPERAR_INFINITO
        , TL_ESPERAR_CONDICION
        , TL_LANZAR_SCRIPT
        , TL_FINALIZAR_SCRIPT
        , TL_LANZAR_EVENTO
        , TL_ON_GOTO
        , TL_ON_GOSUB
        , TL_FIN
        , TL_BREAKPOINT
        , TL_GLOG
        , TL_ACTIVA_FLAGS
        , TL_DESACTIVA_FLAGS
        , TL_ENGANCHA_VISOR_EN_BICHO
        , TL_CENTRA_VISOR_EN_POS
        , TL_DESENGANCHA_VISOR
        , TL_SET_FORMATO_VISORES
        , TL_SET_ZOOM_VISOR
        , TL_SET_NEXT_CAMARA_VISOR
        , TL_SET_PREV_CAMARA_VISOR
        , TL_SET_FLAG_INTENDENCIA
        , TL_NOTIFICA_APLICACION
        , TL_ELIMINA_ON_GOTOGOSUB
        , TL_CANT_TIPOS_LINEA
        , TL_INDEFINIDO = 0xffffffff
    };

    // Estructuras de datos propias de un script_de_grupo (para dentro de un TGestorScriptsGrupo)

    public class TLinea
    {
        /// <summary>
        /// Set by each Init_Linea* method right after construction; the constructor's TL_INDEFINIDO
        /// value only survives if nothing assigns it.
        /// </summary>
        public TTipoLinea Tipo;         // indica el tipo de linea
        public TLinea()
        {
            Tipo = TTipoLinea.TL_INDEFINIDO;
        }

        /// <summary>
        /// Hook run for every line by CScriptDeGrupo.PostCargaBichos, where 0 means success. Only
        /// the two line types that own a TCriSelBi override it.
        /// </summary>
        public virtual int PostCargaBichos()
        {
            return 0;
        }
    };

    /// <summary>
    /// Line built from a LANZAR_SCRIPT keyword: the first parameter is a script name, an optional
    /// second one is a selection criterion and an optional third one is a keyed option block.
    /// </summary>
    public class TLineaLanzarScript : TLinea
    {
        /// <summary>
        /// Obtained from m_pGrupoScript.GetNumScript; a result of 0xffffffff makes loading fail.
        /// </summary>
        public uint nScript;                     // Número del script a lanzar

        /// <summary>
        /// Read from the USAR_CRISELBI_SCRIPT_SINO key of the third parameter; it stays false when
        /// that parameter or key is absent.
        /// </summary>
        public bool bUsarCriSelBiScriptSiNo;
        /// <summary>
        /// Read from the EJECUTAR_SCRIPT_A_TODA_COSTA key of the third parameter, with the same
        /// false default.
        /// </summary>
        public bool bEjecutarScriptATodaCosta;
        /// <summary>
        /// Stays null unless the line has a second parameter, which PostCargaBichos accounts for by
        /// returning 0.
        /// </summary>
        public TCriSelBi pCriSelBi;

        public TLineaLanzarScript()
        {
            pCriSelBi = null;
            bUsarCriSelBiScriptSiNo = false;
            bEjecutarScriptATodaCosta = false;
        }

        public override int PostCargaBichos()
        {
            int nResul = 0;
            if (pCriSelBi != null)
                nResul = pCriSelBi.PostCargaBichos();
            return nResul;
        }
    };

    /// <summary>
    /// Line built from FINALIZAR_SCRIPT. Its one required parameter is parsed into pCriSelBi, so
    /// after a successful load the criterion is set.
    /// </summary>
    public class TLineaFinalizarScript : TLinea
    {
        public TCriSelBi pCriSelBi; // Criterio de selección de bicho

        public TLineaFinalizarScript()
        {
            pCriSelBi = null;
        }

        public override int PostCargaBichos()
        {
            if (pCriSelBi != null)
                return pCriSelBi.PostCargaBichos();
            else
                return 0;
        }
    };


    public class TLineaEsperarTiempo : TLinea
    {
        /// <summary>
        /// Filled with GetInt from the first parameter; a line without one fails to load.
        /// </summary>
        public int iTiempo;
    }

    public class TLineaEsperarCondicion : TLinea
    {
        /// <summary>
        /// Filled by Scripts_IncludeInterno.Init_Condicion from the first parameter, which is
        /// required.
        /// </summary>
        public TCondicion pCondicion;       // Puntero a la condcion a chequear.

        public TLineaEsperarCondicion() { pCondicion = null; }
    };

    /// <summary>
    /// Shared by GOTO, GOSUB, ON_GOTO and ON_GOSUB lines. The label is the first parameter and an
    /// optional condition is the second.
    /// </summary>
    public class TLineaGoto : TLinea
    {
        public string szEtiqueta;         // a donde saltar
        /// <summary>
        /// Starts as uint.MaxValue and is set by Init_Lineas to the label line's index plus one, so
        /// execution resumes after the label. For example, a label at index 4 gives 5.
        /// </summary>
        public uint nLinea;                 // Valor calculado que representa la linea a la cual saltar.
        public bool bGosub;                 // OJO!!! BOLEANO para no usar CONVERT TO BOOLEAN.
        /// <summary>
        /// For GOTO and GOSUB, a null condition means the jump always happens in
        /// AvanzaHastaPrimLineaEjecutable. ON_GOTO and ON_GOSUB conditions are handed to the caller
        /// through Linea_GetCondicion.
        /// </summary>
        public TCondicion pCondicion;       // Condicion de cambio de flujo
        public TLineaGoto() { pCondicion = null; }
    };
    
    /// <summary>
    /// Also used for ELIMINA_ON_GOTOGOSUB lines. Label resolution and the duplicate check only look
    /// at TL_ETIQUETA lines, so those lines are never jump targets.
    /// </summary>
    public class TLineaEtiqueta : TLinea
    {
        public string szEtiqueta;         
    }
    
    public class TLineaSetFlagIntendencia : TLinea
    {
        /// <summary>
        /// Copied verbatim from the first parameter and returned by Linea_GetFlagIntendencia.
        /// </summary>
        public string szNombre;
    }

    public class TLineaGlog : TLinea
    {
        /// <summary>
        /// Text returned unchanged by Linea_GetLitGlog.
        /// </summary>
        public string szLit;
    }
    
    public class TLineaNotificaAplicacion : TLinea
    {
        /// <summary>
        /// Text returned unchanged by Linea_GetLitNotificaAplicacion.
        /// </summary>
        public string szLit;
    }

    public class TLineaLanzarEvento : TLinea
    {
        /// <summary>
        /// Result of Base.Str2Fli applied to the first parameter's text.
        /// </summary>
        public uint uEv; // Evento a lanzar
    }

    public class TLineaFlags : TLinea
    {
        /// <summary>
        /// Used for both ACTIVA_FLAGS and DESACTIVA_FLAGS and filled by
        /// Init_FlagsEstadoPublicoGrupo. Linea_GetFlags returns its packed GetVal value, and the
        /// line type tells the caller whether to set or clear them.
        /// </summary>
        public CFlags Flags;            // Conjunto de flags activables
        public TLineaFlags() { Flags = new CFlags(); }
    }

    public class TLineaCentraVisorEnPos : TLinea
    {
        public uint nVisor;		// Número de visor que se centrará.
        /// <summary>
        /// Filled by Scripts_IncludeInterno.Init_DPos. At execution only Posicion.x and Posicion.y
        /// are passed on to VisorVeAPunto.
        /// </summary>
        public TDescriptorPosicion DPos;	// Descriptor de la posición en la que se centrará el visor

        public TLineaCentraVisorEnPos() { DPos = new TDescriptorPosicion(); }
    };

    public class TLineaEnganchaVisorEnBicho : TLinea
    {
        public uint nVisor;		        // Número de visor que enganchará en el bicho
        /// <summary>
        /// Resolved from a name with SetBicho while loading; a line whose pBicho stays null fails
        /// to load.
        /// </summary>
        public TBichoToken Bicho;		// Bicho a engancharse

        public TLineaEnganchaVisorEnBicho() { Bicho = new TBichoToken(); }
    };

    public class TLineaDesenganchaVisor : TLinea
    {
        public uint nVisor;		        // Número de visor que desenganchará del bicho
    };

    public class TLineaSetFormatoVisores : TLinea
    {
        /// <summary>
        /// Cast to int when passed to SetFormatoEscritorio.
        /// </summary>
        public uint nFormato;		        // Formato de los visores
    };

    public class TLineaSetZoomVisor : TLinea
    {
        public float fZoom;			// el zoom a poner.
        public uint nVisor;        	// numero de visor a poner el zoom.
    };

    /// <summary>
    /// SET_PREV_CAMARA_VISOR lines reuse this class as well; only the Tipo value tells the two
    /// commands apart.
    /// </summary>
    public class TLineaSetNextCamaraVisor : TLinea
    {
        public uint nVisor;        	// numero de visor.
    };


    public CScriptDeGrupo()
    {
        // A false m_bOk makes End a no-op until Init succeeds.
        m_bOk = false;
    }

    public void Dispose()
    {
        // Only releases the lines if the last Init succeeded, because End checks IsOk.
        End();
    }

    /// <summary>
    /// Returns 0 on success and 1 when "ORDENES" is missing or any of its lines fails to parse. On
    /// failure IsOk stays false, so a later End skips LiberaVars; the partial line table is only
    /// dropped by the next Init's BorraVars.
    /// </summary>
    public int Init(CGrupoScript pGrupoScript, CMsb pMsb)
    {
        int nResul = 0;

        // Calling End first releases the lines of a previous successful Init before the fields are
        // reset.
        End();

        // Besides clearing the line table, this resets the GOSUB stack pointer, so no return point
        // carries over from an earlier load.
        BorraVars();

        m_pGrupoScript = pGrupoScript;

        if (nResul == 0)
        {
            CMsb pMsb2 = pMsb.FindKey("ORDENES");
            int nResul2 = 1;
            if (pMsb2 != null)
                nResul2 = Init_Lineas(pMsb2);


            // A present list that failed to parse and a missing list both end as 1; nResul2 only
            // matters when the list exists.
            if ((pMsb2 != null) && (nResul2 != 0))
                nResul = 1;

            if (pMsb2 == null)
                nResul = 1;
        }

        if (nResul == 0)
        {
            // Optional key whose value defaults to 0 when absent; callers read it through
            // GetValorContadorDispMata.
            CMsb pMsb2 = pMsb.FindKey("CONTADOR_DISPAROS_MATA");
            if (pMsb2 != null)
                m_iValorContadorDispMata = pMsb2.GetInt();
            else
                m_iValorContadorDispMata = 0;
        }

        if (nResul == 0)
        {
            m_bOk = true;
        }

        return nResul;
    }


    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }


    public bool IsOk()
    {
        return m_bOk;
    }

    public int PostCargaBichos()
    {
        int nResul = 0;
        for (uint u = 0; (u < m_uCantLineas) && (nResul == 0); u++)
            nResul = m_papLineas[u].PostCargaBichos();

        return nResul;
    }
    
    //Retorna la linea nLinea del script.
    public TLinea GetLinea(uint nLinea)
    {
        // No range check beyond the array's own, so an index at or past GetCantLineas throws
        // IndexOutOfRangeException.
        return m_papLineas[nLinea];
    }

    // Avanza la ejecución del script hasta la próxima linea válida a ejecutar.
    public uint AvanzaLinea(uint nLinea)
    {
        if (nLinea < (m_uCantLineas - 1))
            nLinea++;

        return AvanzaHastaPrimLineaEjecutable(nLinea);
    }

    /// <summary>
    /// Loops, executing or skipping lines, until it reaches a line type the switch does not handle,
    /// such as a wait, LANZAR_SCRIPT, ON_GOTO or FIN, and returns that index. The FIN appended at
    /// the end means stepping past the last parsed line always lands on a stopping line.
    /// </summary>
    public uint AvanzaHastaPrimLineaEjecutable(uint nLinea)
    {
        bool bFin = false;

        do
        {
            TLinea pLi = m_papLineas[nLinea];
            switch (pLi.Tipo)
            {
                // Labels and remarks do nothing at run time and are stepped over.
                case TTipoLinea.TL_ETIQUETA:
                case TTipoLinea.TL_REM:
                    nLinea++;
                    break;

                case TTipoLinea.TL_GOTO:
                    {
                        TLineaGoto pLiGoto = (TLineaGoto)pLi;
                        // A null condition jumps unconditionally. Otherwise SeCumple decides
                        // between the label target and the next line.
                        if ((pLiGoto.pCondicion == null) || ((pLiGoto.pCondicion != null) && pLiGoto.pCondicion.SeCumple())) nLinea = pLiGoto.nLinea;
                        else nLinea++;
                    }
                    break;

                case TTipoLinea.TL_GOSUB:
                    {
                        TLineaGoto pLiGoto = (TLineaGoto)pLi;
                        if ((pLiGoto.pCondicion == null) || ((pLiGoto.pCondicion != null) && pLiGoto.pCondicion.SeCumple()))
                        {
                            // Pushes the GOSUB line's own index; RETURN adds the one that moves
                            // past it.
                            MeterEnPilaGosub(nLinea);

                            nLinea = pLiGoto.nLinea;
                        }
                        else nLinea++;
                    }
                    break;

                case TTipoLinea.TL_RETURN:
                    // An empty stack still yields slot 0, because SacarDePilaGosub only decrements
                    // a nonzero pointer.
                    nLinea = SacarDePilaGosub();
                    // ON_GOSUB pushes the caller's current line, which may be a wait. Returning to
                    // a wait line resumes it instead of skipping it. For example, a GOSUB at index
                    // 3 pops 3, which is not a wait, so execution continues at 4.
                    if (!Linea_EsEspera(nLinea)) nLinea++; // para bien o para mal he incluido la comprobación de si es un WAIT, aunque no me hace
                                                           // mucha gracia, es una de esas cosas que ya veremos a posteriori como han ido...
                    break;

                case TTipoLinea.TL_ENGANCHA_VISOR_EN_BICHO:
                    {
                        TLineaEnganchaVisorEnBicho pLiEnganchaVisor = (TLineaEnganchaVisorEnBicho)pLi;
                        // Each visor command first selects its visor through SeleccionarVisor,
                        // because the following manager call acts on the selected visor.
                        SeleccionarVisor(pLiEnganchaVisor.nVisor);
                        // The creature was resolved when the line was loaded.
                        Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(pLiEnganchaVisor.Bicho.pBicho, true);
                    }
                    nLinea++;
                    break;

                case TTipoLinea.TL_DESENGANCHA_VISOR:
                    {
                        TLineaDesenganchaVisor pLiDesenganchaVisor = (TLineaDesenganchaVisor)pLi;
                        SeleccionarVisor(pLiDesenganchaVisor.nVisor);
                        Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                    }
                    nLinea++;
                    break;

                case TTipoLinea.TL_CENTRA_VISOR_EN_POS:
                    {
                        TLineaCentraVisorEnPos pLiCentraVisorEnPos = (TLineaCentraVisorEnPos)pLi;
                        SeleccionarVisor(pLiCentraVisorEnPos.nVisor);

                        TVector2 aux = default(TVector2);
                        aux.x = pLiCentraVisorEnPos.DPos.Posicion.x;
                        aux.y = pLiCentraVisorEnPos.DPos.Posicion.y;

                        Globals.g_pJuego.GetGestorVentanasVisor().VisorVeAPunto(aux);

                    }
                    nLinea++;
                    break;

                case TTipoLinea.TL_SET_FORMATO_VISORES:
                    {
                        TLineaSetFormatoVisores pLiSetFormatoVisores = (TLineaSetFormatoVisores)pLi;
                        // Unlike the other visor commands, this one applies to the manager as a
                        // whole and does not select a visor first.
                        Globals.g_pJuego.GetGestorVentanasVisor().SetFormatoEscritorio((int)pLiSetFormatoVisores.nFormato, true);
                    }
                    nLinea++;
                    break;


                case TTipoLinea.TL_SET_NEXT_CAMARA_VISOR:
                    {
                        TLineaSetNextCamaraVisor pLiSetNextCamaraVisor = (TLineaSetNextCamaraVisor)pLi;
                        SeleccionarVisor(pLiSetNextCamaraVisor.nVisor);
                        Globals.g_pJuego.GetGestorVentanasVisor().SetNextCamara();
                    }
                    nLinea++;
                    break;

                case TTipoLinea.TL_SET_PREV_CAMARA_VISOR:
                    {
                        // Cast to the next-camera class because Init_LineaSetPrevCamaraVisor
                        // builds that class for previous-camera lines.
                        TLineaSetNextCamaraVisor pLiSetNextCamaraVisor = (TLineaSetNextCamaraVisor)pLi;
                        SeleccionarVisor(pLiSetNextCamaraVisor.nVisor);
                        Globals.g_pJuego.GetGestorVentanasVisor().SetPrevCamara();
                    }
                    nLinea++;
                    break;

                case TTipoLinea.TL_SET_ZOOM_VISOR:
                    {
                        TLineaSetZoomVisor pLiSetZoomVisor = (TLineaSetZoomVisor)pLi;
                        SeleccionarVisor(pLiSetZoomVisor.nVisor);
                        Globals.g_pJuego.GetGestorVentanasVisor().SetZoom(pLiSetZoomVisor.fZoom);
                    }
                    nLinea++;
                    break;

                default:
                    // Every type not listed above must be executed by the caller, so the loop
                    // stops here and returns this index.
                    bFin = true;
                    break;
            }
        } while (!bFin);

        return nLinea;
    }

    public uint GetCantLineas()
    {
        return m_uCantLineas;
    }

    public int GetValorContadorDispMata()
    {
        return m_iValorContadorDispMata;
    }

    // Ejecuta una linea de cambio de flujo: ON_GOTO, ON_GOSUB.
    // La ejecución de los otros cambios de flujo: GOTO, GOSUB está implementada en AvanzaHastaPrimLineaEjecutable.
    public uint EjecutarLineaCambioFlujo(uint nLinea, uint nLineaActual)
    {
        if (Linea_GetTipo(nLinea) == TTipoLinea.TL_ON_GOSUB)
            MeterEnPilaGosub(nLineaActual);

        return Linea_GetDestino_OnGotoGosub(nLinea);
    }

    // En el momento en el que el gestor_de_scripts se encarga a partir de aquí de llamar a las funciones get_linea, basta que se
    // le llame a esta que se encargarán de arreglar desde aquí. 

    public TTipoLinea Linea_GetTipo(uint nLinea)
    {
        // Each accessor below casts the line to the class its type uses, so calling one on a line
        // of another type throws InvalidCastException.
        return GetLinea(nLinea).Tipo;
    }

    public int Linea_GetTiempoEspera(uint nLinea)
    {
        return ((TLineaEsperarTiempo)GetLinea(nLinea)).iTiempo;
    }

    public uint Linea_GetNumScriptALanzar(uint nLinea)
    {
        return ((TLineaLanzarScript)GetLinea(nLinea)).nScript;
    }

    public TCriSelBi Linea_GetCriSelBi(uint nLinea)
    {
        return ((TLineaLanzarScript)GetLinea(nLinea)).pCriSelBi;
    }

    public bool Linea_GetUsarCriSelBiScriptSiNo(uint nLinea)
    {
        return ((TLineaLanzarScript)GetLinea(nLinea)).bUsarCriSelBiScriptSiNo;
    }

    public uint Linea_GetEventoLanzarEvento(uint nLinea)
    {
        return ((TLineaLanzarEvento)GetLinea(nLinea)).uEv;
    }


    public TCondicion Linea_GetCondicion_OnGotoGosub(uint nLinea)
    {
        return ((TLineaGoto)GetLinea(nLinea)).pCondicion;
    }

    public TCondicion Linea_GetCondicion_Esperar(uint nLinea)
    {
        return ((TLineaEsperarCondicion)GetLinea(nLinea)).pCondicion;
    }

    public TCondicion Linea_GetCondicion(uint nLinea)
    {
        // Returns null for every line type other than ESPERAR_CONDICION, ON_GOTO and ON_GOSUB.
        TCondicion pCondicion = null;
        switch (GetLinea(nLinea).Tipo)
        {
            case TTipoLinea.TL_ESPERAR_CONDICION:
                pCondicion = Linea_GetCondicion_Esperar(nLinea);
                break;

            case TTipoLinea.TL_ON_GOTO:
            case TTipoLinea.TL_ON_GOSUB:
                pCondicion = Linea_GetCondicion_OnGotoGosub(nLinea);
                break;
        }

        return pCondicion;
    }

    public uint Linea_GetDestino_OnGotoGosub(uint nLinea)
    {
        return ((TLineaGoto)GetLinea(nLinea)).nLinea;
    }

    public TCriSelBi Linea_GetCriSelBi_FinalizarScript(uint nLinea)
    {
        return ((TLineaFinalizarScript)GetLinea(nLinea)).pCriSelBi;
    }

    public uint Linea_GetFlags(uint nLinea)
    {
        // Returns the packed value of the flag set filled at load time, for both ACTIVA_FLAGS and
        // DESACTIVA_FLAGS lines.
        return ((TLineaFlags)GetLinea(nLinea)).Flags.GetVal();
    }

    public string Linea_GetFlagIntendencia(uint nLinea)
    {
        return ((TLineaSetFlagIntendencia)GetLinea(nLinea)).szNombre;
    }


    public string Linea_GetLitGlog(uint nLinea)
    {
        return ((TLineaGlog)GetLinea(nLinea)).szLit;
    }

    public string Linea_GetLitNotificaAplicacion(uint nLinea)
    {
        return ((TLineaNotificaAplicacion)GetLinea(nLinea)).szLit;
    }

    public bool Linea_GetEjecutarScriptATodaCosta(uint nLinea)
    {
        return ((TLineaLanzarScript)GetLinea(nLinea)).bEjecutarScriptATodaCosta;
    }

    public bool Linea_EsCambioFlujo(uint nLinea)
    {
        // These four types share TLineaGoto, which lets Init_Lineas cast every matching line
        // during label resolution.
        return ((m_papLineas[nLinea].Tipo == TTipoLinea.TL_GOTO)
            || (m_papLineas[nLinea].Tipo == TTipoLinea.TL_ON_GOTO)
            || (m_papLineas[nLinea].Tipo == TTipoLinea.TL_GOSUB)
            || (m_papLineas[nLinea].Tipo == TTipoLinea.TL_ON_GOSUB));
    }

    public bool Linea_EsEspera(uint nLinea)
    {
        // Also used by the RETURN handling to decide whether to resume the popped line or the one
        // after it.
        return ((m_papLineas[nLinea].Tipo == TTipoLinea.TL_ESPERAR_TIEMPO)
            || (m_papLineas[nLinea].Tipo == TTipoLinea.TL_ESPERAR_INFINITO)
            || (m_papLineas[nLinea].Tipo == TTipoLinea.TL_ESPERAR_CONDICION));
    }

    /// <summary>
    /// The list is flat: each "!" item starts a line whose next item is the keyword and the rest
    /// are its parameters, and items before the first "!" are ignored. For example,
    /// ["!","GOTO","X","!",":","X"] gives starts {1,4}, 3 lines including FIN, and the GOTO
    /// resolving to 2. A list with no items leaves zero lines and still returns 0.
    /// </summary>
    int Init_Lineas(CMsb pMsb)
    {
        int nReturn = 0;

        if (pMsb.GetNumIndexed() > 0)
        {
            // Contamos el número de lineas de este script.
            uint uTam = 0;

            int i = 0;
            for (; (i < pMsb.GetNumIndexed()); i++)
            {
                // The "!" marker is compared case-insensitively, as are keywords and labels.
                if (Base.EqualStringNoCase(pMsb.GetByIndex(i).GetStr(), "!"))
                    uTam++;
            }


            // Tabla auxiliar de los principios de cada linea
            // Reserva dinámica memoria para una tabla del tipo uint[].
            uint[] nP_aux = new uint[uTam];

            // Rellenamos esa tabla, una por linea del script.
            uint l = 0;
            i = 0;
            for (; i < pMsb.GetNumIndexed(); i++)
            {
                if (Base.EqualStringNoCase(pMsb.GetByIndex(i).GetStr(), "!"))
                {
                    // Stores the index just after the marker, which is the keyword's position.
                    nP_aux[l] = (uint)(i + 1);
                    l++;
                }
            }


            // Ya sabemos cuantas lineas tiene el script.
            m_uCantLineas = uTam + 1; // +1 -> Es para meter una FIN al final de la tabla de lineas.

            // Reserva dinámica de memoria para la tabla de lineas, pues ya conocemos el tamaño.
            m_papLineas = new TLinea[m_uCantLineas];


            // Inicializamos todas las lineas 
            for (uint n = 0; ((n < (m_uCantLineas - 1)) && (nReturn == 0)); n++)
            {
                uint uTamLinea;

                //Metemos el token final de linea si es la ultima linea
                uTamLinea = (n == (uTam - 1)) ? (uint)(pMsb.GetNumIndexed() - nP_aux[n]) : (nP_aux[n + 1] - nP_aux[n] - 1);
                // Llamada a init_linea
                nReturn = Init_Linea(pMsb, n, nP_aux[n], uTamLinea);
            }

            // Added even when a line failed, so the last slot is always filled.
            Init_LineaGenericaSinDatos(TTipoLinea.TL_FIN, m_uCantLineas - 1);

            if (nReturn == 0)
            {
                // Pasamos un pequeño proceso para arreglar las etiquetas de los goto's y cia, es para convertir las etiquetas en linea.
                for (uint n = 0; n < m_uCantLineas; n++)
                {
                    // Each flow-change line searches the table from the start and takes the first
                    // label with a matching name. An unmatched label sets 1, but resolution still
                    // continues for the remaining lines.
                    if (Linea_EsCambioFlujo(n))
                    {
                        TLineaGoto pLiGoto = (TLineaGoto)m_papLineas[n];
                        bool bEncontrada = false;
                        for (uint m = 0; (m < m_uCantLineas) && (!bEncontrada); m++)
                        {
                            if (m_papLineas[m].Tipo == TTipoLinea.TL_ETIQUETA)
                            {
                                if (Base.EqualStringNoCase(((TLineaEtiqueta)m_papLineas[m]).szEtiqueta, pLiGoto.szEtiqueta))
                                {
                                    pLiGoto.nLinea = m + 1;
                                    bEncontrada = true;
                                }
                            }
                        }
                        if (!bEncontrada)
                            nReturn = 1;
                    }
                }
            }


            nP_aux = null;
        }

        if (nReturn == 0)
            nReturn = ComprobarEtiquetasRepetidas();

        return nReturn;
    }

    /// <summary>
    /// Identifies the keyword at uPrimPar, drops it from the parameter range and dispatches to the
    /// builder for that type. An unknown keyword returns 1 and leaves the slot empty.
    /// </summary>
    int Init_Linea(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        // Each entry's position is its TTipoLinea value; ":" yields TL_ETIQUETA and "//" yields
        // TL_REM.
        string[] aux = {
		"GOTO",
		"GOSUB",
		":", // antes de hacerse la sintaxis "junta" se ponía ETIQUETA
		"//", // antes de hacerse la sintaxis "junta" se ponía REM
		"RETURN",
		"ESPERAR_TIEMPO",
		"ESPERAR_INFINITO",
		"ESPERAR_CONDICION",
		"LANZAR_SCRIPT",
		"FINALIZAR_SCRIPT",
		"LANZAR_EVENTO",
		"ON_GOTO",
		"ON_GOSUB",
		"FIN",
		"BREAKPOINT",
        "GLOG",
        "ACTIVA_FLAGS",
        "DESACTIVA_FLAGS",
        "ENGANCHA_VISOR_EN_BICHO",
        "CENTRA_VISOR_EN_POS",
        "DESENGANCHA_VISOR",
        "SET_FORMATO_VISORES",
        "SET_ZOOM_VISOR",
        "SET_NEXT_CAMARA_VISOR",
        "SET_PREV_CAMARA_VISOR",
        "SET_FLAG_INTENDENCIA",
        "NOTIFICA_APLICACION",
        "ELIMINA_ON_GOTOGOSUB"
	};

        TTipoLinea Tipo = TTipoLinea.TL_INDEFINIDO;

        string szLinea = pMsb.GetByIndex((int)uPrimPar).GetStr();

        // Checks all 28 keywords case-insensitively; since they are distinct, at most one can
        // match.
        for (uint i = 0; i < (uint)TTipoLinea.TL_CANT_TIPOS_LINEA; i++)
        {
            if (Base.EqualStringNoCase(szLinea, aux[i]))
                Tipo = (TTipoLinea)i;
        }


        // From here on, uPrimPar points at the first parameter and uCantPar counts only
        // parameters.
        uPrimPar += 1;
        uCantPar -= 1;


        switch (Tipo)
        {
            case TTipoLinea.TL_GOTO:
            case TTipoLinea.TL_GOSUB:
            case TTipoLinea.TL_ON_GOTO:
            case TTipoLinea.TL_ON_GOSUB:
                nReturn = Init_LineaGoto(pMsb, nLinea, Tipo, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_ETIQUETA:
                nReturn = Init_LineaEtiqueta(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_ESPERAR_TIEMPO:
                nReturn = Init_LineaEsperarTiempo(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_ESPERAR_CONDICION:
                nReturn = Init_LineaEsperarCondicion(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_LANZAR_SCRIPT:
                nReturn = Init_LineaLanzarScript(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_FINALIZAR_SCRIPT:
                nReturn = Init_LineaFinalizarScript(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_LANZAR_EVENTO:
                nReturn = Init_LineaLanzarEvento(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_ACTIVA_FLAGS:
                nReturn = Init_LineaActivaFlags(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_DESACTIVA_FLAGS:
                nReturn = Init_LineaDesactivaFlags(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_SET_FORMATO_VISORES:
                nReturn = Init_LineaSetFormatoVisores(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_SET_ZOOM_VISOR:
                nReturn = Init_LineaSetZoomVisor(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_ENGANCHA_VISOR_EN_BICHO:
                nReturn = Init_LineaEnganchaVisorEnBicho(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_DESENGANCHA_VISOR:
                nReturn = Init_LineaDesenganchaVisor(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_CENTRA_VISOR_EN_POS:
                nReturn = Init_LineaCentraVisorEnPos(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_SET_NEXT_CAMARA_VISOR:
                nReturn = Init_LineaSetNextCamaraVisor(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_SET_PREV_CAMARA_VISOR:
                nReturn = Init_LineaSetPrevCamaraVisor(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_SET_FLAG_INTENDENCIA:
                nReturn = Init_LineaSetFlagIntendencia(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_GLOG:
                nReturn = Init_LineaGlog(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_NOTIFICA_APLICACION:
                nReturn = Init_LineaNotificaAplicacion(pMsb, nLinea, uPrimPar, uCantPar);
                break;
            case TTipoLinea.TL_ELIMINA_ON_GOTOGOSUB:
                nReturn = Init_LineaEliminaOnGotoGosub(pMsb, nLinea, uPrimPar, uCantPar);
                break;

            // These types store no data, so any parameters after the keyword are ignored.
            case TTipoLinea.TL_REM:
            case TTipoLinea.TL_RETURN:
            case TTipoLinea.TL_ESPERAR_INFINITO:
            case TTipoLinea.TL_FIN:
            case TTipoLinea.TL_BREAKPOINT:
                Init_LineaGenericaSinDatos(Tipo, nLinea);
                break;
            default:
                nReturn = 1;
                break;
        }

        return nReturn;
    }

    int Init_LineaEsperarTiempo(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        TLineaEsperarTiempo pLinea = new TLineaEsperarTiempo();

        // Like every builder below, the line is stored before its parameters are validated, so a
        // failed line still occupies its slot with partial data.
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_ESPERAR_TIEMPO;

        if (uCantPar > 0)
        {
            pLinea.iTiempo = pMsb.GetByIndex((int)uPrimPar).GetInt();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaEsperarCondicion(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        TLineaEsperarCondicion pLinea = new TLineaEsperarCondicion();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_ESPERAR_CONDICION;

        if (uCantPar > 0)
        {
            CMsb pC = pMsb.GetByIndex((int)uPrimPar);
            // Builds the condition into the line's field through ref, and its return code becomes
            // this line's result.
            nReturn = Scripts_IncludeInterno.Init_Condicion(pC, true, ref pLinea.pCondicion, NOMBRE, m_pGrupoScript.GetNombreString());
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaLanzarScript(CMsb _pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        TLineaLanzarScript pLinea = new TLineaLanzarScript();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_LANZAR_SCRIPT;

        if (uCantPar < 1)
        {
            nReturn = 1;
        }
        else
        {
            string szNombre = _pMsb.GetByIndex((int)uPrimPar).GetStr();
            // Resolves the script by name in the owning group at load time, so the run time only
            // handles numbers.
            pLinea.nScript = m_pGrupoScript.GetNumScript(szNombre);
            if (pLinea.nScript == 0xffffffff)
            {
                nReturn = 1;
            }

            if (nReturn == 0)
            {
                // Existe un criterio de selección de bicho. Iniciarlo.
                if (uCantPar > 1)
                    nReturn = TCriSelBi.Init_CriSelBi(_pMsb.GetByIndex((int)uPrimPar + 1), true,
                        ref pLinea.pCriSelBi, NOMBRE, m_pGrupoScript.GetNombreString());
            }
            if (nReturn == 0)
            {
                if (uCantPar > 2)
                {
                    // The third parameter is a keyed block whose two optional flags are read
                    // independently; either missing key leaves its flag false.
                    CMsb pMsbCSB = _pMsb.GetByIndex((int)uPrimPar + 2);
                    CMsb pMsb = null;
                    if (nReturn == 0)
                    {
                        pMsb = pMsbCSB.FindKey("USAR_CRISELBI_SCRIPT_SINO");
                        if (pMsb != null)
                        {
                            pLinea.bUsarCriSelBiScriptSiNo = pMsb.GetBool();
                        }
                        else
                        {
                            pLinea.bUsarCriSelBiScriptSiNo = false;
                        }
                    }

                    // Ver si hay que ejecutar el script a toda costa, aún viniendo de un criselbi de destino
                    if (nReturn == 0)
                    {
                        pMsb = pMsbCSB.FindKey("EJECUTAR_SCRIPT_A_TODA_COSTA");
                        if (pMsb != null)
                        {
                            pLinea.bEjecutarScriptATodaCosta = pMsb.GetBool();
                        }
                        else
                        {
                            pLinea.bEjecutarScriptATodaCosta = false;
                        }
                    }
                }
            }
        }

        return nReturn;
    }

    int Init_LineaFinalizarScript(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        TLineaFinalizarScript pLinea = new TLineaFinalizarScript();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_FINALIZAR_SCRIPT;

        if (uCantPar > 0)
        {
            nReturn = TCriSelBi.Init_CriSelBi(pMsb.GetByIndex((int)uPrimPar), true,
                ref pLinea.pCriSelBi, NOMBRE, m_pGrupoScript.GetNombreString());
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaGoto(CMsb pMsb, uint nLinea, TTipoLinea Tipo, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        TLineaGoto pLinea = new TLineaGoto();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = Tipo;
        // Marks the target as unresolved until Init_Lineas finds the label.
        pLinea.nLinea = uint.MaxValue; // Este valor se calculará en un último segundo proceso.

        if (uCantPar > 0)
        {
            pLinea.szEtiqueta = pMsb.GetByIndex((int)uPrimPar).GetStr();
            if (uCantPar > 1)
            {
                CMsb pC = pMsb.GetByIndex((int)uPrimPar + 1);
                // An optional second parameter becomes the jump's condition; without it,
                // pCondicion stays null.
                nReturn = Scripts_IncludeInterno.Init_Condicion(pC, true, ref pLinea.pCondicion, NOMBRE, m_pGrupoScript.GetNombreString());
            }
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaEtiqueta(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        TLineaEtiqueta pLinea = new TLineaEtiqueta();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_ETIQUETA;

        if (uCantPar > 0)
        {
            pLinea.szEtiqueta = pMsb.GetByIndex((int)uPrimPar).GetStr();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }
    int Init_LineaEliminaOnGotoGosub(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;
        // Stores its one parameter as a label name but keeps its own type, so it never counts as a
        // label.
        TLineaEtiqueta pLinea = new TLineaEtiqueta();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_ELIMINA_ON_GOTOGOSUB;

        if (uCantPar > 0)
        {
            pLinea.szEtiqueta = pMsb.GetByIndex((int)uPrimPar).GetStr();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaLanzarEvento(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        TLineaLanzarEvento pLinea = new TLineaLanzarEvento();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_LANZAR_EVENTO;

        int nReturn = 0;

        if (uCantPar > 0)
        {
            string szNombre = pMsb.GetByIndex((int)uPrimPar).GetStr();
            // The event is stored as the numeric value Str2Fli produces from the name.
            pLinea.uEv = Base.Str2Fli(szNombre);
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaActivaFlags(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaFlags pLinea = new TLineaFlags();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_ACTIVA_FLAGS;

        if (uCantPar > 0)
        {
            // Parses the first parameter into the line's flag set, passing the owning group for
            // the lookup.
            nReturn = Scripts_IncludeInterno.Init_FlagsEstadoPublicoGrupo(pMsb.GetByIndex((int)uPrimPar),
                pLinea.Flags, NOMBRE,
                m_pGrupoScript.GetNombreString(), m_pGrupoScript);
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaDesactivaFlags(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaFlags pLinea = new TLineaFlags();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_DESACTIVA_FLAGS;

        if (uCantPar > 0)
        {
            nReturn = Scripts_IncludeInterno.Init_FlagsEstadoPublicoGrupo(pMsb.GetByIndex((int)uPrimPar),
                pLinea.Flags, NOMBRE,
                m_pGrupoScript.GetNombreString(), m_pGrupoScript);
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaCentraVisorEnPos(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaCentraVisorEnPos pLinea = new TLineaCentraVisorEnPos();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_CENTRA_VISOR_EN_POS;

        // Needs two parameters: the visor number and a position block.
        if (uCantPar > 1)
        {
            pLinea.nVisor = (uint)pMsb.GetByIndex((int)uPrimPar).GetInt();
            // The line index is passed along with the names, for the parser's own use.
            nReturn = Scripts_IncludeInterno.Init_DPos(
                pMsb.GetByIndex((int)uPrimPar + 1),
                true,
                pLinea.DPos, NOMBRE,
                m_pGrupoScript.GetNombreString(),
                nLinea,
                true);
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaEnganchaVisorEnBicho(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaEnganchaVisorEnBicho pLinea = new TLineaEnganchaVisorEnBicho();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_ENGANCHA_VISOR_EN_BICHO;

        // Needs the visor number and a creature name; the name must resolve at load time or the
        // line fails.
        if (uCantPar > 1)
        {
            pLinea.nVisor = (uint)pMsb.GetByIndex((int)uPrimPar).GetInt();
            string szNombre = pMsb.GetByIndex((int)uPrimPar + 1).GetStr();
            pLinea.Bicho.SetBicho(szNombre);
            if (pLinea.Bicho.pBicho == null)
            {
                nReturn = 1;
            }
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaDesenganchaVisor(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaDesenganchaVisor pLinea = new TLineaDesenganchaVisor();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_DESENGANCHA_VISOR;

        if (uCantPar > 0)
        {
            pLinea.nVisor = (uint)pMsb.GetByIndex((int)uPrimPar).GetInt();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaSetNextCamaraVisor(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaSetNextCamaraVisor pLinea = new TLineaSetNextCamaraVisor();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_SET_NEXT_CAMARA_VISOR;

        if (uCantPar > 0)
        {
            pLinea.nVisor = (uint)pMsb.GetByIndex((int)uPrimPar).GetInt();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaSetPrevCamaraVisor(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        // Built with the next-camera class; only the type set below makes it a previous-camera
        // line.
        TLineaSetNextCamaraVisor pLinea = new TLineaSetNextCamaraVisor();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_SET_PREV_CAMARA_VISOR;

        if (uCantPar > 0)
        {
            pLinea.nVisor = (uint)pMsb.GetByIndex((int)uPrimPar).GetInt();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaSetFormatoVisores(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaSetFormatoVisores pLinea = new TLineaSetFormatoVisores();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_SET_FORMATO_VISORES;

        if (uCantPar > 0)
        {
            pLinea.nFormato = (uint)pMsb.GetByIndex((int)uPrimPar).GetInt();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaSetZoomVisor(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        int nReturn = 0;

        TLineaSetZoomVisor pLinea = new TLineaSetZoomVisor();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_SET_ZOOM_VISOR;

        // Needs two parameters: the visor number, then the zoom read with GetFloat.
        if (uCantPar > 1)
        {
            pLinea.nVisor = (uint)pMsb.GetByIndex((int)uPrimPar).GetInt();
            pLinea.fZoom = pMsb.GetByIndex((int)uPrimPar + 1).GetFloat();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaSetFlagIntendencia(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        TLineaSetFlagIntendencia pLinea = new TLineaSetFlagIntendencia();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_SET_FLAG_INTENDENCIA;

        int nReturn = 0;

        if (uCantPar > 0)
        {
            pLinea.szNombre = pMsb.GetByIndex((int)uPrimPar).GetStr();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaGlog(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        TLineaGlog pLinea = new TLineaGlog();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_GLOG;

        int nReturn = 0;

        if (uCantPar > 0)
        {
            pLinea.szLit = pMsb.GetByIndex((int)uPrimPar).GetStr();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }

    int Init_LineaNotificaAplicacion(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
    {
        TLineaNotificaAplicacion pLinea = new TLineaNotificaAplicacion();
        m_papLineas[nLinea] = pLinea;

        pLinea.Tipo = TTipoLinea.TL_NOTIFICA_APLICACION;

        int nReturn = 0;

        if (uCantPar > 0)
        {
            pLinea.szLit = pMsb.GetByIndex((int)uPrimPar).GetStr();
        }
        else
        {
            nReturn = 1;
        }

        return nReturn;
    }


    /// <summary>
    /// Builds a line with only its type, for keywords without parameters and for the appended FIN;
    /// it never fails.
    /// </summary>
    int Init_LineaGenericaSinDatos(TTipoLinea Tipo, uint nLinea)
    {
        TLinea pLinea = new TLinea();

        pLinea.Tipo = Tipo;

        m_papLineas[nLinea] = pLinea;

        return 0;
    }


    /// <summary>
    /// Only drops references and resets counts. The contents of the stack array are left in place,
    /// but the reset pointer hides them.
    /// </summary>
    void BorraVars()
    {
        m_papLineas = null;
        m_pGrupoScript = null;
        m_uCantLineas = 0;
        m_iValorContadorDispMata = 0;
        m_uPuntPilaGosub = 0;
    }

    /// <summary>
    /// Clears each slot and then the table. Called from End only when the last Init succeeded.
    /// </summary>
    void LiberaVars()
    {
        // Debemos recorrer la tabla de lineas y eliminarlas una por una
        if (m_papLineas != null)
        {
            for (uint i = 0; i < m_uCantLineas; i++)
            {
                m_papLineas[i] = null;
            }

            m_papLineas = null;
        }
    }

    void SeleccionarVisor(uint nVisor)
    {
        CGestorVentanasVisor pGVVisor = Globals.g_pJuego.GetGestorVentanasVisor();
        // Looks up the world visor window by number and makes it the selected one, which the visor
        // command issued next acts on.
        pGVVisor.SetVisorSeleccinado(pGVVisor.GetVentanaVisorMundo((int)nVisor));
    }

    void MeterEnPilaGosub(uint nLinea)
    {
        // Once ten return points are stored, further pushes are ignored.
        if (m_uPuntPilaGosub < (uint)TAM_PILA_GOSUB.TAM_PILA_GOSUB)
        {
            m_aPilaGosub[m_uPuntPilaGosub] = nLinea;
            m_uPuntPilaGosub++;
        }
    }

    uint SacarDePilaGosub()
    {
        if (m_uPuntPilaGosub > 0)
            m_uPuntPilaGosub--;

        // Decrements only when the pointer is above zero, so popping an empty stack returns slot
        // 0. For example, after one push of 3, two pops both return 3.
        return m_aPilaGosub[m_uPuntPilaGosub];
    }

    /// <summary>
    /// Compares every pair of TL_ETIQUETA lines case-insensitively and returns 1 if any two names
    /// match, or 0 otherwise.
    /// </summary>
    int ComprobarEtiquetasRepetidas()
    {
        int n = 0;
        for (uint i = 0; i < m_uCantLineas; i++)
        {
            if (m_papLineas[i].Tipo == TTipoLinea.TL_ETIQUETA)
            {
                string szEt = ((TLineaEtiqueta)m_papLineas[i]).szEtiqueta;
                for (uint j = i + 1; j < m_uCantLineas; j++)
                {
                    if (m_papLineas[j].Tipo == TTipoLinea.TL_ETIQUETA)
                    {
                        string szEt2 = ((TLineaEtiqueta)m_papLineas[j]).szEtiqueta;
                        if (Base.EqualStringNoCase(szEt, szEt2)) n = 1;
                    }
                }
            }
        }

        return n;
    }

    public int Serialise(ISavRW _pRW)
    {
        // The same calls serve both save and load: each value goes through the ISavRW and the
        // result is assigned back. The line table and the group reference are not part of it.
        m_bOk = _pRW.savType(m_bOk);
        m_uCantLineas = _pRW.savType(m_uCantLineas);
        m_iValorContadorDispMata = _pRW.savType(m_iValorContadorDispMata);
        m_aPilaGosub = _pRW.savStandardSerialise(m_aPilaGosub);
        m_uPuntPilaGosub = _pRW.savType(m_uPuntPilaGosub);

        return 0;
    }



    /// <summary>
    /// Holds the line indices pushed by GOSUB and ON_GOSUB, indexed by m_uPuntPilaGosub.
    /// </summary>
    uint[] m_aPilaGosub = new uint[(uint)(TAM_PILA_GOSUB.TAM_PILA_GOSUB)];

    bool m_bOk;
    /// <summary>
    /// After Init_Lineas has built the table, its last entry is the FIN line.
    /// </summary>
    TLinea[] m_papLineas;                 // Puntero al principio de la tabla de lineas.
    uint m_uCantLineas;                   // Cantidad de lineas en memoria
    CGrupoScript m_pGrupoScript;				// Grupo de scripts al que pertenece.
    int m_iValorContadorDispMata;			                    // Guarda el valor en el que ha de ir el contador de disparos que llega a 0 para cancelarlo...
    /// <summary>
    /// Number of stored return points, which is also the next free slot in m_aPilaGosub (from 0 to
    /// 10).
    /// </summary>
    uint m_uPuntPilaGosub;
}
