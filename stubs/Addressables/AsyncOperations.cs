// Stand-in for Addressables (UnityEngine.ResourceManagement.AsyncOperations): load operations and their handles.
// Every operation completes, with its placeholder asset, on the frame after it starts.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	public enum AsyncOperationStatus
	{
		None,
		Succeeded,
		Failed
	}

	// The state shared by every copy of a handle.
	internal class AsyncOperationBase
	{
		internal AsyncOperationStatus m_status;
		internal object m_result;
		// Runs as the operation completes, before the Completed handlers (a label's per-asset callback).
		internal Action m_loaded;
		// Each Completed handler, with the call that passes it the handle.
		internal List<KeyValuePair<Delegate, Action>> m_callbacks = new List<KeyValuePair<Delegate, Action>>();
		internal bool IsDone => m_status != AsyncOperationStatus.None;

		internal AsyncOperationBase()
		{
			AsyncOperationUpdater.Add(this);
		}

		internal void AddCallback(Delegate handler, Action call)
		{
			m_callbacks.Add(new KeyValuePair<Delegate, Action>(handler, call));
			if (IsDone)
				AsyncOperationUpdater.Add(this);
		}

		internal void RemoveCallback(Delegate handler)
		{
			int i = m_callbacks.FindIndex(c => c.Key == handler);
			if (i >= 0)
				m_callbacks.RemoveAt(i);
		}

		internal void InvokeCallbacks()
		{
			List<KeyValuePair<Delegate, Action>> calls = m_callbacks;
			m_callbacks = new List<KeyValuePair<Delegate, Action>>();
			foreach (KeyValuePair<Delegate, Action> c in calls)
			{
				try { c.Value(); }
				catch (Exception e) { Debug.LogError(e.ToString()); }
			}
		}
	}

	// Drives the operations from the engine's frame loop: each one completes and calls back on the
	// next Update, the way the resource manager defers its callbacks.
	internal sealed class AsyncOperationUpdater : MonoBehaviour
	{
		static AsyncOperationUpdater s_instance;
		static readonly List<AsyncOperationBase> s_pending = new List<AsyncOperationBase>();

		internal static void Add(AsyncOperationBase op)
		{
			if (!s_pending.Contains(op))
				s_pending.Add(op);
			if (s_instance == null)
			{
				GameObject go = new GameObject("ResourceManagerCallbacks");
				Object.DontDestroyOnLoad(go);
				s_instance = go.AddComponent<AsyncOperationUpdater>();
			}
		}

		void Update()
		{
			List<AsyncOperationBase> ops = new List<AsyncOperationBase>(s_pending);
			s_pending.Clear();
			foreach (AsyncOperationBase op in ops)
			{
				if (!op.IsDone)
				{
					op.m_status = AsyncOperationStatus.Succeeded;
					op.m_loaded?.Invoke();
				}
				op.InvokeCallbacks();
			}
		}
	}

	public struct AsyncOperationHandle : IEnumerator
	{
		internal AsyncOperationBase m_op;

		internal AsyncOperationHandle(AsyncOperationBase op) { m_op = op; }

		public bool IsDone => m_op == null || m_op.IsDone;

		object IEnumerator.Current => null;
		bool IEnumerator.MoveNext() { return !IsDone; }
		void IEnumerator.Reset() { }
	}

	public struct AsyncOperationHandle<TObject> : IEnumerator
	{
		internal AsyncOperationBase m_op;

		internal AsyncOperationHandle(AsyncOperationBase op) { m_op = op; }

		// An operation that completes with result on its next frame.
		internal static AsyncOperationHandle<TObject> Loaded(object result)
		{
			AsyncOperationBase op = new AsyncOperationBase();
			op.m_result = result;
			return new AsyncOperationHandle<TObject>(op);
		}

		public bool IsDone => m_op == null || m_op.IsDone;
		public float PercentComplete => IsDone ? 1f : 0f;
		public AsyncOperationStatus Status => m_op == null ? AsyncOperationStatus.None : m_op.m_status;
		public TObject Result => m_op != null && m_op.m_result is TObject r ? r : default;

		public event Action<AsyncOperationHandle<TObject>> Completed
		{
			add
			{
				if (m_op == null || value == null)
					return;
				AsyncOperationHandle<TObject> self = this;
				m_op.AddCallback(value, () => value(self));
			}
			remove { m_op?.RemoveCallback(value); }
		}

		public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h)
		{
			return new AsyncOperationHandle(h.m_op);
		}

		object IEnumerator.Current => null;
		bool IEnumerator.MoveNext() { return !IsDone; }
		void IEnumerator.Reset() { }
	}
}
