/// <summary>
/// Runs a looping weather cycle for one scenario, for snow or rain. Each Run tick advances two
/// interpolated value tables, intensity and wind. Rain starts with a pre-rain phase of scheduled
/// thunder. After that a looping rain sound ramps up in volume and follows intensity, and more
/// thunder plays as intensity reaches new nodes. Sounds play only while the selected world viewer
/// shows this scenario. SetEstado binds the tables for a state, and MiSav calls it again after
/// loading because the table references are not saved.
/// </summary>
public class CGestorMeteorologico : ISavRWSerialise
{
    #region constantes

    public const int        DESPEJADO = 0;
    public const int        NEVANDO = 1;
    public const int        LLOVIENDO = 2;

    public const int        NODOS_INTENSIDAD = 40;
    public const int        NODOS_VIENTO = 80;

    public const int        PRIMER_TICK_LOOPS = 1;

    /// <summary>
    /// Default for m_uPrimerTickLluvia. Ticks below it are the pre-rain phase, so a thunder entry
    /// scheduled at or after it never plays.
    /// </summary>
    public const uint       PRIMER_TICK_LLUVIA = 5250 + 0;

    /// <summary>
    /// Length of the rain volume ramp. With the 0.005 step in RunLloviendo, volume starts at 0.25
    /// and reaches 1.0 after these 150 ticks.
    /// </summary>
    public const int        TICKS_SUBIENDO_VOLUMEN_LLUVIA = 150;

    public const int        TRUENOS_PRE_LLUVIA = 5;

    /// <summary>
    /// Rain frequency and volume factor are BASE + RANGO * intensity. Intensity 0 to 1 therefore
    /// gives frequency 0.7 to 1.3 and a volume factor of 0.7 to 1.0.
    /// </summary>
    public const float      BASE_FREQ_SONIDO_LLUVIA = 0.7f;
    public const float      RANGO_FREQ_SONIDO_LLUVIA = 0.6f;
    public const float      BASE_VOL_SONIDO_LLUVIA = 0.7f;
    public const float      RANGO_VOL_SONIDO_LLUVIA = 0.3f;

    #endregion constantes

    #region ISavRWSerialise

    /// <summary>
    /// After a load, the preload flag is cleared so rain sounds are preloaded again. SetEstado then
    /// rebinds the node tables, which TInfoNodo.Serialise does not store.
    /// </summary>
    public int              MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Marcamos que no hay sonidos precargados
            m_bSonidosPrecargados = false;

