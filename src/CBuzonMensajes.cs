/*
 * Queues messages for later delivery using two lists that swap roles. Senders always add to the
 * inbox, and each ReparteMensajesDiferidos call swaps the lists, empties the one delivered on the
 * previous call and delivers the other. A message sent during delivery therefore waits for the
 * next call. Emptying and delivery share one iterator field, so they run one after the other.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class TipoMensajeDiferido
{
    public CReceptorMensajes pReceptor;
    public int iTipoMensaje;
    public object uParametro;
};

public class CBuzonMensajes
{
    private CLinkedListPtr<TipoMensajeDiferido> m_pBandejaEntrada;
    private CLinkedListPtr<TipoMensajeDiferido> m_pBandejaSalida;
    /// <summary>
    /// Removes every entry through the shared iterator, then ends the iteration so delivery can
    /// reuse the iterator.
    /// </summary>
    private void VaciaBandeja(CLinkedListPtr<TipoMensajeDiferido> pLista)
    {
        for (m_TipoMensajeDiferido_Iter.Set(pLista, true); !m_TipoMensajeDiferido_Iter.IsAtEnd; )
        {
            TipoMensajeDiferido pDiferido = m_TipoMensajeDiferido_Iter;
            m_TipoMensajeDiferido_Iter.BorraAct();
        }
        m_TipoMensajeDiferido_Iter.End();
    }

    private CLinkedListPtr<TipoMensajeDiferido> m_MensajesDiferidos1 = new CLinkedListPtr<TipoMensajeDiferido>();
	private CLinkedListPtr<TipoMensajeDiferido> m_MensajesDiferidos2 = new CLinkedListPtr<TipoMensajeDiferido>();
    private CLinkedListPtrIterator<TipoMensajeDiferido> m_TipoMensajeDiferido_Iter = new CLinkedListPtrIterator<TipoMensajeDiferido>();

    public CBuzonMensajes()
    {
        m_pBandejaEntrada = m_MensajesDiferidos1;
        m_pBandejaSalida  = m_MensajesDiferidos2;
    }
    public void EnviaMensajeDiferido(CReceptorMensajes pReceptor, int iCodigo, object objParam)
    {
        TipoMensajeDiferido pMensaje = new TipoMensajeDiferido();
        CBuzonMensajes.SetupMensajeDiferido(pMensaje, pReceptor, iCodigo, objParam);
        m_pBandejaEntrada.Inserta(pMensaje);
    }

    /// <summary>
    /// Example: A is sent, then this call swaps so A sits in the outbox, clears the new inbox (the
    /// list delivered on the previous call) and delivers A; A stays in its list until the following
    /// call clears it.
    /// </summary>
    public void ReparteMensajesDiferidos()
    {
        IntercambiaBandejas();
        VaciaBandeja(m_pBandejaEntrada);

        // Pasamos por la bandeja de salida
        for (m_TipoMensajeDiferido_Iter.Set(m_pBandejaSalida,true); !m_TipoMensajeDiferido_Iter.IsAtEnd; m_TipoMensajeDiferido_Iter++)
        {
			TipoMensajeDiferido pMensaje = m_TipoMensajeDiferido_Iter;
			
            pMensaje.pReceptor.RecibeMensaje(pMensaje.iTipoMensaje, pMensaje.uParametro);
        }
        m_TipoMensajeDiferido_Iter.End();
    }

    public void IntercambiaBandejas()
    {
        CLinkedListPtr<TipoMensajeDiferido> pTemp = m_pBandejaEntrada;
        m_pBandejaEntrada = m_pBandejaSalida;
        m_pBandejaSalida = pTemp;
    }

    //////////////////
    // cBuzonMensajes private
    // static

    private static void SetupMensajeDiferido(TipoMensajeDiferido pMensaje, CReceptorMensajes pRecep, int iTipo, object objParam)
    {
        pMensaje.iTipoMensaje = iTipo;
        pMensaje.pReceptor = pRecep;
        pMensaje.uParametro = objParam;
    }
};

/// <summary>
/// Carries one value of type bool, uint or int, chosen by the constructor; the other two fields
/// keep their defaults.
/// </summary>
public class MsgTypeContainer
{
    public bool m_bool;
    public uint m_uint;
    public int m_int;

    public MsgTypeContainer() {}
    public MsgTypeContainer(bool aValue) { m_bool = aValue; }
    public MsgTypeContainer(uint aValue) { m_uint = aValue; }
    public MsgTypeContainer(int aValue) { m_int = aValue; }
};

public abstract class CReceptorMensajes
{
    public abstract void RecibeMensaje(int iMensaje, object objParam = null);
    protected CToken m_Token = new CToken();

    public CReceptorMensajes()
    {
    }

    public string GetToken() { return m_Token.GetString(); }
};
