using System;
using System.Collections.Generic;

/// <summary>
/// List that exposes its backing array (_items) so hot loops can index it directly. Elements are
/// kept packed from index 0 to Count-1; slots past Count may hold stale values (Clear_NoWipe
/// leaves them, Clear wipes them).
/// </summary>
public class FastList<T>
{
	private const int CAPACIDAD_INICIAL = 4;

	public T[] _items;
	private int m_iCount;

	public FastList()
	{
		_items = new T[CAPACIDAD_INICIAL];
		m_iCount = 0;
	}

	public int Count
	{
		get { return m_iCount; }
	}

	public void Add(T item)
	{
		AseguraCapacidad(m_iCount + 1);
		_items[m_iCount++] = item;
	}

	public void Insert(int index, T item)
	{
		if (index < 0 || index > m_iCount)
			throw new ArgumentOutOfRangeException(nameof(index));
		AseguraCapacidad(m_iCount + 1);
		if (index < m_iCount)
			Array.Copy(_items, index, _items, index + 1, m_iCount - index);
		_items[index] = item;
		m_iCount++;
	}

	public int IndexOf(T item)
	{
		return Array.IndexOf(_items, item, 0, m_iCount);
	}

	public bool Contains(T item)
	{
		return IndexOf(item) >= 0;
	}

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0)
			return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= m_iCount)
			throw new ArgumentOutOfRangeException(nameof(index));
		m_iCount--;
		if (index < m_iCount)
			Array.Copy(_items, index + 1, _items, index, m_iCount - index);
		_items[m_iCount] = default(T);
	}

	// Vacia y borra las referencias
	public void Clear()
	{
		Array.Clear(_items, 0, m_iCount);
		m_iCount = 0;
	}

	// Vacia sin tocar el array (los huecos conservan valores viejos)
	public void Clear_NoWipe()
	{
		m_iCount = 0;
	}

	public void Sort(IComparer<T> comparer)
	{
		Array.Sort(_items, 0, m_iCount, comparer);
	}

	public void TrimExcess()
	{
		int iCapacidad = Math.Max(m_iCount, CAPACIDAD_INICIAL);
		if (iCapacidad < _items.Length)
			Array.Resize(ref _items, iCapacidad);
	}

	private void AseguraCapacidad(int iMinimo)
	{
		if (_items.Length < iMinimo)
			Array.Resize(ref _items, Math.Max(iMinimo, _items.Length * 2));
	}
}
