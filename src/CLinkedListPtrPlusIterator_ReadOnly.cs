using System.Collections.Generic;

/// <summary>
/// De solo lectura -> NO añadir flags a la lista para indicar una Interacción (borra, etc)
/// No borra elementos
/// NO liberan m_pList
/// NO puede borrar lo que apunta m_pList
/// ADEMAS deben usarse: 
///     (1) Esta clase para leer elementos de una lista/plus que NO SE VA A MODIFICAR durante su uso, es decir, de solo lectura. Se puede mantener un flag que indica que lista/plus está en uso, por ejemplo, desde abajo mantener el flag("JobPhysicsBuildCollisionLayer.inUse") y desde arriba ver que el flag está activo para evitar modificación de la lista
///     
///     (2) Esta clase para iterar sobre una lista Plus que está siendo modificada durante la iteración usando funciones de modificación: Saca, Inserta, Vacia
/// </summary>
/// <typeparam name="T"></typeparam>

public class CLinkedListPtrPlusIterator_ReadOnly<T>
{
    /// <summary>
    /// m_bOk is true only between Init or Set and End. End acts only while it is true.
    /// </summary>
    bool m_bOk;
    CLinkedListPtrPlus<T> m_pLinkedListPlus;
    CLinkedListPtrIterator<T> m_Iter = new CLinkedListPtrIterator<T>();

    public void Dispose() { End(); }

    // Constructors
    public CLinkedListPtrPlusIterator_ReadOnly(CLinkedListPtrPlus<T> LinkedList, bool HaciaAdelante = true)
    {
        m_bOk = false;
        Init(LinkedList, HaciaAdelante);
    }

    public CLinkedListPtrPlusIterator_ReadOnly()
    {
        m_bOk = false;
    }

    /// <summary>
    /// This walks only m_ListaReal. Orders queued in the plus list are not visible until its
    /// Actualiza runs.
    /// </summary>
    public void Init(CLinkedListPtrPlus<T> LinkedList, bool HaciaAdelante = true)
    {
        End();
        m_pLinkedListPlus = LinkedList;
        m_Iter.Init(m_pLinkedListPlus.m_ListaReal, HaciaAdelante);
        m_bOk = true;
    }
    /// <summary>
    /// Unlike Init, Set does not call End first; it just re-points the iterator.
    /// </summary>
    public void Set(CLinkedListPtrPlus<T> LinkedList, bool HaciaAdelante = true)
    {
        m_pLinkedListPlus = LinkedList;
        m_Iter.Init(m_pLinkedListPlus.m_ListaReal, HaciaAdelante);
        m_bOk = true;
    }

    // Methods
    public void End()
    {
        if (m_bOk)
        {
            m_Iter.End();
            m_bOk = false;
        }
    }

    public bool IsOk() { return m_bOk; }
    public bool IsAtEnd { get { return m_Iter.IsAtEnd; } }

    /// <summary>
    /// Reading the value at the end throws, as with CLinkedListPtrIterator, so check IsAtEnd first.
    /// </summary>
    public static implicit operator T(CLinkedListPtrPlusIterator_ReadOnly<T> a) { return (T)a.m_Iter; }
    /// <summary>
    /// The operator advances the shared inner iterator in place and returns the same wrapper.
    /// </summary>
    public static CLinkedListPtrPlusIterator_ReadOnly<T> operator ++(CLinkedListPtrPlusIterator_ReadOnly<T> a) { a.m_Iter++; return a; }
}
