using UnityEngine;

public class NewGameMenu : MonoBehaviour
{
    public GameObject m_resetGamePanel;

    /// <summary>
    /// Fills the menu's mission slots each time it opens: a slot a campaign mission, in campaign
    /// order, with its image, its name and whether it is locked and completed at the current difficulty (the
    /// profile keeps a mission never played without an entry).
    /// </summary>
    private void OnEnable()
    {
        CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
        MissionSlot[] slots = GetComponentsInChildren<MissionSlot>(true);
        for (int i = 0; i < slots.Length && i < campaign.GetNumMisiones(); i++)
        {
            CCampaign.TInfoMision mision = campaign.GetInfoMision(i);
            CUserPerfil.CInfoMision infoMision = Globals.g_pGlobalInfo.GetUserPerfil().GetMisionByName(mision.m_sMision, mision.m_sDirectorio);
            slots[i].Populate(LevelImages.FindImage(mision.m_sDirectorio, mision.m_sMision), campaign.GetLevelName(mision.m_sDirectorio, mision.m_sMision), "",
                mision.m_sDirectorio, mision.m_sMision, UnityToGame.IsLevelLocked(mision.m_sDirectorio, mision.m_sMision),
                infoMision != null && infoMision.EstaCompletada((uint)OriginalGameOptions.Difficulty));
        }
    }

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
