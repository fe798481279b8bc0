/// <summary>
/// Tracks a trail segment from punto_inicial to punto_final with two sets of inspection points, ID
/// 0 using the delante arrays and ID 1 the detras ones, plus a history of bichos that touched it.
/// AddBichoHistorial sorts a bicho to a side by its heading relative to the segment, then adds or
/// refreshes its entry with age zero. GestionaHistorial ages every entry once per call and drops it
/// on reaching the limit. All list walks share one iterator, and each method sets it on historial
/// and ends it before returning.
/// </summary>
public class TPistaInfo
{
	public class TPuntoInspec : ISavRWSerialise
	{
		public int Serialise(ISavRW _pRW)
		{
			DescPos.Serialise(_pRW);
			return 0;
		}

		public TDescriptorPosicion DescPos = new TDescriptorPosicion();
	};

	/// <summary>
	/// Shared by every walk of historial; since each method resets it, these methods must not run
	/// inside one another's loop.
	/// </summary>
	private CLinkedListPtrIterator<TItemHistorial> m_TItemHistorial_Iter = new CLinkedListPtrIterator<TItemHistorial>();
	public CLinkedListPtr<TItemHistorial> historial = new CLinkedListPtr<TItemHistorial>();

	public TPistaInfo()
	{
	}
	
	public class TItemHistorial : ISavRWSerialise
	{
		public CBicho pBicho;
		public int iHaceCuanto;
		public uint uIDList;

		public int CuantoHaceQuePaso()
		{
			return iHaceCuanto;
		}

		public uint GetIDList()
		{
			return uIDList;
		}

		public int Serialise( ISavRW _pRW )
		{
			pBicho = _pRW.savPtr( pBicho );
			iHaceCuanto = _pRW.savType( iHaceCuanto );
			uIDList = _pRW.savType( uIDList );
			return 0;
		}
	}

	/// <summary>
	/// Linear search; null when the bicho has no entry.
	/// </summary>
	public TItemHistorial GetInfoBicho(CBicho bicho)
	{
		return find_item_historial(bicho);
	}

	public uint GetNumPuntosPorID( uint _ID )
	{
		uint iNumPuntos = 0u;
		switch( _ID )
		{
			case 0u:
				iNumPuntos = unumpuntos_delante;
				break;
			case 1u:
				iNumPuntos = unumpuntos_detras;
				break;
		}
		return iNumPuntos;

	}

	/// <summary>
	/// Bounds are the stored counts, not array lengths; an unknown ID or an index at or past the
	/// count gives null.
	/// </summary>
	public TPuntoInspec GetPuntoDeIDPorIndice(uint _ID, uint _n)
	{
		TPuntoInspec pPunto = null;
		switch (_ID)
		{
			case 0u:
				if (_n < unumpuntos_delante)
					pPunto = apuntos_delante[_n];
				break;
			case 1u:
				if (_n < unumpuntos_detras)
					pPunto = apuntos_detras[_n];
				break;
		}
		return pPunto;
	}

	
	
	public int Serialise(ISavRW _pRW)
	{
		punto_inicial = _pRW.savType( punto_inicial );
		punto_final = _pRW.savType( punto_final );
		unumpuntos_delante = _pRW.savType( unumpuntos_delante );
		unumpuntos_detras = _pRW.savType( unumpuntos_detras );

		_pRW.SavSerialiseList<TItemHistorial>( historial );
		apuntos_delante = _pRW.savSerialiseArray<TPuntoInspec>( apuntos_delante );
		apuntos_detras = _pRW.savSerialiseArray<TPuntoInspec>( apuntos_detras );
	
		return 0;
	}

	public TVector2 punto_inicial;
	public TVector2 punto_final;

	public uint unumpuntos_delante;
	public uint unumpuntos_detras;

	public TPuntoInspec[] apuntos_delante;
	public TPuntoInspec[] apuntos_detras;

	public uint GetNumBichosHistorial()
	{
		return historial.Cuenta();
	}

