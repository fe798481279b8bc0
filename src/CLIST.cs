/*
 * Wraps System.Collections.Generic.LinkedList<T> in two list classes that share the same insert,
 * remove, count and sort methods, and adds an iterator that walks a CLinkedList forward or
 * backward. Both list classes expose their LinkedList through m_list and realList. The iterator
 * reads and edits that same object directly, so changes made through either one are seen by the
 * other. The sorts swap node values instead of relinking nodes, so a LinkedListNode held elsewhere
 * keeps its position but may end up holding a different value. CLinkedListPtr adds an emptiness
 * check, an int size and access by position.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// @struct CLinkedList
///
/// @brief estructura doblemente enlazada de punteros.
public class CLinkedList<T>
{
    /// <summary>
    /// Comparison used by both sort methods: it must return true when the first argument belongs
    /// after the second, and the sorts swap on true.
    /// </summary>
    public delegate bool pFnOrdenacionMayorQue(T _T,T _T2);

    /// <summary>
    /// Public backing list; the iterator and any caller holding realList work on this same
    /// instance, which Init clears instead of replacing.
    /// </summary>
    public LinkedList<T> m_list;

    public LinkedList<T> realList {
        get { return m_list; }
    }

    public CLinkedList()
    {
        Init();
    }

    public int Init()
    {
        // The first call allocates the list; later calls, including those from End, clear it in
        // place, so references taken through realList stay valid and see an empty list. Always
        // returns 0.
        if(m_list == null)
            m_list = new LinkedList<T> ();
        else
            m_list.Clear ();
        return 0;
    }

    public void End()
    {
        // End only empties the list; the object stays usable afterwards.
        Init ();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsOk()
    {
        // Always true; the class has no failure state.
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Inserta(T _t)
    {
        // Inserta and InsUltimo both append at the tail.
        m_list.AddLast (_t);
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool InsPrimero(T _t)
    {
        m_list.AddFirst (_t);
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool InsUltimo(T _t)
    {
        m_list.AddLast (_t);
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T GetPrimero()
    {
        // Requires a non-empty list: LinkedList.First is null when the list is empty, so reading
        // Value throws NullReferenceException.
        return m_list.First.Value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T GetUltimo()
    {
        // Same precondition as GetPrimero, applied at the tail.
        return m_list.Last.Value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Saca(T _t)
    {
        // Removes only the first node, scanning from the head, whose value equals _t under the
        // default equality comparer; returns false when none matches.
        return m_list.Remove (_t);
    }

    public bool SacaPrimero(ref T pElem)
    {
        bool bRetorno = false;
        // On an empty list pElem is left untouched and false is returned, so callers must check
        // the result before using pElem.
        if (m_list.Count != 0) {
            pElem = m_list.First.Value;
            m_list.RemoveFirst ();
            bRetorno = true;
        }
        return bRetorno;
    }

    public bool SacaPrimero()
    {
        T pTmp = default(T);
        // The removed value is discarded; this overload only drops the head.
        return SacaPrimero (ref pTmp);
    }

    public bool SacaUltimo(ref T pElem)
    {
        bool bRetorno = false;
        // Mirror of SacaPrimero at the tail.
        if (m_list.Count != 0) {
            pElem = m_list.Last.Value;
            m_list.RemoveLast ();
            bRetorno = true;
        }
        return bRetorno;
    }

    public bool SacaUltimo()
    {
        T pTmp = default(T);
        return SacaUltimo (ref pTmp);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EstaInsertado(T _t)
    {
        // Linear scan from the head.
        return m_list.Contains (_t);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint Cuenta()
    {
        // Count is never negative, so the cast to uint keeps its value.
        return (uint)m_list.Count;
    }

    /// <summary>
    /// Repeats passes over adjacent pairs until a pass makes no swap. After a swap the cursor does
    /// not move, so the same node is compared again with its new neighbour, and it advances only
    /// when the pair is in order. Example with a&gt;b on [3,2,1]: the first pass gives [2,3,1] and
    /// then [2,1,3], the second gives [1,2,3], and a third pass with no swaps ends the loop.
    /// </summary>
    public void BubbleSort(pFnOrdenacionMayorQue _p)
    {
        bool bCosa;

        do {
            bCosa = false;

            LinkedListNode<T> pTmp = m_list.First;
            while (pTmp != null && pTmp.Next != null) {
                if (_p (pTmp.Value, pTmp.Next.Value)) {
                    // Only the values move; the nodes keep their places in the list.
                    T pTmp2 = pTmp.Value;
                    pTmp.Value = pTmp.Next.Value;
                    pTmp.Next.Value = pTmp2;
                    bCosa = true;
                } else
                    pTmp = pTmp.Next;
            }
        } while (bCosa);
    }

    /// <summary>
    /// Exchange sort: each position is compared with every later node and swapped whenever _p is
    /// true, so after the inner loop pActual holds the least remaining value under _p. Example with
    /// a&gt;b on [3,1,2]: position one swaps 3 with 1, giving [1,3,2]; position two swaps 3 with 2,
    /// giving [1,2,3].
    /// </summary>
    public void InsertedSort(pFnOrdenacionMayorQue _p)
    {
        LinkedListNode<T> pActual;
        LinkedListNode<T> pInterno;

        for (pActual = m_list.First; pActual != null; pActual = pActual.Next) {
            for (pInterno = pActual.Next; pInterno != null; pInterno = pInterno.Next) {
                // pActual.Value changes after each swap, so later comparisons in the same inner
                // loop use the new value.
                if (_p (pActual.Value, pInterno.Value)) {
                    T pTmp = pActual.Value;
                    pActual.Value = pInterno.Value;
                    pInterno.Value = pTmp;
                }
            }
        }
    }
}

/// @struct CLinkedListIterator
///
/// @brief Itera sobre la estructura CLinkedList.
public class CLinkedListIterator<T>
{
    /// <summary>
    /// True when there is no current node: on an empty list and after stepping or deleting past
    /// either end. The value conversion must not be used while this is true.
    /// </summary>
    public bool IsAtEnd;

    bool m_bReverse; ///< para saber si la iteracion es hacia adelante o hacia atras.

    CLinkedList<T> m_pList; ///< Con que lista estamos trabajando?.
    LinkedListNode<T> m_pActNode = null; ///< Apuntador al nodo de la lista.

    public CLinkedListIterator()
    {
        // A default-constructed iterator has no list and reports being at the end until Set or
        // Init is called.
        m_bReverse = true;
        IsAtEnd = true;
    }

    public CLinkedListIterator(CLinkedList<T> _List, bool _bFF = true)
    {
        Init (_List, _bFF);
    }

    public void Set(CLinkedList<T> _List, bool _bFF = true)
    {
        Init (_List, _bFF);
    }

    public void CopyFrom(CLinkedListIterator<T> aSrc)
    {
        IsAtEnd     = aSrc.IsAtEnd;
        m_bReverse  = aSrc.m_bReverse;
        // Copies references only: both iterators then share the same list and node, but each one
        // moves on its own afterwards.
        m_pList     = aSrc.m_pList;
        m_pActNode  = aSrc.m_pActNode;
    }

    public void Init(CLinkedList<T> _List, bool _bFF = true)
    {
        m_pList = _List;
        // _bFF true walks from head to tail; false starts at the tail, and ++ then follows
        // Previous.
        m_bReverse = !_bFF;

        // Dereferences _List directly, so a null list throws here.
        m_pActNode = (m_bReverse) ? m_pList.m_list.Last : m_pList.m_list.First;
        IsAtEnd = (m_pActNode == null);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void EndAfterBorraAct()
    {
        
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void End()
    {
        // Only drops the list reference; the iterator needs Init or Set again before it can insert
        // or delete.
        m_pList = null;
    }

    /// Inserta un elemento antes del actual (si estamos haciendo reverse, el futuro
    /// actual sera el nuevo inserto.
    public void InsAntes(T _t)
    {
        // Caso invertido....
        if (m_bReverse)
            m_pList.m_list.AddAfter (m_pActNode, _t);
        else // Caso FF
            m_pList.m_list.AddBefore (m_pActNode, _t);
    }

    /// Inserta un elemento despues del actual (si estamos haciendo reverse, el
    /// nuevo insertado sera el futuro actual.
    public void InsDespues(T _t)
    {
        // Caso R
        if (m_bReverse)
            m_pList.m_list.AddBefore (m_pActNode, _t);
        else // Caso FF
            m_pList.m_list.AddAfter (m_pActNode, _t);
    }

    /// Borra el elemento actual y deja actual en el anterior elemento (caso reverse)
    /// o en el siguiente elemento (caso FF). Si era el ultimo elemento de la lista
    /// IsAtEnd dira que estamos en el final de la lista.
    public void BorraAct()
    {
        // Nothing is removed when there is no current node.
        if (IsAtEnd)
            return;

        // Caso R
        LinkedListNode<T> pNode = (m_bReverse) ? m_pActNode.Previous : m_pActNode.Next;

        // The neighbour in the walking direction is read beforehand because, once removed, the
        // node no longer links into the list. The iterator then lands on that neighbour, so the
        // caller must not also apply ++ for the same step. Example, forward on [a,b,c] at b: b is
        // removed and c becomes current.
        m_pList.m_list.Remove (m_pActNode);

        IsAtEnd = (pNode == null);
        m_pActNode = pNode;
    }

    // Accede al valor.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator T(CLinkedListIterator<T> ImpliedObject)
    {
        // Reads the current value; when IsAtEnd is true, m_pActNode is null and this throws.
        return ImpliedObject.m_pActNode.Value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static CLinkedListIterator<T> operator ++(CLinkedListIterator<T> a)
    {
        // At the end the iterator stays where it is, so extra increments do nothing.
        if (a.IsAtEnd)
            return a;

        // Caso R
        LinkedListNode<T> pNode = (a.m_bReverse) ? a.m_pActNode.Previous : a.m_pActNode.Next;

        // Changes and returns the same instance, so it++ and ++it both advance the object the
        // variable already refers to. Example, backward on [a,b,c] from a: Previous is null, so
        // IsAtEnd becomes true.
        a.IsAtEnd = (pNode == null);
        a.m_pActNode = pNode;
        return a;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void insert_before(T _t)
    {
        // Inserts in list order and ignores m_bReverse.
        m_pList.m_list.AddBefore (m_pActNode, _t);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void insert_after(T _t)
    {
        // List-order counterpart that inserts after the current node.
        m_pList.m_list.AddAfter (m_pActNode, _t);
    }
}

/// @class CLinkedListPtr
///
/// @brief Lista doblemente enlazada, equivalente a CLinkedList.
public class CLinkedListPtr<T> 
{
    /// <summary>
    /// Same contract as CLinkedList.pFnOrdenacionMayorQue: true means the first argument belongs
    /// after the second.
    /// </summary>
    public delegate bool pFnOrdenacionMayorQue(T _T,T _T2);

    public LinkedList<T> m_list;

    public LinkedList<T> realList {
        get { return m_list; }
    }

    public CLinkedListPtr()
    {
        Init ();
    }

    public int Init()
    {
        // As in CLinkedList, re-initialising clears the existing LinkedList, so realList
        // references stay valid.
        if(m_list == null)
            m_list = new LinkedList<T> ();
        else
            m_list.Clear ();
        return 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Vaciar()
    {
        // Vaciar and End both just empty the list.
        Init ();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void End()
    {
        Init ();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsVacio()
    {
        // GetPrimero and GetUltimo need this to be false.
        return (m_list.Count == 0);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsOk()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Inserta(T _t)
    {
        m_list.AddLast (_t);
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool InsPrimero(T _t)
    {
        m_list.AddFirst (_t);
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool InsUltimo(T _t)
    {
        m_list.AddLast (_t);
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T GetPrimero()
    {
        return m_list.First.Value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T GetUltimo()
    {
        return m_list.Last.Value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Saca(T _t)
    {
        return m_list.Remove (_t);
    }

    public bool SacaPrimero(ref T pElem)
    {
        bool bRetorno = false;
        // On an empty list pElem is left unchanged and false is returned.
        if (m_list.Count != 0) {
            pElem = m_list.First.Value;
            m_list.RemoveFirst ();
            bRetorno = true;
        }
        return bRetorno;
    }

    public bool SacaUltimo(ref T pElem)
    {
        bool bRetorno = false;
        if (m_list.Count != 0) {
            pElem = m_list.Last.Value;
            m_list.RemoveLast ();
            bRetorno = true;
        }
        return bRetorno;
    }

    public bool SacaUltimo()
    {
        T pTmp = default(T);
        return SacaUltimo (ref pTmp);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EstaInsertado(T _t)
    {
        return m_list.Contains (_t);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint Cuenta()
    {
        return (uint)m_list.Count;
    }

    public int Size()
    {
        // Same count as Cuenta, returned as int.
        return m_list.Count;
    }

    /// <summary>
    /// Walks i steps from the head, so each call costs time in proportion to i. Zero or a negative
    /// i gives the first value. An index at or past Count gives default(T), as does any index on an
    /// empty list. Example on [a,b,c]: Get(2) is c and Get(3) is default(T).
    /// </summary>
    public T Get(int i)
    {
        LinkedListNode<T> node = m_list.First;
        for (; i > 0 && node != null; i--)
        {
            node = node.Next;
        }
        return (node != null) ? node.Value : default(T);
    }

    /// <summary>
    /// Same passes as CLinkedList.BubbleSort: the cursor advances only when a pair is in order, and
    /// passes repeat until one makes no swap.
    /// </summary>
    public void BubbleSort(pFnOrdenacionMayorQue _p)
    {
        bool bCosa;

        do {
            bCosa = false;

            LinkedListNode<T> pTmp = m_list.First;
            while (pTmp != null && pTmp.Next != null) {
                if (_p (pTmp.Value, pTmp.Next.Value)) {
                    T pTmp2 = pTmp.Value;
                    pTmp.Value = pTmp.Next.Value;
                    pTmp.Next.Value = pTmp2;
                    bCosa = true;
                } else
                    pTmp = pTmp.Next;
            }
        } while (bCosa);
    }

    /// <summary>
    /// Same exchange sort as CLinkedList.InsertedSort; values move while nodes stay in place.
    /// </summary>
    public void InsertedSort(pFnOrdenacionMayorQue _p)
    {
        LinkedListNode<T> pActual;
        LinkedListNode<T> pInterno;

        for (pActual = m_list.First; pActual != null; pActual = pActual.Next) {
            for (pInterno = pActual.Next; pInterno != null; pInterno = pInterno.Next) {
                if (_p (pActual.Value, pInterno.Value)) {
                    T pTmp = pActual.Value;
                    pActual.Value = pInterno.Value;
                    pInterno.Value = pTmp;
                }
            }
        }
    }
}
