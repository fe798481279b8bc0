// Stand-in for UnityEngine.SceneManagement: no scene files exist. A load completes at the end of the frame, as the
// engine's does: a single load destroys the objects of the scene it replaces (all but those kept across loads), records
// the new scene as active and raises the events callers wait on (the start makes what the scene holds on sceneLoaded).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int m_handle;
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool IsValid() => m_handle != 0;
		// Every root object not kept across loads belongs to the one scene the stand-in knows.
		public GameObject[] GetRootGameObjects() => !IsValid() ? new GameObject[0]
			: GameObject.s_All.Where(g => g != null && !g.m_DontDestroyOnLoad && g.transform.parent == null).ToArray();
		public static bool operator ==(Scene a, Scene b) => a.m_handle == b.m_handle;
		public static bool operator !=(Scene a, Scene b) => a.m_handle != b.m_handle;
		public override bool Equals(object other) => other is Scene s && s == this;
		public override int GetHashCode() => m_handle;
	}

	public static class SceneManager
	{
		static int s_nextHandle = 1;
		static Scene s_active = new Scene { m_handle = s_nextHandle++, name = "", buildIndex = 0 };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() => s_active;

		static readonly List<(Scene scene, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(Scene, LoadSceneMode, AsyncOperation)>();

		static AsyncOperation Load(string name, int buildIndex, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			s_pending.Add((new Scene { m_handle = s_nextHandle++, name = name, buildIndex = buildIndex }, mode, op));
			return op;
		}

		// Called by the frame loop at the end of each frame.
		internal static void CompleteLoads()
		{
			while (s_pending.Count > 0)
			{
				var (scene, mode, op) = s_pending[0];
				s_pending.RemoveAt(0);
				if (mode == LoadSceneMode.Single)
				{
					var old = s_active;
					foreach (var go in old.GetRootGameObjects()) go.DestroyNow();
					s_active = scene;
					sceneUnloaded?.Invoke(old);
					activeSceneChanged?.Invoke(old, scene);
				}
				sceneLoaded?.Invoke(scene, mode);
				op.Finish();
			}
		}
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, -1, mode);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneBuildIndex.ToString(), sceneBuildIndex, mode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneBuildIndex.ToString(), sceneBuildIndex, mode);
	}
}
