// Stand-in for Addressables (UnityEngine.AddressableAssets, .ResourceLocations, .Diagnostics): the loading calls,
// asset references and locators. No asset catalogue exists here: no locator is
// registered, and every load completes as failed (Status Failed, Result default) on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		static readonly List<IResourceLocator> s_locators = new List<IResourceLocator>();

		public static IEnumerable<IResourceLocator> ResourceLocators => s_locators;

		public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
		{
			return AsyncOperationHandle<TObject>.Failed(key);
		}

		// The callback runs once for each asset loaded: none, as the load fails.
		public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
		{
			return AsyncOperationHandle<IList<TObject>>.Failed(key);
		}

		public static void Release<TObject>(TObject obj)
		{
			// No load ever succeeds, so no asset is held for obj and there is nothing to let go.
		}

		public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
		{
			// A failed operation holds no asset: releasing it only drops its pending callbacks.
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
		public AssetReference(string guid) { m_AssetGUID = guid; }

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
			return AsyncOperationHandle<GameObject>.Failed(RuntimeKey);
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

		public object RuntimeKey => m_LabelString ?? "";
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
