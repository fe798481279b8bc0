/// <summary>
/// Base class for per-mission local handlers. A table maps each name to a numeric Local id, and the
/// class supplies no-op or default versions of the hooks that subclasses override: events, bicho
/// notifications, Run, Draw and serialisation. Each subclass shown returns its own Local value from
/// GetId, so the enum, the name table and those GetId overrides must stay in step. The only shared
/// state is m_bOk. Init() sets it, the base End() clears it, and Serialise writes or reads it so a
/// loaded object keeps its ready state.
/// </summary>
public class CIntendenciaLocal {
    /// <summary>
    /// IL_TOTAL_LOCALES equals the number of real entries (17). It matches the size of the name
    /// table and the loop bound in GetIdIntendenciaLocalPorNombre.
    /// </summary>
    public enum Local : uint {
        IL_NINGUNA = 0u,
        IL_BU = 1u,
        IL_CZ = 2u,
        IL_HL = 3u,
        IL_IS = 4u,
        IL_KW = 5u,
        IL_PA = 6u,
        IL_PT = 7u,
        IL_RY = 8u,
        IL_SB = 9u,
        IL_SB_NOCTURNA = 10u,
        IL_SH = 11u,
        IL_ECL = 12u,
        IL_TU02 = 13u,
        IL_VERSUS = 14u,
        IL_TU05 = 15u,
        IL_ITK = 16u,
        IL_TOTAL_LOCALES = 17u
    }

    private class TInfoIntLocal {
        public readonly string pszLit;

        public readonly uint uId;

        public TInfoIntLocal(string aName, Local anId) {
            pszLit = aName;
            uId = (uint)anId;
        }
    }

    /// <summary>
    /// Entry i holds the name for Local value i, in enum order. A lookup returns the entry's uId,
    /// so the order only decides which entry is found first.
    /// </summary>
    private static readonly TInfoIntLocal[] st_aInfoIntLocal = new TInfoIntLocal[17] {
        new TInfoIntLocal("NINGUNA", Local.IL_NINGUNA),
        new TInfoIntLocal("BU", Local.IL_BU),
        new TInfoIntLocal("CZ", Local.IL_CZ),
        new TInfoIntLocal("HL", Local.IL_HL),
        new TInfoIntLocal("IS", Local.IL_IS),
        new TInfoIntLocal("KW", Local.IL_KW),
        new TInfoIntLocal("PA", Local.IL_PA),
        new TInfoIntLocal("PT", Local.IL_PT),
        new TInfoIntLocal("RY", Local.IL_RY),
        new TInfoIntLocal("SB", Local.IL_SB),
        new TInfoIntLocal("SB_NOCTURNA", Local.IL_SB_NOCTURNA),
        new TInfoIntLocal("SH", Local.IL_SH),
        new TInfoIntLocal("ECL", Local.IL_ECL),
        new TInfoIntLocal("TU02", Local.IL_TU02),
        new TInfoIntLocal("VERSUS", Local.IL_VERSUS),
        new TInfoIntLocal("TU05", Local.IL_TU05),
        new TInfoIntLocal("ITK", Local.IL_ITK)
    };

    private bool m_bOk;

    public CIntendenciaLocal() {
        m_bOk = false;
    }

    public bool IsOk() {
        return m_bOk;
    }

    /// <summary>
    /// The base version ignores the data and leaves m_bOk unchanged. The subclasses shown override
    /// it to reset their own variables and then call Init().
    /// </summary>
    public virtual int Init(CMsb pMsb) {
        return 0;
    }

    /// <summary>
    /// End runs first so that a repeat Init releases what an earlier run held before the object is
    /// marked ready. End is virtual, so the subclass's End is the one called.
    /// </summary>
    public int Init() {
        End();
        m_bOk = true;
        return 0;
    }

    /// <summary>
    /// The IsOk guard makes a second call, or a call before Init, do nothing.
    /// </summary>
    public virtual void End() {
        if (IsOk()) {
            m_bOk = false;
            LiberaVars();
        }
    }

    public virtual void PostCargaBichos() {
    }

    public virtual uint GetId() {
        return 0u;
    }

    /// <summary>
    /// By default this defers to the global mission-end object; overrides can decide per sector.
    /// </summary>
    public virtual bool EsSectorHuidaAhora(TSector pSector) {
        return Globals.g_pMundo.GetIntendencia().GetFinalMision().EsSectorHuidaAhora(pSector);
    }

    public virtual void RecibeEvento(uint Ev) {
    }

    public virtual void NotificaBichoDestruido(CBicho pBicho) {
    }

    public virtual void NotificaBichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor) {
    }

    public virtual void EVI_PerdidoAliado(CBicho pBicho, TDescriptorPosicion DPos) {
    }

    public virtual void Draw(CRenderContext UnnamedParameter) {
    }

    public virtual void Run() {
    }

    public virtual void AntesPrimerRun() {
    }

    /// <summary>
    /// The default allows every event. CIntendencia_SBnoc overrides this to return false for some
    /// events.
    /// </summary>
    public virtual bool SePuedePropagarEvento(uint uEv) {
        return true;
    }

    /// <summary>
    /// On read, the local variables are cleared first so that none of the current state survives
    /// into the loaded one. Only m_bOk is stored at this level; subclasses serialise their own
    /// fields after calling this.
    /// </summary>
    public virtual int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        return 0;
    }

    private void BorraVars() {
    }

    private void LiberaVars() {
    }

    /// <summary>
    /// Case-insensitive linear search that stops at the first match and returns uint.MaxValue when
    /// nothing matches. Example: "sb_nocturna" matches entry 10 and returns 10, while "XYZ" checks
    /// all 17 entries and returns uint.MaxValue.
    /// </summary>
    public static uint GetIdIntendenciaLocalPorNombre(string pszLit) {
        uint result = uint.MaxValue;
        for (uint i = 0u; i < 17 && result == uint.MaxValue; i++) {
            if (Base.EqualStringNoCase(pszLit, st_aInfoIntLocal[i].pszLit)) {
                result = st_aInfoIntLocal[i].uId;
            }
        }
        return result;
    }
}
