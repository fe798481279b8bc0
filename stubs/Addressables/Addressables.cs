// Stand-in for Addressables (UnityEngine.AddressableAssets, .ResourceLocations, .Diagnostics): the loading calls,
// asset references and locators. No asset catalogue exists here, and no locator is registered: every
// load completes on the next frame with a blank placeholder of the kind asked for (art that can't be
// had), or with the placeholder the start registered for the key where the game's code reads its
// components.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		static readonly List<IResourceLocator> s_locators = new List<IResourceLocator>();

		static readonly Dictionary<object, Object> s_placeholders = new Dictionary<object, Object>();

		public static IEnumerable<IResourceLocator> ResourceLocators => s_locators;

		// The start registers the placeholder that loads of key hand back (one with the components
		// the game's code reads on that asset).
		public static void Register(object key, Object placeholder)
		{
			s_placeholders[key] = placeholder;
		}

		// The registered placeholder for key, else a blank asset of the kind asked for, named after
		// the key (a plain Texture where only the base kind is asked for).
		internal static Object Placeholder(object key, Type type)
		{
			if (s_placeholders.TryGetValue(key, out Object asset) && asset != null)
				return asset;
			asset = type == typeof(GameObject) ? new GameObject() : (Object)Activator.CreateInstance(type, true);
			asset.name = key.ToString();
			return asset;
		}

		public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
		{
			return AsyncOperationHandle<TObject>.Loaded(Placeholder(key, typeof(TObject)));
		}

		// A label's load hands back one placeholder, and the callback runs once for it.
		public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
		{
			TObject asset = (TObject)(object)Placeholder(key, typeof(TObject));
			AsyncOperationHandle<IList<TObject>> handle = AsyncOperationHandle<IList<TObject>>.Loaded(new List<TObject> { asset });
			handle.m_op.m_loaded = () => callback?.Invoke(asset);
			return handle;
		}

		public static void Release<TObject>(TObject obj)
		{
			// Placeholders are plain objects: nothing holds them for the caller.
		}

		public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
		{
			// Releasing an operation drops its pending callbacks.
			handle.m_op?.m_callbacks.Clear();
		}
	}

	public interface IResourceLocator
	{
		bool Locate(object key, Type type, out IList<IResourceLocation> locations);
	}

	[Serializable]
	public class AssetReference
	{
		[SerializeField] protected internal string m_AssetGUID = "";

		public AssetReference() { }

		public virtual object RuntimeKey => m_AssetGUID ?? "";

		public virtual bool RuntimeKeyIsValid()
		{
			string guid = RuntimeKey.ToString();
			int sub = guid.IndexOf('[');
			if (sub != -1)
				guid = guid.Substring(0, sub);
			return Guid.TryParse(guid, out _);
		}

		public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
		{
			return Addressables.LoadAssetAsync<TObject>(RuntimeKey);
		}

		public virtual AsyncOperationHandle<GameObject> Instantiate(Transform parent = null, bool instantiateInWorldSpace = false)
		{
			GameObject prefab = (GameObject)Addressables.Placeholder(RuntimeKey, typeof(GameObject));
			return AsyncOperationHandle<GameObject>.Loaded(Object.Instantiate(prefab, parent, instantiateInWorldSpace));
		}
	}

	[Serializable]
	public class AssetLabelReference
	{
		[SerializeField] string m_LabelString;

		public string labelString
		{
			get { return m_LabelString; }
			set { m_LabelString = value; }
		}
	}
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
	public interface IResourceLocation
	{
	}
}

namespace UnityEngine.ResourceManagement.Diagnostics
{
	public class DiagnosticEventCollector : MonoBehaviour
	{
		static DiagnosticEventCollector s_instance;

		public static DiagnosticEventCollector FindOrCreateGlobalInstance()
		{
			if (s_instance == null)
				s_instance = new GameObject("EventCollector").AddComponent<DiagnosticEventCollector>();
			return s_instance;
		}
	}
}
