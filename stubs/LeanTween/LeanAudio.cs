// Stand-in for LeanTween (DentedPixel): LeanAudio plays a clip on a new AudioSource (nothing is
// heard); LeanTest holds the test state that LeanTester reads.
using UnityEngine;

public static class LeanAudio
{
	public static AudioSource play(AudioClip audio)
	{
		GameObject audioGO = new GameObject("audio");
		AudioSource audioSource = audioGO.AddComponent<AudioSource>();
		audioSource.clip = audio;
		audioSource.Play();
		return audioSource;
	}
}

public static class LeanTest
{
	// No tests are run here, so they never finish.
	public static bool testsFinished = false;

	public static string formatB(string str)
	{
		return "<b>" + str + "</b>";
	}

	public static void overview()
	{
		Debug.Log("Tests finished: " + testsFinished);
	}
}
