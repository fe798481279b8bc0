/// <summary>
/// Turns event 'ALMU' into a failed mission by passing MFM_MISION_FRACASADA to the mission-end
/// object. It keeps no state beyond the base flag.
/// </summary>
public class CIntendencia_TU02 : CIntendenciaLocal {
    /// <summary>
    /// Follows the same reset pattern as the other handlers; result stays 0, so Init() always runs.
    /// </summary>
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
        return 13u;
    }

    public override void Run() {
    }

    public override void AntesPrimerRun() {
    }

    public override void PostCargaBichos() {
    }

    public override void RecibeEvento(uint Ev) {
        if (Ev == Base.STR2FLI('A', 'L', 'M', 'U')) {
            Globals.g_pMundo.GetIntendencia().GetFinalMision().SetMensajeDesdeFuera(EMsgFM.MFM_MISION_FRACASADA);
        }
    }

    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            BorraVars();
        }
        base.Serialise(_pRW);
        return 0;
    }

    private void BorraVars() {
    }

    private void LiberaVars() {
    }
}
