using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Wrapper to Iterate different types of lists
/// User Example:
/// CLinkedListPtrIterator<T> pParticleListIter = new CLinkedListPtrIterator<T>( GetMyParticleList(), true );
/// while ( !pParticleListIter.IsAtEnd )
///	{
///	    T pIterParticle = pParticleListIter;
///	    do Something with Iterparticle!    
///	    ++pParticleListIter;
///	}
///
/// Note: ¡¡ WARNING !!
/// para Borrar elementos de una CLinkedListPtr durante la iteración ¡¡debo sacar a saco el iterador y usar BorraAct()
/// NO HACE NADA MÁS!! Nada de avanzar, list removes, etc para no descolocar el iterador en la lista
/// MUY IMPORTANTE: el reset del borrado y el avance a nodo siguiente es en la función BorraAct()
/// Note2: el iterador NO debe liberar m_pList en este caso porque aún vive
/// </summary>
/// <typeparam name="T"></typeparam>

public class CLinkedListPtrIterator<T>
{
    /// <summary>
    /// IsAtEnd is true whenever m_pActNode is null, so callers must check it before reading the
    /// current value.
    /// </summary>
    public bool IsAtEnd;

    /// <summary>
    /// True means the walk goes from Last towards First via Previous; Init sets it to the negation
    /// of _bFF.
    /// </summary>
    private bool m_bReverse; // Wrong naming: FF = 0, FB = 1
    private CLinkedListPtr<T> m_pList;
    private LinkedListNode<T> m_pActNode;			// actual

    public void Set( CLinkedListPtr<T> _List, bool _bFF = true )
	{
		m_pList = null;
		m_pActNode = null;
		m_bReverse = true;
		IsAtEnd = true;

		Init( _List, _bFF );
	}

    public CLinkedListPtrIterator( CLinkedListPtr<T> _List, bool _bFF = true )
    {
        m_pList = null;
        m_pActNode = null;
        m_bReverse = true;
        IsAtEnd = true;

        Init(_List, _bFF);
    }
    public CLinkedListPtrIterator()
    {
        m_pList = null;
        m_pActNode = null;
        m_bReverse = true;
        IsAtEnd = true;
    }

    public void CopyFrom( CLinkedListPtrIterator<T> aSrc )
    {
        IsAtEnd = aSrc.IsAtEnd;
        m_bReverse = aSrc.m_bReverse;
        m_pList = aSrc.m_pList;
        m_pActNode = aSrc.m_pActNode;
    }

    /// <summary>
    /// Precondition: _List must not be null, because m_pList.m_list is read right away. An empty
    /// list leaves IsAtEnd true at once.
    /// </summary>
    public void Init(CLinkedListPtr<T> _List, bool _bFF = true)
    {
        m_pList = _List;
        m_bReverse = !_bFF;

        m_pActNode = m_bReverse
            ? m_pList.m_list.Last
            : m_pList.m_list.First;

        IsAtEnd = m_pActNode == null;
    }
    /// <summary>
    /// This only drops the reference to the list. The list and its nodes are left untouched.
    /// </summary>
    public void End()
	{
		m_pList = null;
	}

    /// <summary>
    /// The names are relative to the walk direction. On a reverse walk, InsAntes goes after the
    /// node in list order, so it still lands before it in walk order.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool InsAntes( T _t )
	{
		return m_bReverse
			? insert_after(_t)
        	: insert_before(_t);
	}
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool InsDespues( T _t )
	{
		return m_bReverse
			? insert_before(_t)
        	: insert_after(_t);
	}

    /// <summary>
    /// This removes the current node and moves to the next one in walk direction, so the caller
    /// must not also call ++. Both neighbours are read before Remove because LinkedList clears a
    /// removed node's links.
    /// </summary>
    public void BorraAct() // OJO: ¡¡NO BORRA LO QUE APUNTA m_pList, SOLO AVANZA!!
	{
        if ( !IsAtEnd )
		{
            LinkedListNode<T> pPreviousNode = m_pActNode.Previous;
            LinkedListNode<T> pNextNode = m_pActNode.Next;
			
			// Borrado y avance
            m_pList.m_list.Remove(m_pActNode);
            m_pActNode = m_bReverse 
                ? pPreviousNode 
                : pNextNode;
            IsAtEnd = m_pActNode == null;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator T( CLinkedListPtrIterator<T> ImpliedObject )
	{
        // This throws when IsAtEnd is true, because m_pActNode is then null.
        return ImpliedObject.m_pActNode.Value;
	}
	
    /// <summary>
    /// The operator changes the iterator in place and returns the same instance, so a++ and ++a
    /// both move it. At the end it does nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static CLinkedListPtrIterator<T> operator++( CLinkedListPtrIterator<T> a )
	{
        if ( !a.IsAtEnd )
		{
            LinkedListNode<T> pNextNode = a.m_bReverse
                ? a.m_pActNode.Previous
                : a.m_pActNode.Next;
            a.IsAtEnd = pNextNode == null;
            a.m_pActNode = pNextNode;
		}
		
		return a;
	}

    /// <summary>
    /// These need a current node; LinkedList.AddBefore and AddAfter throw on a null node, so don't
    /// call them when IsAtEnd is true.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
	bool insert_before( T _t )
	{
        m_pList.m_list.AddBefore(m_pActNode, _t);
		return true;
	}
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    bool insert_after( T _t )
	{
        m_pList.m_list.AddAfter(m_pActNode, _t);
		return true;
	}
}
