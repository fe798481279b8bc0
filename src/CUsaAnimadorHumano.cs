/// <summary>
/// Buffers animation requests for one creature and applies them on Confirma. The setters record a
/// desired stopped, advance and turn mode plus an optional free sequence, and choosing a NINGUNO
/// mode or calling QuitaSecLibre records a wish to remove it. Confirma pushes each change to the
/// creature, and to its dummy when that exists and is active. It records what was applied as the
/// confirmed mode, then clears every removal wish. Init with a creature must precede Confirma,
/// which dereferences it. Serialise stores both desired and confirmed state.
/// </summary>
public class CUsaAnimadorHumano
{
    private bool m_bOk;

    private TModoQuieto m_ModoQuieto;

    private TModoAvance m_ModoAvance;

    private TModoGiro m_ModoGiro;

    /// <summary>
    /// This is the target angle passed with the turn mode; SetModoGiro without an angle stores the
    /// zero angle.
    /// </summary>
    private TAngulo m_GiroRealDeseado;

    /// <summary>
    /// uint.MaxValue means no free sequence: LimpiaVars sets it, and Confirma only applies a
    /// sequence that is not this value.
    /// </summary>
    private uint m_uSecLibre;

    private TModoQuieto m_ModoQuietoConfirmado;

    private TModoAvance m_ModoAvanceConfirmado;

    private TModoGiro m_ModoGiroConfirmado;

    private uint m_uSecLibreConfirmada;

    /// <summary>
    /// SetModoAnimLibre sets this and Confirma clears it once the sequence is applied, so a free
    /// sequence is sent a single time per request.
    /// </summary>
    private bool m_bFuerzaPonerSecLibre;

    private bool m_bQuiereQuitarSecLibre;

    private bool m_bQuiereQuitarModoGiro;

    private bool m_bQuiereQuitarModoAvance;

    private bool m_bQuiereQuitarModoQuieto;

    private CBicho m_pBicho;

    public CUsaAnimadorHumano()
    {
        m_bOk = false;
    }

    /// <summary>
    /// End clears the desired modes and removal wishes but leaves the confirmed modes, so a later
    /// Confirma still compares against what the creature last received.
    /// </summary>
    public int Init(CBicho pBicho)
    {
        End();
        m_bFuerzaPonerSecLibre = false;
        if (pBicho != null)
        {
            m_pBicho = pBicho;
            m_bOk = true;
        }
        if (!m_bOk)
        {
            return 1;
        }
        return 0;
    }

