/// <summary>
/// Holds a path as an init node and point, an array of links that each carry a point and a
/// destination node, an end point and sector, and some movement flags. SetUp sizes the link array
/// for a node count (n nodes give n−1 links) and resets every other field, so the init node,
/// points, sector and flags must be set after it. Node 0 is the init node and node k is the
/// destination of link k−1; the transfer queries walk nodes in that order. CalcLen and CalcLen2D
/// add segment lengths from the init point through each link point to the end point, and cache the
/// result until BorraVars runs. Serialise reads or writes the whole state, cached lengths included,
/// in one fixed order.
/// </summary>
public class CGeometricPath : ISavRWSerialise
{
    /// <summary>
    /// Set by Init and cleared by End; the transfer queries return 0 while it is false, and
    /// Serialise carries the other fields only when it is true.
    /// </summary>
    bool m_bOk;

    TPathNode m_InitNode = new TPathNode();
    TVector3 m_vec3InitPos;
    TVector3 m_vec3EndPos;
    TSector m_pEndSector;
    /// <summary>
    /// One less than the node count once SetUp has run; 0 means the path goes straight from the
    /// init point to the end point.
    /// </summary>
    uint m_nNumOfLinks;
    TNodeLink[] m_paListOfLinks;
    bool m_bHayQuePararAntesDeMoverse;
    bool m_bUsaTramos;
    bool m_bDirectPath;

    /// <summary>
    /// Cache flags for CalcLen and CalcLen2D; only BorraVars clears them, and SetUp, Clear, Init
    /// and a reading Serialise all call it.
    /// </summary>
    bool m_bLongCalculada;
    bool m_bLong2DCalculada;
    float m_fLong;
    float m_fLong2D;

    public CGeometricPath()
    {
        m_bOk = false;
    }

    public int Init()
    {
        int iRet = Base.RET_FAIL;

        // End runs first so that a second Init drops the links of the previous path; Init always
        // returns RET_OK.
        End();
        BorraVars();

        iRet = Base.RET_OK;

        m_bOk = true;

        return iRet;
    }
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();

            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void Clear()
    {
        LiberaVars();
        BorraVars();
    }

    public int SetUp(uint nNumeroDeNodos)
    {
        int iRet = Base.RET_FAIL;

        LiberaVars();
        BorraVars();

        // Zero nodes and one node both leave no links, so GetnNodes reports 1 in either case.
        if (nNumeroDeNodos == 0)
            iRet = Base.RET_OK;
        else if (nNumeroDeNodos == 1)
        {
            m_nNumOfLinks = 0;
            iRet = Base.RET_OK;
        }
        else
        {
            // Example: 4 nodes give 3 links, and link k leads to node k+1.
            m_paListOfLinks = Arrays.NewArray<TNodeLink>(nNumeroDeNodos - 1);

            if (m_paListOfLinks != null)
            {
                m_nNumOfLinks = nNumeroDeNodos - 1;
                iRet = Base.RET_OK;
            }
        }

        return iRet;
    }

    public void SetInitNode(TPathNode pNodo)
    {
        m_InitNode.CopyFrom(pNodo);
    }
    public void SetInitPoint(TVector3 pPunto)
    {
        m_vec3InitPos = pPunto;
    }
    public void SetEndPoint(TVector3 pPunto)
    {
        m_vec3EndPos = pPunto;
    }
    public void SetEndSector(TSector pSector)
    {
        m_pEndSector = pSector;
    }

    /// <summary>
    /// Example: init (0,0,0), link points (3,4,0) and (6,8,0), end (6,8,0) give 5 + 5 + 0 = 10, or
    /// 5 if link 0's destination node is a transfer.
    /// </summary>
    public float CalcLen()
    {
        uint i;
        float fLen = 0.0f;

        if(m_bLongCalculada == false)
        {
            if (m_nNumOfLinks == 0)
                fLen = GlobalMembers.DistVector(m_vec3InitPos, m_vec3EndPos);
            else
            {
                for (i = 0; i < m_nNumOfLinks; i++)
                {
                    fLen += CalcNodeDistance(i);
                }

                // The loop leaves i equal to m_nNumOfLinks, so i−1 is the last link, and its point
                // to the end point closes the path.
                fLen += GlobalMembers.DistVector(m_paListOfLinks[i - 1].vec3Point, m_vec3EndPos);
            }

            m_bLongCalculada = true;
            m_fLong = fLen;
        }
        else
        {
            fLen = m_fLong;
        }

        return fLen;
    }

