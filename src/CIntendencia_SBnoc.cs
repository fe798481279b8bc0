/// <summary>
/// Keeps two one-shot flags for the events 'RALA' and 'RANA' and uses them to make the two events
/// mutually exclusive. Once either event has been received, SePuedePropagarEvento refuses the
/// other. When saving, the flags and the single-state mission enum are packed into one int, and
/// they are unpacked on load.
/// </summary>
public class CIntendencia_SBnoc : CIntendenciaLocal {
    private enum TEstadoMision {
        EM_ESPERANDO_FINAL_MISION,
    }

    private bool m_bYaEventoRALA;

    private bool m_bYaEventoRANA;

    private TEstadoMision m_EstadoMision;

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
        return 10u;
    }

    public override void Run() {
        base.Run();
    }

    /// <summary>
    /// Each event is blocked only by the other event's flag, so repeating the same event is still
    /// allowed. Example: after 'RALA' arrives, m_bYaEventoRALA is true, so a later 'RANA' returns
    /// false while another 'RALA' returns true.
    /// </summary>
    public override bool SePuedePropagarEvento(uint uEv) {
        bool result = true;
        if (uEv == Base.STR2FLI('R', 'A', 'L', 'A') && m_bYaEventoRANA) {
            result = false;
        }
        if (uEv == Base.STR2FLI('R', 'A', 'N', 'A') && m_bYaEventoRALA) {
            result = false;
        }
        return result;
    }

    public override void NotificaBichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor) {
    }

    /// <summary>
    /// The flags are only ever set here; BorraVars is the only place that resets them.
    /// </summary>
    public override void RecibeEvento(uint Ev) {
        if (Ev == Base.STR2FLI('R', 'A', 'L', 'A')) {
            m_bYaEventoRALA = true;
        }
        if (Ev == Base.STR2FLI('R', 'A', 'N', 'A')) {
            m_bYaEventoRANA = true;
        }
    }

    /// <summary>
    /// The packed int follows the base data only when the object is ready. On read, the m_bOk value
    /// just loaded makes the same choice, so writer and reader stay aligned.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk()) {
            miSav(_pRW);
        }
        return 0;
    }

    private void BorraVars() {
        m_EstadoMision = TEstadoMision.EM_ESPERANDO_FINAL_MISION;
        m_bYaEventoRALA = false;
        m_bYaEventoRANA = false;
    }

    private void LiberaVars() {
    }

    private string GetLitEstadoMision() {
        string result = "ESTADO_DESCONOCIDO";
        if (m_EstadoMision == TEstadoMision.EM_ESPERANDO_FINAL_MISION) {
            result = "ESPERANDO_FINAL_MISION";
        }
        return result;
    }

    /// <summary>
    /// Layout: bits 0-1 hold the mission state, bit value 4 holds the RALA flag and bit value 8
    /// holds the RANA flag. Example: state 0 with both flags set writes 12. Reading 12 gives RALA
    /// true (12&amp;4), RANA true (12&amp;8) and state 12&amp;3 = 0.
    /// </summary>
    private int miSav(ISavRW _pRW) {
        if (_pRW.IsWriting()) {
            int empaquetado = (int)m_EstadoMision;
            if (m_bYaEventoRALA) {
                empaquetado |= 4;
            }
            if (m_bYaEventoRANA) {
                empaquetado |= 8;
            }
            _pRW.savType(empaquetado);
        } else {
            int empaquetado = _pRW.savType(0);
            m_bYaEventoRALA = (empaquetado & 4) != 0;
            m_bYaEventoRANA = (empaquetado & 8) != 0;
            empaquetado &= 3;
            m_EstadoMision = (TEstadoMision)empaquetado;
        }
        return 0;
    }
}
