using System;
using System.Globalization;

// -------------------------------------------------------------
// TSetJVKeys
// -------------------------------------------------------------
public class CMapeadorInput
{
    /// <summary>
    /// Fixed set of up to twenty JVKeys. Add does no bounds check, so a twenty-first entry
    /// overflows aJVKeys.
    /// </summary>
    private class TSetJVKeys
    {
        public uint uCant; // 0..20

        public void Reset()
        {
            uCant = 0U;
        }

        public void Add(TJVKey jvk)
        {
            aJVKeys[(int)uCant] = jvk;
            uCant++;
        }

        public void Add(uint jvk)
        {
            Add((TJVKey)jvk);
        }

        /// <summary>
        /// Adds the key only if it is absent, keeping each JVKey once per set.
        /// </summary>
        public void AddSiNoYa(uint uJVKey)
        {
            bool bEsta = false;
            for (uint i = 0U; i < uCant && (!bEsta); ++i)
            {
                if (((uint)(aJVKeys[(int)i])) == uJVKey)
                {
                    bEsta = true;
                }
            }
            if (!bEsta)
            {
                Add(uJVKey);
            }
        }

        public TJVKey[] aJVKeys = new TJVKey[20U]; // MAX_CANT_JVKEYS_POR_EVENTO_INPUT
    };


    // -------------------------------------------------------------
    // EventKeys
    // -------------------------------------------------------------
    private enum EventKeys : uint
    {
        EVI_KEY_TAB = 0,
        EVI_KEY_ESC = 1,
        EVI_KEY_SUPER_O = 2,
        EVI_KEY_SPACE = 3,
        EVI_KEY_PAUSE = 4,
        EVI_KEY_EGNE = 5,
        EVI_KEY_F1 = 6,
        EVI_KEY_F2 = 7,
        EVI_KEY_F3 = 8,
        EVI_KEY_F4 = 9,
        EVI_KEY_F5 = 10,
        EVI_KEY_F6 = 11,
        EVI_KEY_F7 = 12,
        EVI_KEY_F8 = 13,
        EVI_KEY_F9 = 14,
        EVI_KEY_F10 = 15,
        EVI_KEY_F11 = 16,
        EVI_KEY_F12 = 17,
        EVI_KEY_SHIFT = 18,
        EVI_KEY_CONTROL = 19,
        EVI_KEY_ALT = 20,
        EVI_KEY_ADD = 21,
        EVI_KEY_SUB = 22,
        EVI_KEY_MULTIPLY = 23,
        EVI_KEY_DIVIDE = 24,
        EVI_KEY_UP = 25,
        EVI_KEY_DOWN = 26,
        EVI_KEY_LEFT = 27,
        EVI_KEY_RIGHT = 28,
        EVI_KEY_HOME = 29,
        EVI_KEY_END = 30,
        EVI_KEY_ENTER = 31,
        EVI_KEY_PAGEUP = 32,
        EVI_KEY_PAGEDOWN = 33,
        EVI_KEY_A = 34,
        EVI_KEY_B = 35,
        EVI_KEY_C = 36,
        EVI_KEY_D = 37,
        EVI_KEY_E = 38,
        EVI_KEY_F = 39,
        EVI_KEY_G = 40,
        EVI_KEY_H = 41,
        EVI_KEY_I = 42,
        EVI_KEY_J = 43,
        EVI_KEY_K = 44,
        EVI_KEY_L = 45,
        EVI_KEY_M = 46,
        EVI_KEY_N = 47,
        EVI_KEY_O = 48,
        EVI_KEY_P = 49,
        EVI_KEY_Q = 50,
        EVI_KEY_R = 51,
        EVI_KEY_S = 52,
        EVI_KEY_T = 53,
        EVI_KEY_U = 54,
        EVI_KEY_V = 55,
        EVI_KEY_W = 56,
        EVI_KEY_X = 57,
        EVI_KEY_Y = 58,
        EVI_KEY_Z = 59,
        EVI_KEY_0 = 60,
        EVI_KEY_1 = 61,
        EVI_KEY_2 = 62,
        EVI_KEY_3 = 63,
        EVI_KEY_4 = 64,
        EVI_KEY_5 = 65,
        EVI_KEY_6 = 66,
        EVI_KEY_7 = 67,
        EVI_KEY_8 = 68,
        EVI_KEY_9 = 69,
        EVI_MOU_BMIDDLE = 70,
        EVI_MOU_BLEFT = 71,
        EVI_MOU_DOBLE_BLEFT = 72,
        EVI_MOU_BRIGHT = 73,
        EVI_MOU_DOBLE_BRIGHT = 74,
        EVI_MOU_RUP = 75,
        EVI_MOU_RDOWN = 76,
        EVI_MOU_UBRIGHT = 77,
        EVI_MOU_UBLEFT = 78,
        CANT_EVENTOS_INPUT_RECONOCIDOS = 79,
        EVI_DESCONOCIDO = 0xffffffff
    };


    // -------------------------------------------------------------
    // TInfoEventoInput
    // -------------------------------------------------------------
    private struct TInfoEventoInput_Union
    {
        public uint uTecla;
    };

    private class TInfoEventoInput
    {
        public TInfoEventoInput_Union CodigoEventoEnSistema; // Tecla, Botón mouse, etc. del sistema que genera el evento del mundo real
        public string pszNombre;    // Nombre del evento en si (p.e. en MSB_MapeadoInput.txt se definen combinaciones de eventos de este tipo)
        // Impedimos que pueda haber asociacion del evento a JVKeys, por ejemplo porque no es convertible unívocamente a un comportamiento o porque realmente no sea útil.
        public bool bSoloConsultaDirecta;       // True si solo queremos que el status del evento se pueda consultar en cualquier momento,por ejemplo,la tecla SHIFT (deja de ser consultable a través de eventos convertidos a JVKeys).
        public bool bSoloConsultaMsg;           // True si solo queremos que el evento se traduzca a msgs.Ej.:el dobleclick izqdo.Es un evento útil pero a la vez útil solo en algunos casos y no consultable casi nunca.Podemos traducirlo a un msg y punto.(deja de ser consultable a través de eventos convertidos a JVKeys).
        public TTipoEventoInput TipoEventoInput;    // R, G, Enter, Tab, RightButton mouse, Rotar mouse, etc.
        public uint uIndEv;       // Nos lo guardamos para poder localizarlo desde la tabla de combinaciones.En fase de inicializacion, que es cuando se hacen los cálculos de consistencia de las combinaciones, se necesita.Por ejemplo, si tengo las combinaciones SHIFT+C y SHIFT+C+X, es necesario averiguar ciertos datos asociados a SHIFT.
        public TSetJVKeys SetJVKeys = new TSetJVKeys(); // Códigos de eventos que produce este evento. Sería plan convertir todo a JVKeys pero tiene el problema de que, si el evento es muy simple, como por ejemplo el F5, la conversión tendría poco sentido. Tendría que crear un mapeado 1:1 de F5 frente a ALT_O_F5 en el que simplemente cambia el nombre). En estos casos de conversión de muy pocos eventos a un comportamiento (1 o 2 eventos) dejamos automáticamente que consultes directamente el evento.
    };