    public void End()
    {
        LimpiaVars();
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void SetModoQuieto(TModoQuieto ModoQuieto)
    {
        m_ModoQuieto = ModoQuieto;
        // MQ_NINGUNO both clears the desired mode and asks Confirma to send the removal; any other
        // mode cancels a pending removal.
        if (ModoQuieto == TModoQuieto.MQ_NINGUNO)
        {
            m_bQuiereQuitarModoQuieto = true;
        }
        else
        {
            m_bQuiereQuitarModoQuieto = false;
        }
    }

    public void SetModoAvance(TModoAvance ModoAvance)
    {
        m_ModoAvance = ModoAvance;
        if (ModoAvance == TModoAvance.MA_NINGUNO)
        {
            m_bQuiereQuitarModoAvance = true;
        }
        else
        {
            m_bQuiereQuitarModoAvance = false;
        }
    }

    public void SetModoGiro(TModoGiro ModoGiro, TAngulo GiroRealDeseado)
    {
        m_ModoGiro = ModoGiro;
        m_GiroRealDeseado.CopyFrom(GiroRealDeseado);
        if (ModoGiro == TModoGiro.MG_NINGUNO)
        {
            m_bQuiereQuitarModoGiro = true;
        }
        else
        {
            m_bQuiereQuitarModoGiro = false;
        }
    }

    public void SetModoGiro(TModoGiro ModoGiro)
    {
        SetModoGiro(ModoGiro, TAngulo.c_ZeroAng);
    }

    public void SetModoAnimLibre(uint uSecLibre)
    {
        m_uSecLibre = uSecLibre;
        m_bQuiereQuitarSecLibre = false;
        m_bFuerzaPonerSecLibre = true;
    }

    public void QuitaSecLibre()
    {
        m_bQuiereQuitarSecLibre = true;
        m_bFuerzaPonerSecLibre = false;
    }

    public void Reset()
    {
        LimpiaVars();
    }

    public void Confirma()
    {
        bool bPuestoModoAvance = false;
        int iError = 0;
        bool bPuestoModoQuieto = false;
        bool bPuestaSecLibre = false;
        CDummy dummy = m_pBicho.GetDummy();
        if (iError == 0 && m_bQuiereQuitarModoGiro)
        {
            m_pBicho.Anim_SetModoGiro(TModoGiro.MG_NINGUNO);
            m_ModoGiroConfirmado = TModoGiro.MG_NINGUNO;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_SetModoGiro(TModoGiro.MG_NINGUNO);
            }
        }
        // A free sequence is applied only when one was requested since the last Confirma and the
        // value isn't the uint.MaxValue marker.
        if (m_uSecLibre != uint.MaxValue && m_bFuerzaPonerSecLibre)
        {
            bPuestaSecLibre = true;
            m_pBicho.Anim_SetSecLibre(m_uSecLibre, -1f, 1f);
            m_uSecLibreConfirmada = m_uSecLibre;
            m_bFuerzaPonerSecLibre = false;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_SetSecLibre(m_uSecLibre, -1f);
            }
        }
        // The turn mode is re-sent with the current target angle on every Confirma while it isn't
        // MG_NINGUNO. The advance and stopped modes below are only sent when they differ from the
        // confirmed value.
        if (m_ModoGiro != TModoGiro.MG_NINGUNO)
        {
            m_pBicho.Anim_SetModoGiro(m_ModoGiro, m_GiroRealDeseado);
            m_ModoGiroConfirmado = m_ModoGiro;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_SetModoGiro(m_ModoGiro, m_GiroRealDeseado);
            }
        }
        // Sending only on change means two Confirma calls with the same desired advance mode reach
        // the creature once; bPuestoModoAvance then keeps the removal step below from undoing it.
        if (m_ModoAvance != TModoAvance.MA_NINGUNO && m_ModoAvance != m_ModoAvanceConfirmado)
        {
            bPuestoModoAvance = true;
            m_pBicho.Anim_SetModoAvance(m_ModoAvance);
            m_ModoAvanceConfirmado = m_ModoAvance;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_SetModoAvance(m_ModoAvance);
            }
        }
        if (m_ModoQuieto != TModoQuieto.MQ_NINGUNO && m_ModoQuieto != m_ModoQuietoConfirmado)
        {
            bPuestoModoQuieto = true;
            m_pBicho.Anim_SetModoQuieto(m_ModoQuieto);
            m_ModoQuietoConfirmado = m_ModoQuieto;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_SetModoQuieto(m_ModoQuieto);
            }
        }
        // A removal is only honoured when no new stopped mode went out in this call. Because
        // MQ_NINGUNO sets the wish and empties the desired mode, SetModoQuieto(MQ_NINGUNO)
        // followed by Confirma lands here and confirms MQ_NINGUNO.
        if (!bPuestoModoQuieto && m_bQuiereQuitarModoQuieto)
        {
            m_pBicho.Anim_SetModoQuieto(TModoQuieto.MQ_NINGUNO);
            m_ModoQuietoConfirmado = TModoQuieto.MQ_NINGUNO;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_SetModoQuieto(TModoQuieto.MQ_NINGUNO);
            }
        }
        if (!bPuestoModoAvance && m_bQuiereQuitarModoAvance)
        {
            m_pBicho.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
            m_ModoAvanceConfirmado = TModoAvance.MA_NINGUNO;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
            }
        }
        if (!bPuestaSecLibre && m_bQuiereQuitarSecLibre)
        {
            m_pBicho.Anim_QuitaSecLibre();
            // Removing the free sequence sets the confirmed value back to the uint.MaxValue
            // marker.
            m_uSecLibreConfirmada = uint.MaxValue;
            if (dummy != null && dummy.EstaActivo())
            {
                dummy.Anim_QuitaSecLibre();
            }
        }
        // Removal wishes last for one Confirma only. Desired modes stay, so a later Confirma
        // re-sends the turn mode but not an unchanged advance or stopped mode.
        m_bQuiereQuitarModoGiro = false;
        m_bQuiereQuitarModoAvance = false;
        m_bQuiereQuitarModoQuieto = false;
        m_bQuiereQuitarSecLibre = false;
    }

    public TModoAvance GetModoAvanceConfirmado()
    {
        return m_ModoAvanceConfirmado;
    }

    public TModoGiro GetModoGiroConfirmado()
    {
        return m_ModoGiroConfirmado;
    }

    public TModoQuieto GetModoQuietoConfirmado()
    {
        return m_ModoQuietoConfirmado;
    }

    public TModoAvance GetModoAvanceDeseado()
    {
        return m_ModoAvance;
    }

    public TModoGiro GetModoGiroDeseado()
    {
        return m_ModoGiro;
    }

    public TModoQuieto GetModoQuietoDeseado()
    {
        return m_ModoQuieto;
    }

    public bool QuiereQuitarModoGiro()
    {
        return m_bQuiereQuitarModoGiro;
    }

    public bool QuiereQuitarModoAvance()
    {
        return m_bQuiereQuitarModoAvance;
    }

    public bool QuiereQuitarModoQuieto()
    {
        return m_bQuiereQuitarModoQuieto;
    }

    /// <summary>
    /// Reading and writing share this sequence, so reordering or adding a field changes the stream
    /// layout in both directions. The three enum pairs travel as single bytes and the creature as a
    /// pointer reference.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        m_ModoQuieto = (TModoQuieto)_pRW.savType((byte)m_ModoQuieto);
        m_ModoAvance = (TModoAvance)_pRW.savType((byte)m_ModoAvance);
        m_ModoGiro = (TModoGiro)_pRW.savType((byte)m_ModoGiro);
        m_GiroRealDeseado = _pRW.savType(m_GiroRealDeseado);
        m_uSecLibre = _pRW.savType(m_uSecLibre);
        m_ModoQuietoConfirmado = (TModoQuieto)_pRW.savType((byte)m_ModoQuietoConfirmado);
        m_ModoAvanceConfirmado = (TModoAvance)_pRW.savType((byte)m_ModoAvanceConfirmado);
        m_ModoGiroConfirmado = (TModoGiro)_pRW.savType((byte)m_ModoGiroConfirmado);
        m_uSecLibreConfirmada = _pRW.savType(m_uSecLibreConfirmada);
        m_bFuerzaPonerSecLibre = _pRW.savType(m_bFuerzaPonerSecLibre);
        m_bQuiereQuitarSecLibre = _pRW.savType(m_bQuiereQuitarSecLibre);
        m_bQuiereQuitarModoGiro = _pRW.savType(m_bQuiereQuitarModoGiro);
        m_bQuiereQuitarModoAvance = _pRW.savType(m_bQuiereQuitarModoAvance);
        m_bQuiereQuitarModoQuieto = _pRW.savType(m_bQuiereQuitarModoQuieto);
        m_pBicho = _pRW.savPtr(m_pBicho);
        return 0;
    }

    private void LimpiaVars()
    {
        m_ModoQuieto = TModoQuieto.MQ_NINGUNO;
        m_ModoGiro = TModoGiro.MG_NINGUNO;
        m_ModoAvance = TModoAvance.MA_NINGUNO;
        m_uSecLibre = uint.MaxValue;
        m_bQuiereQuitarSecLibre = false;
        m_bQuiereQuitarModoGiro = false;
        m_bQuiereQuitarModoAvance = false;
        m_bQuiereQuitarModoQuieto = false;
    }
}
