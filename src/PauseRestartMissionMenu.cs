using Assets._04_Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseRestartMissionMenu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Restart is handed wholly to OriginalGame.RestartGame.
    /// </summary>
    public void OnRestartMissionPressed()
    {
        OriginalGame.RestartGame();
    }
}