    // -------------------------------------------------------------
    // TInfoTipoEventoInput
    // -------------------------------------------------------------
    private class TInfoTipoEventoInput
    {
        public string pszNombre; // "TECLADO", "MOUSE", etc. (sin prefijo)
        public string pszPrefijo; // "KEY_", "MOU_", etc.
    };


    // -------------------------------------------------------------
    // TCombinacionEventos
    // -------------------------------------------------------------
    private class TCombinacionEventos
    {
        public uint uCantEventos;
        public uint[] auIndEv = new uint[3U]; // MAX_CANT_EVENTOS_COMBINADOS_PARA_JVKEY

        // El ultimo evento es el inverso, es decir debe estar a off cuando todos los demas esten on.
        public uint uCantEventosNegados;
        public uint[] paIndEventosNegados; // MAX_CANT_EVENTOS_NEGADOS_PARA_JVKEY

        /// <summary>
        /// Linear check over the used events only; entries past uCantEventos are ignored.
        /// </summary>
        public bool ContieneEv(uint uIndEv)
        {
            bool bContiene = false;
            for (uint i = 0U; i < uCantEventos; ++i)
            {
                if (auIndEv[i] == uIndEv)
                {
                    bContiene = true;
                }
            }
            return bContiene;
        }
    };


    // -------------------------------------------------------------
    // TSetCombinacionEventos
    // -------------------------------------------------------------
    private class TSetCombinacionEventos
    {
        public TJVKey JVKey;
        public uint uCant;
        public TCombinacionEventos[] paCombinaciones;

        public string GetNombreJVKey()
        {
            return CGestorJVKeys.GetNombreJVKey(JVKey);
        }
    };


    // -------------------------------------------------------------
    // TTipoEventoInput
    // -------------------------------------------------------------
    private enum TTipoEventoInput : uint
    {
        TEI_TECLADO = 0,
        TEI_MOUSE,
        CANT_TIPOS_EVENTO_INPUT,
        TEI_DESCONOCIDO = 0xffffffff
    };


    const string NOMBRE_FICHERO_CONFIGURACION = "MAPEADOINPUT.MSB";
    const string MSBKEY_MAPEADO_JVKEYS = "MAPEADO_JVKEYS";


    const int MAX_CANT_EVENTOS_COMBINADOS_PARA_JVKEY = 3;
    const int MAX_CANT_EVENTOS_NEGADOS_PARA_JVKEY = 10;
    const int MAX_CANT_JVKEYS_POR_EVENTO_INPUT = 20;
    const uint TAM_INICIAL_TABLA_TEMPORAL_JVKEYS_VUELTA_PROGRAMA = 10U;
    const uint INC_TABLA_TEMPORAL_JVKEYS_VUELTA_PROGRAMA = 10U;
    const uint TAM_PREFIJO_TIPO_EVENTO_INPUT = 4U;

    bool m_bOk;
    CStatusKeyboard m_pKeyboardStatus;     // Estado de TODAS las teclas del teclado.	
    CStatusMouseBotones m_pStatusMouseBotones;   // Estado de TODAS las teclas del mouse.
    TInfoEventoInput[] m_aInfoEventosInput = Arrays.NewArray<TInfoEventoInput>((uint)(TEvInput.TCODE_INPUT.TECI__LAST)); // Info de los eventos de input reconocidos. La refleja en la tabla correspondiente de los enums EventKeys o EventMouses.
    TInfoTipoEventoInput[] m_aInfoTipoEventoInput = Arrays.NewArray<TInfoTipoEventoInput>((uint)TTipoEventoInput.CANT_TIPOS_EVENTO_INPUT);

    TSetCombinacionEventos[] m_aaCombEvParaJVKey = Arrays.NewArray<TSetCombinacionEventos>((uint)TJVKey.CANT_JVKEYS);

    // Tabla temporal de JVKeys generadas durante la vuelta del programa hasta el evento 'final'			
    TSetJVKeys[] m_paTVP;
    uint m_uCantEleTVPUsados;
    uint m_uTamActTablaTVP;

    // ------------------------------------------------------------
    // Métodos constructores iniciales
    // ------------------------------------------------------------
    public CMapeadorInput()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Init can be called again. End and BorraVars drop previous state first, and m_bOk becomes
    /// true only if every step succeeded.
    /// </summary>
    public int Init()
    {
        int nRes = Base.RET_OK;

        End();
        BorraVars();

        // The JVKey table must be ready before the file is read, because JVKey names are resolved
        // while reading it.
        CGestorJVKeys.InicializarTablaJVKeys();
        // The event table must be filled before the file is read, since combination names are
        // looked up in it.
        Init_InicializarTablaInfoEventosInput();

        m_pKeyboardStatus = new CStatusKeyboard();
        if (nRes == Base.RET_OK) { nRes = m_pKeyboardStatus.Init(); }
        m_pStatusMouseBotones = new CStatusMouseBotones();
        if (nRes == Base.RET_OK) { nRes = m_pStatusMouseBotones.Init(); }

        if (nRes == Base.RET_OK) { nRes = LeerFicheroConfiguracion(NOMBRE_FICHERO_CONFIGURACION); }

        // Consistencia de datos
        if (nRes == Base.RET_OK) { nRes = Init_ComprobarTablaJVKeys(); }

        // Iniciamos la tabla temporal de jvkeys.
        if (nRes == Base.RET_OK)
        {
            m_uTamActTablaTVP = TAM_INICIAL_TABLA_TEMPORAL_JVKEYS_VUELTA_PROGRAMA;
            m_paTVP = Arrays.NewArray<TSetJVKeys>(m_uTamActTablaTVP);
        }

        m_bOk = (nRes == Base.RET_OK);

        return nRes;
    }

    /// <summary>
    /// Frees state only after a successful Init; after a failed Init this does nothing.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()                                        // external check
    {
        return m_bOk;
    }



    // ------------------------------------------------------------
    // Mapeo eventos input del sistema a eventos JVKey
    // ------------------------------------------------------------
    public void NotificaInicioEnvioMensajesInput()
    {
        m_uCantEleTVPUsados = 0U;
    }

    /// <summary>
    /// In console mode nothing is mapped, the result is false, and pEvDes is not even reset.
    /// Otherwise pEvDes is reset before it is filled.
    /// </summary>
    public bool Mapear(TEvInput pEvOri, TEvInput pEvDes)
    {
        bool bMapeado = false;

        // Solo lo activamos si no estamos en modo consola porque si estamos en modo consola se generan teclas, por ejemplo, F8, y si estuviera activo F8 como evento JVKey, sería catastrófico
        if (!Globals.g_pGestorAplicacion.UsaInterfazConsolas())
        {
            pEvDes.Reset();
            bMapeado = CrearEventoJVKeyAPartirDeEventoInput(pEvOri, pEvDes);
        }

        return bMapeado;
    }


