/*
 * Intro-screen component. Once an OriginalGame instance exists and FEManager has raised the static
 * bDestroy flag, it deactivates its own GameObject and clears the flag; Awake also clears the
 * flag.
 */
using UnityEngine;

public class FEManagerIntro : MonoBehaviour
{
	public static bool bDestroy = false;

	void Awake()
	{
		bDestroy = false;
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	private static FEManagerIntro s_instance;
	public static FEManagerIntro Instance()
	{
		return s_instance;
	}

	void Update()
	{
		if (OriginalGame.Instance() && bDestroy)
		{
			Debug.Log("Remove Intro manager...");
			bDestroy = false;
			gameObject.SetActive(false);
		}
	}
}
