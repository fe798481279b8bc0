
/// <summary>
/// Turns use of a bicho into the firing of one configured event. Init reads EVENTO_QUE_LANZA and
/// TOOLTIP from the msb. Attach marks the bicho as a simple radio that can be used as a radio.
/// PostInit applies the tooltip through m_pBicho. Each MSG_ACTUASOBRE message then fires the stored
/// event through the world's intendencia, and Serialise saves or restores both values.
/// </summary>
public class CComporRadioSimple : CCompor
{
    /// <summary>
    /// Event id converted with Str2Fli; 0 means no event, and RecibeMensaje then does nothing.
    /// </summary>
    uint m_uEventoQueLanza;
    string m_szToolTip;

    public CComporRadioSimple()
    {
    }

    public override int Init(CMsb pMsb)
    {
        // Releasing any earlier state and clearing both fields first means a key missing from the
        // msb leaves 0 or "" rather than a value from a previous Init.
        End();
        BorraVars();

        int iResultado = base.Init(pMsb);

        if (iResultado == Base.RET_OK)
        {
            if (pMsb != null)
            {
                string strEvento = pMsb.FindKeyedStr("EVENTO_QUE_LANZA", "");
                if (0 != strEvento.Length)
                {
                    m_uEventoQueLanza = Base.Str2Fli(strEvento);
                }

                m_szToolTip = pMsb.FindKeyedStr("TOOLTIP", "");
            }
        }

        return iResultado;
    }

    public override void PostInit()
    {
        // The tooltip text itself goes through Str2Fli, so it is stored as a string and converted
        // only here.
        if (0 != m_szToolTip.Length)
        {
            m_pBicho.SetToolTip(Base.Str2Fli(m_szToolTip));
        }
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();

            base.End();
        }
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_ACTUASOBRE:
                {
                    if (0 != m_uEventoQueLanza)
                    {
                        CIntendencia pIntendencia = Globals.g_pMundo.GetIntendencia();
                        pIntendencia.LanzarEvento(m_uEventoQueLanza);
                    }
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
            m_pBicho.SetTipoBicho(TipoBicho.TPB_RADIO_SIMPLE, null);
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_RADIO);
        }

        return iResultado;
    }

    public override void Detach()
    {
        base.Detach();
    }

    public void BorraVars()
    {
        m_uEventoQueLanza = 0;
        m_szToolTip = "";
    }

    public void LiberaVars()
    {
    }
    
    public override int Serialise(ISavRW _pRW)
    {
        // Clearing before a load gives known defaults if the base class does not pass IsOk and the
        // fields are skipped.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            // Read and write order must match: event id first, then tooltip.
            m_uEventoQueLanza = _pRW.savType(m_uEventoQueLanza);
            m_szToolTip = _pRW.savStandardSerialise(m_szToolTip);
        }

        return Base.RET_OK;
    }
}
