/*
 * Drives a usable radio whose sound list depends on a mission phase and on who uses it, plus a
 * serialisable wrapper for sound names. Init reads event ids and, for each of five phases and two
 * user kinds, a list of sound names under CONFIG_SONIDOS. The first Run registers the bicho with
 * the intendencia for the codes and escape events. MSG_TRIGGER messages carrying those ids move
 * m_uFase forward. MSG_ACTUASOBRE plays a random sound for the current phase and user kind, and
 * fires the Ryan event when a flagged user acts during ESPERANDO_RYAN. Serialise writes scalar
 * state first, then the sound sets and random generator through MiSav.
 */
using System;

public class TNombreSonido
{
    public string sNombre;
    /// <summary>
    /// Reads or writes the name in place depending on the direction of _pRW, and returns 0 in both
    /// cases.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        sNombre = _pRW.savStandardSerialise(sNombre);
        return 0;
    }
}

public class CComporRadio : CCompor
{
    /// <summary>
    /// Phase values are stored in m_uFase and used as the first index of m_apSonidos and
    /// m_uNumSonidos.
    /// </summary>
    const int SIN_CLAVE = 0;
    const int ESPERANDO_RYAN = 1;
    const int ESPERANDO_HUIDA = 2;
    const int HUIDA_ACABADA = 3;
    const int EN_INVASION = 4;

    const int NUM_FASES = 5;

    /// <summary>
    /// Second index of the sound tables: PonSonido uses RYAN for users whose ally id is ID_CHUSMA
    /// and ALIADOS for every other user.
    /// </summary>
    const int ALIADOS = 0;
    const int RYAN = 1;
    const int NUM_POSIBLES_ACTUADORES = 2;

    /// <summary>
    /// Prepended to each sound name with no separator added, so any path separator has to be part
    /// of this value.
    /// </summary>
    string m_sRutaSonidos;

    uint m_uEventoRyan;
    uint m_uEventoAliado;
    uint m_uEventoCodigosCogidos;
    uint m_uEventoHuidaTerminada;

    /// <summary>
    /// Handle returned by PlaySonido, kept so the next PonSonido can stop a sound that is still
    /// playing.
    /// </summary>
    uint m_uSonidoLanzado;

    uint m_uFase;

    /// <summary>
    /// 5 by 2 grid of name sets, indexed by phase and by user kind.
    /// </summary>
    CDynamicSet<TNombreSonido>[][] m_apSonidos = Arrays.NewArray<CDynamicSet<TNombreSonido>>(NUM_FASES, NUM_POSIBLES_ACTUADORES);
    /// <summary>
    /// Cached sizes of the sets above, filled by Init and saved separately by Serialise; PonSonido
    /// picks by these counts rather than by querying the sets.
    /// </summary>
    uint[][] m_uNumSonidos = Arrays.NewArray<uint>(NUM_FASES, NUM_POSIBLES_ACTUADORES);

    /// <summary>
    /// Serialised, so a game loaded after the first Run does not repeat the registration.
    /// </summary>
    bool m_bRunInicioEjecutado;

    CRandom m_pRandom;

    public CComporRadio()
    {
        BorraVars();
    }