    /// <summary>
    /// The key is on when any one combination has every event held and every negated event
    /// released. A combination that holds a message-only event is never on by polling. With no
    /// combinations the result is false.
    /// </summary>
    public bool GetJVKeyStatus(TJVKey JVKey)
    {
        bool bOn = false;

        for (uint i = 0U; i < m_aaCombEvParaJVKey[(int)(JVKey)].uCant && !bOn; ++i)
        {
            bool bComboOn = true;
            TSetCombinacionEventos pSet = m_aaCombEvParaJVKey[(int)(JVKey)];
            TCombinacionEventos pComb = pSet.paCombinaciones[i];
            for (uint j = 0; j < pComb.uCantEventos && bComboOn; ++j)
            {
                TInfoEventoInput pInfo = GetInfoEv(pComb.auIndEv[j]);
                if (pInfo.bSoloConsultaMsg)
                {
                    bComboOn = false;
                }
                else
                {
                    bComboOn = EstaActivoEventoPorInputDirecto(pInfo);
                }
            }
            for (uint j = 0; j < pComb.uCantEventosNegados && bComboOn; ++j)
            {
                TInfoEventoInput pInfo = GetInfoEv(pComb.paIndEventosNegados[j]);
                bComboOn = !EstaActivoEventoPorInputDirecto(pInfo);
            }
            bOn = bComboOn;
        }

        return bOn;
    }

    /// <summary>
    /// Only the first combination is described, with event names joined by single spaces; for
    /// example SHIFT plus C gives 'SHIFT C' with quotes. JVK_NINGUNA or a key with no combinations
    /// gives an empty string.
    /// </summary>
    public void GetLitCombJVKey(TJVKey JVKey, ref string pszDes, uint uSize, bool bConComillas = true)
    {
        pszDes = "";

        if (JVKey != TJVKey.JVK_NINGUNA)
        {
            if (m_aaCombEvParaJVKey[(int)(JVKey)].uCant > 0) // Si hay alguna combinacion
            {
                TCombinacionEventos pComb = m_aaCombEvParaJVKey[(int)(JVKey)].paCombinaciones[0]; // Elegimos la primera combinacion
                                                                                                  // Componemos la cadena
                if (bConComillas)
                {
                    pszDes += "\'";
                }
                for (uint i = 0; i < pComb.uCantEventos; ++i)
                {
                    TInfoEventoInput pInfo = GetInfoEv(pComb.auIndEv[i]);
                    pszDes += pInfo.pszNombre;
                    if (i < pComb.uCantEventos - 1) { pszDes += " "; }
                }
                if (bConComillas)
                {
                    pszDes += "\'";
                }
            }
        }
    }

    public bool EstaJVKeyContenidaEnEvInput(TJVKey JVKey, TEvInput pEvInput)
    {
        bool bContenida = false;

        TSetJVKeys pTVP = m_paTVP[pEvInput.JVKey.uIndTVP];
        for (uint i = 0U; i < pTVP.uCant && (!bContenida); ++i)
        {
            if (pTVP.aJVKeys[i] == JVKey)
            {
                bContenida = true;
            }
        }

        return bContenida;
    }

    public static bool EvInputEsJVKey(TEvInput pEvInput, TJVKey JVKey)
    {
        return Globals.g_pGestorAplicacion.GetMapeadorInput().EstaJVKeyContenidaEnEvInput(JVKey, pEvInput);
    }

    // ------------------------------------------------------------
    // Handlers estados eventos de input posibles
    // Por ejemplo estado de las teclas del teclado
    // ------------------------------------------------------------
    public CStatusKeyboard GetStatusKeyBoard()
    {
        return m_pKeyboardStatus;
    }

    public CStatusMouseBotones GetStatusMouseBotones()
    {
        return m_pStatusMouseBotones;
    }

    // EXPERIMENTAL!!!!
    public bool GetKeyStatus_CodigoDeveloper(uint uWinVirtualKey)
    {
        return m_pKeyboardStatus.GetKeyBoardStatus((int)(uWinVirtualKey));
    }

    public bool GetBotonMouseStatus_CodigoDeveloper(TBotonCodeMouse Boton)
    {
        return false;
    }


    // ------------------------------------------------------------
    // Privados...
    // ------------------------------------------------------------
    private void BorraVars()
    {
        m_aInfoTipoEventoInput[0].pszNombre = "TECLADO";
        m_aInfoTipoEventoInput[1].pszNombre = "MOUSE";

        m_aInfoTipoEventoInput[0].pszPrefijo = "KEY_";
        m_aInfoTipoEventoInput[1].pszPrefijo = "MOU_";

        for (uint i = 0U; i < m_aaCombEvParaJVKey.Length; i++)
        {
            m_aaCombEvParaJVKey[i].JVKey = (TJVKey)i;
            // Counts go back to zero because the reading pass increments them.
            m_aaCombEvParaJVKey[i].uCant = 0U;
            m_aaCombEvParaJVKey[i].paCombinaciones = null;
        }
        m_pKeyboardStatus = null;
        m_pStatusMouseBotones = null;
        m_paTVP = null;
        m_uCantEleTVPUsados = 0U;
        m_uTamActTablaTVP = 0U;
    }

    private void LiberaVars()
    {
        m_pKeyboardStatus = null;
        m_pStatusMouseBotones = null;
        m_paTVP = null;
        // The combination table is rebuilt, so a later Init starts with no counts left from an
        // earlier file.
        m_aaCombEvParaJVKey = Arrays.NewArray<TSetCombinacionEventos>(((uint)(TJVKey.CANT_JVKEYS)));
    }

