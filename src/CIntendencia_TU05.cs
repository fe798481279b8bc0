/// <summary>
/// Each Run looks up the bicho with token CAMION until it is found. From then on, primary objective
/// 3 is marked complete on every Run in which that bicho carries exactly 4 passengers.
/// </summary>
public class CIntendencia_TU05 : CIntendenciaLocal {
    private CBicho m_escapeVehicle;

    public override int Init(CMsb pMsb) {
        Init();
        return 0;
    }

    public override void End() {
    }

    public override uint GetId() {
        return 15u;
    }

    public override void AntesPrimerRun() {
    }

    public override void PostCargaBichos() {
    }

    public override void RecibeEvento(uint Ev) {
    }

    /// <summary>
    /// Nothing is read or written here; the object is only re-initialised. If the cached vehicle is
    /// null, Run finds it again.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        Init();
        return 0;
    }

    public override void Run() {
        if (m_escapeVehicle == null) {
            m_escapeVehicle = Globals.g_pMundo.GetBichoPorToken("CAMION");
        }
        if (m_escapeVehicle != null && m_escapeVehicle.GetHabitaculo().GetNumPasajerosSafe() == 4) {
            GameObjectives.SetComplete(GameObjectives.Group.PRIMARY, 3);
        }
    }
}
