// Stand-in for UnityEngine.SceneManagement: no scene files exist, so loading a scene only records it as active and raises the events callers wait on.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int m_handle;
		public string name { get; internal set; }
		public string path => name;
		public int buildIndex { get; internal set; }
		public int handle => m_handle;
		public bool IsValid() => m_handle != 0;
		// The root objects made in this scene and not kept across loads.
		public GameObject[] GetRootGameObjects()
		{
			Scene self = this;
			return !IsValid() ? new GameObject[0]
				: GameObject.s_All.Where(g => g != null && !g.m_DontDestroyOnLoad && g.transform.parent == null && g.scene == self).ToArray();
		}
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

		static AsyncOperation Done() { var op = new AsyncOperation(); op.Finish(); return op; }
		static void Load(string name, int buildIndex, LoadSceneMode mode)
		{
			var scene = new Scene { m_handle = s_nextHandle++, name = name, buildIndex = buildIndex };
			if (mode == LoadSceneMode.Single)
			{
				var old = s_active;
				s_active = scene;
				sceneUnloaded?.Invoke(old);
				activeSceneChanged?.Invoke(old, scene);
			}
			sceneLoaded?.Invoke(scene, mode);
		}
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, -1, mode);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneBuildIndex.ToString(), sceneBuildIndex, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Load(sceneName, -1, mode); return Done(); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(sceneBuildIndex, mode); return Done(); }
	}
}
