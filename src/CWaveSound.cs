/*
 * Holds one sound's AudioClip, loaded asynchronously from Addressables under a key derived from
 * its file name. m_clip stays null until the load completes, and Dispose releases it.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class CWaveSound : IDisposable {

	private static int m_NumInstancias;

	static CWaveSound()
	{
	}

	public CWaveSound()
	{
		m_NumInstancias++;
	}


	public void Dispose()
	{
		try
		{
			if (m_clip != null)
			{
				AddressableHelper.Release(m_clip.name);
				Addressables.Release(m_clip);
				m_clip = null;
			}
		}
		catch { }
	}



	private string m_filename;
	private uint m_Fli;
	public AudioClip m_clip;

	public int Init(string pszFichero, uint Fli)
	{
		End();

		m_filename = pszFichero;
		m_Fli = Fli;

		LoadClip(pszFichero);

		return 0;
	}

	public void End()
	{
	}

	/// <summary>
	/// Returns true once Init has set a non-empty file name, even before the clip arrives.
	/// </summary>
	public bool	IsOk()
	{
        return !String.IsNullOrEmpty(m_filename);
    }

	public uint GetFli() { return m_Fli; }

	public byte[] GetDatosPCM() { return null; }

	public bool HaySubLoop() { return false; }

	// -- Static --
	public static void InitStatic() { m_NumInstancias = 0; }
	public static void EndStatic() {}

	public void LoadClip(string aFilename)
	{
		Addressables.LoadAssetAsync<AudioClip>(GetClipName(aFilename)).Completed += delegate(AsyncOperationHandle<AudioClip> locAsyncOperation)
		{
			m_clip = locAsyncOperation.Result;

			AddressablesLists.addAsset(locAsyncOperation.Result);
		};
	}

	/// <summary>
	/// Uppercases the name, prefixes Assets/, adds .WAV if it is missing and turns backslashes into
	/// slashes. For example, SND\abc becomes Assets/SND/ABC.WAV, and x.wav becomes Assets/X.WAV.
	/// </summary>
	public static string GetClipName(string aFilename)
	{
		string name = "Assets/" + aFilename.ToUpperInvariant();

		if (!name.EndsWith(".WAV"))
			name += ".WAV";

		return name.Replace('\\', '/');
	}

    /// <summary>
    /// Returns true if any registered Addressables locator can resolve the key.
    /// </summary>
    public static bool DoesAssetExist(string aKey)
    {
	    foreach (var loc in Addressables.ResourceLocators)
	    {
		    if (loc.Locate(aKey, null, out var locs))
		    {
			    return true;
		    }
	    }

	    return false;
    }
}
