using System.Collections.Generic;

    // NOTE: When your list operations are always at the beginning 
    // or the ending (except maybe inserting in the middle), then use this 
    public class CFastLinkedListPtr<T>
    {
        /// <summary>
        /// GetPrimero, GetUltimo and the Saca* methods read _items directly, so they rely on
        /// FastList keeping its elements packed from index 0.
        /// </summary>
        public FastList<T> m_list;


        public CFastLinkedListPtr()
        {
            Init();
        }

        /// <summary>
        /// The first call allocates the list, later calls reuse and clear it, so Vaciar and End
        /// both keep the instance. Always returns 0.
        /// </summary>
        public int Init()
        {
            if (m_list == null)
            {
                m_list = new FastList<T>();
            }
            else
            {
                m_list.Clear();
            }
            return 0;
        }

        public void Vaciar()
        {
            Init();
        }
        public void End()
        {
            Init();
        }

        public bool IsVacio()
        {
            return (m_list.Count == 0);
        }
        public bool IsOk()
        {
            return true;
        }

        public bool Inserta(T _t)
        {
            m_list.Add(_t);
            return true;
        }

        public bool InsPrimero(T _t) // Esta función está mal planteada porque si hay que insertar muxhos elementos, es muy ineficiente, O(n^2)... si no es relevante no se usa, pero si se usa debería llamarse InsPrimeroLIFO para que se sepa
        {
            // Inserting at index 0 shifts every element, so n front inserts cost O(n^2) and leave
            // them in LIFO order.
            m_list.Insert(0, _t);
            return true;
        }
        public bool InsUltimo(T _t) // Esta función también está mal ¡¡ HACE LO MISMO QUE Inserta !!
        {
            m_list.Add(_t);
            return true;
        }

        /// <summary>
        /// Nothing checks Count here, so on an empty list this reads _items[0], which may be a
        /// stale value or be out of range.
        /// </summary>
        public T GetPrimero()
        {
            return m_list._items[0];
        }
        public T GetUltimo()
        {
            return m_list._items[m_list.Count - 1];
        }

        public bool Saca(T _t)
        {
            return m_list.Remove(_t);
        }

        /// <summary>
        /// On an empty list pElem is left unchanged and the method returns false.
        /// </summary>
        public bool SacaPrimero(ref T pElem)
        {
            bool bOk = false;
            if (m_list.Count > 0)
            {
                pElem = m_list._items[0];
                m_list.RemoveAt(0);
                bOk = true;
            }
            return bOk;
        }
        public bool SacaUltimo(ref T pElem)
        {
            bool bOk = false;
            if (m_list.Count > 0)
            {
                pElem = m_list._items[m_list.Count - 1];
                m_list.RemoveAt(m_list.Count - 1);
                bOk = true;
            }
            return bOk;
        }
        public bool SacaUltimo()
        {
            T pElem = default(T);
            return SacaUltimo(ref pElem);
        }

        public bool EstaInsertado(T _t)
        {
            return m_list.Contains(_t);
        }

        public uint Cuenta()
        {
            return (uint)m_list.Count;
        }

        public delegate bool pFnOrdenacionMayorQue(T k1, T k2);
        public void BubbleSort(pFnOrdenacionMayorQue _p)
        {
            // The comparer returns 1 when _p(k1,k2) is true, -1 when _p(k2,k1) is true and 0
            // otherwise. The order is only as good as the sort FastList uses.
            Comparer<T> pMyComparator = Comparer<T>.Create((k1, k2) => (_p(k1, k2)) ? 1 : ((_p(k2, k1)) ? -1 : 0));
            m_list.Sort(pMyComparator);
        }
        public void InsertedSort(pFnOrdenacionMayorQue _p)
        {
            BubbleSort(_p); // FastList no tiene InsertedSort
        }
    }
