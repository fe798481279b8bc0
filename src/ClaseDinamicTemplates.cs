using System;
using System.Runtime.CompilerServices;

/*
 * Currently only contains:
 * CDynamicSet
 * CDynamicSetIterator
 */


/// <summary>
/// The CDynamicSet class is a dynamic container of different kind of elements (int, float, enums, CObject...). If these
/// elements are CObject's you have to use a CDynamicSetCObject
/// </summary>
/// <typeparam name="T"></typeparam>
public class CDynamicSet<T>
{
	// PRIVATE ATTRIBUTES
	bool m_bOk;


	/// <summary>
	/// Capacity can exceed the count; only indices below m_uPosInsert hold live elements. The
	/// iterator writes into this array and into m_uPosInsert directly.
	/// </summary>
	public T[] m_paElementos;

	// m_paElementos is right now the only public attribute because we suppose the iterator class will need to write on it (documented)
	public int m_uPosInsert; // Next position to insert a new element
	private int m_uNumReservados; // Memory currently allocated in the set

	// PUBLIC METHODS
	public CDynamicSet()
	{
		// we set the constructor to false just to indicate that the object is still not ready
		m_bOk = false;
		Init();
	}

	// In the unlikely case that we dont want an initial size
	public CDynamicSet(int uTamanoInicial = 8)
	{
		m_bOk = false;
		Init(uTamanoInicial);
	}

	// With this function we facilitate to the end user that he could initialize again the set with a new memory
	// allocation
	public int Init(int uTamanoInicial = 8)
	{
		int iResult = 0;

		End();

		m_uNumReservados = uTamanoInicial;
		if (m_uNumReservados != 0)
			m_paElementos = new T[m_uNumReservados];
		else
			m_paElementos = null;
		m_uPosInsert = 0;

		m_bOk = true;


		if (!m_bOk)
			iResult = 1;

		return iResult;
	}

	//If the end user calls directly to the deleter it should inform that the object is no longer in a valid state.
	public void End()
	{
		if (IsOk())
		{
			m_paElementos = null;
			m_uNumReservados = 0;
			m_uPosInsert = 0;

			m_bOk = false;
		}
	}

	// Removes all elements from the set
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void Reset()
	{
		// Caps the fresh allocation at 8 slots. A set with 0 reserved keeps a null array, and
		// Inserta allocates on the first insert.
		Init(m_uNumReservados > 8 ? 8 : m_uNumReservados);
	}

	// Tells if the constructor is fully ready to be used and to the end user we cannot access to this variable without
	// going through a function
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool IsOk()
	{
		return m_bOk;
	}

	// Insert a new element into the CDynamicSet
	public void Inserta(T Elem)
	{
		// we check if we still dont have any memory at all for the people who didn't init the dynamic set
		if (m_paElementos == null || m_uPosInsert == m_uNumReservados)
		{
			// this enlarge only enlarges 4 new elements because we assume there are bunch of CDynamicSets and 4 elements 
			// is a memory waste in the commonest dynamic sets with little size.
			T[] paElementos = new T[m_uNumReservados + 4];

			// Growth is 4 slots at a time. From 8 reserved, the 9th insert reallocates to 12 and
			// copies 8 elements; from 0, the first insert allocates 4.
			if (m_paElementos != null)
				Array.Copy(m_paElementos, paElementos, m_uNumReservados);

			m_paElementos = paElementos;
			m_uNumReservados += 4;
		}

		m_paElementos[m_uPosInsert++] = Elem;
	}

