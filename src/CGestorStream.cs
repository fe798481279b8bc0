/*
 * Plays named stream files, loading each clip once through Addressables and caching it by file
 * name. The first request reserves a handle and starts a coroutine that loads the clip, caches it
 * and plays it on that handle. Repeat requests made while the clip is still loading return 0, and
 * later ones play the cached clip at once. The coroutine writes to the global stream manager, so
 * this works only for the instance stored in Globals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class CGestorStream{	// El gestor de streams es un gestor estático

	private static string s_overrideFolder = "";

	/// <summary>
	/// Passing null clears the override. The folder is joined to the file name with no separator,
	/// so a value such as alt\ gives the stream path + alt\ + the file name.
	/// </summary>
	public static void SetOverrideFolder(string aFolder)
	{
		s_overrideFolder = aFolder ?? "";
	}

	public CGestorStream() {}
	public int Init(CSoundDevice pSoundDevice, CGestorDatosSonido pGestorDatosSonido, uint uCantCanales){ return 0; }
	public void End() {}
	public bool	IsOk(){ return true; }

	/// <summary>
	/// The cache is keyed by the exact name passed to PlaySonido, so names that differ only in case
	/// get separate entries. m_loadingClips holds names whose load is in progress, so a second
	/// request neither starts another load nor adds the same key twice, which Dictionary.Add would
	/// reject.
	/// </summary>
	private Dictionary<string, CWaveSound> m_loadedClips = new Dictionary<string, CWaveSound>();

	// Para evitar colisiones
	private List<string> m_loadingClips = new List<string>();

	/// <summary>
	/// Bit 0 of flags turns on looping, offset is ignored and pan is always centred.
	/// </summary>
	public uint	PlaySonido(string pszNombreFile, OriginalGame.VolumeType aVolumeType,
						uint flags = 0, float fVol=1.0f, uint offset = 0)
	{
		uint			uAudioHandle = 0;

		// Buscar el wav que se quiere, leerlo
		if (m_loadedClips.ContainsKey(pszNombreFile))
		{
			uAudioHandle = OriginalGame.AllocAudioHandle(aVolumeType);
			AudioSource source = OriginalGame.AudioHandleToAudioSource(uAudioHandle);

			if (source != null)
			{
				CWaveSound	wave = m_loadedClips[pszNombreFile];
				source.clip = wave.m_clip;
				source.panStereo = 0f;
				source.loop = (flags & 1) != 0;
				OriginalGame.AudioHandleSetVolume(uAudioHandle, fVol);
				source.Play();
			}
		}
		else if (!m_loadingClips.Contains(pszNombreFile))
		{
			m_loadingClips.Add(pszNombreFile);

			uAudioHandle = OriginalGame.ReserveAudioHandle(aVolumeType);
			OriginalGame.Instance().StartCoroutine(LoadStream(uAudioHandle, pszNombreFile, flags, fVol));
		}

		return uAudioHandle;
	}

	private static IEnumerator LoadStream(uint aHandle, string aFileName, uint flags, float aVol)
	{
		CWaveSound wave = new CWaveSound();

		string path = Globals.g_pGestorDatosSonido.GetPathStream() + aFileName;

		// The override is used only if an asset exists under its key; otherwise the plain stream
		// path is kept.
		if (s_overrideFolder.Length > 0)
		{
			string overridePath = Globals.g_pGestorDatosSonido.GetPathStream() + s_overrideFolder + aFileName;

			if (CWaveSound.DoesAssetExist(CWaveSound.GetClipName(overridePath)))
				path = overridePath;
		}

		AsyncOperationHandle<AudioClip> locAsyncOperation = Addressables.LoadAssetAsync<AudioClip>(CWaveSound.GetClipName(path));

		yield return locAsyncOperation;

		wave.m_clip = locAsyncOperation.Result;

		AddressablesLists.addAsset(locAsyncOperation.Result);

		// Releases the reservation before the handle's source is looked up and played below.
		OriginalGame.ClearReservedAudioHandle(aHandle);

		Globals.g_pGestorStream.m_loadedClips.Add(aFileName, wave);

		Globals.g_pGestorStream.m_loadingClips.Remove(aFileName);

		AudioSource source = OriginalGame.AudioHandleToAudioSource(aHandle);

		if (source != null)
		{
			source.clip = wave.m_clip;
			source.panStereo = 0f;
			source.loop = (flags & 1) != 0;
			OriginalGame.AudioHandleSetVolume(aHandle, aVol);
			source.Play();
		}
	}

	public void StopPlay(uint id) { OriginalGame.AudioHandleStop(id); }
	public void	Pausa(uint id) { OriginalGame.AudioHandlePause(id, true); }
	public void	Reanuda(uint id) { OriginalGame.AudioHandlePause(id, false); }
	public void SetVolumen(uint id, float fVol) { OriginalGame.AudioHandleSetVolume(id, fVol); }

	public void SetVolumen(string pszNombreFile, float fVol)
	{
		Debug.Log("WARNING: Unsupported function called - SetVolumen by name");
	}

	public bool	EstaSonando(uint id) { return OriginalGame.AudioHandleIsPlaying(id); }
	public bool	EstaPausado(uint id) { return false; }

	public uint GetCurrentPosition(uint id)
	{
		uint position = 0;
		return position;
	}


	//-----------------------------------------------------------------------------
	//							     TRAZAS
	//-----------------------------------------------------------------------------

	public int DrawTrazas(CRenderContext pRC) { return 0; }

	// [STREAM]
	public int DrawTrazas(CRenderContext pRC, int y){ return 0; }
	public void	AddYTrazas(int incy){}
	public void SetYTrazas(int y){}

	public void Run(){}

	public void PushEstadoGestor() {}
	public void PopEstadoGestor() {}
	public void Reset() {}
	public void ResetEstadoActual() {}
	public void NotificaAppWindowActivada() {}

	/// <summary>
	/// Replaces the cache. Loads still in progress add to the new cache, and other names load again
	/// on their next request.
	/// </summary>
	public void PurgeLoadedAssets()
	{
		m_loadedClips = new Dictionary<string, CWaveSound>();
	}
}
