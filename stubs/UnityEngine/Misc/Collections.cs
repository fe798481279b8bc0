// Stand-in for Unity.Collections: NativeArray over a managed array.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
	public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
	public enum NativeArrayOptions { UninitializedMemory, ClearMemory }

	public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
	{
		T[] m_array;
		public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { m_array = new T[length]; }
		public NativeArray(T[] array, Allocator allocator) { m_array = (T[])array.Clone(); }
		public int Length => m_array?.Length ?? 0;
		public T this[int index] { get => m_array[index]; set => m_array[index] = value; }
		public T[] ToArray() => (T[])m_array.Clone();
		public void CopyFrom(T[] array) => Array.Copy(array, m_array, m_array.Length);
		public void CopyTo(T[] array) => Array.Copy(m_array, array, m_array.Length);
		public void Dispose() => m_array = null;
		public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_array).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
