/*
 * Buffers changes to a linked list: Inserta, Saca and Vaciar only queue orders in m_ListaOrdenes,
 * and Actualiza replays them in queue order onto m_ListaReal and then empties the queue. Cuenta,
 * Size, Get and realList read only the real list, so pending orders stay invisible to them until
 * Actualiza runs. EstaInsertado and BuscaEnTodos fold the pending orders over the real list to
 * answer as if Actualiza had already run.
 */
using System.Collections.Generic;

public class CLinkedListPtrPlus<T>
{
    public CLinkedListPtr<T> m_ListaReal = new CLinkedListPtr<T>();
    /// <summary>
    /// Pending orders kept in arrival order; the order matters, since an insert followed by a
    /// remove of the same item leaves it absent.
    /// </summary>
    private CDynamicSet<TOrden> m_ListaOrdenes = new CDynamicSet<TOrden>();

    public delegate bool TFuncBuscarEnTodos(T t, object pParamGenerico);
    
    enum TTipoOrden
	{
        /// <summary>
        /// TO_NULA has no case in Actualiza or BuscaEnTodos, so such an order is skipped.
        /// </summary>
        TO_NULA = 0,
		TO_INSERTA = 1,
        TO_SACA,
        TO_VACIA
	};

	class TOrden
	{
        public TTipoOrden TipoOrden;
		public T tDato;
		public TOrden(TTipoOrden aOrden, T aRef)
		{
			TipoOrden = aOrden;
            tDato = aRef;
		}
	};
	
	/// <summary>
	/// Init only calls End, so both clear the real list and drop pending orders without applying
	/// them.
	/// </summary>
	public void Init() { End(); }
	public void End() { m_ListaReal.End(); m_ListaOrdenes.End(); }
	public bool IsOk() { return true; }
	
	public void Inserta(T _t)
	{
		TOrden pOrden = new TOrden(TTipoOrden.TO_INSERTA, _t);
        m_ListaOrdenes.Inserta(pOrden);
	}
    public void Saca(T _t)
    {
        TOrden pOrden = new TOrden(TTipoOrden.TO_SACA, _t);
        m_ListaOrdenes.Inserta(pOrden);
    }
    public void Vaciar()
    {
        TOrden pOrden = new TOrden(TTipoOrden.TO_VACIA,default(T));
        m_ListaOrdenes.Inserta(pOrden);
    }
	
	public bool EstaInsertado( T _t )
	{
		// Comprobemos si está insertado bien en lista real
        bool bRetVal = m_ListaReal.EstaInsertado(_t);
		
		// Pero igual en la lista de ordenes hay algo...
        TOrden[] paOrden = m_ListaOrdenes.m_paElementos;
        // Later orders override earlier ones: the last order whose item is the same object as _t
        // decides, true for an insert and false otherwise. For example, with A in the real list
        // and orders [Saca A, Inserta A], the result is true. Orders for other items leave the
        // real-list answer unchanged.
        for (int i = 0, iCount = m_ListaOrdenes.Cuenta(); i < iCount; ++i)
		{
			// Esta trae una inserción, pues queda insertao
            TOrden pOrden = paOrden[i];
            if ((object)pOrden.tDato == (object)_t)
            {
                bRetVal = pOrden.TipoOrden == TTipoOrden.TO_INSERTA;
            }
        }
		
        return bRetVal;
	}
	
	public uint Cuenta() { return m_ListaReal.Cuenta(); }
	public int Size() { return m_ListaReal.Size(); }
	public T Get(int i) { return m_ListaReal.Get(i); }
	
	// Actualización de la lista real con las ordenes de inserción/borrado
	public void Actualiza()
	{
        TOrden[] paOrden = m_ListaOrdenes.m_paElementos;
        for (int i = 0, iCount = m_ListaOrdenes.Cuenta(); i < iCount; ++i)
        {
            TOrden pOrden = paOrden[i];
            switch (pOrden.TipoOrden)
            {
                case TTipoOrden.TO_INSERTA:
                    m_ListaReal.Inserta(pOrden.tDato);
                    break;

                case TTipoOrden.TO_SACA:
                    m_ListaReal.Saca(pOrden.tDato);
                    break;

                case TTipoOrden.TO_VACIA:
                    m_ListaReal.Vaciar();
                    break;
            }
        }
        // Emptying after the loop keeps each order from being applied a second time on the next
        // call.
        m_ListaOrdenes.Vacia();
	}

    public LinkedList<T> realList => m_ListaReal.m_list;

    // A diferencia de los anteriores, evalúa la lista de ordenes, WOW MUY CARO!
    public T BuscaEnTodos(TFuncBuscarEnTodos FuncBuscar, object pParamGenerico)
    {
        T pRetElem = default(T);

        // Primero la lista real, chequeemos si está algo aqui antes de acceder a la lista de ordenes
        m_ListaReal_Iter.Set(m_ListaReal);
        // First match in the real list, front to back, found with the iterator field
        // m_ListaReal_Iter that every call reuses.
        while (!m_ListaReal_Iter.IsAtEnd)
        {
            T t = (T)m_ListaReal_Iter;
            if (FuncBuscar(t, pParamGenerico))
            {
                pRetElem = t;
                break;
            }

            m_ListaReal_Iter++;
        }
        m_ListaReal_Iter.End();

        // Si no, tal vez haya una orden de insercion de algo con las condiciones
        TOrden[] paOrden = m_ListaOrdenes.m_paElementos;
        // The orders then adjust that match: a matching insert replaces it and the last one wins,
        // while a remove of the same object or a clear resets it to default(T). Example: with A
        // matching in the real list and orders [Saca A, Inserta B] where B matches, the result is
        // B.
        for (int i = 0, iCount = m_ListaOrdenes.Cuenta(); i < iCount; ++i)
        {
            TOrden pOrden = paOrden[i];
            switch (pOrden.TipoOrden)
            {
                case TTipoOrden.TO_INSERTA:
                    {
                        if (FuncBuscar(pOrden.tDato, pParamGenerico))
                        {
                            pRetElem = pOrden.tDato;
                        }
                    }
                    break;

                case TTipoOrden.TO_SACA:
                    {
                        if ((object)pOrden.tDato == (object)pRetElem)
                        {
                            pRetElem = default(T);
                        }
                    }
                    break;

                case TTipoOrden.TO_VACIA:
                    {
                        pRetElem = default(T);
                    }
                    break;
            }
        }

        return pRetElem;
    }

    /// <summary>
    /// True when no orders are waiting, that is, the real list already reflects every queued
    /// change.
    /// </summary>
    private bool GetEstaActualizado() { return (m_ListaOrdenes.Cuenta() == 0); }

    private CLinkedListPtrIterator<T> m_ListaReal_Iter = new CLinkedListPtrIterator<T>();
}