            // Nos aseguramos de que el estado se corresponde con lo guardado
            SetEstado(m_iEstado);
        }
        return 0;
    }

    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);
        // If the object was saved before Init, only m_bOk is stored, so the other fields are read
        // or written only when it is set.
        if (m_bOk)
        {
            m_iTick = _pRW.savType(m_iTick);
            m_iEstado = _pRW.savType(m_iEstado);
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_iIdSonidoLluvia = _pRW.savType(m_iIdSonidoLluvia);
            m_uPrimerTickLluvia = _pRW.savType(m_uPrimerTickLluvia);
            m_bActivo = _pRW.savType(m_bActivo);
            m_bDuranteBriefing = _pRW.savType(m_bDuranteBriefing);

            m_InfoNodoIntensidad.Serialise(_pRW);
            m_InfoNodoViento.Serialise(_pRW);

            MiSav(_pRW);
        }

        return 0;
    }

    #endregion ISavRWSerialise

    #region publico

    public CGestorMeteorologico()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Weather starts clear: BorraVars sets DESPEJADO with no tables, so nothing changes until
    /// SetEstado picks snow or rain. An m_iIdSonidoLluvia of -1 marks that no rain loop is playing.
    /// </summary>
    public int Init(int iEscenario, bool bDuranteBriefing)
    {
        End();
        BorraVars();
        m_bOk = true;
        m_bActivo = true;

        m_iTick = 0;
        m_iEscenario = iEscenario;
        m_iIdSonidoLluvia = -1;
        m_uPrimerTickLluvia = PRIMER_TICK_LLUVIA;

        m_bDuranteBriefing = bDuranteBriefing;

        return 0;
    }

    public void End()
    {
        if (IsOk())
        {
            DesactivaSonidos();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void Run()
    {
        // Weather runs outside briefing mode, or during briefing when m_bDuranteBriefing is set.
        // While deactivated, each call stops the rain loop and does not advance the tick. After
        // Activa the cycle carries on from where it paused.
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_BRIEFING || m_bDuranteBriefing)
        {
            if (m_bActivo)
            {
                RunMeteorologia();
            }
            else
            {
                DesactivaSonidos();
            }
        }
    }

    public void BorraVars()
    {
        m_iEstado = DESPEJADO;
        m_bSonidosPrecargados = false;
        InitInfoNodo(m_InfoNodoViento);
        InitInfoNodo(m_InfoNodoIntensidad);
    }

    public void LiberaVars()
    {
    }

    /// <summary>
    /// Only the tables are swapped; node indices and interpolation are kept, so switching between
    /// rain and snow continues at the same point in the cycle. For DESPEJADO or any other value the
    /// tables become null. ActualizaInfoNodo then stops updating, and GetIntensidad and GetViento
    /// keep their last values.
    /// </summary>
    public void SetEstado(int iEstado)
    {
        m_iEstado = iEstado;

        switch (m_iEstado)
        {
            case NEVANDO:
                m_InfoNodoIntensidad.pTabla = s_TablaIntensidadNevando;
                m_InfoNodoViento.pTabla = s_TablaVientoNevando;
                break;
            case LLOVIENDO:
                m_InfoNodoIntensidad.pTabla = s_TablaIntensidadLloviendo;
                m_InfoNodoViento.pTabla = s_TablaVientoLloviendo;
                break;
            default:
                m_InfoNodoIntensidad.pTabla = null;
                m_InfoNodoViento.pTabla = null;
                break;
        }
    }

    public int GetEstado()
    {
        return m_iEstado;
    }

    public int GetEscenario()
    {
        return m_iEscenario;
    }

    public float GetIntensidad()
    {
        return m_InfoNodoIntensidad.fValue;
    }

    public float GetViento()
    {
        return m_InfoNodoViento.fValue;
    }

    public void SetPrimerTickLluvia(uint uPrimerTickLluvia)
    {
        m_uPrimerTickLluvia = uPrimerTickLluvia;
    }

    public void Activa()
    {
        m_bActivo = true;
    }

    /// <summary>
    /// Zeroes the current intensity but leaves wind as it is. Once Activa is called, the next rain
    /// or snow tick recomputes intensity from the table.
    /// </summary>
    public void Desactiva()
    {
        if (m_bActivo)
        {
            m_InfoNodoIntensidad.fValue = 0.0f;
            m_bActivo = false;
        }
    }

    public bool EstaActivo()
    {
        return m_bActivo;
    }

    #endregion publico

    #region privado

    private void RunMeteorologia()
    {
        // Aumentamos el tick
        m_iTick++;

        switch (m_iEstado)
        {
            case NEVANDO:
                RunNevando();
                break;
            case LLOVIENDO:
                RunLloviendo();
                break;
        }
    }

    private void RunLloviendo()
    {
        // Comienzo de lluvia (desde siempre)
        if (!m_bSonidosPrecargados)
        {
            CGestorSonidosFisicos pGestorSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
            pGestorSonidosFisicos.PreloadSound(Base.STR2FLI('L', 'L', 'V', '1'));
            pGestorSonidosFisicos.PreloadSound(Base.STR2FLI('T', 'R', 'N', '1'));
            pGestorSonidosFisicos.PreloadSound(Base.STR2FLI('T', 'R', 'N', '2'));
            pGestorSonidosFisicos.PreloadSound(Base.STR2FLI('T', 'R', 'N', '3'));

            m_bSonidosPrecargados = true;
        }

        // Truenillos antes de comenzar la lluvia, en el momento el jugador esta en el escenario de lluvia
        if (m_iTick < m_uPrimerTickLluvia)
        {
            if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == m_iEscenario)
            {
                for (int i = 0; i < TRUENOS_PRE_LLUVIA; i++)
                {
                    float fVol = s_TablaTruenosPreLluvia[i].fVol;
                    float fPan = s_TablaTruenosPreLluvia[i].fPan;

                    // Each entry fires only on the tick equal to its iTick, the first at tick
                    // 1500. It plays the sound type in iTipo at its own volume and pan.
                    if (s_TablaTruenosPreLluvia[i].iTick == m_iTick)
                    {
                        switch (s_TablaTruenosPreLluvia[i].iTipo)
                        {
                            case 1:
                                PrimSonidos.Play_SonidoFisicoEscenario(Base.STR2FLI('T', 'R', 'N', '1'), m_iEscenario, 3, fVol, fPan);
                                break;
                            case 2:
                                PrimSonidos.Play_SonidoFisicoEscenario(Base.STR2FLI('T', 'R', 'N', '2'), m_iEscenario, 3, fVol, fPan);
                                break;
                            case 3:
                                PrimSonidos.Play_SonidoFisicoEscenario(Base.STR2FLI('T', 'R', 'N', '3'), m_iEscenario, 3, fVol, fPan);
                                break;
                        }
                    }
                }
            }
        }
        // Seguimos lloviendo
        else
        {
            float fVol = 0.0f;
            float fFreq = 1.0f;

            // Actualizamos el nodo de intensidad del viento y la lluvia
            // Importante actualizar el nodo de intensidad antes que el nodo de el viento (por lo truenos)
            bool bNuevoNodoIntensidad = ActualizaInfoNodo(m_InfoNodoIntensidad, NODOS_INTENSIDAD, 0.00166666667f);
            ActualizaInfoNodo(m_InfoNodoViento, NODOS_VIENTO, 0.0033333334f);

            if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == m_iEscenario)
            {
                // Actualizamos el volumen de los sonidos
                int iTicksRestantes = (int)m_uPrimerTickLluvia + TICKS_SUBIENDO_VOLUMEN_LLUVIA - m_iTick;
                // Example with the default first tick of 5250: at tick 5250 there are 150 ticks
                // left, so fVol = 1 - 150 * 0.005 = 0.25. At tick 5300 fVol is 0.5, and from tick
                // 5400 on it stays 1.0. In this branch m_iTick is never below m_uPrimerTickLluvia,
                // so fVol never starts under 0.25.
                if (iTicksRestantes > 0)
                    fVol = 1.0f - (iTicksRestantes * 0.005f);
                else
                    fVol = 1.0f;

                fFreq = BASE_FREQ_SONIDO_LLUVIA + RANGO_FREQ_SONIDO_LLUVIA * m_InfoNodoIntensidad.fValue;

                fVol *= BASE_VOL_SONIDO_LLUVIA + RANGO_VOL_SONIDO_LLUVIA * m_InfoNodoIntensidad.fValue;

                // Buscamos si hay que sonar un trueno
                if (bNuevoNodoIntensidad)
                {
                    // The thunder table is indexed by the intensity node just reached, and 0 means
                    // no thunder. The wind value, between -1 and 1 in the tables, is passed as the
                    // pan argument.
                    switch (s_TablaTruenos[m_InfoNodoIntensidad.iNodo])
                    {
                        case 1: PrimSonidos.Play_SonidoFisicoEscenario(Base.STR2FLI('T', 'R', 'N', '1'), m_iEscenario, 3, 1.0f, m_InfoNodoViento.fValue); break;
                        case 2: PrimSonidos.Play_SonidoFisicoEscenario(Base.STR2FLI('T', 'R', 'N', '2'), m_iEscenario, 3, 1.0f, m_InfoNodoViento.fValue); break;
                        case 3: PrimSonidos.Play_SonidoFisicoEscenario(Base.STR2FLI('T', 'R', 'N', '3'), m_iEscenario, 3, 1.0f, m_InfoNodoViento.fValue); break;
                    }
                }
            }

            // fVol stays 0 when the selected viewer shows another scenario. Leaving the scenario
            // therefore stops the loop, and coming back restarts it through ReproduceSonidos.
            if (fVol > 0.0f)
            {
                // Actualizamos el volumen de los sonidos (si ya se reprodujeron) o los reproducimos (si no se reprodujeron)
                if (m_iIdSonidoLluvia != -1)
                {
                    ActualizaSonidos(fVol, fFreq);
                }
                else
                {
                    ReproduceSonidos(fVol, fFreq);
                }
            }
            else
            {
                // Detenemos todos los sonidos si el volumen no es mayor que 0
                DesactivaSonidos();
            }
        }
    }

    /// <summary>
    /// Snow only moves the values returned by GetIntensidad and GetViento; it plays no sounds.
    /// </summary>
    private void RunNevando()
    {
        // Actualizamos el nodo de intensidad del viento y la nieve
        ActualizaInfoNodo(m_InfoNodoIntensidad, NODOS_INTENSIDAD, 0.00166666667f);
        ActualizaInfoNodo(m_InfoNodoViento, NODOS_VIENTO, 0.0033333334f);
    }

    /// <summary>
    /// Starts the rain loop with pan 0 and stores its id, then applies volume and frequency through
    /// ActualizaSonidos. Does nothing if a loop is already playing.
    /// </summary>
    private void ReproduceSonidos(float fVol = 1.0f, float fFreq = 0.0f)
    {
        if (m_iIdSonidoLluvia == -1)
        {
            m_iIdSonidoLluvia = (int)PrimSonidos.Play_SonidoFisicoBucladoEscenario(Base.STR2FLI('L', 'L', 'V', '1'), m_iEscenario, 3, fVol, 0.0f);
            ActualizaSonidos(fVol, fFreq);
        }
    }

    private void ActualizaSonidos(float fVol = 1.0f, float fFreq = 0.0f)
    {
        if (m_iIdSonidoLluvia != -1)
        {
            Globals.g_pMundo.GetpSonidosFisicos().SetVol((uint)m_iIdSonidoLluvia, fVol);
            Globals.g_pMundo.GetpSonidosFisicos().SetFreq((uint)m_iIdSonidoLluvia, fFreq);
        }
    }

    /// <summary>
    /// Restores the -1 marker so the next audible rain tick starts a new loop.
    /// </summary>
    private void DesactivaSonidos()
    {
        if (m_iIdSonidoLluvia != -1)
        {
            PrimSonidos.StopSonidoFisicoBuclado((uint)m_iIdSonidoLluvia);
            m_iIdSonidoLluvia = -1;
        }
    }

    /// <summary>
    /// Starts at node 1 with node 0 as the previous node, so the first stretch blends from entry 0
    /// toward entry 1.
    /// </summary>
    private void InitInfoNodo(TInfoNodo pInfoNodo)
    {
        pInfoNodo.pTabla = null;
        pInfoNodo.pTabla = null;
        pInfoNodo.iNodoAnt = 0;
        pInfoNodo.iNodo = 1;
        pInfoNodo.fInterp = 0.0f;
        pInfoNodo.fValue = 0.0f;
    }

    /// <summary>
    /// Moves the cycle forward by fSpeed per call and returns true on the call that reaches a new
    /// node. A speed of 1/600 for intensity gives about 600 ticks per node, and 1/300 for wind
    /// about 300. The index runs up to nValores - 1 and then wraps to 1, so every table needs at
    /// least nValores entries. With no table bound, it does nothing and returns false.
    /// </summary>
    private bool ActualizaInfoNodo(TInfoNodo pInfoNodo, int nValores, float fSpeed)
    {
        bool bResult = false;

        if (pInfoNodo.pTabla != null)
        {
            // Aumentamos el valor de interpolacion
            pInfoNodo.fInterp += fSpeed;

            // Ya llegamos hasta 1 (pasamos a nuevo nodo)
            if (pInfoNodo.fInterp >= 1.0f)
            {
                // Reset valor de interpolacion
                pInfoNodo.fInterp = 0.0f;

                // Salvamos el nodo anterior
                pInfoNodo.iNodoAnt = pInfoNodo.iNodo;

                // Avanzamos el nodo
                pInfoNodo.iNodo++;

                // Si ya completamos la tabla decimos que el proximo nodo es el 1 (saltamos el 0 por efecto de ruido visual)
                if (pInfoNodo.iNodo >= nValores)
                {
                    // After the wrap iNodoAnt holds the last index, so the cycle blends from the
                    // last entry back to entry 1. Entry 0 is used only at the start.
                    pInfoNodo.iNodo = 1;
                }

                // Informamos que estamos en un nuevo nodo
                bResult = true;
            }

            // Interpolo con el valor anterior y el siguiente segun el interp
            float fInterpNodoAnt = pInfoNodo.fInterp;
            float fInterpNodoAct = 1.0f - fInterpNodoAnt;
            // The weight fInterp goes to the node being approached. Just after a node change
            // fInterp is 0, so the value equals the entry just reached and there is no jump. Rain
            // intensity example: iNodoAnt 0 (0.0), iNodo 1 (0.6) and fInterp 0.5 give 0.3.
            pInfoNodo.fValue = (pInfoNodo.pTabla[pInfoNodo.iNodo] * fInterpNodoAnt) + (pInfoNodo.pTabla[pInfoNodo.iNodoAnt] * fInterpNodoAct);
        }

        return bResult;
    }

    #endregion privado

    #region vars

    /// <summary>
    /// One scheduled pre-rain thunder: the tick it plays on, which of the three sounds, and its
    /// volume and pan.
    /// </summary>
    private struct TSincroTrueno
    {
        public int      iTick;
        public int      iTipo;
        public float    fVol;
        public float    fPan;
    }

    private bool                    m_bOk;
    private int                     m_iTick;
    private int                     m_iEstado;
    private int                     m_iEscenario;
    private int                     m_iIdSonidoLluvia;
    private uint                    m_uPrimerTickLluvia;
    private bool                    m_bActivo;
    private bool                    m_bDuranteBriefing;                         // Si este gestor se trata de ejecutar durante el briefing
    private bool                    m_bSonidosPrecargados;                      // Evitar precargar los sonidos muchas veces (solo sirve al principio, luego no)
    private TInfoNodo               m_InfoNodoIntensidad = new TInfoNodo();
    private TInfoNodo               m_InfoNodoViento = new TInfoNodo();

    /// <summary>
    /// Played only in the pre-rain phase while this scenario is viewed. The ticks are 1500, 2750,
    /// 3750, 4500 and 5000, all below PRIMER_TICK_LLUVIA.
    /// </summary>
    private static TSincroTrueno[]  s_TablaTruenosPreLluvia = new TSincroTrueno[] {
        new TSincroTrueno { iTick = 5+1495, iTipo = 1, fVol = 0.6f, fPan = 1.0f },
        new TSincroTrueno { iTick = 5+2745, iTipo = 2, fVol = 0.7f, fPan = 0.8f },
        new TSincroTrueno { iTick = 5+3745, iTipo = 3, fVol = 0.8f, fPan = 0.6f },
        new TSincroTrueno { iTick = 5+4495, iTipo = 1, fVol = 0.9f, fPan = 0.4f },
        new TSincroTrueno { iTick = 5+4995, iTipo = 2, fVol = 1.0f, fPan = 0.2f }
    };

    // RESOLUCION INTENSIDAD
    // nVAL = TIEMPO LOOP / ( SPEED * TIEMPO LOOP ) + 1
    // nVAL = LOOP(2 minutos)/ (LOOP * TICKS_TRNS((mucho))/minuto) + 1

    // LLUVIENDO
    private static float[]          s_TablaIntensidadLloviendo = new float[] { 0.0f,
        0.6f, 0.5f, 0.6f, 0.5f, 1.0f,
        1.0f, 0.9f, 0.7f, 0.6f, 0.2f,
        0.3f, 0.8f, 0.5f, 0.6f, 0.3f,
        0.5f, 0.6f, 0.9f, 0.6f, 0.3f,
        0.2f, 0.3f, 0.2f, 0.5f, 0.1f,
        0.7f, 1.0f, 1.0f, 0.6f, 1.0f,
        0.5f, 0.2f, 0.4f, 0.3f, 0.7f,
        0.6f, 0.4f, 0.5f, 0.6f
    };

    // RESOLUCION VIENTO (CONSTANTE)
    // nVAL = 2 * TIEMPO LOOP   / TIEMPO NODO

    // LLUVIENDO
    private static float[]          s_TablaVientoLloviendo = new float[] { 0.4f,
        0.7f, 0.6f, 0.4f, 0.6f, 0.9f,
        0.6f, 0.8f, 1.0f, 1.0f, 1.0f,
        1.0f, 0.6f, 1.0f, 1.0f, 1.0f,
        0.7f, 0.5f, 0.4f, 0.2f, 0.1f,
        0.6f, 0.9f, 0.5f, 0.5f, 0.4f,
        0.1f,-0.2f,-0.3f,-0.5f,-0.9f,
        -0.5f,-0.5f,-0.5f,-0.8f,-1.0f,
        -0.6f,-0.5f,-0.8f,-0.4f,-0.3f,
        -0.9f,-0.5f,-0.7f,-0.8f,-0.4f,
        -0.5f, 0.8f, 0.5f, 0.3f, 0.4f,
        0.7f, 0.2f, 0.5f, 0.5f, 0.7f,
        0.3f, 0.9f, 0.5f, 0.5f, 0.9f,
        0.4f, 0.5f, 0.7f, 0.6f, 0.2f,
        0.6f, 0.5f, 0.8f, 0.3f, 0.9f,
        0.5f, 0.6f, 0.2f, 0.1f, 0.5f,
        0.4f, 0.7f, 0.8f, 0.5f
    };

    // RESOLUCION TRUENOS (CONSTANTE)
    // 0 = ninguno
    // 1 = h-trueno-01
    // 2 = h-trueno-02
    // 3 = h-trueno-03
    private static int[]            s_TablaTruenos = new int[] { 1,3,0,0,0,
        2,1,0,3,0,
        0,0,1,3,0,
        0,2,0,1,0,
        0,0,3,0,3,
        0,0,1,2,0,
        1,0,0,2,0,
        1,0,0,3,0
    };

    // RESOLUCION INTENSIDAD
    // nVAL = TIEMPO LOOP / ( SPEED * TIEMPO LOOP ) + 1
    // nVAL = LOOP(2 minutos)/ (LOOP * TICKS_TRNS((mucho))/minuto) + 1

    // NEVANDO
    private static float[]          s_TablaIntensidadNevando = new float[] { 0.6f,
        0.4f, 0.6f, 0.5f, 0.5f, 1.0f,
        1.0f, 0.9f, 0.7f, 0.6f, 0.2f,
        0.3f, 0.8f, 0.5f, 0.6f, 0.3f,
        0.5f, 0.6f, 0.9f, 0.6f, 0.3f,
        0.2f, 0.3f, 0.2f, 0.5f, 0.1f,
        0.7f, 1.0f, 1.0f, 0.6f, 1.0f,
        0.5f, 0.2f, 0.4f, 0.3f, 0.7f,
        0.6f, 0.4f, 0.5f, 0.6f
    };

    // RESOLUCION VIENTO (CONSTANTE)
    // nVAL = 2 * TIEMPO LOOP   / TIEMPO NODO

    // NEVANDO
    private static float[]          s_TablaVientoNevando = new float[] { 0.3f,
        0.7f, 0.6f, 0.4f, 0.6f, 0.9f,
        0.6f, 0.8f, 1.0f, 1.0f, 1.0f,
        1.0f, 0.6f, 1.0f, 1.0f, 1.0f,
        0.7f, 0.5f, 0.3f, 0.2f, 0.1f,
        0.6f, 0.9f, 0.5f, 0.5f, 0.2f,
        0.1f,-0.2f,-0.3f,-0.5f,-0.9f,
        -0.5f,-0.5f,-0.5f,-0.8f,-1.0f,
        -0.6f,-0.5f,-0.8f,-0.4f,-0.3f,
        -0.9f,-0.5f,-0.7f,-0.8f,-0.4f,
        -0.5f, 0.8f, 0.5f, 0.3f, 0.4f,
        0.7f, 0.2f, 0.5f, 0.5f, 0.7f,
        0.3f, 0.9f, 0.3f, 0.5f, 0.9f,
        0.4f, 0.5f, 0.7f, 0.6f, 0.2f,
        0.6f, 0.5f, 0.8f, 0.3f, 0.9f,
        0.5f, 0.6f, 0.2f, 0.1f, 0.5f,
        0.4f, 0.7f, 0.8f, 0.5f
    };

    #endregion vars

}
