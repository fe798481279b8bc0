/// <summary>
/// Search nodes for a cost-ordered path search. Each THeuristicNode holds a TPathNode, a cost G, an
/// estimate H, a father link and prev/next links that callers use to chain nodes into lists. TGNode
/// wraps a THeuristicNode with its own G and its own list links. TInfoBuscador bundles the inputs
/// of one search, such as points, sectors, groups, flags and mobility. TEntradaCache holds the
/// source and destination fields of one entry, along with its own CFlagYVal.
/// </summary>
public class THeuristicNode
{
	private float m_fG;
	private float m_fH;
	private THeuristicNode m_pFather;
	private THeuristicNode m_pPrev;
	private THeuristicNode m_pNext;
	private uint m_nLevel;

	/// <summary>
	/// Created once per node and refilled through CopyFrom by the constructor and SetNode. No other
	/// instance is ever assigned here.
	/// </summary>
	private TPathNode m_struNode = new TPathNode();
	private uint m_nParam;
	private int m_nSubParam;
	private int m_nGrupoTramos;
	public THeuristicNode()
	{
		InitAttributes();
	}

	public THeuristicNode(TPathNode pNode)
	{
		InitAttributes();
		m_struNode.CopyFrom(pNode);
	}

	public void Reset()
	{
		InitAttributes();
	}

	public void SetG(float fG)
	{
		m_fG = fG;
	}

	public void SetH(float fH)
	{
		m_fH = fH;
	}

	public void SetNode(TPathNode pNode)
	{
		m_struNode.CopyFrom(pNode);
	}

	public void SetFatherParam(uint param)
	{
		m_nParam = param;
	}

	public void SetFatherSubParam(int param)
	{
		m_nSubParam = param;
	}

	public void SetGrupoTramos(int grupo)
	{
		m_nGrupoTramos = grupo;
	}

	public void SetFather(THeuristicNode pFather)
	{
		m_pFather = pFather;
	}

	public void SetPrev(THeuristicNode pPrev)
	{
		m_pPrev = pPrev;
	}

	public void SetNext(THeuristicNode pNext)
	{
		m_pNext = pNext;
	}

	public void SetDepth(uint nLevel)
	{
		m_nLevel = nLevel;
	}

	public float GetG()
	{
		return m_fG;
	}

	public float GetH()
	{
		return m_fH;
	}

	/// <summary>
	/// F is the ordering key, the sum of G and H: for example, G 3 and H 4 give F 7.
	/// </summary>
	public float GetF()
	{
		return m_fG + m_fH;
	}

	public uint GetFatherParam()
	{
		return m_nParam;
	}

	public int GetFatherSubParam()
	{
		return m_nSubParam;
	}

	public int GetGrupoTramos()
	{
		return m_nGrupoTramos;
	}

	public TPathNode GetpNode()
	{
		return m_struNode;
	}

	public THeuristicNode GetpFather()
	{
		return m_pFather;
	}

	public THeuristicNode GetpPrev()
	{
		return m_pPrev;
	}

	public THeuristicNode GetpNext()
	{
		return m_pNext;
	}

	public uint GetDepth()
	{
		return m_nLevel;
	}

	/// <summary>
	/// Compares by F only, so equal F makes both operators false. A null operand throws, since GetF
	/// is called on it.
	/// </summary>
	public static bool operator <(THeuristicNode ImpliedObject, THeuristicNode compHNode)
	{
		return ImpliedObject.GetF() < compHNode.GetF();
	}

	public static bool operator >(THeuristicNode ImpliedObject, THeuristicNode compHNode)
	{
		return ImpliedObject.GetF() > compHNode.GetF();
	}

	/// <summary>
	/// Both constructors and Reset run this. It clears links, costs and depth but leaves m_struNode
	/// untouched, so a reset node keeps its TPathNode contents until SetNode is called. Param
	/// starts at 0, while sub-param and group start at -1.
	/// </summary>
	private void InitAttributes()
	{
		m_nParam = 0u;
		m_pFather = null;
		m_pPrev = (m_pNext = null);
		m_fH = (m_fG = 0f);
		m_nLevel = 0u;
		m_nSubParam = -1;
		m_nGrupoTramos = -1;
	}
}
public class TGNode
{
	private float m_fG;
	private THeuristicNode m_pHNode;
	private TGNode m_pPrev;
	private TGNode m_pNext;
	public TGNode()
	{
		InitAttributes();
	}

	public TGNode(THeuristicNode pHNode)
	{
		InitAttributes();
		m_pHNode = pHNode;
	}
	
	public void Reset()
	{
		InitAttributes();
	}

	public void SetG(float fG)
	{
		m_fG = fG;
	}

	public void SetHeuristicNode(THeuristicNode pHNode)
	{
		m_pHNode = pHNode;
	}

	public void SetPrev(TGNode pPrev)
	{
		m_pPrev = pPrev;
	}

	public void SetNext(TGNode pNext)
	{
		m_pNext = pNext;
	}

	public float GetG()
	{
		return m_fG;
	}

	public THeuristicNode GetHeuristicNode()
	{
		return m_pHNode;
	}

	public TGNode GetpPrev()
	{
		return m_pPrev;
	}

	public TGNode GetpNext()
	{
		return m_pNext;
	}

	/// <summary>
	/// Orders by this wrapper's own G, which need not match the G held by the wrapped
	/// THeuristicNode.
	/// </summary>
	public static bool operator <(TGNode ImpliedObject, TGNode compGNode)
	{
		return ImpliedObject.GetG() < compGNode.GetG();
	}

	public static bool operator >(TGNode ImpliedObject, TGNode compGNode)
	{
		return ImpliedObject.GetG() > compGNode.GetG();
	}

	/// <summary>
	/// Only G and the wrapped node are cleared. Prev and next keep what they held, so Reset does
	/// not unlink a TGNode.
	/// </summary>
	private void InitAttributes()
	{
		m_fG = 0f;
		m_pHNode = null;
	}
}
public class TInfoBuscador
{
	public TVector3 v3InitPoint;

	public TSector pInitSector;

	public int iInitGrupo;

	public TPathNode.TTipoNodo TipoNodoInicial;
	
	public TVector3 v3EndPoint;
	
	public TSector pEndSector;
	
	public int iEndGrupo;

	public CAbstractPath pDestPath;

	public TTipoMovilidad TipoMovilidad;

	public uint nFlags;

	public CFlagYVal pSectorFlagAndVal;

	public bool bBusquedaDeManejable;

	public bool bHayQuePararAntesDeMoverse;

	public bool bPermitidosSectoresFueraDeMapa;

	public float fLimiteG;

	public CBicho pBicho;
}
public class TEntradaCache
{
	public TSector pSrcSector;

	public int iSrcGrupoTramos;

	public TSector pDestSector;

	public int iDestGrupoTramos;

	public TTipoMovilidad enmMovilidad;

	public uint uFlags;

	/// <summary>
	/// The only field created up front; the others start as null or zero.
	/// </summary>
	public CFlagYVal FlagsEspeciales = new CFlagYVal();
}