    public override int Init(CMsb pMsb)
    {
        // Releases the sets and generator of a previous Init so the grid is rebuilt from scratch.
        End();

        int iResultado = Base.RET_FAIL;
        if (base.Init(pMsb) == Base.RET_OK)
        {
            if (pMsb != null)
            {
                iResultado = Base.RET_OK;

                // After a failed allocation, every remaining cell gets a null set and a count of
                // 0.
                for (int i = 0; i < NUM_FASES; i++)
                {
                    for (int j = 0; j < NUM_POSIBLES_ACTUADORES; j++)
                    {
                        if (iResultado == Base.RET_OK)
                        {
                            m_uNumSonidos[i][j] = 0;

                            m_apSonidos[i][j] = new CDynamicSet<TNombreSonido>(8);
                            iResultado = m_apSonidos[i][j] != null ? Base.RET_OK : Base.RET_FAIL;
                        }
                        else
                        {
                            m_uNumSonidos[i][j] = 0;
                            m_apSonidos[i][j] = null;
                        }
                    }
                }

                string strEvento;

                strEvento = pMsb.FindKeyedStr("EVENTO_RYAN", "");
                if (0 != strEvento.Length)
                {
                    m_uEventoRyan = Base.Str2Fli(strEvento);
                }

                strEvento = pMsb.FindKeyedStr("EVENTO_ALIADO", "");
                if (0 != strEvento.Length)
                {
                    m_uEventoAliado = Base.Str2Fli(strEvento);
                }

                strEvento = pMsb.FindKeyedStr("EVENTO_CODIGOS", "");
                if (0 != strEvento.Length)
                {
                    m_uEventoCodigosCogidos = Base.Str2Fli(strEvento);
                }

                strEvento = pMsb.FindKeyedStr("EVENTO_HUIDA", "");
                if (0 != strEvento.Length)
                {
                    m_uEventoHuidaTerminada = Base.Str2Fli(strEvento);
                }

                CMsb pMsbSonidos = pMsb.FindKey("CONFIG_SONIDOS");

                m_sRutaSonidos = pMsbSonidos.FindKeyedStr("DIRECTORIO", "");

                CMsb[] apMsbSonidos = new CMsb[NUM_FASES];

                apMsbSonidos[SIN_CLAVE] = pMsbSonidos.FindKey("SONIDOS_INICIALES");
                apMsbSonidos[ESPERANDO_RYAN] = pMsbSonidos.FindKey("SONIDOS_ANTES_RYAN");
                apMsbSonidos[ESPERANDO_HUIDA] = pMsbSonidos.FindKey("SONIDOS_ESPERANDO_HUIDA");
                // HUIDA_ACABADA reads the same key as ESPERANDO_HUIDA, so both phases get separate
                // sets holding the same names.
                apMsbSonidos[HUIDA_ACABADA] = pMsbSonidos.FindKey("SONIDOS_ESPERANDO_HUIDA");
                apMsbSonidos[EN_INVASION] = pMsbSonidos.FindKey("SONIDOS_INVASION");

                if (iResultado == Base.RET_OK)
                {
                    for (int i = 0; i < NUM_FASES; i++)
                    {
                        // The iResultado test stops the inner loop at the first failing list, and
                        // every later phase then skips its inner loop, so loading ends there.
                        for (int j = 0; j < NUM_POSIBLES_ACTUADORES && iResultado == Base.RET_OK; j++)
                        {
                            switch (j)
                            {
                                case ALIADOS:
                                    iResultado = InitSonidos(apMsbSonidos[i], "ALIADOS", m_apSonidos[i][j]);
                                    break;
                                case RYAN:
                                    iResultado = InitSonidos(apMsbSonidos[i], "RYAN", m_apSonidos[i][j]);
                                    break;
                                default:
                                    break;
                            }
                            // The count is taken even when InitSonidos failed, so it covers the
                            // names inserted before the failure.
                            m_uNumSonidos[i][j] = (uint)m_apSonidos[i][j].Cuenta();
                        }
                    }
                }

                m_pRandom = new CRandom();
                // The generator is initialised with the tag RADIO and later chooses which sound of
                // a list plays.
                m_pRandom.Init("RADIO");
            }
            else
            {
                iResultado = Base.RET_FAIL;
            }
        }

        return iResultado;
    }

    public override void End()
    {
        if (IsOk())
        {
            if (m_pRandom != null) { m_pRandom.End(); }

            LiberaVars();

            base.End();
        }
    }

