/*
 * Turns MSG_ACTUASOBRE messages into a world event through LanzarEvento. Init reads the EVENTO and
 * TOOLTIP strings: the event is converted with Base.Str2Fli at once, while the tooltip is kept as
 * text and converted for the owner in PostInit. An event code of 0 stands for none, so the message
 * is ignored when EVENTO is empty or missing.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class CComporLanzaEvento : CCompor
{
    /* Sección de variables de instancia */

    uint m_uEventoALanzar;
    String m_szToolTip;

    /* Sección de métodos */
    public CComporLanzaEvento()
    {
    } //CComporLEvento();

    /// <summary>
    /// End always finishes with BorraVars, so calling it first clears any state from an earlier
    /// use.
    /// </summary>
    public override Int32 Init(CMsb pMsb)
    {
        End();
        Int32 i = base.Init(pMsb);
        if (0 == i)
        {
            String szEvento;
            szEvento = pMsb.FindKeyedStr("EVENTO", "");

            if (szEvento.Length != 0)
            {
                m_uEventoALanzar = Base.Str2Fli(szEvento);
            }

            m_szToolTip = pMsb.FindKeyedStr("TOOLTIP", "");
        }

        return i;
    }


    /// <summary>
    /// BorraVars runs even when not OK. Because Init calls End first, m_szToolTip is "" rather than
    /// null by the time PostInit reads its Length.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }

        BorraVars();
    } //void End();

    public override void Run()
    {
    }

    public override void RecibeMensaje(Int32 _msg, System.Object objParam)
    {
        TMensaje pMensaje = (TMensaje)_msg;
        if (TMensaje.MSG_ACTUASOBRE == pMensaje && m_uEventoALanzar != 0)
        {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoALanzar);
        }
    } //void RecibeMensaje();

    public override void PostInit()
    {
        if (m_szToolTip.Length != 0)
        {
            m_pBicho.SetToolTip(Base.Str2Fli(m_szToolTip));
        }
    }

    public override Int32 Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    } //Int32	Attach();

    /// <summary>
    /// Drops only the owner reference, without calling base.Detach.
    /// </summary>
    public override void Detach()
    {
        m_pBicho = null;
    } //void Detach();


    public void BorraVars()
    {
        m_uEventoALanzar = 0;
        m_szToolTip = "";
    } //BorraVars(void);

    public void LiberaVars()
    {
        return;
    }  //void LiberaVars(void);


    /// <summary>
    /// The tooltip is stored as its raw string, so PostInit's conversion is not saved.
    /// </summary>
    public override Int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();	// por si la leo más de una vez....nunca se sabe

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEventoALanzar = _pRW.savType(m_uEventoALanzar);
            m_szToolTip = _pRW.savStandardSerialise(m_szToolTip);
        }

        return (0);
    } // Serialiser

} //CComporLEvento
