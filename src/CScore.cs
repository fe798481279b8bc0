/*
 * Tracks combat and progress statistics during a mission and turns them into medal scores from 1
 * to 5. Init resets the counters, reads min/max thresholds for the current difficulty from a CMsb
 * block and builds a visited-scenario table. After that, the game reports events through the
 * Notifica methods and calls Run once per tick. Each GetMedia method first checks whether the
 * current campaign mission scores that concept, then maps the matching counter against its
 * thresholds through CalculaMedallas. GetMediaMerito combines those scores using weights from the
 * global parameters, and Serialise stores the whole state so that a loaded game resumes with the
 * same counts.
 */
using System;

public class CScore : ISavRWSerialise
{
    /// <summary>
    /// Index into each two-element m_auBaremo_ array: a value equal to the B_MIN slot earns the
    /// lowest score, and a value reaching the B_MAX slot earns five medals.
    /// </summary>
    private enum TBaremoMinMax
    {
        B_MIN = 0,
        B_MAX
    }

    /// <summary>
    /// Buckets for the per-side counters. EST_CANTIDAD equals 4, which is the length of every
    /// destroyed, impact and damage array, so it is a count and not a bucket.
    /// </summary>
    public enum TTipoEstadistica
    {
        EST_ALIADO = 0,
        EST_CHUSMA,
        EST_ALEMAN,
        EST_NEUTRAL,
        EST_CANTIDAD
    }

    /// <summary>
    /// Bit flags of a campaign mission's scoring mask. The Puntua methods test these same values as
    /// literal masks: FL_NOT_BEING_INJURED gates the damage-received score and
    /// FL_NOT_BEING_DETECTED gates the times-seen score.
    /// </summary>
    public enum TConceptosPuntuan
    {
        FL_MISSION_TIME = 1,
        FL_SECONDARY_OBJETIVES = 2,
        FL_NEUTRALIZED_ENEMIES = 4,
        FL_NEUTRALIZED_ENEMIES_WO_SHOOTING = 8,
        FL_NEUTRALIZED_ENEMIES_WO_KILLING = 16,
        FL_NOT_BEING_INJURED = 32,
        FL_NOT_BEING_DETECTED = 64,
        FL_VISITED_AREAS = 128
    }

    /// <summary>
    /// Tolerance used in CalculaMedallas to round a ratio just below 5 up to a full five, so that
    /// 4.995 becomes 5 instead of truncating to 4.
    /// </summary>
    private const float DIFERENCIA_CONFIANZA = 0.01f;

    private const string MISION_RAYAN = "RY";

    /// <summary>
    /// True between a completed Init and the next End; End frees state only when this is set.
    /// </summary>
    private bool m_bOk;

    /// <summary>
    /// Set to true in BorraVars. Once NotificaDejaDeContarMuertosEnemigos clears it, enemy kills
    /// and knife hits stop adding to their counters, while the destroyed-by-side totals keep
    /// counting.
    /// </summary>
    private bool m_bContandoEnemigosMuertos;

    private uint m_uNumEnemigosMuertos;

    private uint m_uNumMuertesACuchillo;

    private uint m_uNumVecesVisto;

    /// <summary>
    /// Grows by one per Run call. GetTiempoDeJuego and the time thresholds both treat 25 ticks as
    /// one second.
    /// </summary>
    private uint m_uTicksTranscurridos;

    private uint m_uNumCargasDePartida;

    /// <summary>
    /// Per-side arrays indexed by TTipoEstadistica; BorraVars clears all four slots of each.
    /// </summary>
    private int[] m_auNumBichosDestruidos = new int[4];

    private int[] m_auNumImpactosRec = new int[4];

    private int[] m_auNumImpactosEnv = new int[4];

    private int[] m_auDanosRec = new int[4];

    private int[] m_auDanosEnv = new int[4];

    /// <summary>
    /// A value of -1 means the gagged enemies have not been counted yet. The first scoring getter
    /// that needs the count calls CalculaNumEnemigosAmordazados, and the result is then kept and
    /// saved.
    /// </summary>
    private int m_iNumEnemigosAmordazados;

    /// <summary>
    /// Two-slot thresholds indexed by TBaremoMinMax and filled from the difficulty block in Init;
    /// they stay zero when the block or the tag is missing.
    /// </summary>
    private uint[] m_auBaremo_Ticks = new uint[2];

    private uint[] m_auBaremo_DanoRecibido = new uint[2];

    private uint[] m_auBaremo_BajasEnemigas = new uint[2];

    private uint[] m_auBaremo_BajasEnemigasSinDisparar = new uint[2];

    private uint[] m_auBaremo_EnemigosAmordazados = new uint[2];

    private uint[] m_auBaremo_VecesDetectado = new uint[2];

    /// <summary>
    /// Length of m_aEscenarios; it is 0 when there is no scenario manager or the manager reports no
    /// scenarios.
    /// </summary>
    private int m_iNumEscenarios;

    /// <summary>
    /// While true, GetPuntuacionCondecoracioes awards nothing. It defaults to true and becomes
    /// false only if the profile shows no decoration earned at this difficulty.
    /// </summary>
    private bool m_bCondecoracionYaConseguida;

    /// <summary>
    /// Set when any threshold tag is missing or incomplete; it makes GetMediaMerito return 255
    /// instead of a score.
    /// </summary>
    private bool m_bHayAlgunBaremoMal;

