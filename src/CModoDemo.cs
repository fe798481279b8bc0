/// <summary>
/// Reads demo settings from a CMsb and counts down a demo run. IniciarDemo starts the timer, each
/// Run call takes one unit off, and when the timer reaches zero the demo is flagged as finished. An
/// optional start event, stored as the code that Base.Str2Fli builds from the text, is raised when
/// the demo starts. All fields are saved, so a loaded demo resumes with its remaining time.
/// </summary>
public class CModoDemo {
    private bool m_bOk;

    private bool m_bCorriendoDemo;

    private bool m_bDemoTerminada;

    private bool m_bHayModoDemo;

    private bool m_bHayEventoAlInicio;

    private int m_iTiempoTotalDemo;

    private int m_iTiempoRestanteDemo;

    private uint m_uEventoAlInicio;

    public CModoDemo() {
        m_bOk = false;
    }

    public int Init(CMsb Par) {
        End();
        m_bOk = true;
        m_bCorriendoDemo = false;
        m_bDemoTerminada = false;
        m_bHayModoDemo = false;
        m_bHayEventoAlInicio = false;
        m_iTiempoTotalDemo = 0;
        m_iTiempoRestanteDemo = 0;
        m_uEventoAlInicio = 0u;
        if (Par != null) {
            // TIEMPODEMO and EVENTOALINICIO are read only when HAYMODODEMO is true. Otherwise the
            // demo stays disabled with zero time.
            m_bHayModoDemo = Par.FindKeyedBool("HAYMODODEMO");
            if (m_bHayModoDemo) {
                m_iTiempoTotalDemo = Par.FindKeyedInt("TIEMPODEMO", 0);
                CMsb cMsb = Par.FindKey("EVENTOALINICIO");
                if (cMsb != null) {
                    string str = cMsb.GetStr();
                    m_uEventoAlInicio = Base.Str2Fli(str);
                    m_bHayEventoAlInicio = true;
                }
            }
        }
        if (!m_bOk) {
            return 1;
        }
        return 0;
    }

    public void End() {
        if (m_bOk) {
            m_bOk = false;
        }
    }

    public bool IsOk() {
        return m_bOk;
    }

    /// <summary>
    /// Example: a TIEMPODEMO of 3 ends the demo on the third Run after IniciarDemo; a value of 0 or
    /// less ends it on the first Run.
    /// </summary>
    public void Run() {
        if (m_bCorriendoDemo) {
            m_iTiempoRestanteDemo--;
            if (m_iTiempoRestanteDemo <= 0) {
                m_bCorriendoDemo = false;
                m_bDemoTerminada = true;
            }
        }
    }

    public bool EstaCorriendoDemo() {
        return m_bCorriendoDemo;
    }

    public bool EstaDemoTerminada() {
        return m_bDemoTerminada;
    }

    /// <summary>
    /// The start event is raised before the timer is set, and every call raises it again.
    /// m_bDemoTerminada is not cleared here.
    /// </summary>
    public void IniciarDemo() {
        if (m_bHayEventoAlInicio) {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlInicio);
        }
        m_iTiempoRestanteDemo = m_iTiempoTotalDemo;
        m_bCorriendoDemo = true;
    }

    public bool HayModoDemo() {
        return m_bHayModoDemo;
    }

    public int Serialise(ISavRW _pRW) {
        m_bOk = _pRW.savType(m_bOk);
        m_bCorriendoDemo = _pRW.savType(m_bCorriendoDemo);
        m_bDemoTerminada = _pRW.savType(m_bDemoTerminada);
        m_bHayModoDemo = _pRW.savType(m_bHayModoDemo);
        m_bHayEventoAlInicio = _pRW.savType(m_bHayEventoAlInicio);
        m_iTiempoTotalDemo = _pRW.savType(m_iTiempoTotalDemo);
        m_iTiempoRestanteDemo = _pRW.savType(m_iTiempoRestanteDemo);
        m_uEventoAlInicio = _pRW.savType(m_uEventoAlInicio);
        return 0;
    }
}
