/*
 * Button handler that quits the game through OriginalGame.QuitGame.
 */
using UnityEngine;

public class PauseExitGameMenu : MonoBehaviour
{
	public void OnExitGamePressed()
	{
		OriginalGame.QuitGame();
	}
}