    public override void Run()
    {
        // RunInicio sets the flag, so every later Run does nothing.
        if (!m_bRunInicioEjecutado)
        {
            RunInicio();
        }
    }


    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        // The as cast gives null when the parameter is not a MsgTypeContainer; only the
        // MSG_TRIGGER branch uses it.
        MsgTypeContainer tMSGParamFlags = objParam as MsgTypeContainer;

        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_ACTUASOBRE:
                {
                    // For MSG_ACTUASOBRE the parameter is cast straight to the acting bicho.
                    CBicho pBicho = (CBicho)objParam;
                    if (pBicho != null)
                    {
                        // Every phase plays a sound. Only ESPERANDO_RYAN also checks who acted.
                        switch (m_uFase)
                        {
                            case SIN_CLAVE:
                                {
                                    PonSonido(pBicho);
                                }
                                break;

                            case ESPERANDO_RYAN:
                                {
                                    PonSonido(pBicho);
                                    CFlags pFlags = pBicho.GetFlagsEspecialMision();
                                    // The event fires only for a user carrying FL_ESP_RYAN and
                                    // only when an id was configured. Moving to ESPERANDO_HUIDA
                                    // right after means it fires once per stay in this phase.
                                    if (pFlags.IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_RYAN) && m_uEventoRyan != 0)
                                    {
                                        // lanzamos el evento para Ryan...
                                        CIntendencia pIntendencia = Globals.g_pMundo.GetIntendencia();
                                        pIntendencia.LanzarEvento(m_uEventoRyan);
                                        m_uFase = ESPERANDO_HUIDA;
                                    }
                                }
                                break;

                            case ESPERANDO_HUIDA:
                            case HUIDA_ACABADA:
                                {
                                    PonSonido(pBicho);
                                }
                                break;

                            case EN_INVASION:
                                {
                                    PonSonido(pBicho);
                                }
                                break;
                        }
                    }
                }
                break;

            case TMensaje.MSG_TRIGGER:
                {
                    // The two checks are independent; if both ids were equal, the second would win
                    // and the phase would end at HUIDA_ACABADA.
                    if (tMSGParamFlags.m_uint == m_uEventoCodigosCogidos) { m_uFase = ESPERANDO_RYAN; }
                    if (tMSGParamFlags.m_uint == m_uEventoHuidaTerminada) { m_uFase = HUIDA_ACABADA; }
                }
                break;

            default: { } break;
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int iResultado = base.Attach(pBicho);
        if (iResultado == Base.RET_OK)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_RADIO, null);
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_RADIO);
        }

        return iResultado;
    }

    public override void Detach()
    {
        // Only the bicho reference is cleared here; the base Detach is not called.
        m_pBicho = null;
    }

    /// <summary>
    /// Leaves every set null, so Init or a load through MiSav has to allocate them before PonSonido
    /// or a save runs.
    /// </summary>
    public void BorraVars()
    {
        m_uEventoRyan = 0;
        m_uEventoAliado = 0;
        m_uEventoCodigosCogidos = 0;

        m_uFase = SIN_CLAVE;

        for (int i = 0; i < NUM_FASES; i++)
        {
            for (int j = 0; j < NUM_POSIBLES_ACTUADORES; j++)
            {
                m_uNumSonidos[i][j] = 0;
                m_apSonidos[i][j] = null;
            }
        }

        m_pRandom = null;

        m_bRunInicioEjecutado = false;
    }

    /// <summary>
    /// The counts in m_uNumSonidos are left as they are; only BorraVars, Init or a load reset them.
    /// </summary>
    public void LiberaVars()
    {
        m_pRandom = null;

        for (int i = 0; i < NUM_FASES; i++)
        {
            for (int j = 0; j < NUM_POSIBLES_ACTUADORES; j++)
            {
                m_apSonidos[i][j] = null;
            }
        }
    }

    /// <summary>
    /// For each phase and each user kind, in that order, it handles a count followed by that many
    /// names, and the random generator comes last. Reading and writing follow the same order so a
    /// save loads back cell by cell.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        for (int i = 0; i < NUM_FASES; i++)
        {
            for (int j = 0; j < NUM_POSIBLES_ACTUADORES; j++)
            {
                if (_pRW.IsWriting())
                {
                    int iCuenta = m_apSonidos[i][j].Cuenta();
                    _pRW.savType(iCuenta);

                    CDynamicSetIterator<TNombreSonido> pIterador = new CDynamicSetIterator<TNombreSonido>(m_apSonidos[i][j], false);
                    while (!pIterador.IsAtEnd)
                    {
                        TNombreSonido sNombreSonido = (TNombreSonido)pIterador;
                        sNombreSonido.Serialise(_pRW);

                        pIterador++;
                    }
                }
                else
                {
                    // On load each cell gets a new set with the same initial size of 8 used by
                    // Init.
                    m_apSonidos[i][j] = new CDynamicSet<TNombreSonido>(8);
                    // When reading, savType returns the stored count and ignores the 0 passed in.
                    int iCuenta = _pRW.savType(0);
                    for (uint ui = 0; ui < iCuenta; ui++)
                    {
                        TNombreSonido sNombreSonido = new TNombreSonido();
                        sNombreSonido.Serialise(_pRW);
                        m_apSonidos[i][j].Inserta(sNombreSonido);
                    }
                }
            }
        }

        // Saves or restores the generator through the reference, so a loaded game keeps its random
        // state.
        _pRW.savSerialiseInstance(ref m_pRandom);

        return Base.RET_OK;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Clearing first gives defaults if the base class does not pass IsOk and the fields
            // below are skipped.
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_sRutaSonidos = _pRW.savStandardSerialise(m_sRutaSonidos);

            m_uEventoRyan = _pRW.savType(m_uEventoRyan);
            m_uEventoAliado = _pRW.savType(m_uEventoAliado);
            m_uEventoCodigosCogidos = _pRW.savType(m_uEventoCodigosCogidos);
            m_uEventoHuidaTerminada = _pRW.savType(m_uEventoHuidaTerminada);

            m_uSonidoLanzado = _pRW.savType(m_uSonidoLanzado);

            m_uFase = _pRW.savType(m_uFase);

            m_bRunInicioEjecutado = _pRW.savType(m_bRunInicioEjecutado);

            for (int i = 0; i < NUM_FASES; i++)
            {
                for (int j = 0; j < NUM_POSIBLES_ACTUADORES; j++)
                {
                    // Counts are read here before MiSav rebuilds the sets, so after a load
                    // PonSonido indexes the sets by these saved counts.
                    m_uNumSonidos[i][j] = _pRW.savType(m_uNumSonidos[i][j]);
                }
            }
            MiSav(_pRW);
        }

        return Base.RET_OK;
    }

    /// <summary>
    /// A missing phase node fails. A missing ALIADOS or RYAN entry inside it succeeds and leaves
    /// the set empty, which makes that user kind silent in that phase.
    /// </summary>
    int InitSonidos(CMsb pMsbSonidos, string szClave, CDynamicSet<TNombreSonido> pConj)
    {
        int iResultado = Base.RET_OK;

        if (null != pMsbSonidos)
        {
            CMsb pMsbSonidosAliado = pMsbSonidos.FindKey(szClave);
            if (null != pMsbSonidosAliado)
            {
                int iSonidos = pMsbSonidosAliado.GetNumIndexed();
                for (int i = 0; i < iSonidos && iResultado == Base.RET_OK; i++)
                {
                    string strNombreSonido = pMsbSonidosAliado.GetByIndex(i).GetStr();
                    // A name of 21 characters or more fails the load; names inserted before it
                    // stay in the set.
                    if (Convert.ToString(strNombreSonido).Length > 20)
                    {
                        // error al leer el fichero
                        iResultado = Base.RET_FAIL;
                    }
                    else
                    {
                        TNombreSonido sNombreSonido = new TNombreSonido();
                        sNombreSonido.sNombre = strNombreSonido;
                        pConj.Inserta(sNombreSonido);
                    }
                }
            }
        }
        else
        {
            // error al leer el fichero
            iResultado = Base.RET_FAIL;
        }
        return iResultado;
    }

    void PonSonido(CBicho pBicho)
    {
        if (Globals.g_pGestorStream.EstaSonando(m_uSonidoLanzado))
        {
            Globals.g_pGestorStream.StopPlay(m_uSonidoLanzado);
        }

        // Defaults to the RYAN list and switches to ALIADOS for any ally id other than ID_CHUSMA.
        int iActuador = RYAN;
        IdAliado.Val iBueno = IdAliado.GetIdAliadoPorBicho(pBicho);
        if (iBueno != IdAliado.Val.ID_CHUSMA)
        {
            iActuador = ALIADOS;
        }

        // With no names for this phase and user kind nothing plays, and m_uSonidoLanzado keeps its
        // old handle.
        if (m_uNumSonidos[m_uFase][iActuador] > 0)
        {
            string szSonido = m_sRutaSonidos;
            // A single sound is taken directly at index 0 without using the generator.
            if (m_uNumSonidos[m_uFase][iActuador] == 1)
            {
                szSonido += m_apSonidos[m_uFase][iActuador].GetElem(0).sNombre;
            }
            else
            {
                // The generator gets count minus 1 and 0 as its bounds; with 3 sounds the bounds
                // are 2 and 0.
                int iNumSonido = (int)m_pRandom.GetRandUnsigned(m_uNumSonidos[m_uFase][iActuador] - 1, 0);
                szSonido += m_apSonidos[m_uFase][iActuador].GetElem(iNumSonido).sNombre;
            }

            m_uSonidoLanzado = Globals.g_pGestorStream.PlaySonido(szSonido, OriginalGame.VolumeType.Sfx);
        }
    }


    private void RunInicio()
    {
        CIntendencia pIntendencia = Globals.g_pMundo.GetIntendencia();
        // Registers the bicho for the codes and escape events, whose MSG_TRIGGER messages
        // RecibeMensaje uses to change phase.
        pIntendencia.Registra(m_uEventoCodigosCogidos, m_pBicho);
        pIntendencia.Registra(m_uEventoHuidaTerminada, m_pBicho);

        m_bRunInicioEjecutado = true;
    }
}