    /// <summary>
    /// Same walk as CalcLen, but z is dropped: a segment from (0,0,0) to (3,4,12) counts 13 in
    /// CalcLen and 5 here.
    /// </summary>
    public float CalcLen2D()
    {
        uint i;
        float fLen = 0.0f;
        TVector2 vec2V1 = new TVector2();
        TVector2 vec2V2 = new TVector2();

        if(m_bLong2DCalculada == false)
        {
            if (m_nNumOfLinks == 0)
            {
                vec2V1 = new TVector2(m_vec3InitPos.x, m_vec3InitPos.y);
                vec2V2 = new TVector2(m_vec3EndPos.x, m_vec3EndPos.y);
                fLen = GlobalMembers.DistVector(vec2V1, vec2V2);
            }
            else
            {
                for (i = 0; i < m_nNumOfLinks; i++)
                {
                    fLen += CalcNodeDistance2D(i);
                }

                vec2V1 = new TVector2(m_paListOfLinks[i - 1].vec3Point.x, m_paListOfLinks[i - 1].vec3Point.y);
                vec2V2 = new TVector2(m_vec3EndPos.x, m_vec3EndPos.y);
                fLen += GlobalMembers.DistVector(vec2V1, vec2V2);
            }

            m_fLong2D = fLen;
            m_bLong2DCalculada = true;
        }
        else
        {
            fLen = m_fLong2D;
        }
        
        return fLen;
    }

    public TPathNode GetpInitNode() { return m_InitNode; }
    public TVector3 GetpInitPoint() { return m_vec3InitPos; }

    public TVector3 GetpEndPoint() { return m_vec3EndPos; }
    public TSector GetpEndSector() { return m_pEndSector; }

    public uint GetnLinks() { return m_nNumOfLinks; }

    public TNodeLink GetpLink(uint i) { return m_paListOfLinks[i]; }

    public uint GetnNodes() { return (m_nNumOfLinks + 1); }
    /// <summary>
    /// Valid for i from 0 to GetnNodes()−1; there is no bounds check.
    /// </summary>
    public TPathNode GetpNode(uint i)
    {
        if (i == 0)
            return m_InitNode;
        else
            return m_paListOfLinks[i - 1].DestNode;
    }

    public uint GetNumNodosTransfer()
    {
        uint i;
        uint uNumTransfers = 0;

        // Comprobando paranoicamente
        if (IsOk() == true)
        {
            for (i = 0; i < GetnNodes(); i++)
            {
                TPathNode pNode = GetpNode(i);

                if (pNode != null && pNode.IsTransfer() == true)
                {
                    uNumTransfers++;
                }
            }
        }

        return uNumTransfers;
    }

    /// <summary>
    /// Returns the node index of the transfer numbered from zero. Example: for nodes normal,
    /// transfer, normal, transfer, a request for 1 returns 3. It also returns 0 when out of range
    /// or not initialised.
    /// </summary>
    public uint GetOrdenTransfer(uint uNumeroDeTransfer)
    {
        uint i;
        uint uTransfersVistos = 0;
        uint uOrdenNodo = 0;
        uint uNumTransfers = GetNumNodosTransfer();
        bool fin = false;

        // Comprobando paranoicamente
        if ((IsOk() == true) && (uNumTransfers > 0) && (uNumeroDeTransfer < uNumTransfers))
        {
            for (i = 0; (fin == false) && (i < GetnNodes()); i++)
            {
                TPathNode pNode = GetpNode(i);

                if (pNode != null && pNode.IsTransfer() == true)
                {
                    // Post-increment compares the count of transfers seen before this node, which
                    // is what makes the numbering start at zero.
                    if (uTransfersVistos++ == uNumeroDeTransfer)
                    {
                        uOrdenNodo = i;
                        fin = true;
                    }
                }
            }
        }

        return uOrdenNodo;
    }