    /// <summary>
    /// Holds one character per scenario: 'N' until NotificaEscenarioVisitado changes it to 'S'. It
    /// is null when there are no scenarios.
    /// </summary>
    private string m_aEscenarios;

    /// <summary>
    /// Iterators kept as fields; each walk resets one with Set and releases it with End.
    /// </summary>
    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    private CLinkedListPtrIterator<CUserPerfil.CInfoMision> m_CUserPerfil_CInfoMision_Iter = new CLinkedListPtrIterator<CUserPerfil.CInfoMision>();

    public CScore()
    {
        m_bOk = false;
    }

    /// <summary>
    /// The order of steps matters. End releases any earlier state and BorraVars zeroes every
    /// counter, threshold and the error flag, so that flags raised while reading thresholds here
    /// reach GetMediaMerito. Without a matching difficulty block the thresholds stay zero. Always
    /// returns 0.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        if (pMsb != null)
        {
            // Selects the child of pMsb whose DIFICULTAD entry names the current difficulty level.
            CMsb cMsb = Init_GetMsbDificultad(pMsb, Dificultad.GetNivelDificultadActual());
            if (cMsb != null)
            {
                Init_RellenaBaremo_MinMax(m_auBaremo_DanoRecibido, cMsb, "DANO_RECIBIDO");
                Init_RellenaBaremo_MinMax(m_auBaremo_BajasEnemigas, cMsb, "BAJAS");
                Init_RellenaBaremo_MinMax(m_auBaremo_BajasEnemigasSinDisparar, cMsb, "BAJAS");
                Init_RellenaBaremo_MinMax(m_auBaremo_VecesDetectado, cMsb, "VECES_VISTO");
                // Time thresholds are converted to ticks so they compare directly with
                // m_uTicksTranscurridos.
                Init_RellenaBaremo_Tiempo(m_auBaremo_Ticks, cMsb, "TIEMPO_EMPLEADO");
                Init_RellenaBaremo_MinMax(m_auBaremo_EnemigosAmordazados, cMsb, "BAJAS");
            }
        }
        if (Globals.g_pMundo != null && Globals.g_pMundo.GetGestorEscenarios() != null)
        {
            Init_CreaTablaEscenariosVisitados(Globals.g_pMundo.GetGestorEscenarios());
        }
        // Must run after BorraVars, which also sets m_bCondecoracionYaConseguida; this call
        // overwrites that flag with the value from the user profile.
        IniIformacionAntesFinMision();
        m_bOk = true;
        return 0;
    }

    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Impacts between two bichos in the same statistics bucket are ignored. Otherwise the damage
    /// from GetDanoQueProduce, based on the receiver's initial life, is added both to the sender's
    /// dealt total and to the receiver's taken total.
    /// </summary>
    public void NotificaImpacto(CBicho pBichoEnv, CBicho pBichoRec, CImpacto pImpacto)
    {
        TTipoEstadistica tipoEnvia = GetTipoEstadistica(pBichoEnv);
        TTipoEstadistica tipoRecibe = GetTipoEstadistica(pBichoRec);
        if (tipoEnvia != tipoRecibe)
        {
            CImpacto.TInfoImpacto info = pImpacto.GetInfo();
            m_auNumImpactosEnv[(int)tipoEnvia]++;
            m_auDanosEnv[(int)tipoEnvia] += GetDanoQueProduce(info, pBichoRec);
            m_auNumImpactosRec[(int)tipoRecibe]++;
            m_auDanosRec[(int)tipoRecibe] += GetDanoQueProduce(info, pBichoRec);
            // Only EST_ALIADO senders count here, not EST_CHUSMA. Each knife impact, not each
            // death, increments the knife counter while counting is still on.
            if (tipoEnvia == TTipoEstadistica.EST_ALIADO && (info.TipoImpacto == CImpacto.TTipoImpacto.CUCHILLO || info.TipoImpacto == CImpacto.TTipoImpacto.CUCHILLO_CUELLO))
            {
                NotificaMuerteACuchillo();
            }
        }
    }

    /// <summary>
    /// Classifies by the initial side, whereas GetTipoEstadistica uses the current side, so a bicho
    /// that changed side is filed where it started. Side 0 splits into EST_CHUSMA or EST_ALIADO by
    /// bicho type, 1 goes to EST_ALEMAN, 2 to EST_NEUTRAL, and any other value is ignored.
    /// </summary>
    public void NotificaBichoDestruido(CBicho pBicho)
    {
        uint bandoInicial = pBicho.GetTipoBandoInicial();
        switch (bandoInicial)
        {
            default:
                return;
            case 0u:
                {
                    TTipoEstadistica tTipoEstadistica = (pBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA) ? TTipoEstadistica.EST_ALIADO : TTipoEstadistica.EST_CHUSMA;
                    m_auNumBichosDestruidos[(int)tTipoEstadistica]++;
                    return;
                }
            case 2u:
                m_auNumBichosDestruidos[3]++;
                return;
            case 1u:
                {
                    // Every side-1 death goes into the EST_ALEMAN total, which feeds the
                    // neutralized-enemies score, but m_uNumEnemigosMuertos only grows while
                    // counting is enabled.
                    m_auNumBichosDestruidos[2]++;
                    if (m_bContandoEnemigosMuertos)
                    {
                        m_uNumEnemigosMuertos++;
                    }
                    return;
                }
        }
    }

    public void NotificaDejaDeContarMuertosEnemigos()
    {
        m_bContandoEnemigosMuertos = false;
    }

    public void NotificaHeVistoAAliado()
    {
        m_uNumVecesVisto++;
    }

    public void NotificaSeHaCargadoPartida()
    {
        m_uNumCargasDePartida++;
    }

    /// <summary>
    /// Indices out of range are ignored, and so is every index when the table is empty.
    /// </summary>
    public void NotificaEscenarioVisitado(int iIndEscenario)
    {
        if (iIndEscenario >= 0 && iIndEscenario < m_iNumEscenarios)
        {
            m_aEscenarios = Base.ChangeCharacter(m_aEscenarios, iIndEscenario, 'S');
        }
    }

    public uint GetNumEnemigosMuertos()
    {
        return m_uNumEnemigosMuertos;
    }

    public uint GetNumMuertesACuchillo()
    {
        return m_uNumMuertesACuchillo;
    }

    public uint GetNumVecesVisto()
    {
        return m_uNumVecesVisto;
    }

    /// <summary>
    /// Converts ticks to hours, minutes and seconds at 25 ticks per second. For example, 93775
    /// ticks give 3751 s, which is 1 h, 2 min and 31 s. Leftover ticks below one second are
    /// dropped.
    /// </summary>
    public void GetTiempoDeJuego(ref uint puHoras, ref uint puMin, ref uint puSeg)
    {
        uint segundos = m_uTicksTranscurridos / 25;
        puHoras = segundos / 3600;
        segundos -= puHoras * 3600;
        puMin = segundos / 60;
        puSeg = segundos - puMin * 60;
    }

    /// <summary>
    /// Indexed by TTipoEstadistica; passing EST_CANTIDAD falls outside these four-element arrays.
    /// </summary>
    public int GetNumBichosDestruidos(TTipoEstadistica TipoEstadistica)
    {
        return m_auNumBichosDestruidos[(int)TipoEstadistica];
    }

    public int GetNumImpactosRecibidos(TTipoEstadistica TipoEstadistica)
    {
        return m_auNumImpactosRec[(int)TipoEstadistica];
    }

    public int GetNumImpactosImpartidos(TTipoEstadistica TipoEstadistica)
    {
        return m_auNumImpactosEnv[(int)TipoEstadistica];
    }

    public int GetDanoRecibido(TTipoEstadistica TipoEstadistica)
    {
        return m_auDanosRec[(int)TipoEstadistica];
    }

    public int GetDanoImpartido(TTipoEstadistica TipoEstadistica)
    {
        return m_auDanosEnv[(int)TipoEstadistica];
    }

    public uint GetNumCargasDePartida()
    {
        return m_uNumCargasDePartida;
    }

    /// <summary>
    /// Scored against m_auBaremo_Ticks, which Init stores in ticks. Returns 0 when the mission does
    /// not score time.
    /// </summary>
    public byte GetMediaTiempoEmpleado()
    {
        byte medallas = 0;
        if (PuntuaMediaTiempoEmpleado())
        {
            medallas = CalculaMedallas(m_auBaremo_Ticks, (int)m_uTicksTranscurridos);
        }
        return medallas;
    }

    /// <summary>
    /// The score is five times the share of secondary objectives achieved, using integer division
    /// and a floor of 1. For example, 3 of 4 gives 15 / 4 = 3, and 0 of 4 gives 1. Returns 0 when
    /// the concept is not scored or there are no objectives.
    /// </summary>
    public byte GetMediaObjetivosSecundariosConseguidos()
    {
        byte medallas = 0;
        if (!PuntuaObjetivosSecundariosConseguidos())
        {
            return medallas;
        }
        if (Globals.g_pMundo == null || Globals.g_pMundo.GetIntendencia() == null || Globals.g_pMundo.GetIntendencia().GetInfoJug() == null)
        {
            return medallas;
        }
        CIntInfoJug infoJug = Globals.g_pMundo.GetIntendencia().GetInfoJug();
        uint numObjetivosSecundarios = infoJug.GetNumObjetivosSecundarios();
        if (numObjetivosSecundarios > 0)
        {
            medallas = (byte)(5 * infoJug.GetNumObjetivosSecundariosConseguidos() / numObjetivosSecundarios);
            if (medallas == 0)
            {
                medallas = 1;
            }
        }
        return medallas;
    }

    /// <summary>
    /// Only damage taken by the EST_ALIADO bucket is scored; EST_CHUSMA and the other sides do not
    /// count here.
    /// </summary>
    public byte GetMediaDanoRecibido()
    {
        byte medallas = 0;
        if (PuntuaDanoRecibido())
        {
            medallas = CalculaMedallas(m_auBaremo_DanoRecibido, m_auDanosRec[0]);
        }
        return medallas;
    }

    /// <summary>
    /// Neutralized enemies are the destroyed EST_ALEMAN bichos plus the gagged ones still in the
    /// world list, which are counted on first use.
    /// </summary>
    public byte GetMediaEnemigosNeutralizados()
    {
        byte medallas = 0;
        if (PuntuaEnemigosNeutralizados())
        {
            if (m_iNumEnemigosAmordazados == -1)
            {
                CalculaNumEnemigosAmordazados();
            }
            medallas = CalculaMedallas(m_auBaremo_BajasEnemigas, m_auNumBichosDestruidos[2] + m_iNumEnemigosAmordazados);
        }
        return medallas;
    }

    /// <summary>
    /// Knife hits plus gagged enemies serve as the count of enemies taken out without firing.
    /// </summary>
    public byte GetMediaEnemigosSinDisparar()
    {
        byte medallas = 0;
        if (PuntuaEnemigosSinDisparar())
        {
            if (m_iNumEnemigosAmordazados == -1)
            {
                CalculaNumEnemigosAmordazados();
            }
            medallas = CalculaMedallas(m_auBaremo_BajasEnemigasSinDisparar, (int)m_uNumMuertesACuchillo + m_iNumEnemigosAmordazados);
        }
        return medallas;
    }

    /// <summary>
    /// Scores the gagged count alone, against its own thresholds.
    /// </summary>
    public byte GetMediaEnemigosSinMatar()
    {
        byte medallas = 0;
        if (PuntuaEnemigosSinMatar())
        {
            if (m_iNumEnemigosAmordazados == -1)
            {
                CalculaNumEnemigosAmordazados();
            }
            medallas = CalculaMedallas(m_auBaremo_EnemigosAmordazados, m_iNumEnemigosAmordazados);
        }
        return medallas;
    }

    public byte GetMediaVecesVisto()
    {
        byte medallas = 0;
        if (PuntuaVecesVisto())
        {
            medallas = CalculaMedallas(m_auBaremo_VecesDetectado, (int)m_uNumVecesVisto);
        }
        return medallas;
    }

    /// <summary>
    /// Counts the 'S' entries and divides by one less than the scenario count, so visiting all but
    /// one scenario already reaches five. With 5 scenarios, 3 visited gives 15 / 4 = 3 and 4
    /// visited gives 20 / 4 = 5. A single scenario uses divisor 1. Results are clamped to 1..5, and
    /// the method returns 0 when the concept is off or the table is empty.
    /// </summary>
    public byte GetMediaEscenariosVisitados()
    {
        int medallas = 0;
        if (PuntuaEscenariosVisitados() && m_iNumEscenarios > 0)
        {
            int visitados = 0;
            for (int i = 0; i < m_iNumEscenarios; i++)
            {
                if (m_aEscenarios[i] == 'S')
                {
                    visitados++;
                }
            }
            int divisor = m_iNumEscenarios - 1;
            if (divisor == 0)
            {
                divisor = 1;
            }
            medallas = 5 * visitados / divisor;
            if (medallas == 0)
            {
                medallas = 1;
            }
            if (medallas > 5)
            {
                medallas = 5;
            }
        }
        return (byte)medallas;
    }

    /// <summary>
    /// Returns 255 when any threshold failed to load. Otherwise each concept score is multiplied by
    /// its global weight, and the total is divided by the sum of the weights of the concepts this
    /// mission scores; concepts that are off add 0 medals. For example, time with weight 2 and 4
    /// medals plus damage with weight 1 and 1 medal gives (8 + 1) / 3 = 3.
    /// </summary>
    public byte GetMediaMerito()
    {
        byte media = 0;
        if (m_bHayAlgunBaremoMal)
        {
            return byte.MaxValue;
        }
        int sumaPonderada = (Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_DANO_RECIBIDO * GetMediaDanoRecibido() + Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_BAJAS_ENEMIGAS * GetMediaEnemigosNeutralizados() + Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_BAJAS_ENEMIGAS_SIN_DISPARAR * GetMediaEnemigosSinDisparar() + Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_MEDIA_VECES_VISTO * GetMediaVecesVisto() + Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_MEDIA_ENEMIGOS_AMORDAZADOS * GetMediaEnemigosSinMatar() + Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_TIEMPO_EMPLEADO * GetMediaTiempoEmpleado() + Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_ESCENARIOS_VISITADOS * GetMediaEscenariosVisitados() + Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_MEDIA_OBJETIVOS_SECUNDARIOS_CONSEGUIDOS * GetMediaObjetivosSecundariosConseguidos());
        // When the weight sum is 0, this raw sum, truncated to a byte, is what gets returned.
        media = (byte)sumaPonderada;
        if (CalculaPonderacionSumaConceptosPuntuan() != 0)
        {
            media = (byte)(sumaPonderada / CalculaPonderacionSumaConceptosPuntuan());
        }
        return media;
    }

    /// <summary>
    /// Returns 1 only when the current mission is found in the campaign, the profile shows no
    /// decoration earned at this difficulty, and the mission is either a chichinabo-type mission or
    /// passes EsMisionConPuntuacionYCondecoracion; otherwise it returns 0.
    /// </summary>
    public byte GetPuntuacionCondecoracioes()
    {
        byte puntuacion = 0;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0 && !m_bCondecoracionYaConseguida && (campaign.EsMisionTipoChichiNabo(indiceMision) || EsMisionConPuntuacionYCondecoracion()))
            {
                puntuacion = 1;
            }
        }
        return puntuacion;
    }

    /// <summary>
    /// Serialises the visited-scenario string. Serialise calls this last, after m_iNumEscenarios,
    /// which gives the string's length.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        m_aEscenarios = _pRW.savStandardSerialise(m_aEscenarios);
        return 0;
    }

    /// <summary>
    /// Recounts from scratch: every bicho in the world list on side 1 with visibility flag bit 27
    /// set counts as gagged. With no world or no list the count becomes 0, which also clears the -1
    /// marker.
    /// </summary>
    public void CalculaNumEnemigosAmordazados()
    {
        m_iNumEnemigosAmordazados = 0;
        if (Globals.g_pMundo != null && Globals.g_pMundo.GetListaBichos() != null)
        {
            CLinkedListPtrPlus<CBicho> listaBichos = Globals.g_pMundo.GetListaBichos();
            m_CBicho_Plus_Iter.Set(listaBichos, true);
            while (!m_CBicho_Plus_Iter.IsAtEnd)
            {
                CBicho cBicho = (CBicho)m_CBicho_Plus_Iter;
                if (cBicho.GetTipoBando() == 1 && cBicho.GetFlagsVisibilidad().IsSet(27))
                {
                    m_iNumEnemigosAmordazados++;
                }
                m_CBicho_Plus_Iter++;
            }
            m_CBicho_Plus_Iter.End();
        }
    }

    /// <summary>
    /// These uint wrappers return the matching GetMedia results unchanged, including 255 from
    /// thresholds that cannot be used.
    /// </summary>
    public uint GetPuntuacionTiempoEmpleado()
    {
        return GetMediaTiempoEmpleado();
    }

    public uint GetPuntuacionObjetivosSecundariosConseguidos()
    {
        return GetMediaObjetivosSecundariosConseguidos();
    }

    public uint GetPuntuacionDanoRecibido()
    {
        return GetMediaDanoRecibido();
    }

    public uint GetPuntuacionEnemigosNeutralizados()
    {
        return GetMediaEnemigosNeutralizados();
    }

    public uint GetPuntuacionEnemigosSinDisparar()
    {
        return GetMediaEnemigosSinDisparar();
    }

    public uint GetPuntuacionEnemigosSinMatar()
    {
        return GetMediaEnemigosSinMatar();
    }

    public uint GetPuntuacionVecesVisto()
    {
        return GetMediaVecesVisto();
    }

    public uint GetPuntuacionEscenariosVisitados()
    {
        return GetMediaEscenariosVisitados();
    }

    public uint GetPuntuacionGeneral()
    {
        return GetMediaMerito();
    }

    /// <summary>
    /// Adds the points of every profile mission that MisionDaPuntos accepts, each read at the
    /// current difficulty, skipping null entries, and maps the total to a rank id through Rangos.
    /// </summary>
    public uint GetIdRango()
    {
        CLinkedListPtr<CUserPerfil.CInfoMision> listaMisiones = Globals.g_pGlobalInfo.GetUserPerfil().GetListaMisiones();
        uint nivelDificultadActual = Dificultad.GetNivelDificultadActual();
        int puntos = 0;
        m_CUserPerfil_CInfoMision_Iter.Set(listaMisiones, true);
        while (!m_CUserPerfil_CInfoMision_Iter.IsAtEnd)
        {
            CUserPerfil.CInfoMision cInfoMision = (CUserPerfil.CInfoMision)m_CUserPerfil_CInfoMision_Iter;
            if (cInfoMision != null && Globals.g_pGlobalInfo.GetUserPerfil().MisionDaPuntos(cInfoMision))
            {
                puntos += cInfoMision.GetPuntos(nivelDificultadActual);
            }
            m_CUserPerfil_CInfoMision_Iter++;
        }
        m_CUserPerfil_CInfoMision_Iter.End();
        return (uint)Rangos.CogeIdRangoPorMedallas((uint)puntos);
    }

    /// <summary>
    /// Called once per game tick; the tick count is the only clock for both time played and the
    /// time score.
    /// </summary>
    public void Run()
    {
        m_uTicksTranscurridos++;
    }

    /// <summary>
    /// Fields pass through _pRW one by one and are assigned back from its result, so this order
    /// defines the saved data; adding, removing or reordering a field changes what a save contains.
    /// m_iNumEnemigosAmordazados is included, so a cached gagged count, or the -1 marker, survives
    /// a load.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        m_bContandoEnemigosMuertos = _pRW.savType(m_bContandoEnemigosMuertos);
        m_uNumEnemigosMuertos = _pRW.savType(m_uNumEnemigosMuertos);
        m_uNumMuertesACuchillo = _pRW.savType(m_uNumMuertesACuchillo);
        m_uNumVecesVisto = _pRW.savType(m_uNumVecesVisto);
        m_uTicksTranscurridos = _pRW.savType(m_uTicksTranscurridos);
        m_uNumCargasDePartida = _pRW.savType(m_uNumCargasDePartida);
        m_iNumEnemigosAmordazados = _pRW.savType(m_iNumEnemigosAmordazados);
        m_auNumBichosDestruidos = _pRW.savStandardSerialise(m_auNumBichosDestruidos);
        m_auNumImpactosRec = _pRW.savStandardSerialise(m_auNumImpactosRec);
        m_auNumImpactosEnv = _pRW.savStandardSerialise(m_auNumImpactosEnv);
        m_auDanosRec = _pRW.savStandardSerialise(m_auDanosRec);
        m_auDanosEnv = _pRW.savStandardSerialise(m_auDanosEnv);
        m_auBaremo_Ticks = _pRW.savStandardSerialise(m_auBaremo_Ticks);
        m_auBaremo_DanoRecibido = _pRW.savStandardSerialise(m_auBaremo_DanoRecibido);
        m_auBaremo_BajasEnemigas = _pRW.savStandardSerialise(m_auBaremo_BajasEnemigas);
        m_auBaremo_BajasEnemigasSinDisparar = _pRW.savStandardSerialise(m_auBaremo_BajasEnemigasSinDisparar);
        m_auBaremo_EnemigosAmordazados = _pRW.savStandardSerialise(m_auBaremo_EnemigosAmordazados);
        m_auBaremo_VecesDetectado = _pRW.savStandardSerialise(m_auBaremo_VecesDetectado);
        m_iNumEscenarios = _pRW.savType(m_iNumEscenarios);
        m_bCondecoracionYaConseguida = _pRW.savType(m_bCondecoracionYaConseguida);
        m_bHayAlgunBaremoMal = _pRW.savType(m_bHayAlgunBaremoMal);
        MiSav(_pRW);
        return 0;
    }

    /// <summary>
    /// Puts the object in its pre-mission state: counting on, every counter and threshold zero, no
    /// threshold error, the decoration treated as already earned, and the gagged count marked -1 so
    /// it is recounted later.
    /// </summary>
    private void BorraVars()
    {
        m_bContandoEnemigosMuertos = true;
        m_uNumEnemigosMuertos = 0u;
        m_uNumMuertesACuchillo = 0u;
        m_uNumVecesVisto = 0u;
        m_uTicksTranscurridos = 0u;
        m_uNumCargasDePartida = 0u;
        m_bHayAlgunBaremoMal = false;
        m_bCondecoracionYaConseguida = true;
        m_iNumEnemigosAmordazados = -1;
        for (int i = 0; i < 4; i++)
        {
            m_auNumBichosDestruidos[i] = 0;
            m_auNumImpactosRec[i] = 0;
            m_auNumImpactosEnv[i] = 0;
            m_auDanosRec[i] = 0;
            m_auDanosEnv[i] = 0;
        }
        for (int i = 0; i < 2; i++)
        {
            m_auBaremo_Ticks[i] = 0u;
            m_auBaremo_DanoRecibido[i] = 0u;
            m_auBaremo_BajasEnemigas[i] = 0u;
            m_auBaremo_BajasEnemigasSinDisparar[i] = 0u;
            m_auBaremo_VecesDetectado[i] = 0u;
            m_auBaremo_EnemigosAmordazados[i] = 0u;
        }
        m_aEscenarios = null;
        m_iNumEscenarios = 0;
    }

    private void LiberaVars()
    {
        m_aEscenarios = null;
    }

    private void NotificaMuerteACuchillo()
    {
        if (m_bContandoEnemigosMuertos)
        {
            m_uNumMuertesACuchillo++;
        }
    }

    /// <summary>
    /// Uses the current side: 1 maps to EST_ALEMAN, 2 to EST_NEUTRAL, and 0 to EST_CHUSMA or
    /// EST_ALIADO by bicho type. Any other side falls back to EST_ALIADO.
    /// </summary>
    private TTipoEstadistica GetTipoEstadistica(CBicho pBicho)
    {
        TTipoEstadistica tTipoEstadistica = TTipoEstadistica.EST_ALIADO;
        switch (pBicho.GetTipoBando())
        {
            case 1u:
                tTipoEstadistica = TTipoEstadistica.EST_ALEMAN;
                break;
            case 2u:
                tTipoEstadistica = TTipoEstadistica.EST_NEUTRAL;
                break;
            case 0u:
                tTipoEstadistica = ((pBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA) ? TTipoEstadistica.EST_ALIADO : TTipoEstadistica.EST_CHUSMA);
                break;
        }
        return tTipoEstadistica;
    }

    /// <summary>
    /// Damage is measured in life points. TD_ENERGIA uses the impact's own iDano;
    /// TD_MITAD_VIDA_INICIAL uses half the receiver's initial life, rounded down (101 gives 50);
    /// TD_UN_IMPACTO and TD_MUERTE_INSTANTANEA use the full initial life; any other type gives 0.
    /// </summary>
    private int GetDanoQueProduce(CImpacto.TInfoImpacto InfoImpacto, CBicho pBichoRec)
    {
        int result = 0;
        switch (InfoImpacto.TipoDano)
        {
            case CImpacto.TTipoDano.TD_ENERGIA:
                result = InfoImpacto.iDano;
                break;
            case CImpacto.TTipoDano.TD_MITAD_VIDA_INICIAL:
                result = pBichoRec.GetVidaInicial() >> 1;
                break;
            case CImpacto.TTipoDano.TD_UN_IMPACTO:
            case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
                result = pBichoRec.GetVidaInicial();
                break;
        }
        return result;
    }

    /// <summary>
    /// Stops at the first indexed child whose non-empty DIFICULTAD name resolves to uDificultad,
    /// and returns null when none matches.
    /// </summary>
    private CMsb Init_GetMsbDificultad(CMsb pMsb, uint uDificultad)
    {
        CMsb cMsb = null;
        int numIndexed = pMsb.GetNumIndexed();
        for (int i = 0; i < numIndexed && cMsb == null; i++)
        {
            CMsb byIndex = pMsb.GetByIndex(i);
            string text = byIndex.FindKeyedStr("DIFICULTAD", "");
            if (text.Length != 0 && uDificultad == Dificultad.GetNivelDificultadPorNombre(text))
            {
                cMsb = byIndex;
            }
        }
        return cMsb;
    }

    /// <summary>
    /// Needs at least two indexed integer entries under szTag, copied into slots 0 and 1 in that
    /// order. A missing tag or a shorter list sets m_bHayAlgunBaremoMal and leaves the zeros from
    /// BorraVars.
    /// </summary>
    private void Init_RellenaBaremo_MinMax(uint[] aBaremo, CMsb pMsb, string szTag)
    {
        CMsb cMsb = pMsb.FindKey(szTag);
        if (cMsb == null)
        {
            m_bHayAlgunBaremoMal = true;
            return;
        }
        if (cMsb.GetNumIndexed() < 2)
        {
            m_bHayAlgunBaremoMal = true;
            return;
        }
        for (int i = 0; i < 2; i++)
        {
            aBaremo[i] = (uint)cMsb.GetByIndex(i).GetInt();
        }
    }

    /// <summary>
    /// Each of the two entries needs HORAS, MINUTOS and SEGUNDOS keys, and -1 is the default when a
    /// key is absent. A bad entry sets the error flag and keeps its zero, while the other entry is
    /// still read. For example, 0 h 5 min 30 s becomes (0 + 300 + 30) * 25 = 8250 ticks.
    /// </summary>
    private void Init_RellenaBaremo_Tiempo(uint[] aBaremo, CMsb pMsb, string szTag)
    {
        CMsb cMsb = pMsb.FindKey(szTag);
        if (cMsb == null)
        {
            m_bHayAlgunBaremoMal = true;
            return;
        }
        if (cMsb.GetNumIndexed() < 2)
        {
            m_bHayAlgunBaremoMal = true;
            return;
        }
        for (int i = 0; i < 2; i++)
        {
            CMsb byIndex = cMsb.GetByIndex(i);
            int horas = byIndex.FindKeyedInt("HORAS", -1);
            int minutos = byIndex.FindKeyedInt("MINUTOS", -1);
            int segundos = byIndex.FindKeyedInt("SEGUNDOS", -1);
            if (horas == -1 || minutos == -1 || segundos == -1)
            {
                m_bHayAlgunBaremoMal = true;
                continue;
            }
            aBaremo[i] = (uint)((horas * 3600 + minutos * 60 + segundos) * 25);
        }
    }

    /// <summary>
    /// Builds a string of m_iNumEscenarios 'N' characters. With zero scenarios the string stays
    /// null; the range check in NotificaEscenarioVisitado and the count check in
    /// GetMediaEscenariosVisitados keep it from being indexed.
    /// </summary>
    private void Init_CreaTablaEscenariosVisitados(CGestorEscenarios pGestorEscenarios)
    {
        m_iNumEscenarios = pGestorEscenarios.GetNumEscenariosMundoVisual();
        if (m_iNumEscenarios != 0)
        {
            m_aEscenarios = "";
        }
        for (int i = 0; i < m_iNumEscenarios; i++)
        {
            m_aEscenarios += 'N';
        }
    }

    private int CalcularNumConceptosPuntuan()
    {
        int numConceptos = 0;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                uint conceptos = campaign.GetConceptosPuntua(indiceMision);
                int mascara = 1;
                for (int i = 0; i < 16; i++)
                {
                    if (mascara != 0 && conceptos != 0)
                    {
                        numConceptos++;
                    }
                    mascara >>= 1;
                }
            }
        }
        return numConceptos;
    }

    /// <summary>
    /// Adds the global weight of each concept the current mission scores, using the same Puntua
    /// tests as the scores themselves, so the divisor in GetMediaMerito covers exactly the terms
    /// that can be nonzero.
    /// </summary>
    private int CalculaPonderacionSumaConceptosPuntuan()
    {
        int sumaPesos = 0;
        if (PuntuaMediaTiempoEmpleado())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_TIEMPO_EMPLEADO;
        }
        if (PuntuaObjetivosSecundariosConseguidos())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_MEDIA_OBJETIVOS_SECUNDARIOS_CONSEGUIDOS;
        }
        if (PuntuaEnemigosNeutralizados())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_BAJAS_ENEMIGAS;
        }
        if (PuntuaEnemigosSinDisparar())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_BAJAS_ENEMIGAS_SIN_DISPARAR;
        }
        if (PuntuaEnemigosSinMatar())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_MEDIA_ENEMIGOS_AMORDAZADOS;
        }
        if (PuntuaVecesVisto())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_MEDIA_VECES_VISTO;
        }
        if (PuntuaEscenariosVisitados())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_ESCENARIOS_VISITADOS;
        }
        if (PuntuaDanoRecibido())
        {
            sumaPesos += Globals.g_pParametrosGlobales.GetPorIndice_Int_PONDERACION_DANO_RECIBIDO;
        }
        return sumaPesos;
    }

    /// <summary>
    /// Each Puntua method finds the current mission in the campaign by name and directory and tests
    /// one bit of its scoring mask. With no campaign, no game or an unknown mission it returns
    /// false. This one tests bit 1, FL_MISSION_TIME.
    /// </summary>
    private bool PuntuaMediaTiempoEmpleado()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                result = (campaign.GetConceptosPuntua(indiceMision) & 1) != 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests bit 2 and also requires the player info to list at least one secondary objective, so
    /// GetMediaObjetivosSecundariosConseguidos never divides by zero when scoring is on.
    /// </summary>
    private bool PuntuaObjetivosSecundariosConseguidos()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0 && (campaign.GetConceptosPuntua(indiceMision) & 2) != 0 && Globals.g_pMundo != null && Globals.g_pMundo.GetIntendencia() != null && Globals.g_pMundo.GetIntendencia().GetInfoJug() != null && Globals.g_pMundo.GetIntendencia().GetInfoJug().GetNumObjetivosSecundarios() > 0)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests bit 4, FL_NEUTRALIZED_ENEMIES.
    /// </summary>
    private bool PuntuaEnemigosNeutralizados()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                uint puntua = ((campaign.GetConceptosPuntua(indiceMision) & 4) != 0) ? 1u : 0u;
                result = (byte)puntua != 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests bit 8, FL_NEUTRALIZED_ENEMIES_WO_SHOOTING.
    /// </summary>
    private bool PuntuaEnemigosSinDisparar()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                uint puntua = ((campaign.GetConceptosPuntua(indiceMision) & 8) != 0) ? 1u : 0u;
                result = (byte)puntua != 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests bit 0x10, FL_NEUTRALIZED_ENEMIES_WO_KILLING, which gates the gagged-enemies score.
    /// </summary>
    private bool PuntuaEnemigosSinMatar()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                uint puntua = ((campaign.GetConceptosPuntua(indiceMision) & 0x10) != 0) ? 1u : 0u;
                result = (byte)puntua != 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests bit 0x40, FL_NOT_BEING_DETECTED, which gates the times-seen score.
    /// </summary>
    private bool PuntuaVecesVisto()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                uint puntua = ((campaign.GetConceptosPuntua(indiceMision) & 0x40) != 0) ? 1u : 0u;
                result = (byte)puntua != 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests bit 0x80, FL_VISITED_AREAS.
    /// </summary>
    private bool PuntuaEscenariosVisitados()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                uint puntua = ((campaign.GetConceptosPuntua(indiceMision) & 0x80) != 0) ? 1u : 0u;
                result = (byte)puntua != 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests bit 0x20, FL_NOT_BEING_INJURED, which gates the damage-received score.
    /// </summary>
    private bool PuntuaDanoRecibido()
    {
        bool result = false;
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetCampaign() != null && Globals.g_pJuego != null)
        {
            CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
            int indiceMision = campaign.FindMision(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (indiceMision >= 0)
            {
                uint puntua = ((campaign.GetConceptosPuntua(indiceMision) & 0x20) != 0) ? 1u : 0u;
                result = (byte)puntua != 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Splits the distance between slot 0 and slot 1 into five equal steps and counts the whole
    /// steps covered by uSacado, clamped to 1..5. When slot 1 is larger, higher values score
    /// better: with 0 and 10 the step is 2, so 7 gives 3.5 and 3 medals. When slot 1 is smaller the
    /// direction flips: with 100 and 0, a value of 20 gives 80 / 20 = 4. Equal slots yield 255.
    /// </summary>
    private byte CalculaMedallas(uint[] m_auBaremo, int uSacado)
    {
        byte result = byte.MaxValue;
        if (m_auBaremo[1] > m_auBaremo[0])
        {
            float paso = (m_auBaremo[1] - m_auBaremo[0]) / 5f;
            if (paso > 0f)
            {
                // The differences are taken as long, so a value below slot 0 goes negative instead
                // of wrapping; the float result truncates toward zero, and the clamp below lifts
                // it to 1.
                int medallas = (int)(((long)(ulong)uSacado - (long)(ulong)m_auBaremo[0]) / paso);
                if (Math.Abs(5f - ((long)(ulong)uSacado - (long)(ulong)m_auBaremo[0]) / paso) < DIFERENCIA_CONFIANZA)
                {
                    medallas = 5;
                }
                medallas = ((1 > medallas) ? 1 : medallas);
                result = (byte)((5 >= medallas) ? ((uint)medallas) : 5);
            }
        }
        else if (m_auBaremo[1] < m_auBaremo[0])
        {
            float paso = (m_auBaremo[0] - m_auBaremo[1]) / 5f;
            if (paso > 0f)
            {
                int medallas = (int)(((long)(ulong)m_auBaremo[0] - (long)(ulong)uSacado) / paso);
                if (Math.Abs(5f - ((long)(ulong)m_auBaremo[0] - (long)(ulong)uSacado) / paso) < DIFERENCIA_CONFIANZA)
                {
                    medallas = 5;
                }
                medallas = ((1 > medallas) ? 1 : medallas);
                result = (byte)((5 >= medallas) ? ((uint)medallas) : 5);
            }
        }
        return result;
    }

    /// <summary>
    /// Reads the profile's decoration record for this mission at the current difficulty. Without a
    /// profile or a record for the mission, the decoration stays marked as earned, so none is
    /// offered.
    /// </summary>
    private void IniIformacionAntesFinMision()
    {
        m_bCondecoracionYaConseguida = true;
        if (Globals.g_pGlobalInfo != null && Globals.g_pGlobalInfo.GetUserPerfil() != null)
        {
            CUserPerfil.CInfoMision misionByName = Globals.g_pGlobalInfo.GetUserPerfil().GetMisionByName(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
            if (misionByName != null)
            {
                uint nivelDificultadActual = Dificultad.GetNivelDificultadActual();
                m_bCondecoracionYaConseguida = misionByName.GetCondecoracion(nivelDificultadActual) > 0;
            }
        }
    }

    /// <summary>
    /// True only when the current mission name equals MISION_RAYAN and the chichinabo manager
    /// reports all of them collected.
    /// </summary>
    private bool EsMisionConPuntuacionYCondecoracion()
    {
        bool result = false;
        bool esMisionRayan = false;
        if (Globals.g_pJuego != null)
        {
            if (Base.strcmp(Globals.g_pJuego.GetNomMisionActualString(), MISION_RAYAN) == 0)
            {
                esMisionRayan = true;
            }
            if (esMisionRayan && Globals.g_pMundo != null && Globals.g_pMundo.GetIntendencia() != null && Globals.g_pMundo.GetIntendencia().GetGestorChichinabos() != null && Globals.g_pMundo.GetIntendencia().GetGestorChichinabos().EstanTodosConseguidos())
            {
                result = true;
            }
        }
        return result;
    }
}
