/// <summary>
/// On event 'LZE0', moves every soldier standing in either of two named zones into the matching
/// script group and counts them. Each 'JALL' event then counts one arrival down. It raises 'SAJA'
/// when soldiers were moved. It raises 'QUJA' at once when none were moved, or later when the count
/// reaches zero. The pending count is the only state saved.
/// </summary>
public class CIntendencia_SH : CIntendenciaLocal {
    private const string ZONA_ZERO0_IZQ = "ZONA_ZERO0_IZQ";

    private const string ZONA_ZERO0_DER = "ZONA_ZERO0_DER";

    private const string GRUPO_SCRIPT_JAPOS_IZQ_ZERO0 = "GRUPO_JAPOS_IZQ_ZERO0";

    private const string GRUPO_SCRIPT_JAPOS_DER_ZERO0 = "GRUPO_JAPOS_DER_ZERO0";

    /// <summary>
    /// This count is not reset before a new pass, so a second 'LZE0' adds to any count still
    /// pending.
    /// </summary>
    private int m_iNumJaposQueQuedanPorSacar;

    /// <summary>
    /// This iterator is reused over the world's bicho list. Each pass calls Set before the loop and
    /// End after it.
    /// </summary>
    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    public override int Init(CMsb pMsb) {
        int result = 0;
        End();
        BorraVars();
        if (result == 0) {
            Init();
        }
        return result;
    }

    public override void End() {
        if (IsOk()) {
            LiberaVars();
        }
    }

    public override uint GetId() {
        return 11u;
    }

    public override void RecibeEvento(uint Ev) {
        if (Ev == Base.STR2FLI('L', 'Z', 'E', '0')) {
            SacarJaposDeZonaZero();
        } else if (Ev == Base.STR2FLI('J', 'A', 'L', 'L')) {
            NotificaJapoHaLlegado();
        }
    }

    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk()) {
            m_iNumJaposQueQuedanPorSacar = _pRW.savType(m_iNumJaposQueQuedanPorSacar);
        }
        return 0;
    }

    private void BorraVars() {
        m_iNumJaposQueQuedanPorSacar = 0;
    }

    private void LiberaVars() {
    }

    private void SacarJaposDeZonaZero() {
        m_CBicho_Plus_Iter.Set(Globals.g_pMundo.GetListaBichos());
        int numZona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona("ZONA_ZERO0_IZQ");
        int numZona2 = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona("ZONA_ZERO0_DER");
        while (!m_CBicho_Plus_Iter.IsAtEnd) {
            CBicho cBicho = (CBicho)m_CBicho_Plus_Iter;
            // Only soldiers are counted. The left zone is tested first, so a soldier in both zones
            // joins the left group.
            if (cBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO) {
                if (cBicho.EstaEnZonaInt((uint)numZona)) {
                    Globals.g_pMundo.GetGestorGruposScript().PasarBichoAlGrupo(cBicho, "GRUPO_JAPOS_IZQ_ZERO0");
                    m_iNumJaposQueQuedanPorSacar++;
                } else if (cBicho.EstaEnZonaInt((uint)numZona2)) {
                    Globals.g_pMundo.GetGestorGruposScript().PasarBichoAlGrupo(cBicho, "GRUPO_JAPOS_DER_ZERO0");
                    m_iNumJaposQueQuedanPorSacar++;
                }
            }
            m_CBicho_Plus_Iter++;
        }
        m_CBicho_Plus_Iter.End();
        // Example: two soldiers on the left and one on the right give a count of 3 and raise
        // 'SAJA'. With no soldiers in either zone, 'QUJA' is raised immediately.
        if (m_iNumJaposQueQuedanPorSacar > 0) {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('S', 'A', 'J', 'A'));
        } else {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('Q', 'U', 'J', 'A'));
        }
    }

    private void NotificaJapoHaLlegado() {
        // Every 'JALL' decrements the count, and each call that leaves it at or below zero raises
        // 'QUJA'. With a count of 3, the third arrival brings it to 0 and raises the event.
        m_iNumJaposQueQuedanPorSacar--;
        if (m_iNumJaposQueQuedanPorSacar <= 0) {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('Q', 'U', 'J', 'A'));
        }
    }
}