    public void SetFlagParada(bool bHayQuePararAntesDeMoverse)
    {
        m_bHayQuePararAntesDeMoverse = bHayQuePararAntesDeMoverse;
    }
    public bool GetFlagParada()
    {
        return m_bHayQuePararAntesDeMoverse;
    }

    public void SetUsaTramos(bool bVal)
    {
        m_bUsaTramos = bVal;
    }
    public bool UsaTramos()
    {
        return m_bUsaTramos;
    }

    public void SetDirectPath(bool bVal)
    {
        m_bDirectPath = bVal;
    }
    public bool IsDirectPath()
    {
        return m_bDirectPath;
    }

    //---------------------------------------------------------------------------
    // Serialización
    //---------------------------------------------------------------------------
    public int Serialise(ISavRW _pRW)
    {
        // Reading starts from a reset state, so fields that are skipped when m_bOk is false stay
        // zeroed.
        if (_pRW.IsReading())
            BorraVars();
        
        m_bOk = _pRW.savType(m_bOk);

        if(m_bOk)
        {
            m_InitNode.Serialise(_pRW);
            m_vec3InitPos = _pRW.savType(m_vec3InitPos);
            m_vec3EndPos = _pRW.savType(m_vec3EndPos);
            m_pEndSector = _pRW.savPtr(m_pEndSector);
            // Ojo con esto.

            m_nNumOfLinks = _pRW.savType(m_nNumOfLinks);
            m_paListOfLinks = _pRW.savSerialiseArray(m_paListOfLinks);
            m_bHayQuePararAntesDeMoverse = _pRW.savType(m_bHayQuePararAntesDeMoverse);
            m_bUsaTramos = _pRW.savType(m_bUsaTramos);
            m_bDirectPath = _pRW.savType(m_bDirectPath);

            // Cached lengths are saved too, so a loaded path returns them without recomputing.
            m_bLongCalculada = _pRW.savType(m_bLongCalculada);
            m_bLong2DCalculada = _pRW.savType(m_bLong2DCalculada);
            m_fLong = _pRW.savType(m_fLong);
            m_fLong2D = _pRW.savType(m_fLong2D);
        }

        return Base.RET_OK;
    }

    //---------------------------------------------------------------------------
    // Métodos privados
    //---------------------------------------------------------------------------
    void BorraVars()
    {
        m_InitNode.Clear();
        m_vec3InitPos = TVector3.Zero;
        m_vec3EndPos = TVector3.Zero;
        m_pEndSector = null;
        m_nNumOfLinks = 0;
        m_paListOfLinks = null;
        m_bHayQuePararAntesDeMoverse = false;
        m_bUsaTramos = false;
        m_bDirectPath = false;
        m_bLongCalculada = false;
        m_bLong2DCalculada = false;
        m_fLong = 0.0f;
        m_fLong2D = 0.0f;
    }

    void LiberaVars()
    {
        m_paListOfLinks = null;
    }

    /// <summary>
    /// Segment i runs from the init point (i = 0) or from link i−1's point to link i's point; it
    /// counts as zero when it starts at a transfer node.
    /// </summary>
    float CalcNodeDistance(uint i)
    {
        var ptA = i == 0 ? m_vec3InitPos : m_paListOfLinks[i - 1].vec3Point;

        if (i > 0 && m_paListOfLinks[i - 1].DestNode.enmType == TPathNode.TTipoNodo.NODO_TRANSFER)
            return 0.0f;
        else
            return GlobalMembers.DistVector(ptA, m_paListOfLinks[i].vec3Point);
    }

    /// <summary>
    /// Planar twin of CalcNodeDistance with the same transfer rule, using only x and y.
    /// </summary>
    float CalcNodeDistance2D(uint i)
    {
        TVector3 ptA = i == 0 ? m_vec3InitPos : m_paListOfLinks[i - 1].vec3Point;

        if (i > 0 && m_paListOfLinks[i - 1].DestNode.enmType == TPathNode.TTipoNodo.NODO_TRANSFER)
            return 0.0f;
        else
        {
            TVector2 vA = new TVector2(ptA.x, ptA.y);
            TVector2 vB = new TVector2(m_paListOfLinks[i].vec3Point.x, m_paListOfLinks[i].vec3Point.y);

            return GlobalMembers.DistVector(vA, vB);
        }
    }
}
