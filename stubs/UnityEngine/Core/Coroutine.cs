// Stand-in for UnityEngine (engine core): coroutines and what they wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		object m_Wait;
		int m_WaitFrame, m_WaitSeq;
		float m_WaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		// Runs the routine until it waits for something.
		internal void Step()
		{
			while (!m_Done)
			{
				var top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Stop(); return; }
					continue;
				}
				var y = top.Current;
				// A yielded routine, a custom wait (WaitUntil) too, runs nested at once, as in the engine: a wait
				// already met goes on that moment, else it is asked again each frame after Update.
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				m_Wait = y;
				m_WaitFrame = Time.frameCount;
				m_WaitSeq = EngineLoop.s_EndOfFrameSeq;
				if (y is WaitForSeconds ws) m_WaitUntil = Time.time + ws.m_Seconds;
				return;
			}
		}

		// Whether the wait is over at this point of the frame.
		internal bool Ready(bool endOfFrame)
		{
			if (m_Done) return false;
			switch (m_Wait)
			{
				case WaitForEndOfFrame _: return endOfFrame && EngineLoop.s_EndOfFrameSeq > m_WaitSeq;
				case WaitForSeconds _: return !endOfFrame && Time.frameCount > m_WaitFrame && Time.time >= m_WaitUntil;
				case Coroutine c: return !endOfFrame && c.m_Done;
				case AsyncOperation a: return !endOfFrame && a.isDone;
				default: return !endOfFrame && Time.frameCount > m_WaitFrame;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_WaitUntil;
				if (!wait) m_WaitUntil = -1f;
				return wait;
			}
		}
		public override void Reset() { m_WaitUntil = -1f; }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		public virtual bool isDone => m_IsDone;
		public float progress { get; internal set; }
		// Marks the operation finished.
		internal void Finish()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			progress = 1f;
		}
	}
}