	// Just restart the set
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void Vacia()
	{
		// Only the count is reset. The array, its capacity and the references in it are kept until
		// overwritten.
		m_uPosInsert = 0;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool IsVacio()
	{
		return m_uPosInsert == 0;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public int Cuenta()
	{
		return m_uPosInsert;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public T GetElem(int uInd)
	{
		// There is no check against Cuenta(). An index between the count and the capacity returns
		// a stale or default value; one past the capacity throws IndexOutOfRangeException.
		return (m_paElementos[uInd]);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public T GetpElem(int uInd)
	{
		return (m_paElementos[uInd]);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetElem(int uInd, T aNewT)
	{
		m_paElementos[uInd] = aNewT;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public T GetpLastElem()
	{
		// On an empty set the index is -1, so this throws IndexOutOfRangeException.
		return (m_paElementos[(m_uPosInsert - 1)]);
	}

	// Searches unefficiently the element using a reference comparisson. Returns true if any element
	// is the searched Elem
	public bool EstaInsertado_NotSameRef(T Elem)
	{
		// just an unefficient and naive linear search
		int uNumElems = Cuenta();
		for (int uInd = 0; uInd < uNumElems; uInd++)
		{
			// Compares object identity after casting to object, not Equals.
			if ((object)m_paElementos[uInd] == (object)Elem)
				return true;
		}

		return false;
	}

	// removes an element from the set. Returns true if the element is removed. If the element wasnt inserted before,
	// the default value isnt changed and the function returns false
	// Cost: 1 + NumElems * ( ( i / NumElems ) / 2 )
	public bool Saca(T Elem)
	{
		// lets search the element to remove
		int uNumElems = Cuenta();
		for (int uInd = 0; uInd < uNumElems; uInd++)
		{
			// Only the first matching element is removed; later duplicates stay.
			if ((object)m_paElementos[uInd] == (object)Elem)
			{
				// we already found it, lets relocate the elements on the left
				for (int uIndAux = uInd + 1; uIndAux < uNumElems; uIndAux++)
				{
					m_paElementos[uIndAux - 1] = m_paElementos[uIndAux];
				}

				// we empty all the memory used by the structure
				m_paElementos[uNumElems - 1] = default(T);

				m_uPosInsert--;

				return true;
			}
		}

		return false;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public int GetTrazaNumReservados()
	{
		return (m_uNumReservados);
	}

	/// <summary>
	/// Given the index, it removes the element at that position. If allowReorder, the last element will be moved into
	/// the place of the element we want to delete, otherwise all the elements on the right will move to the left
	/// </summary>
	/// <param name="anIndex"></param>
	/// <param name="allowReorder"></param>
	public void RemoveIndex(int anIndex, bool allowReorder)
	{
		// Indices at or above the count are ignored; a negative index throws. With [a,b,c,d],
		// removing index 1 gives [a,d,c] when reordering and [a,c,d] otherwise.
		if (anIndex < m_uPosInsert)
		{
			int totalNum = m_uPosInsert;
			if (allowReorder)
			{
				// When anIndex is the last slot this copies it onto itself, and the clear below
				// empties it.
				m_paElementos[anIndex] = m_paElementos[totalNum - 1];
			}
			else
			{
				for (int i = anIndex + 1; i < totalNum; ++i)
				{
					m_paElementos[i - 1] = m_paElementos[i];
				}
			}

			// we empty all the memory used by the structure
			m_paElementos[totalNum - 1] = default(T);

			m_uPosInsert--;
		}
	}
}

/// <summary>
/// Works on the set itself, not a copy. Inserts and removals made through the set are seen here,
/// and IsAtEnd reads Cuenta() afresh each time.
/// </summary>
public class CDynamicSetIterator<T>
{
	bool m_bOk; // Tells if its properly "built"

	CDynamicSet<T> m_pConjunto; // Cojunta al que pertenece y que tenemos que ir Iterando
	bool m_bConjuntoDesordenable; // Si el conjunto es desordenable (BorraAct lo hacemos con la última posición)

	int m_uCursor; // En qué Item del conjunto estamos

	public CDynamicSetIterator( CDynamicSet< T > Conjunto, bool bConjuntoDesordenable = false )
	{
		m_bOk = false;
		Init( Conjunto, bConjuntoDesordenable );
	}

	public CDynamicSetIterator()
	{
		m_bOk = false;
	}

	//Used to actualize an already declared iterator
	public void Set( CDynamicSet< T > Conjunto, bool bConjuntoDesordenable = false )
	{
		m_bOk = false;
		Init( Conjunto, bConjuntoDesordenable );
	}


	// The ordinary constructor when you wee to iterate over an entire CDynamicSet
	public int Init( CDynamicSet< T > Conjunto, bool bConjuntoDesordenable = false )
	{
		End();

		m_pConjunto = Conjunto;
		m_uCursor = 0;
		m_bConjuntoDesordenable = bConjuntoDesordenable;

		m_bOk = true;

		return 0;
	}

	// A constructor to initialize an iterator from a given one. Use it also if you want a fully independent iterator
	// but initialized before (as if you initilize with an iterator equal to ( CDynamicSet::begin() )   // Normalmente no querrá que sea desordenable
	public int Init( CDynamicSetIterator< T > OtroIterador )
	{
		End();

		// The new iterator shares the set with OtroIterador but keeps its own cursor from here on.
		m_pConjunto = OtroIterador.m_pConjunto;
		m_uCursor = OtroIterador.m_uCursor;
		m_bConjuntoDesordenable = OtroIterador.m_bConjuntoDesordenable;

		m_bOk = true;

		return 0;
	}

	public void End()
	{
		if( m_bOk ) {
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return true;
	}


	//If we want to chck if the iterator is still in a valid position;
	public bool IsAtEnd { get { return m_uCursor == m_pConjunto.Cuenta(); } }
	
	public static implicit operator T( CDynamicSetIterator< T > ImpliedObject )
	{
		return ImpliedObject.GetRefElemento();
	}

	public T GetRefElemento()
	{
		return m_pConjunto.GetElem( m_uCursor );
	}

	/// <summary>
	/// Mutates and returns the same instance, so two variables assigned from one another move
	/// together. Use Init(OtroIterador) for an independent cursor.
	/// </summary>
	public static CDynamicSetIterator< T > operator ++( CDynamicSetIterator<T> ImpliedObject )
	{
		ImpliedObject.m_uCursor++;
		return ImpliedObject;
	}

	// Borra el elemento sobre el que estamos. Utiliza la cuenta y el vector del conjunto posición actual.
	// Conseguremos un conjunto con un elemento menos
	// NOTA: Si se borra el elemento actual no se puede seguir iterando ( excepto si comparamos con la cuenta )
	public void BorraAct()
	{
		// The cursor is not advanced. Afterwards it already points at the element that followed
		// (ordered) or at the former last one (unordered), so read it before applying ++.
		if ( m_bConjuntoDesordenable )
			m_pConjunto.m_paElementos[m_uCursor] = m_pConjunto.GetpLastElem();
		else {
			// Cuenta() - 1 is -1 on an empty set; the comparison widens both sides to long, so the
			// loop doesn't run.
			for( uint uInd = ( uint )m_uCursor; uInd < m_pConjunto.Cuenta() - 1; uInd++ )
				m_pConjunto.m_paElementos[uInd] = m_pConjunto.m_paElementos[uInd + 1];
		}

		m_pConjunto.m_uPosInsert--;
	}
}
