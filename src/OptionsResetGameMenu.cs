/*
 * Wipes all saved data when confirmed. It deletes two named files and the file of every valid save
 * slot, then builds fresh preferences, profile and global info objects. It initialises those
 * objects, selects user 0 and opens the main menu.
 */
using UnityEngine;

public class OptionsResetGameMenu : MonoBehaviour
{
    public void OnClickYesButton()
    {
        UnitySaveData.Delete("COMM2.CFG");
        UnitySaveData.Delete("PERFILES.DAT");
        UnitySaveData.SetSaveSlotsDirty();

        for (int i = 0; i < UnitySaveData.GetNumAllSavesSlots(); i++)
        {
            UnitySaveData.Metadata md = UnitySaveData.GetAllSavesSlot(i);
            if (md.IsValid())
            {
                UnitySaveData.Delete(md.m_filename);
            }
        }

        UnitySaveData.SetSaveSlotsDirty();

        // recreate preferences
        Globals.g_pPreferencias = new CPreferencias();
        Globals.g_pPerfiles = new CPerfiles();
        Globals.g_pGlobalInfo = new CGlobalInfo();

        Globals.g_pPreferencias.InitFromFile();
        Globals.g_pPerfiles.Init();
        Globals.g_pGlobalInfo.Init();

        Globals.g_pGlobalInfo.SetUserId(0);

        FEManager.Instance().OpenMenuByName("MainMenu");
    }
}