	/// <summary>
	/// An entry added at age 0 is incremented to 75 over 75 calls and removed on the 76th.
	/// </summary>
	public void GestionaHistorial()
	{
		m_TItemHistorial_Iter.Set(historial, true);

		while (!m_TItemHistorial_Iter.IsAtEnd)
		{
			TPistaInfo.TItemHistorial pit = (TPistaInfo.TItemHistorial)m_TItemHistorial_Iter;
			if (pit.iHaceCuanto == DEF_TIEMPO_VISIBLE)
			{
				pit = null;
				m_TItemHistorial_Iter.BorraAct();
			}
			else
			{
				pit.iHaceCuanto++;
				m_TItemHistorial_Iter++;
			}
		}

		m_TItemHistorial_Iter.End();
	}	

	public void AddBichoHistorial(CBicho _pb)
	{
		if (_pb != null)
		{
			uint uIDListAux = 0u;
			points_by_angle(_pb.GetAngulo(), ref uIDListAux);

			TItemHistorial pit = null;
			m_TItemHistorial_Iter.Set(historial, true);

			while (!m_TItemHistorial_Iter.IsAtEnd)
			{
				TItemHistorial pit_aux = (TItemHistorial)m_TItemHistorial_Iter;
				//extraemos la informacion del item
				//si estamos apuntando a ese pBicho actualizamos la ID
				if (pit_aux.pBicho == _pb)
				{
					pit = pit_aux;
					break;
				}
				m_TItemHistorial_Iter++;
			}
			// New entries are only made when the side chosen by heading has at least one
			// inspection point.
			if (pit == null && GetNumPuntosPorID(uIDListAux) > 0u)
			{
				m_TItemHistorial_Iter.End();
				pit = new TItemHistorial();
				historial.InsUltimo( pit );
				pit.pBicho = _pb;
				pit.uIDList = uIDListAux;
				pit.iHaceCuanto = 0;

			}
			else if (GetNumPuntosPorID(uIDListAux) > 0u)
			{
				pit.iHaceCuanto = 0;
				pit.uIDList = uIDListAux;
			}
			else
			{
				pit = null;
				m_TItemHistorial_Iter.BorraAct();
			}
			m_TItemHistorial_Iter.End();
		}
	}
		
	private TItemHistorial find_item_historial(CBicho _pb)
	{
		TItemHistorial pit = null;

		m_TItemHistorial_Iter.Set(historial, true);
		while (pit == null && !m_TItemHistorial_Iter.IsAtEnd)
		{
			TItemHistorial pit_aux = (TItemHistorial)m_TItemHistorial_Iter;
			if (pit_aux.pBicho == _pb)
				pit = pit_aux;
			
			m_TItemHistorial_Iter++;
		}
		m_TItemHistorial_Iter.End();

		return pit;
	}

	/// <summary>
	/// Compares the segment direction, taken from the endpoint difference, with the heading: a
	/// positive difference angle picks ID 0, anything else ID 1.
	/// </summary>
	private void points_by_angle(TAngulo _ang, ref uint _puIDList)
	{
		TVector2 difpts = new TVector2();
		GlobalMembers.SubVector(ref difpts, punto_inicial, punto_final);
		TAngulo angDif = new TAngulo();
		angDif.SetFromVector(difpts.x, difpts.y);
		angDif.SetResta(angDif, _ang);
		if (angDif.EsPositivo())
			_puIDList = 0u;	
		else	
			_puIDList = 1u;
			
	}
	/// <summary>
	/// Reassigns each entry's side from the current heading of its bicho, using the same rule as
	/// AddBichoHistorial.
	/// </summary>
	private void calc_points()
	{
		m_TItemHistorial_Iter.Set(historial, true);

		while (!m_TItemHistorial_Iter.IsAtEnd)
		{
			//extraemos la informacion del item
			//si estamos apuntando a ese pBicho actualizamos la ID
			TItemHistorial pit = (TItemHistorial)m_TItemHistorial_Iter;
			points_by_angle(pit.pBicho.GetAngulo(), ref pit.uIDList);
			m_TItemHistorial_Iter++;
		}
		m_TItemHistorial_Iter.End();
	}

	private const uint DEF_TIEMPO_VISIBLE = 75u;
};
