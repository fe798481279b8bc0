/*
 * An edge joining two map nodes, with per-direction passability, a weight that ages over time, and
 * an optional creature, route token or position list. MI_CMapa.Init calls Init, which finds both
 * nodes by id and registers the edge with each. InitPostBichos runs once creatures exist and picks
 * the edge's kind. Direction 0 runs from node 0 to node 1 and direction 1 the reverse, and the
 * flag bits and node getters index by it.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class MI_CArista
{
    /// <summary>
    /// Bits 0 and 1 allow travel in directions 0 and 1, and bits 2 and 3 are the fence bits for the
    /// same directions, each the travel bit shifted left by 2. FA_SENTIDO_ARISTA and
    /// FA_SENTIDO_ALAMBRADA share values with FA_IDA and FA_ALAMBRADA_IDA.
    /// </summary>
    private enum TFlagsArista
    {
        FA_SENTIDO_ARISTA = 1<<0,
        FA_IDA = 1<<0,
        FA_VUELTA = 1<<1,
        FA_SENTIDO_ALAMBRADA = 1<<2,
        FA_ALAMBRADA_IDA = 1<<2,
        FA_ALAMBRADA_VUELTA = 1<<3,
    }
    // Aristas ...
    public enum TipoArista
    {
        NORMAL = 0,
        TRANSFER = 1,
        ALAMBRADA = 2,
        FINAL_CON_POSICION = 3,
        RUTA = 4,
    }
    private uint m_uFlags;
    private uint m_uId;
    private MI_CNodo[] m_apNodo = Arrays.NewArray<MI_CNodo>(2);
    private CBicho m_pBicho;
    private string m_sTokenRuta;
    private uint m_uPeso;
    private TipoArista m_nTipoArista;
    private uint m_uNumPosiciones;
    private CPosicion[] m_papPosicion;
    private CToken m_DinamicToken = new CToken();

    //////////////////
    // MI_CArista public
    public MI_CArista()
    {
        m_papPosicion = null;
    }


    public int Init(CMsb pMsb, MI_CMapa pMapa)
    {
        int id_nodo_a, id_nodo_b;
        End();

        // The id stays uint.MaxValue unless both nodes are found, and that value alone makes the
        // method return 1.
        m_uId = uint.MaxValue;
        m_uFlags = 0;
        m_papPosicion = null;
        m_uNumPosiciones = 0;

        pMsb.FindKeyedToken("TOKEN", ref m_DinamicToken, "");
        id_nodo_a = pMsb.FindKeyedInt("NODO_A", -1);
        id_nodo_b = pMsb.FindKeyedInt("NODO_B", -1);

        // A missing key (-1) is looked up as uint.MaxValue, the value MI_CNodo.Init gives a node
        // without an id.
        m_apNodo[0] = pMapa.GetNodoPorId((id_nodo_a != -1) ? (uint)id_nodo_a : uint.MaxValue);
        m_apNodo[1] = pMapa.GetNodoPorId((id_nodo_b != -1) ? (uint)id_nodo_b : uint.MaxValue);

        if ((m_apNodo[0] != null) && (m_apNodo[1] != null))
        {
            // An edge from a node to itself gets no direction flags and is not registered with the
            // node, yet it still takes its id below.
            if (m_apNodo[0] != m_apNodo[1])
            {
                // Obtenemos el resto de datos
                m_uPeso = 0;
                m_apNodo[0].InsertaArista(this);
                m_apNodo[1].InsertaArista(this);
                m_pBicho = null;
                m_sTokenRuta = "";
                // Both directions are allowed unless the data sets IDA or VUELTA to false.
                m_uFlags |= (uint)(pMsb.FindKeyedBool("IDA", true) ? (int)TFlagsArista.FA_IDA : 0);
                m_uFlags |= (uint)(pMsb.FindKeyedBool("VUELTA", true) ? (int)TFlagsArista.FA_VUELTA : 0);
            }
            id_nodo_a = pMsb.FindKeyedInt("ID", -1);
            m_uId = (id_nodo_a != -1) ? (uint)id_nodo_a : uint.MaxValue;
        }

        if (m_uId == uint.MaxValue)
            return 1;
        return 0;
    }

    /// <summary>
    /// Checks keys in a fixed order (TRANSFER, ALAMBRADA_IDA, ALAMBRADA_VUELTA, POSICIONES, RUTA),
    /// and the first one present decides the kind. A creature token that finds no creature, or
    /// positions that fail to load, leave the edge NORMAL. Every path sets bOk, so the method
    /// returns 0.
    /// </summary>
    public int InitPostBichos(CMsb pMsb)
    {
        bool bOk = false;

        if (!bOk)
        {
            string str;

            str = pMsb.FindKeyedStr("TRANSFER", "");
            if (str.Length > 0)
            {
                m_pBicho = Globals.g_pMundo.GetBichoPorToken(str, false);
                if (m_pBicho != null) m_nTipoArista = TipoArista.TRANSFER;
                else
                    m_nTipoArista = TipoArista.NORMAL;
                bOk = true;
            }
        }

        if (!bOk)
        {
            string str;

            str = pMsb.FindKeyedStr("ALAMBRADA_IDA", "");
            if (str.Length != 0)
            {
                m_pBicho = Globals.g_pMundo.GetBichoPorToken(str, false);
                if (m_pBicho != null) 
                {
                    m_nTipoArista = TipoArista.ALAMBRADA;
                    m_uFlags |= (uint)TFlagsArista.FA_ALAMBRADA_IDA; 
                }
                else
                    m_nTipoArista = TipoArista.NORMAL;
                bOk = true;
            }
        }

        if (!bOk)
        {
            string str;

            str = pMsb.FindKeyedStr("ALAMBRADA_VUELTA", "");
            if (str.Length != 0)
            {
                m_pBicho = Globals.g_pMundo.GetBichoPorToken(str, false);
                if (m_pBicho != null)
                {
                    m_nTipoArista = TipoArista.ALAMBRADA;
                    m_uFlags |= (uint)TFlagsArista.FA_ALAMBRADA_VUELTA; 
                }
                else
                    m_nTipoArista = TipoArista.NORMAL;
                bOk = true;
            }
        }

        if (!bOk)
        {
            CMsb pMsbPosiciones;

            pMsbPosiciones = pMsb.FindKey("POSICIONES");
            if (pMsbPosiciones != null)
            {
                if (InitPosicionesDeAristaFinalConPosiciones(pMsbPosiciones) == 0)
                    m_nTipoArista = TipoArista.FINAL_CON_POSICION;
                else
                    m_nTipoArista = TipoArista.NORMAL;
                bOk = true;
            }
        }

        if (!bOk)
        {
            string str;

            str = pMsb.FindKeyedStr("RUTA", "");
            if (str.Length != 0)
            {
                m_sTokenRuta = str;
                m_nTipoArista = TipoArista.RUTA;
                bOk = true;
            }
        }

        if (!bOk)
        {
            m_nTipoArista = TipoArista.NORMAL;
            bOk = true;
        }

        if (!bOk)
            return 1;
        return 0;
    }

    public void End()
    {
        m_papPosicion = null;
    }

    public string GetToken() { return m_DinamicToken.GetString(); }

    public TipoArista GetTipo() { return m_nTipoArista; }

    public uint GetId() { return m_uId; }

    public bool SentidoValido(uint uSentido)
    {
        // Direction d needs bit (1 << d). If the creature is a fence, it also needs the fence cut
        // or bit (4 << d). Example: d = 1 checks bit 2 (FA_VUELTA) and bit 8
        // (FA_ALAMBRADA_VUELTA). The type test comes before Cortada, which casts the creature's
        // info to TInfoAlambrada.
        return ((((1 << (int)uSentido) & m_uFlags) != 0) && 
                ((m_pBicho == null) || (m_pBicho.GetTipoBicho() != TipoBicho.TPB_ALAMBRADA) || Cortada() || ((4 << (int)uSentido) & m_uFlags)!=0));
    }

    /// <summary>
    /// Direction 0 goes from node 0 to node 1, so the destination index is 1 - d.
    /// </summary>
    public MI_CNodo GetNodoDestino(uint uSentido) { return m_apNodo[1-(int)uSentido]; }
    public MI_CNodo GetNodoOrigen(uint uSentido) { return m_apNodo[(int)uSentido]; }

    public CBicho GetBichoAsociado(uint uSentido)
    {
        CBicho pBicho;

        pBicho = m_pBicho;
        if ((pBicho != null) && (pBicho.GetTipoBicho() == TipoBicho.TPB_PUERTA) && 
            (uSentido != 0))
        {
            // Para las puertas, el bicho asociado se invierte en un sentido
            // paa que el hermano de la puerta pueda pasar.
            pBicho = ((TInfoPuerta)pBicho.GetInfoEspecial()).GetHermano();
        }

        return pBicho;
    }

    public string GetTokenRutaAsociada() { return m_sTokenRuta; }

    public uint GetSentido(MI_CNodo pNodo)
    {
        // Any node other than node 0, including one not on this edge, gives direction 1.
        return (pNodo == (GetNodoOrigen(0))) ? 0u : 1u;
    }

    //////////////////
    // Funciones peso
    public uint GetPeso() { return m_uPeso; }
    /// <summary>
    /// Each call lowers the weight by one until it reaches 0, and 0xffffffff marks a destroyed
    /// edge, which is left as is. Example: after ActualizaPeso sets 1024, 1024 calls bring it to 0.
    /// </summary>
    public uint GetPesoEnvejecido() { return (m_uPeso==0 || m_uPeso==0xffffffff) ? m_uPeso : --m_uPeso; }
    /// <summary>
    /// Raises the weight by one per call, up to GetPesoMax (1024).
    /// </summary>
    public uint GetPesoCargado() { return (m_uPeso>=GetPesoMax()) ? m_uPeso : ++m_uPeso; }
    public uint GetPesoMax() { return 1024; }
    public void ActualizaPeso()
    {
        m_uPeso = 1024; // Peso Maximo
    }
    public bool EstaDestruida() { return m_uPeso==0xffffffff; }
    public void Destruye()
    {
        if (m_uPeso!=0xffffffff)
            m_uPeso = 0xffffffff;
    }
    public bool Cortada()
    {
        return ((m_pBicho != null) && ((TInfoAlambrada)m_pBicho.GetInfoEspecial()).Cortada());
    }

    //////////////////
    // Funciones posiciones
    public uint GetNumPosiciones() { return m_uNumPosiciones; }
    public CPosicion GetPosicionAsociada(uint uNumPos) { return m_papPosicion[uNumPos]; }

    //////////////////
    // cBase
    public int Serialise(ISavRW _pRW)
    {
        m_sTokenRuta = _pRW.savStandardSerialise(m_sTokenRuta);
        m_uPeso = _pRW.savType(m_uPeso);

        m_uFlags = _pRW.savType(m_uFlags);
        m_nTipoArista = (TipoArista)_pRW.savType((byte)m_nTipoArista);
        m_uNumPosiciones = _pRW.savType(m_uNumPosiciones);
        return 0;
    }
    //////////////////
    // MI_CArista private
    //
    int InitPosicionesDeAristaFinalConPosiciones(CMsb pMsbPosiciones)
    {
        int err=0;
        err = (pMsbPosiciones != null) ? 0 : 1;

        if (err==0)
        {
            m_uNumPosiciones = (uint)pMsbPosiciones.GetNumIndexed();
            if (m_uNumPosiciones == 0)
                err = 1;
        }

        if (err==0)
        {
            m_papPosicion = new CPosicion[m_uNumPosiciones];
        }

        if (err==0)
        {
            uint iPos;
            string strNombrePos;
            bool bhayPosOK = false;

            for (iPos=0; iPos<m_uNumPosiciones; iPos++)
            {
                strNombrePos = pMsbPosiciones.GetByIndex((int)iPos).GetStr();
                m_papPosicion[iPos] = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(strNombrePos);
                if (m_papPosicion[iPos] != null)
                    bhayPosOK = true;
            }
            if (!bhayPosOK)
                err = 1;
        }

        return err;
    }
};
