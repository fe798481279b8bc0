/*
 * Quits the application when its public handler is called, for example by a UI button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGameMenu : MonoBehaviour
{
    public void onExitGame()
    {
        Application.Quit();
    }
}
