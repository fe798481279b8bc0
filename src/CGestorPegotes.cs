/// <summary>
/// Shows a timed facial-expression overlay on one attached CBicho and later clears it. Attach sets
/// the creature. PonPegote picks an expression and a duration from the two static tables by event
/// index. Run, called once per tick, removes the overlay when the countdown expires or the creature
/// is dying or dead. Init clears the timer, flag and creature before use.
/// </summary>
public class CGestorPegotes
{
    public enum TEventoPegote
    {
        GRITANDO = 0,
        SORPRENDIDO,
        CONFUSO,
        CABREADO,
        ATONTADO,
        DORMIDO
    }

    /// <summary>
    /// Counts Run calls; each Run decrements it once.
    /// </summary>
    uint m_uTimer;
    bool m_bPegotePuesto;
    CBicho m_pBicho;
    /// <summary>
    /// Indexed by TEventoPegote in parallel with m_aTipoPegote, so both need one entry per enum
    /// value. ATONTADO (index 4) lasts 20000 Run calls; the others last 10.
    /// </summary>
    static uint[] m_auDuracion = { 10, 10, 10, 10, 20000, 10 };

    static int[] m_aTipoPegote = { 21, 23, 22, 21, 24, 25 };

    public CGestorPegotes()
    {
    }

    // ---------------------------------------------------------------------------------

    public void Dispose()
    {
        End();
    }

    // ---------------------------------------------------------------------------------

    public int Init()
    {
        BorraVars();
        return 0;
    }

    // ---------------------------------------------------------------------------------

    public void End()
    {
    }

    // ---------------------------------------------------------------------------------

    public void Run()
    {
        if (m_pBicho != null && m_pBicho.EstaMuertoOMuriendo() && m_bPegotePuesto)
        {
            QuitaPegote();
        }
        // The post-decrement tests the old value, so a timer of 10 clears the overlay on the
        // eleventh Run. At zero the decrement wraps to uint.MaxValue, so removal fires once and
        // then waits for PonPegote to set a new duration.
        if (m_uTimer-- == 0 && m_pBicho != null)
        {
            QuitaPegote();
        }
    }

    // ---------------------------------------------------------------------------------

    public void BorraVars()
    {
        m_uTimer = 0;
        m_pBicho = null;
        m_bPegotePuesto = false;
    }

    // ---------------------------------------------------------------------------------

    public int Attach(CBicho pBicho)
    {
        m_pBicho = pBicho;
        return 0;
    }

    // ---------------------------------------------------------------------------------

    public void Detach()
    {
        m_pBicho = null;
    }

    // ---------------------------------------------------------------------------------

    public void PonPegote(TEventoPegote Evento)
    {
        // Needs an attached creature, and a non-null behaviour component must be a CPatrullero for
        // the cast to succeed. If it refuses, nothing changes.
        if (m_pBicho.GetCompor() != null && ( (CPatrullero)(object)(m_pBicho.GetCompor()) ).PuedoPonerPegote())
        {
            m_pBicho.Anim_SetPegoteExpresion(m_aTipoPegote[(int)Evento]);
            m_uTimer = m_auDuracion[(int)Evento];
            m_bPegotePuesto = true;
        }
    }

    // ---------------------------------------------------------------------------------

    public void QuitaPegote()
    {
        if (m_pBicho != null)
        {
            m_pBicho.Anim_SetPegoteExpresion(0);
            m_bPegotePuesto = false;
        }
    }

    // ---------------------------------------------------------------------------------

    public int Serialise(ISavRW _pRW)
    {
        // The same call reads or writes depending on _pRW, so this field order is the saved
        // layout.
        m_uTimer = _pRW.savType(m_uTimer);
        m_bPegotePuesto = _pRW.savType(m_bPegotePuesto);

        m_pBicho = _pRW.savPtr(m_pBicho);
        return 0;
    }
}
