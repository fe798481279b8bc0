using UnityEngine;

public class NewGameMenu : MonoBehaviour
{
    public GameObject m_resetGamePanel;

    /// <summary>
    /// Resets all level progress, then queues the first mission and opens the loading screen.
    /// </summary>
    public void OnStartNewGame()
    {
        // restart       
        int userId = -1;

        UnityToGame.ResetAllLevels(userId);

        // start game
        LevelSelect.SetForLevelLoad();
        // Folder and mission are set after SetForLevelLoad, so these values are the ones used.
        LevelSelect.s_mapFolder = "TU01";
        LevelSelect.s_mapMission = "TU01";

        FEManager.Instance().OpenMenuByName("LoadLevel");
    }
}
