// Stand-in for UnityEngine (engine core): the frame loop that the start calls, in the engine's order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<MonoBehaviour> s_Invokers = new List<MonoBehaviour>();
		internal static int s_EndOfFrameSeq;
		internal static int s_Pass;
		static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
		internal static bool s_QuitRequested;
		static bool s_Quit;

		internal static void QueueDestroy(Object obj, float t)
		{
			if (t <= 0f) { if (obj.m_DestroyPending) return; obj.m_DestroyPending = true; }
			s_Destroys.Add((obj, Time.time + t));
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !s_QuitRequested; i++) RunFrame();
			if (s_QuitRequested) Quit();
		}

		public static void RunFrame()
		{
			Time.Advance();

			// Start, before each behaviour's first Update.
			foreach (var mb in MonoBehaviour.s_All.ToArray())
				if (!mb.m_Started && mb.isActiveAndEnabled) mb.SendStart();

			// FixedUpdate at its own fixed step.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Send("FixedUpdate");
			}

			Send("Update");
			foreach (var mb in s_Invokers.ToArray())
			{
				if (mb.m_Destroyed || mb.m_Invokes.Count == 0) { s_Invokers.Remove(mb); continue; }
				mb.RunInvokes();
			}
			ResumeCoroutines(false);
			Send("LateUpdate");
			// OnGUI once for each key event of the frame, then for the repaint.
			foreach (Event e in Input.s_Events.ToArray()) { Event.current = e; Send("OnGUI"); }
			Event.current = new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
			Send("OnGUI");
			s_EndOfFrameSeq++;
			ResumeCoroutines(true);
			RunDestroys();
			SceneManagement.SceneManager.CompleteLoads();
			Input.EndFrame();
		}

		// As the engine, a behaviour enabled during a pass gets that message from the next pass on.
		static void Send(string message)
		{
			s_Pass++;
			foreach (var mb in MonoBehaviour.s_All.ToArray())
				if (mb.m_Started && mb.isActiveAndEnabled && mb.m_EnabledPass != s_Pass) MonoBehaviour.Send(mb, message);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done) { s_Coroutines.Remove(co); continue; }
				if (co.Ready(endOfFrame)) co.Step();
				if (co.m_Done) s_Coroutines.Remove(co);
			}
		}

		static void RunDestroys()
		{
			for (int i = 0; i < s_Destroys.Count; i++)
			{
				var (obj, time) = s_Destroys[i];
				if (time > Time.time) continue;
				s_Destroys.RemoveAt(i--);
				if (!obj.m_Destroyed) obj.DestroyNow();
			}
		}

		// Application.Quit, or the start's last frame: the engine finishes the frame, then tells every behaviour once.
		public static void Quit()
		{
			if (s_Quit) return;
			s_Quit = true;
			foreach (var mb in MonoBehaviour.s_All.ToArray())
				if (!mb.m_Destroyed) MonoBehaviour.Send(mb, "OnApplicationQuit");
			Application.RaiseQuitting();
			PlayerPrefs.Save();
		}
	}
}
