public class CAbstractPath : ISavRWSerialise
{

	public CAbstractPath()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Releases any earlier state and resets the fields before marking the path valid; the return
	/// value is always 0.
	/// </summary>
	public int Init()
	{
		End();

		BorraVars();

		int iRet = 0;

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
	
	/// <summary>
	/// Replaces any previous node list and resets every other field, sector, point and cost
	/// included, so set those after this call.
	/// </summary>
	public int SetUp(uint nNumeroDeNodos)
	{
		LiberaVars();

		BorraVars();

		int iRet = Base.RET_FAIL;

		// Errors are reported only if NewArray returns null; a count of 0 still succeeds, giving
		// an empty list.
		m_paListaDeNodos = Arrays.NewArray<TPathNode>(nNumeroDeNodos);

		if (m_paListaDeNodos != null)
		{
			m_nNumeroDeNodos = nNumeroDeNodos;

			iRet = Base.RET_OK;
		}
		
		return iRet;
	}

	public void SetInitSector(TSector pSector)
	{
		m_pInitSector = pSector;
	}

	public void SetInitPoint(TVector3 pInit)
	{
		m_vec2InitPoint = pInit; 
	}

	public void SetEndSector(TSector pSector)
	{
		m_pEndSector = pSector;
	}
	
	public void SetEndPoint(TVector3 pEnd)
	{
		m_vec2EndPoint = pEnd; 
	}

	public void SetNode(uint i, TPathNode pNode)
	{
		// Copies into the node already in the array, so SetUp must have been called with a count
		// greater than i.
		m_paListaDeNodos[i].CopyFrom(pNode);
	}
	
	public void SetBicho(CBicho pBicho)
	{
		m_pBicho = pBicho;
	}
	
	public void SetG(float fG)
	{
		m_fG = fG;
	}

	public TSector GetpInitSector()
	{
		return m_pInitSector;
	}

	public TSector GetpEndSector()
	{
		return m_pEndSector;
	}

	public TVector3 GetpInitPoint()
	{
		return m_vec2InitPoint;
	}

	public TVector3 GetpEndPoint()
	{
		return m_vec2EndPoint;
	}
	
	public CBicho GetBicho()
	{
		return m_pBicho;
	}
	
	public float GetG()
	{
		return m_fG;
	}
	
	public TPathNode GetpNode(uint i)
	{
		return m_paListaDeNodos[i]; 
	}
	
	public uint GetnNodes()
	{
		return m_nNumeroDeNodos;
	}

	public void SetDirectPath(bool bFlag)
	{
		m_bIsDirectPath = bFlag;
	}
	
	public bool IsDirectPath()
	{
		return m_bIsDirectPath;
	}
	
	public void SetFlagParada(bool bHayQuePararAntesDeMoverse)
	{
		m_bHayQuePararAntesDeMoverse = bHayQuePararAntesDeMoverse;
	}
	
	public bool GetFlagParada()
	{
		return m_bHayQuePararAntesDeMoverse;
	}

	public int Serialise(ISavRW _pRW)
	{
		int iRet = 0;
		if (_pRW.IsReading())
		{
			// On read every field is reset first, so a path saved with m_bOk false loads with no
			// nodes and a cost of -1.
			BorraVars();
		}

		m_bOk = _pRW.savType(m_bOk);
		// The field order must match between writing and reading; the node array is sized from the
		// count just read, before its nodes are read.
		if (m_bOk)
		{
			m_pInitSector = _pRW.savPtr(m_pInitSector);
			m_pEndSector = _pRW.savPtr(m_pEndSector);
			m_pBicho = _pRW.savPtr(m_pBicho);

			m_fG = _pRW.savType(m_fG);

			m_nNumeroDeNodos = _pRW.savType(m_nNumeroDeNodos);

			if (_pRW.IsReading())
			{
				m_paListaDeNodos = Arrays.NewArray<TPathNode>(m_nNumeroDeNodos);
			}

			for (uint i = 0; i < m_nNumeroDeNodos; ++i)
			{
				m_paListaDeNodos[i].Serialise(_pRW); 
			}

			m_vec2InitPoint = _pRW.savType(m_vec2InitPoint);
			m_vec2EndPoint = _pRW.savType(m_vec2EndPoint);

			m_bIsDirectPath = _pRW.savType(m_bIsDirectPath);
			m_bHayQuePararAntesDeMoverse = _pRW.savType(m_bHayQuePararAntesDeMoverse);
		}
		return iRet;
	}

	///////////
	// vars

	// flag q indica si esta bien inicizalizada
	private bool m_bOk;

	// nros de nodos en la lista de puntos
	private uint m_nNumeroDeNodos; 

	// los 2 sectores término e inicio del camino abstracto
	private TSector m_pInitSector;
	private TSector m_pEndSector;
	
	// bicho que lo usa
	private CBicho m_pBicho;

	// coste , para el calculo del camino
	private float m_fG;

	// lista de puntos q estructuran el camino
	private TPathNode[] m_paListaDeNodos; 

	// guardan los puntos logico de incio y fin del path.
	private TVector3 m_vec2InitPoint;
	private TVector3 m_vec2EndPoint;

	// flag q indica si el path es directo o no
	private bool m_bIsDirectPath;

	// indica si hay q frenar el bicho antes de ponerse en movimiento
    private bool m_bHayQuePararAntesDeMoverse;


	///////////
	// métodos

	private void BorraVars()
	{
		m_nNumeroDeNodos = 0;

		m_pInitSector = null;
		m_pEndSector = null;

		m_pBicho = null;

		// A cost of -1 marks a value that has not been computed.
		m_fG = -1;

		m_paListaDeNodos = null;

		GlobalMembers.SetVector(ref m_vec2InitPoint, 0, 0, 0);
		GlobalMembers.SetVector(ref m_vec2EndPoint, 0, 0, 0);

		m_bIsDirectPath = false;
		m_bHayQuePararAntesDeMoverse = false;
	}

	private void LiberaVars()
	{ 
		m_paListaDeNodos = null; 
	}
}
