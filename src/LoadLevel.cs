/*
 * Fades a CanvasGroup in and then starts the game load once. Start zeroes the alpha and the timer.
 * Each Update raises the timer by m_fadeSpeed per second, capped at 1. On the frame after the
 * timer reaches 1, it calls SceneLoad.loadGame, and bLoaded blocks a second call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

public class LoadLevel : MonoBehaviour 
{
	public float m_fadeSpeed = 1.0f;
	private CanvasGroup m_canvasGroup; // The CanvasGroup that holds the to be faded UI elements.
	private float m_fadeTime; // The fade time index.
	private bool bLoaded;

	
	//--------------------------------------------------------------------------
	//-- PUBLIC ----------------------------------------------------------------
	//--------------------------------------------------------------------------
	

	//--------------------------------------------------------------------------
	//-- PRIVATE ---------------------------------------------------------------
	//--------------------------------------------------------------------------
	void Start()
	{
		Debug.Log("[LOADLEVEL] start fade");
		m_canvasGroup = GetComponent<CanvasGroup>();
		m_canvasGroup.alpha = 0f;
		m_fadeTime = 0.0f;
		bLoaded = false;
	}
	
	
	void Update()
	{
		if (m_fadeTime >= 1.0f && !bLoaded)
		{
			Debug.Log("[LOADLEVEL] end fade");
			SceneLoad.loadGame();
			bLoaded = true;
		}
		else
		{
			m_fadeTime = Mathf.Min(m_fadeTime + m_fadeSpeed * Time.deltaTime, 1.0f);
			// Squaring the timer eases the fade in: a timer of 0.5 gives an alpha of 0.25, and a
			// timer of 1 gives full opacity.
			m_canvasGroup.alpha = m_fadeTime * m_fadeTime;
		}
	}
}	
