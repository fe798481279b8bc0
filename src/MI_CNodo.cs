/*
 * A graph node placed at a 3D position inside a sector of a named scene, holding the edges that
 * register with it. GetIterAristas and Destruye use the same per-node iterator, so one walk must
 * end before another starts.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class MI_CNodo
{
    private uint m_uId;
    private TDescriptorPosicion m_DescPos = new TDescriptorPosicion();
    private CToken m_DinamicToken = new CToken();
    private CLinkedListPtr<MI_CArista> m_ListaAristas = new CLinkedListPtr<MI_CArista>();
    private CLinkedListPtrIterator<MI_CArista> m_MI_CArista_Iter = new CLinkedListPtrIterator<MI_CArista>();

    //////////////////
    // MI_CNodo public
    public MI_CNodo() {}

    /// <summary>
    /// Returns 1 if the ID key is missing (read as int.MaxValue, stored as uint.MaxValue) or the
    /// position lies in no sector of the scene's map; ESC defaults to EXTERIOR. The edge list is
    /// set up here, before MI_CMapa.Init creates the edges that insert into it.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        m_uId = uint.MaxValue;
        m_DescPos.pSector = null;

        pMsb.FindKeyedToken("TOKEN", ref m_DinamicToken, "");
        
        string strEscenario;
        int iIdEscenario;

        strEscenario = pMsb.FindKeyedStr("ESC", "EXTERIOR");
        iIdEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(strEscenario);

        pMsb.FindKeyedVector3("POS", ref m_DescPos.Posicion);

        m_uId = (uint)pMsb.FindKeyedInt("ID", int.MaxValue);
        if (m_uId == int.MaxValue)
            m_uId = uint.MaxValue;

        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(iIdEscenario);
        if (pMapa != null)
            m_DescPos.pSector = pMapa.FindSector3D(m_DescPos.Posicion);
        
        m_ListaAristas.Init();

        if ((m_uId == uint.MaxValue)||(m_DescPos.pSector==null))
            return 1;
        return 0;
    }

    public void End() { m_ListaAristas.End(); }

    public void InsertaArista(MI_CArista pArista)
    {
        m_ListaAristas.Inserta(pArista);
    }

    /// <summary>
    /// Marks every edge on this node destroyed; the node at the other end sees this too, since the
    /// edge object is shared.
    /// </summary>
    public void Destruye()
    {
        for (m_MI_CArista_Iter.Set(m_ListaAristas,true); !m_MI_CArista_Iter.IsAtEnd; m_MI_CArista_Iter++)
        {
            MI_CArista pArista = m_MI_CArista_Iter;
            pArista.Destruye();
        }
        
        m_MI_CArista_Iter.End();
    }

    public uint NumAristas() { return m_ListaAristas.Cuenta(); }

    /// <summary>
    /// The caller must call EndIterAristas when done.
    /// </summary>
    public CLinkedListPtrIterator<MI_CArista> GetIterAristas()
    {
        m_MI_CArista_Iter.Set(m_ListaAristas,true);
        return m_MI_CArista_Iter;
    }

    public void EndIterAristas()
    {
        m_MI_CArista_Iter.End();
    }

    public string GetToken() { return m_DinamicToken.GetString(); }
    public uint GetId() { return m_uId; }
    public TDescriptorPosicion GetDescPos() { return m_DescPos; }
};
