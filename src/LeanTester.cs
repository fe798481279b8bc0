/*
 * Starts a real-time countdown when the component starts and, if the LeanTest tests have not
 * finished when it expires, logs a timeout and LeanTest's overview.
 */
using UnityEngine;
using System.Collections;

public class LeanTester : MonoBehaviour {
	public float timeout = 15.0f;
	
	// Setup for timeout
	public void Start(){
		StartCoroutine(timeoutCheck());
	}
	
	private IEnumerator timeoutCheck() {
		// Real time ignores Time.timeScale, so the timeout works even when the game is paused.
		float pauseEndTime = Time.realtimeSinceStartup + timeout;
		while (Time.realtimeSinceStartup < pauseEndTime) {
			yield return 0;
		}
		if(!LeanTest.testsFinished){
			Debug.Log(LeanTest.formatB("Tests timed out!"));
			LeanTest.overview();
		}
	}
}
