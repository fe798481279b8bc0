/*
 * A fixed-capacity array that hands out slots in order: Init allocates poolSize entries, and the
 * cursor m_nNextFree counts how many are in use. Add and AddUnique store objects given by the
 * caller at the cursor. Get instead returns the objects already in the array, and Prealloc
 * followed by Commit does the same in two steps. Reset only moves the cursor back, so the stored
 * objects stay in the array to be used again. A call that would go past capacity returns null or
 * does nothing.
 */
using System.Runtime.CompilerServices;
///////////////////////////////////////////////////////////////////////////////
//
// CPool
//
///////////////////////////////////////////////////////////////////////////////
public class CPool<T> where T : class, new()
{
  private bool m_bOk;
  private T[] m_paItems;
  /// <summary>
  /// Number of slots in use, which is also the index of the next slot to hand out.
  /// </summary>
  private uint m_nNextFree;
  private uint m_nMax;

  //-----------------------------------------------------------------------------
  // CPool
  //-------
  public CPool() {
    m_bOk = false;
  }

  //-----------------------------------------------------------------------------
  // Dispose
  //-------
  public void Dispose() {
    End();
  }

  //-----------------------------------------------------------------------------
  // Init
  //-------
  public int Init(uint poolSize)
  {
    int iResult = 0;

    // Calls End first, so calling Init again drops the previous array and moves the cursor back to
    // zero.
    End();
    InitAttributes();

    // Creamos la memoria
    m_paItems = Arrays.NewArray<T>(poolSize);
    m_nMax = poolSize;

    m_bOk = true;

    m_nNextFree = 0;
    return iResult;
  }

  //-----------------------------------------------------------------------------
  // End
  //-------
  public void End() {
    if(IsOk()) {
      m_paItems = null;
      m_bOk = false;
    }
  }

  //-----------------------------------------------------------------------------
  // IsOk
  //-------
  public bool IsOk() {
    return m_bOk;
  }

  //-----------------------------------------------------------------------------
  // Reset
  //-------
  public void Reset() {
    m_nNextFree = 0;
  }
  //-----------------------------------------------------------------------------
  // Add
  //-------
  public T Add(T item) {
    if(m_nNextFree < m_nMax) {
      m_paItems[m_nNextFree] = item;
      m_nNextFree += 1;
      return (m_paItems[m_nNextFree-1]);
    }
    return default(T);
  }
  //-----------------------------------------------------------------------------
  // AddUnique
  //-------
  public T AddUnique(T item) {
    if(m_nNextFree < m_nMax) {
      // Buscamos que el item no este ya insertado
      for(int i = 0; i < m_nNextFree; i++) {
        // Compares references, so an equal but distinct object is still added. A duplicate returns
        // null, the same as a full pool.
        if(m_paItems[i] == item) {
          return default(T);
        }
      }
      m_paItems[m_nNextFree] = item;
      m_nNextFree += 1;
      return (m_paItems[m_nNextFree-1]);
    }
    return default(T);
  }

  //-----------------------------------------------------------------------------
  // GetFirst
  //-------
  public T GetFirst() {
    if(m_nNextFree > 0) {
      return (m_paItems[0]);
    }
    return default(T);
  }

  //-----------------------------------------------------------------------------
  // GetLast
  //-------
  public T GetLast() {
    if(m_nNextFree > 0) {
      return (m_paItems[m_nNextFree-1]);
    }
    return default(T);
  }

  //-----------------------------------------------------------------------------
  // GetNItems
  //-------
  public uint GetNItems() {
    return m_nNextFree;
  }

  //-----------------------------------------------------------------------------
  // GetSize
  //-------
  public uint GetSize() {
    return m_nMax;
  }

  //-----------------------------------------------------------------------------
  // operator[]
  //----
  public T this[uint i] {
    // Indexes the whole array, not just the part in use, so slots at or beyond GetNItems can also
    // be read and written.
    get { return m_paItems[i]; }
    set { m_paItems[i] = value; }
  }

  //-----------------------------------------------------------------------------
  // Get
  //-------
  public T Get(int nGetSize = 1)
  {
    // Reserves nGetSize consecutive slots and returns the first one. Example: with cursor 3, size
    // 2 and capacity 5, it returns slot 3 and moves the cursor to 5; size 3 would return null and
    // leave the cursor at 3.
    int nNext = (int)(m_nNextFree + nGetSize);
    T result = null;
    
    if (nNext <= (int)m_nMax)
    {
      result = m_paItems[m_nNextFree];
      m_nNextFree = (uint)nNext;
    }
      
    return result;
  }

  //-----------------------------------------------------------------------------
  // Prealloc
  //-------
  public T Prealloc(int nGetSize = 1)
  {
    int nNext = (int)(m_nNextFree + nGetSize);
    T result = null;

    // Uses the same capacity test as Get, but the cursor does not move, so the caller can fill the
    // slot and then call Commit with the same size.
    if (nNext <= m_nMax)
    {
      result = m_paItems[m_nNextFree];
    }

    return result;
  }

  //-----------------------------------------------------------------------------
  // Commit
  //-------
  public void Commit(int nGetSize = 1)
  {
    // Moves the cursor forward by the size that was passed to Prealloc; does nothing when that
    // would go past capacity.
    int nNext = (int)(m_nNextFree + nGetSize);
    if (nNext <= m_nMax)
    {
      m_nNextFree = (uint)nNext;
    }
  }

  //-----------------------------------------------------------------------------
  // InitAttributes
  //-------
  private void InitAttributes() {
    m_paItems = null;
    m_nNextFree = 0;
    m_nMax = 0;
  }
}
