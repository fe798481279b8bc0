/// <summary>
/// Runs a two-side match. Before the first Run, it sorts every bicho in the world into an allied
/// list (side 0) or a German list (side 1). Each Run then ends the game once either list has no
/// living members, and the outcome depends on which side the player controls. Destroyed bichos are
/// forwarded to both lists, and both lists are saved with the object.
/// </summary>
public class CIntendencia_Versus : CIntendenciaLocal {
    private CListaBichos m_pListaAlemanes;

    private CListaBichos m_pListaAliados;

    private uint m_uFlagVictoria;

    private uint m_uFlagDerrota;

    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    public override int Init(CMsb pMsb) {
        int result = 0;
        End();
        BorraVars();
        if (result == 0) {
            Init();
        }
        // The lists are created after Init() because Init() calls End, and its LiberaVars would
        // null them.
        m_pListaAlemanes = new CListaBichos();
        m_pListaAlemanes.Init();
        m_pListaAliados = new CListaBichos();
        m_pListaAliados.Init();
        return result;
    }

    public override void End() {
        if (IsOk()) {
            LiberaVars();
        }
    }

    public override uint GetId() {
        return 14u;
    }

    public override void RecibeEvento(uint Ev) {
    }

    public override void NotificaBichoDestruido(CBicho pBicho) {
        m_pListaAliados.NotificaBichoDestruido(pBicho);
        m_pListaAlemanes.NotificaBichoDestruido(pBicho);
    }

    public override void Run() {
        Globals.g_pMundo.GetIntendencia().GetFlags();
        base.Run();
        bool finPartida = false;
        EMsgFM eMsgFM = EMsgFM.MFM_HUIDA_PERO_OBJETIVOS_NO_CONSEGUIDOS;
        // Example: if the player controls side 0 and the allied list has no living members, the
        // message is MFM_DERROTA; if the German list is the empty one, it is MFM_VICTORIA.
        if (m_pListaAliados.GetCantBichosVivos_Fast() == 0) {
            finPartida = true;
            eMsgFM = ((Globals.g_pInfoJuegoParticular.GetBandoBichosPuedoControlar() == 0) ? EMsgFM.MFM_DERROTA : EMsgFM.MFM_VICTORIA);
        }
        // This check runs second, so if both lists are empty in the same Run, its result is the
        // one sent.
        if (m_pListaAlemanes.GetCantBichosVivos_Fast() == 0) {
            finPartida = true;
            eMsgFM = ((Globals.g_pInfoJuegoParticular.GetBandoBichosPuedoControlar() == 1) ? EMsgFM.MFM_DERROTA : EMsgFM.MFM_VICTORIA);
        }
        if (finPartida) {
            Globals.g_pMundo.GetIntendencia().GetFinalMision().SetMensajeDesdeFuera(eMsgFM);
        }
    }

    public override void AntesPrimerRun() {
        // Bichos with any other side value go into neither list.
        m_CBicho_Plus_Iter.Set(Globals.g_pMundo.GetListaBichos());
        while (!m_CBicho_Plus_Iter.IsAtEnd) {
            CBicho cBicho = (CBicho)m_CBicho_Plus_Iter;
            if (cBicho.GetTipoBando() == 0) {
                m_pListaAliados.Inserta(cBicho);
            }
            if (cBicho.GetTipoBando() == 1) {
                m_pListaAlemanes.Inserta(cBicho);
            }
            m_CBicho_Plus_Iter++;
        }
        m_CBicho_Plus_Iter.End();
    }

    public override void PostCargaBichos() {
        m_pListaAliados.PostCargaBichos();
        m_pListaAlemanes.PostCargaBichos();
    }

    /// <summary>
    /// On read, BorraVars nulls both lists and miSav restores them through savSerialiseInstance.
    /// The two flag values come first, then the allies, then the Germans, and this order must be
    /// the same for writing and reading.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk()) {
            m_uFlagVictoria = _pRW.savType(m_uFlagVictoria);
            m_uFlagDerrota = _pRW.savType(m_uFlagDerrota);
            miSav(_pRW);
        }
        return 0;
    }

    private void BorraVars() {
        m_pListaAlemanes = null;
        m_pListaAliados = null;
    }

    private void LiberaVars() {
        m_pListaAlemanes = null;
        m_pListaAliados = null;
    }

    private int miSav(ISavRW _pRW) {
        _pRW.savSerialiseInstance(ref m_pListaAliados);
        _pRW.savSerialiseInstance(ref m_pListaAlemanes);
        return 0;
    }
}
