/*
 * Tags its entity as TPB_MOCHILA and makes it pick-up-able, carrying an owner token read from
 * PROPIETARIO. Attach resolves the token to an ally id unless it still equals the default
 * CLAVEPEICH, and Serialise saves both values.
 */
using UnityEngine;

public class TInfoMochila
{
    /// <summary>
    /// Resolved in Attach. Left at its default while the token matches CLAVEPEICH.
    /// </summary>
    public IdAliado.Val AliadoPropietario;

    public string TokenPropietario;

    public int Serialise(ISavRW _pRW)
    {
        // Stored as a single byte, so ally values must fit in 0 to 255.
        AliadoPropietario = (IdAliado.Val)_pRW.savType((byte)AliadoPropietario);
        TokenPropietario = _pRW.savStandardSerialise(TokenPropietario);

        return (0);
    }
}

public class CComporMochila : CCompor
{
    private TInfoMochila m_InfoMochila = new TInfoMochila();

    public CComporMochila() { }

    public override int Init(CMsb pMsb)
    {
        // Liberar memoria e inicializar variables de clase
        End();
        BorraVars();

        int iRes = base.Init(pMsb);
        if (iRes == Base.RET_OK)
        {
            // Falls back to CLAVEPEICH, which Attach compares against case-insensitively before
            // resolving an ally.
            m_InfoMochila.TokenPropietario = pMsb.FindKeyedStr("PROPIETARIO", "CLAVEPEICH");
        }

        return (iRes);
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Handles no messages.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        switch ((TMensaje)iMensaje)
            {
                default:
                break;
            }
    }

    public override int Attach(CBicho pBicho)
    {
        int iRes = base.Attach(pBicho);
        if (iRes == Base.RET_OK)
        {
            if (Base.stricmp(m_InfoMochila.TokenPropietario, "CLAVEPEICH") != 0)
            {
                m_InfoMochila.AliadoPropietario = IdAliado.GetIdAliadoPorToken(m_InfoMochila.TokenPropietario);
            }

            m_pBicho.SetTipoBicho(TipoBicho.TPB_MOCHILA, m_InfoMochila);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_MOCHILA);
        }
        return (iRes);
    }

    public override void Detach()
    {
        base.Detach();
    }

    public void BorraVars()
    {
    }

    public void LiberaVars()
    {
    }

    /// <summary>
    /// On read, BorraVars runs first. The info is saved only when the component is ok.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_InfoMochila.Serialise(_pRW);
        }
        return (Base.RET_OK);
    }
};