    // El ultimo evento de una combinacion debe estar a off cuando se cumple todo lo demas
    void Init_BuscarEventosNegados()
    {
        uint[] aIndEvRes = new uint[MAX_CANT_EVENTOS_NEGADOS_PARA_JVKEY];
        uint uMaxCantEventosNegados = 0U;
        uint uCantTotalEventosNegados = 0U;
        for (uint i = 0; i < m_aaCombEvParaJVKey.Length; i++)
        {
            TSetCombinacionEventos pSet = m_aaCombEvParaJVKey[i];
            for (uint j = 0; j < pSet.uCant; j++)
            {
                TCombinacionEventos pComb = pSet.paCombinaciones[j];
                // Old results are cleared first, so a combination with no longer superset ends up
                // with zero negations and a null list.
                pComb.uCantEventosNegados = 0;
                pComb.paIndEventosNegados = null;
                if (pComb.uCantEventos > 0U)
                {
                    uint uCantRes = 0U;
                    for (uint x = 0; x < m_aaCombEvParaJVKey.Length; x++)
                    {
                        TSetCombinacionEventos pSetAux = m_aaCombEvParaJVKey[x];
                        for (uint y = 0; y < pSetAux.uCant; y++)
                        {
                            TCombinacionEventos pCombAux = pSetAux.paCombinaciones[y];
                            // Only strictly longer combinations count. An equal-length one holding
                            // the same events would otherwise negate nothing useful, or negate
                            // itself.
                            if (pCombAux.uCantEventos > pComb.uCantEventos)
                            {
                                bool bLaContiene = true;
                                // Vemos si la combinación actual está contenida en la combinacion aux actual
                                for (uint z = 0; z < pComb.uCantEventos && bLaContiene; z++)
                                {
                                    bLaContiene = pCombAux.ContieneEv(pComb.auIndEv[z]);
                                }
                                if (bLaContiene)
                                {
                                    // Vemos aparte de los eventos de la combinacion ppal cuantos eventos extra hay
                                    for (uint z = 0; z < pCombAux.uCantEventos; z++)
                                    {
                                        uint uIndEv = pCombAux.auIndEv[z];
                                        // Message-only events can't be polled, so negating them
                                        // would make no difference. They are left out.
                                        if (!GetInfoEv(uIndEv).bSoloConsultaMsg)
                                        {
                                            if (!pComb.ContieneEv(uIndEv))
                                            {
                                                // Buscamos el evento aux en la tabla de resultados, para no incluirlo si ya está;
                                                bool bEncontrado = false;
                                                // An event from several longer combinations is
                                                // stored once. The scratch buffer holds at most ten
                                                // distinct negated events per combination; an
                                                // eleventh overflows the array.
                                                for (uint w = 0; w < uCantRes && !bEncontrado; w++)
                                                {
                                                    if (aIndEvRes[w] == uIndEv)
                                                    {
                                                        bEncontrado = true;
                                                    }
                                                }

                                                if (!bEncontrado)
                                                {
                                                    aIndEvRes[uCantRes] = uIndEv;
                                                    uCantRes++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }// Dejamos los datos en la tabla de salida...
                    if (uCantRes > 0)
                    {
                        pComb.uCantEventosNegados = uCantRes;
                        pComb.paIndEventosNegados = new uint[uCantRes];
                        for (uint w = 0; w < uCantRes; w++)
                        {
                            pComb.paIndEventosNegados[w] = aIndEvRes[w];
                        }
                    }
                    uCantTotalEventosNegados += uCantRes;

                    if (uCantRes > uMaxCantEventosNegados)
                    {
                        uMaxCantEventosNegados = uCantRes;
                    }
                }

            }
        }
    }


    // Comprueba consistencia básica en la tabla de mapeo
    private int Init_ComprobarTablaJVKeys()
    {
        int nRes = Base.RET_OK;

        for (uint x = 0; x < (uint)(TJVKey.CANT_JVKEYS); x++)
        {
            TSetCombinacionEventos pSet = m_aaCombEvParaJVKey[x];
            if (pSet.uCant > 0 && CGestorJVKeys.GetEsConsultableDirectamenteJVKey((TJVKey)x))
            {
                bool bCompuestaPorSoloPorEventoMsg = false;
                for (uint j = 0U; j < pSet.uCant && !bCompuestaPorSoloPorEventoMsg; ++j)
                {
                    bool bSol = true;
                    TCombinacionEventos pComb = pSet.paCombinaciones[j];
                    for (uint i = 0; i < pComb.uCantEventos && bSol; ++i)
                    {
                        if (GetInfoEv(pComb.auIndEv[i]).bSoloConsultaMsg)
                        {
                            bSol = false;
                        }
                    }
                    bCompuestaPorSoloPorEventoMsg = bSol;
                }
            }
        }


        return nRes;
    }


    // Inicializamos los IDs enumerados de los divfentes eventos de input que reconocemos y les asignamos su valor en la aplicación
    // Ej.:en la aplicación puedo tener al evento TAB le he asignado ID=3. Asigno que en el sistema el input se produce con el Código TAB=13 (p.ej.)
    private void Init_InicializarTablaInfoEventosInput()
    {
        // Every entry is first cleared to an unknown type, so entries not listed below never match
        // a lookup by name or code.
        for (uint i = 0; i < m_aInfoEventosInput.Length; i++)
        {
            TInfoEventoInput pInfo = GetInfoEv(i);
            pInfo.CodigoEventoEnSistema.uTecla = 0U;
            pInfo.pszNombre = null;
            pInfo.TipoEventoInput = TTipoEventoInput.TEI_DESCONOCIDO;
        }

        //Teclado
        // Los dos que cambian son id de la aplicacion y nombre fuera. El resto del sistema.
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_UP), "UP", TTipoEventoInput.TEI_TECLADO, false, false, (38));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_DOWN), "DOWN", TTipoEventoInput.TEI_TECLADO, false, false, (40));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_LEFT), "LEFT", TTipoEventoInput.TEI_TECLADO, false, false, (37));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_RIGHT), "RIGHT", TTipoEventoInput.TEI_TECLADO, false, false, (39));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_HOME), "HOME", TTipoEventoInput.TEI_TECLADO, true, false, (36));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_END), "END", TTipoEventoInput.TEI_TECLADO, true, false, (35));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_RETURN), "ENTER", TTipoEventoInput.TEI_TECLADO, false, false, (13));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_PRIOR), "PAGEUP", TTipoEventoInput.TEI_TECLADO, false, true, (33));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_NEXT), "PAGEDOWN", TTipoEventoInput.TEI_TECLADO, false, true, (34));

        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_R_SUPER_O), "SUPER_O", TTipoEventoInput.TEI_TECLADO, false, true, (220));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_TAB), "TAB", TTipoEventoInput.TEI_TECLADO, true, false, (9));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_ESC), "ESC", TTipoEventoInput.TEI_TECLADO, false, false, (27));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_SPACE), "SPACE", TTipoEventoInput.TEI_TECLADO, false, false, (32));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_PAUSE), "PAUSE", TTipoEventoInput.TEI_TECLADO, false, true, (19));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_EGNE), "EGNE", TTipoEventoInput.TEI_TECLADO, false, true, (192));

        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_SHIFT), "SHIFT", TTipoEventoInput.TEI_TECLADO, true, false, (16));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_CONTROL), "CONTROL", TTipoEventoInput.TEI_TECLADO, true, false, (17));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_ALT), "ALT", TTipoEventoInput.TEI_TECLADO, true, false, (18));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_ADD), "ADD", TTipoEventoInput.TEI_TECLADO, true, false, (107));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_SUB), "SUB", TTipoEventoInput.TEI_TECLADO, true, false, (109));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_MULTIPLY), "MULTIPLY", TTipoEventoInput.TEI_TECLADO, false, false, (106));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_DIVIDE), "DIVIDE", TTipoEventoInput.TEI_TECLADO, false, false, (111));

        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F1), "F1", TTipoEventoInput.TEI_TECLADO, false, true, (112));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F2), "F2", TTipoEventoInput.TEI_TECLADO, false, true, (113));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F3), "F3", TTipoEventoInput.TEI_TECLADO, false, true, (114));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F4), "F4", TTipoEventoInput.TEI_TECLADO, false, true, (115));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F5), "F5", TTipoEventoInput.TEI_TECLADO, false, true, (116));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F6), "F6", TTipoEventoInput.TEI_TECLADO, false, true, (117));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F7), "F7", TTipoEventoInput.TEI_TECLADO, false, true, (118));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F8), "F8", TTipoEventoInput.TEI_TECLADO, false, true, (119));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F9), "F9", TTipoEventoInput.TEI_TECLADO, false, true, (120));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F10), "F10", TTipoEventoInput.TEI_TECLADO, false, false, (121));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F11), "F11", TTipoEventoInput.TEI_TECLADO, false, false, (122));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F12), "F12", TTipoEventoInput.TEI_TECLADO, false, true, (123));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_0), "0", TTipoEventoInput.TEI_TECLADO, false, true, (48));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_1), "1", TTipoEventoInput.TEI_TECLADO, false, true, (49));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_2), "2", TTipoEventoInput.TEI_TECLADO, false, true, (50));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_3), "3", TTipoEventoInput.TEI_TECLADO, false, true, (51));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_4), "4", TTipoEventoInput.TEI_TECLADO, false, true, (52));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_5), "5", TTipoEventoInput.TEI_TECLADO, false, true, (53));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_6), "6", TTipoEventoInput.TEI_TECLADO, false, true, (54));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_7), "7", TTipoEventoInput.TEI_TECLADO, false, true, (55));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_8), "8", TTipoEventoInput.TEI_TECLADO, false, true, (56));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_9), "9", TTipoEventoInput.TEI_TECLADO, false, true, (57));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_A), "A", TTipoEventoInput.TEI_TECLADO, false, true, (65));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_B), "B", TTipoEventoInput.TEI_TECLADO, false, true, (66));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_C), "C", TTipoEventoInput.TEI_TECLADO, false, true, (67));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_D), "D", TTipoEventoInput.TEI_TECLADO, false, true, (68));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_E), "E", TTipoEventoInput.TEI_TECLADO, false, true, (69));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_F), "F", TTipoEventoInput.TEI_TECLADO, false, true, (70));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_G), "G", TTipoEventoInput.TEI_TECLADO, false, true, (71));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_H), "H", TTipoEventoInput.TEI_TECLADO, false, true, (72));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_I), "I", TTipoEventoInput.TEI_TECLADO, false, true, (73));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_J), "J", TTipoEventoInput.TEI_TECLADO, false, true, (74));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_K), "K", TTipoEventoInput.TEI_TECLADO, false, true, (75));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_L), "L", TTipoEventoInput.TEI_TECLADO, false, true, (76));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_M), "M", TTipoEventoInput.TEI_TECLADO, false, true, (77));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_N), "N", TTipoEventoInput.TEI_TECLADO, false, true, (78));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_O), "O", TTipoEventoInput.TEI_TECLADO, false, true, (79));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_P), "P", TTipoEventoInput.TEI_TECLADO, false, true, (80));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_Q), "Q", TTipoEventoInput.TEI_TECLADO, false, true, (81));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_R), "R", TTipoEventoInput.TEI_TECLADO, false, true, (82));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_S), "S", TTipoEventoInput.TEI_TECLADO, false, true, (83));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_T), "T", TTipoEventoInput.TEI_TECLADO, false, true, (84));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_U), "U", TTipoEventoInput.TEI_TECLADO, false, true, (85));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_V), "V", TTipoEventoInput.TEI_TECLADO, false, true, (86));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_W), "W", TTipoEventoInput.TEI_TECLADO, false, true, (87));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_X), "X", TTipoEventoInput.TEI_TECLADO, false, true, (88));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_Y), "Y", TTipoEventoInput.TEI_TECLADO, false, true, (89));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_Z), "Z", TTipoEventoInput.TEI_TECLADO, false, true, (90));

        //Mouse
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_MIDDLE), "BMIDDLE", TTipoEventoInput.TEI_MOUSE, false, false, (uint)(TBotonCodeMouse.MOU_BMIDDLE));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_LEFT), "BLEFT", TTipoEventoInput.TEI_MOUSE, false, false, (uint)(TBotonCodeMouse.MOU_BLEFT));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_DOBLE_LEFT), "DOBLE_BLEFT", TTipoEventoInput.TEI_MOUSE, false, true, (uint)(TBotonCodeMouse.MOU_DOBLE_BLEFT));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_RIGHT), "BRIGHT", TTipoEventoInput.TEI_MOUSE, false, false, (uint)(TBotonCodeMouse.MOU_BRIGHT));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_DOBLE_RIGHT), "DOBLE_BRIGHT", TTipoEventoInput.TEI_MOUSE, false, true, (uint)(TBotonCodeMouse.MOU_DOBLE_BRIGHT));

        // Wheel and button-release events have code 0 and are message-only, so they are only
        // reached through event mapping, never by polling.
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_ROTACION_RUED_ARRIBA), "RUP", TTipoEventoInput.TEI_MOUSE, false, true, (0));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_ROTACION_RUED_ABAJO), "RDOWN", TTipoEventoInput.TEI_MOUSE, false, true, (0));

        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_SOLTAR_BRIGHT), "UBRIGHT", TTipoEventoInput.TEI_MOUSE, false, true, (0));
        Init_InitElemento((uint)(TEvInput.TCODE_INPUT.TECI_SOLTAR_BLEFT), "UBLEFT", TTipoEventoInput.TEI_MOUSE, false, true, (0));

        ComprobarQueTablaEventosEsteCorrecta();
    }

    // bSoloConsultaDirecta es para eventos continuos pressed/unpressed que quieres que sean SIEMPRE consultables
    // bSoloConsultaMsg		es para eventos de trigeneralmente, como los dobleclicks. En este caso la única posibilidad de ser consultable es que genere un mensaje y se consulte con evento.
    void Init_InitElemento(uint uIndEvento, string pszNombre, TTipoEventoInput Tipo, bool bSoloConsultaDirecta, bool bSoloConsultaMsg, uint uCodigoEventoEnSistema)
    {
        TInfoEventoInput pInfo = GetInfoEv(uIndEvento);
        pInfo.pszNombre = pszNombre;
        pInfo.TipoEventoInput = Tipo;

        // Esto es un enum del sistema. Por ejemplo, en Windows los códigos de teclado son así.
        pInfo.CodigoEventoEnSistema.uTecla = uCodigoEventoEnSistema;

        pInfo.bSoloConsultaDirecta = bSoloConsultaDirecta;
        pInfo.bSoloConsultaMsg = bSoloConsultaMsg;
        pInfo.uIndEv = uIndEvento;
        // Inicializando a 0 el uCant del teclado estaremos indicando que no está asociado a ningún comportamiento
        pInfo.SetJVKeys.uCant = 0;
    }

    //------------------------------------------------------
    //
    //					Métodos Generales...
    //
    //------------------------------------------------------
    private int LeerFicheroConfiguracion(string pszNombreFile)
    {
        int nRes = Base.RET_OK;

        CInfoCMsb infoMsb = null;
        CMsb msbRaiz = null;
        CMsb msbBuscado = null;

        string pszPath = "";

        // Busca el fichero sin path explícito. La primera vez que lo ejecutamos es un fichero en el OUTPUTDIR
        infoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszNombreFile, CSistemaFicheros.TTipoAcceso.TA_OUTPUTDIR, null);

        // (sin macros)<- para que las variables relativas a instalación no se guarden como variables sino como el path correspondiente
        if (infoMsb == null)
        {
            // Busca el fichero en el path de instalación, buscando en el path DATA
            pszPath = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\INTERFAZ\\", pszNombreFile);
            infoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszPath, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
        }

        if (infoMsb == null)
        {
            return (Base.RET_FAIL);
        }

        // Obtenemos el MSB del infoMsb
        if (nRes == Base.RET_OK)
        {
            msbRaiz = infoMsb.GetMsb();
        }

        if (nRes == Base.RET_OK)
        {
            msbBuscado = msbRaiz.FindKey(MSBKEY_MAPEADO_JVKEYS);
        }

        // Conteo
        if (nRes == Base.RET_OK)
        {
            for (int i = 0; i < msbBuscado.GetNumIndexed(); i++)
            {
                // Entry layout: index 0 is the JVKey name and index 1 is the list of event names.
                // A name that can't be resolved sets nRes and stops the later steps.
                uint uIndJVKey = CGestorJVKeys.GetIndJVKey_Err(msbBuscado.GetByIndex(i).GetByIndex(0).GetStr(), "Leyendo fichero de configuracion de mapeado de input en MapeadorInput.cpp. (A)", ref nRes);
                if (nRes == Base.RET_OK)
                {
                    m_aaCombEvParaJVKey[uIndJVKey].uCant++;
                }
            }
        }

        if (nRes == Base.RET_OK)
        {
            for (uint i = 0U; i < ((uint)(TJVKey.CANT_JVKEYS)); i++)
            {
                m_aaCombEvParaJVKey[i].JVKey = (TJVKey)i;
                if (m_aaCombEvParaJVKey[i].uCant > 0)
                {
                    m_aaCombEvParaJVKey[i].paCombinaciones = Arrays.NewArray<TCombinacionEventos>(m_aaCombEvParaJVKey[i].uCant);
                }
                else
                {
                    m_aaCombEvParaJVKey[i].paCombinaciones = null;
                }
            }
        }

        // Asignacion
        if (nRes == Base.RET_OK)
        {
            uint[] auIndComb = new uint[((uint)(TJVKey.CANT_JVKEYS))]; // Tengo algún problema al hacer el rellenado de aIndConv como clase CArrayEstatico por eso lo hago así.

            for (int j = 0; j < ((uint)(TJVKey.CANT_JVKEYS)); j++)
            {
                auIndComb[j] = 0;
            }
            for (int k = 0; k < msbBuscado.GetNumIndexed() && nRes == Base.RET_OK; k++)
            {
                CMsb msbConfigTecla = msbBuscado.GetByIndex(k);
                if (nRes == Base.RET_OK)
                {
                    // TECLA
                    uint uIndJVKey = CGestorJVKeys.GetIndJVKey_Err(msbConfigTecla.GetByIndex(0).GetStr(), "Reading configuration file of input mapping in MapeadorInput.cpp", ref nRes);
                    if (nRes == Base.RET_OK)
                    {
                        TCombinacionEventos pCombTecla = m_aaCombEvParaJVKey[uIndJVKey].paCombinaciones[auIndComb[uIndJVKey]];
                        auIndComb[uIndJVKey]++;

                        // Combinacion
                        CMsb msbCombinacion = msbConfigTecla.GetByIndex(1);

                        // A combination holds at most three events, the size of auIndEv. Names
                        // need a type prefix such as KEY_ or MOU_.
                        uint uCantEvComb = (uint)(msbCombinacion.GetNumIndexed());
                        pCombTecla.uCantEventos = uCantEvComb;
                        if (nRes == Base.RET_OK)
                        {
                            for (uint m = 0U; m < uCantEvComb && nRes == Base.RET_OK; m++)
                            {
                                string pszEvComb = msbCombinacion.GetByIndex((int)m).GetStr();

                                uint uIndEv = uint.MaxValue;
                                if (nRes == Base.RET_OK)
                                {
                                    uIndEv = GetIndiceEventoConPrefijo(pszEvComb);
                                    if (uIndEv == UInt32.MaxValue)
                                    {
                                        nRes = Base.RET_FAIL;
                                    }
                                }
                                pCombTecla.auIndEv[m] = uIndEv;

                                if (nRes == Base.RET_OK)
                                {
                                    TInfoEventoInput pInfoEv = GetInfoEv(uIndEv);
                                    // Éste evento estará contenido en los eventos que traduce a JVKeys
                                    pInfoEv.SetJVKeys.AddSiNoYa(uIndJVKey); // Podría estar repetido...
                                }
                            }
                        }

                    }
                }
            }
        }

        if (nRes == Base.RET_OK)
        {
            // Negations can only be worked out after every combination is known, because they
            // compare each combination with all the others.
            Init_BuscarEventosNegados();

        }

        Globals.g_pGestorCMsb.UnLoadMsb(infoMsb);

        return nRes;
    }

    /// <summary>
    /// The first entry of that type whose name matches, ignoring case, wins. UInt32.MaxValue means
    /// not found.
    /// </summary>
    private uint GetIndiceEvento(TTipoEventoInput TipoEvento, string pszNombre)
    {
        uint uInd = UInt32.MaxValue;

        for (uint i = 0U; (i < (uint)(TEvInput.TCODE_INPUT.TECI__LAST)) && (uInd == UInt32.MaxValue); i++)
        {
            if (TipoEvento == m_aInfoEventosInput[i].TipoEventoInput)
            {
                if (Base.EqualStringNoCase(pszNombre, m_aInfoEventosInput[i].pszNombre))
                {
                    uInd = i;
                }
            }
        }

        return uInd;
    }

    /// <summary>
    /// Maps a type name to its index in m_aInfoTipoEventoInput; an unknown name gives
    /// TEI_DESCONOCIDO.
    /// </summary>
    private TTipoEventoInput GetTipoEvento(string pszNombreTipoEvento)
    {
        TTipoEventoInput TipoRes = TTipoEventoInput.TEI_DESCONOCIDO;

        for (uint i = 0U; (i < (uint)(TTipoEventoInput.CANT_TIPOS_EVENTO_INPUT)) && (TipoRes == TTipoEventoInput.TEI_DESCONOCIDO); i++)
        {
            if (Base.EqualStringNoCase(pszNombreTipoEvento, m_aInfoTipoEventoInput[i].pszNombre))
            {
                TipoRes = (TTipoEventoInput)(i);
            }
        }

        return TipoRes;
    }

    /// <summary>
    /// The first four characters pick the type and the rest is the event name, matched without
    /// case. For example KEY_F5 gives the type TECLADO and the name F5. A name shorter than four
    /// characters has no type and is not found.
    /// </summary>
    private uint GetIndiceEventoConPrefijo(string pszNombre)
    {
        TTipoEventoInput Tipo = TTipoEventoInput.TEI_DESCONOCIDO;
        uint uIndRes = UInt32.MaxValue;

        // Algunos comparamos las dos primeras letras y otros con "MOU_" son 4...
        string pszPrefijo = (pszNombre.Length >= TAM_PREFIJO_TIPO_EVENTO_INPUT) ? pszNombre.Substring(0, (int)(TAM_PREFIJO_TIPO_EVENTO_INPUT)) : pszNombre;
        for (uint i = 0U; i < (uint)(TTipoEventoInput.CANT_TIPOS_EVENTO_INPUT) && (Tipo == TTipoEventoInput.TEI_DESCONOCIDO); ++i)
        {
            if (Base.EqualStringNoCase(m_aInfoTipoEventoInput[i].pszPrefijo, pszPrefijo)) //Dos primeras letras (K de Keyboard) o Tres (MOU de Mouse)
            {
                Tipo = (TTipoEventoInput)(i);
            }
        }
        if (Tipo != TTipoEventoInput.TEI_DESCONOCIDO)
        {
            uIndRes = GetIndiceEvento(Tipo, pszNombre.Substring((int)(TAM_PREFIJO_TIPO_EVENTO_INPUT)));
        }

        return uIndRes;
    }

    private bool CrearEventoJVKeyAPartirDeEventoInput(TEvInput pEvOri, TEvInput pEvDes)
    {
        bool bMapeado = false;

        TInfoEventoInput pInfo = null;

        switch (pEvOri.Tipo)
        {
            case TEvInput.TTipo.KEYDOWN:
                {
                    // Auto-repeated key downs are discarded, so holding a key produces a single
                    // mapped event.
                    if (!pEvOri.Keyboard.bRepeticion) // Nos quitamos las repeticiones de teclas!!! Esto está un poco mal!! Teoricamente, por arquitectura de jvkeys, los repetidos deberían aportar siempre.
                    {
                        // An unknown key code finds no entry, pInfo stays null, and nothing is
                        // mapped.
                        pInfo = BuscarInfoEvento(TTipoEventoInput.TEI_TECLADO, (uint)(pEvOri.Keyboard.nKeyCode));
                    }
                }
                break;
            case TEvInput.TTipo.LEFTCLICK:
                {
                    pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_LEFT));
                }
                break;
            case TEvInput.TTipo.LEFTUNCLICK:
                {
                    pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_SOLTAR_BLEFT));
                }
                break;
            case TEvInput.TTipo.LEFTDOUBLECLICK:
                {
                    pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_DOBLE_LEFT));
                }
                break;
            case TEvInput.TTipo.RIGHTCLICK:
                {
                    pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_RIGHT));
                }
                break;
            case TEvInput.TTipo.RIGHTUNCLICK:
                {
                    pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_SOLTAR_BRIGHT));
                }
                break;
            case TEvInput.TTipo.RIGHTDOUBLECLICK:
                {
                    pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_CLICK_DOBLE_RIGHT));
                }
                break;
            case TEvInput.TTipo.MOUSEWHEEL:
                {
                    // Any non-positive step count, zero included, maps to wheel down.
                    if (pEvOri.GetPasosMouseWheel() > 0)
                    {
                        pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_ROTACION_RUED_ARRIBA));
                    }
                    else
                    {
                        pInfo = GetInfoEv((uint)(TEvInput.TCODE_INPUT.TECI_ROTACION_RUED_ABAJO));
                    }
                }
                break;
            // Middle-button events produce nothing here, so pInfo stays null and the result is
            // false.
            case TEvInput.TTipo.MIDDLECLICK:
                {
                    // No creamos evento, lo usamos como evento de consola.
                }
                break;
            case TEvInput.TTipo.MIDDLEUNCLICK:
                {
                    // No creamos evento, lo usamos como evento de consola.
                }
                break;
            case TEvInput.TTipo.MIDDLEDOUBLECLICK:
                {
                    // No creamos evento, lo usamos como evento de consola
                }
                break;
        }
        // Events marked for direct query only never become JVKEY events; their state is read
        // through GetJVKeyStatus or the status objects.
        if (pInfo != null && !pInfo.bSoloConsultaDirecta)
        {
            // Hacemos un passaport de la JVKey
            pEvDes.Tipo = TEvInput.TTipo.JVKEY;
            // The event takes the current free slot before anything is known. The counter moves
            // only if some JVKey was added, so an attempt that maps nothing leaves the slot free
            // to be reused.
            pEvDes.JVKey.uIndTVP = m_uCantEleTVPUsados;
            m_paTVP[m_uCantEleTVPUsados].Reset();

            // El evento tiene un pull de jvkeys asociadas (las que su SetJVKeys contiene)
            // Chequeamos pues cada una de esas J
            for (uint uIndJVKey = 0U; uIndJVKey < pInfo.SetJVKeys.uCant; uIndJVKey++)
            {
                TJVKey JVKey = pInfo.SetJVKeys.aJVKeys[uIndJVKey];
                for (uint x = 0U; x < m_aaCombEvParaJVKey[((uint)(JVKey))].uCant; x++)
                {
                    TCombinacionEventos pComb = m_aaCombEvParaJVKey[((uint)(JVKey))].paCombinaciones[x];
                    // Para ver si la combinación es 'aplicable'hay que comprobar que el último evento de la combinación es el evento que hemos recibido de input (Ej:si el evento es CTRL i su JVkey es en realidad CTRL + D, no puedo estar mirando todo el rato CTRL y el JVKey debe ser activado si se están recibiendo continuamente eventos de CTRL
                    if (pComb.auIndEv[pComb.uCantEventos - 1] == pInfo.uIndEv && EstanInputDirectosActivadosMenosUno(pComb, pInfo.uIndEv))
                    {
                        m_paTVP[m_uCantEleTVPUsados].Add(JVKey);
                        bMapeado = true;
                    }
                }
            }

            // Incrementamos el tamaño de la TVP actual si se ha añadido algún evento, por supuesto.
            if (bMapeado)
            {
                IncCantEleTVPUsados();
            }
        }

        return bMapeado;
    }

    // Este método se encarga de comprobar si una combinación de teclas es compatible con el evento JVKey que se está lanzando.
    // Sí es compatible cuando una combinación de teclas (combo) está incompleta, pero justamente le falta el input directo que se está produciendo ahora.
    // p.e. Me paso 5 años con CTRL_D (que yo he creado como JKey). Pues bien, los eventos que nos van llegando son CTRL1, CTRL1 y CTRL de NUEVO (que es el que yo necesito).
    bool EstanInputDirectosActivadosMenosUno(TCombinacionEventos pComb, uint uIndEvExcluido)
    {
        // Si llegamos aquí es porque el último evento es el evento input directo que estamos recibiendo. El resto de teclas están siendo presionadas (CTRL en nuestro ej. inicial) y sólo un directo de input falta (CTRL)
        bool bActivado = true;
        // Only the events before the last are checked; the last one is the input arriving now.
        // Message-only events are skipped because they can't be polled and count as satisfied.
        for (uint i = 0; i < (pComb.uCantEventos - 1) && bActivado; i++)
        {
            uint uIndEv = pComb.auIndEv[i];
            if (uIndEv != uIndEvExcluido)
            {
                TInfoEventoInput pInfo = GetInfoEv(uIndEv);
                if (!pInfo.bSoloConsultaMsg)
                {
                    bActivado = EstaActivoEventoPorInputDirecto(pInfo);
                }
            }
        }

        // Negated events must all be released. They come from Init_BuscarEventosNegados, so a
        // longer combination that is being held suppresses its shorter prefix.
        bool bActivadoNeg = true;
        for (uint i = 0; i < pComb.uCantEventosNegados && bActivadoNeg; i++)
        {
            uint uIndEv = pComb.paIndEventosNegados[i];
            bActivadoNeg = !EstaActivoEventoPorInputDirecto(GetInfoEv(uIndEv));
            // The event being received is always counted as a violated negation when it sits in
            // the negated list, so a combination that negates the very key just pressed can never
            // fire from it.
            if (uIndEv == uIndEvExcluido) // Tengo que excluir el evento que se me ha pasado por argumento de aquí, porque es el que uso para
                                          // decidir si rellenar la tabla de salida, con lo que siempre la negación me la cargaba.
            {
                bActivadoNeg = false;
            }
        }

        // While developer mode has SHIFT and ALT held together, no combination maps from events.
        // GetJVKeyStatus does not apply this rule.
        return bActivado && bActivadoNeg && (!HayCombinacionProhibidaPorDeveloper());
    }

    /// <summary>
    /// Events of an unknown type always read as released.
    /// </summary>
    bool EstaActivoEventoPorInputDirecto(TInfoEventoInput pInfo)
    {
        bool bActivado = false;
        switch (pInfo.TipoEventoInput)
        {
            case TTipoEventoInput.TEI_TECLADO:
                {
                    bActivado = m_pKeyboardStatus.GetKeyBoardStatus((int)(pInfo.CodigoEventoEnSistema.uTecla));
                }
                break;
            case TTipoEventoInput.TEI_MOUSE:
                {
                    bActivado = m_pStatusMouseBotones.GetBotonStatus((TBotonCodeMouse)(pInfo.CodigoEventoEnSistema.uTecla));
                }
                break;
        };
        return bActivado;
    }

    /// <summary>
    /// Matches on type and system code, so mouse entries that share code 0 never match keyboard
    /// lookups. The first match wins.
    /// </summary>
    TInfoEventoInput BuscarInfoEvento(TTipoEventoInput Tipo, uint nCode)
    {
        TInfoEventoInput pInfoRes = null;

        for (uint uInd = 0U; (uInd < (uint)(TEvInput.TCODE_INPUT.TECI__LAST)) && (pInfoRes == null); uInd++)
        {
            TInfoEventoInput pInfo = m_aInfoEventosInput[uInd];
            if (pInfo.TipoEventoInput == Tipo)
            {
                if (pInfo.CodigoEventoEnSistema.uTecla == nCode)
                {
                    pInfoRes = pInfo;
                }
            }
        }

        return pInfoRes;
    }

    // Se utiliza para controlar añadidos/cambios en la tabla de eventos, forzando las guarrerías que se requieran hasta que el código se adapte.
    void ComprobarQueTablaEventosEsteCorrecta()
    {
        for (uint i = 0; i < m_aInfoEventosInput.Length; i++)
        {
            TInfoEventoInput pInfo = GetInfoEv(i);
            if (!string.IsNullOrEmpty(pInfo.pszNombre))
            {
                TTipoEventoInput Tipo = pInfo.TipoEventoInput;
            }
            if (pInfo.bSoloConsultaDirecta)
            {
                bool bSoloConsultaMsg = pInfo.bSoloConsultaMsg;
            }
        }
    }


    /// <summary>
    /// SHIFT and ALT are read by the same codes the event table gives them.
    /// </summary>
    bool HayCombinacionProhibidaPorDeveloper()
    {
        bool bProhibida = false;

        // En modo developer, SHIFT + ALT a la vez no genera JVKeys
        if (Globals.g_pGestorAplicacion.IsDeveloper())
        {
            if (m_pKeyboardStatus.GetKeyBoardStatus(16) && m_pKeyboardStatus.GetKeyBoardStatus(18))
            {
                bProhibida = true;
            }
        }

        return bProhibida;
    }

    /// <summary>
    /// Grows the table by ten once the used count reaches its size, for example 10 to 20 when the
    /// tenth slot is taken. The slot at the new count then always exists before the next Reset.
    /// </summary>
    void IncCantEleTVPUsados()
    {
        m_uCantEleTVPUsados++;

        if (m_uCantEleTVPUsados >= m_uTamActTablaTVP)
        {
            // Incrementamos el tamaño de la tabla temporal en INC elementos
            uint uNuevoTam = m_uTamActTablaTVP + INC_TABLA_TEMPORAL_JVKEYS_VUELTA_PROGRAMA;

            TSetJVKeys[] paNuevo = Arrays.NewArray<TSetJVKeys>(uNuevoTam);
            // Existing sets are carried over by reference, so slot indexes already handed out in
            // this round stay valid.
            for (uint i = 0U; i < m_uTamActTablaTVP; i++)
            {
                paNuevo[i] = m_paTVP[i];
            }
            m_uTamActTablaTVP = uNuevoTam;
            m_paTVP = paNuevo;
        }
    }

    TInfoEventoInput GetInfoEv(uint uIndEv)
    {
        return m_aInfoEventosInput[uIndEv];
    }

    /// <summary>
    /// Fills the current slot with one key and takes it for a code-raised event, exactly as mapped
    /// input does. The slot is used up even when the queue is null and the event is dropped.
    /// </summary>
    public void GenerateJVKeyEvent(TJVKey aKey, int aShiftCtrlAltState = 0)
    {
        m_paTVP[m_uCantEleTVPUsados].Reset();
        m_paTVP[m_uCantEleTVPUsados].Add(aKey);

        TEvInput pEv = new TEvInput();
        pEv.Tipo = TEvInput.TTipo.JVKEY;
        pEv.JVKey.uIndTVP = m_uCantEleTVPUsados;
        pEv.ModifKeyState = aShiftCtrlAltState;

        IncCantEleTVPUsados();

        if (Globals.g_pColaEventosInput != null)		// A veces nula en performance?
        {
            Globals.g_pColaEventosInput.EncolaEvInput(pEv);
        }
    }

    /// <summary>
    /// Same as the single-key overload. A slot holds at most twenty keys, so a longer array
    /// overflows TSetJVKeys. Duplicates are kept as given.
    /// </summary>
    public void GenerateJVKeyEvent(TJVKey[] someKeys, int aShiftCtrlAltState = 0)
    {
        m_paTVP[m_uCantEleTVPUsados].Reset();
        for (int n = 0; n < someKeys.Length; n++)
        {
            m_paTVP[m_uCantEleTVPUsados].Add(someKeys[n]);
        }

        TEvInput pEv = new TEvInput();
        pEv.Tipo = TEvInput.TTipo.JVKEY;
        pEv.JVKey.uIndTVP = m_uCantEleTVPUsados;
        pEv.ModifKeyState = aShiftCtrlAltState;

        IncCantEleTVPUsados();

        if (Globals.g_pColaEventosInput != null)		// A veces nula en performance?
        {
            Globals.g_pColaEventosInput.EncolaEvInput(pEv);
        }
    }
};
