/*
 * Keeps a single PS4 support object alive across scene loads and loads the front-end scene three
 * seconds after it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PS4SystemSupport : MonoBehaviour
{
	private static PS4SystemSupport s_instance;

	public bool hasInstance()
	{
		if (s_instance != null)
			return true;
		return false;
	}

	void Awake()
	{
		if (s_instance)
		{
			// A later copy destroys its whole GameObject, so only the first instance stays
			// registered.
			UnityEngine.Object.Destroy(this.gameObject);
		}
		else
		{
			s_instance = this;
			UnityEngine.Object.DontDestroyOnLoad(this);
		}
	}

	void Start()
	{
		StartCoroutine(WaitAndLoadFE());
	}

	IEnumerator WaitAndLoadFE()
	{
		yield return new WaitForSeconds(3.0f);
		SceneLoad.loadFE();
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the static, so a destroyed duplicate cannot wipe it.
		if (s_instance == this)
			s_instance = null;
	}

}
