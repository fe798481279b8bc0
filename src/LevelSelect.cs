/*
 * Level-select screen that stores the chosen map, save file and toggle flags in static fields,
 * which outlive the scene change, before starting the game through SceneLoad.loadGame. The static
 * SetFor helpers reset those fields for other entry points, and SetForLevelSelect copies the
 * toggles from the live screen, so it needs a LevelSelect to have run Start.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour
{
    public static bool	s_runGameCodeFlag = false;
    public static bool  s_useTestTankFlag = false;
    public static string s_mapFolder = null;
    public static string s_mapMission = null;
    public static string s_saveGame = null;

    public Toggle		m_runGameCodeToggle;
    public Toggle		m_useTestTankToggle;

    private static LevelSelect s_instance;
    private void Start()
    {
        s_instance = this;
        m_runGameCodeToggle.isOn = true;
        m_useTestTankToggle.isOn = false;
    }

    public void OnDestroy()
    {
        s_instance = null;
    }

    public void OnSetMap(string aMap)
    {
        // Takes "folder, mission": "city, intro" gives folder "city" and mission "intro", while
        // "city" alone gives both. Parts after the second are ignored, and a lone name is not
        // trimmed.
        string[] tSplit = aMap.Split(new char[]{','});
        if (tSplit.Length == 1)
        {
            s_mapFolder = aMap;
            s_mapMission = aMap;
        }
        else
        {
            s_mapFolder = tSplit[0].Trim();
            s_mapMission = tSplit[1].Trim();
        }
        s_runGameCodeFlag = m_runGameCodeToggle.isOn;
        s_useTestTankFlag = m_useTestTankToggle.isOn;

        SceneLoad.loadGame();
    }

    public void onClickCompare()
    {
        s_runGameCodeFlag = false;
        s_useTestTankFlag = false;
        // Loads build index 7 with both flags cleared.
        SceneManager.LoadScene(7);
    }

    public void onClickScene(int aSceneIndex)
    {
        SceneManager.LoadScene(aSceneIndex);
    }

    public void onClickScene(string aSceneName)
    {
        SceneManager.LoadScene(aSceneName);
    }

    public void onClickSaveGame(int aSlot)
    {
        // Starts from quick-save slot 0; a non-negative slot loads that slot's file into the same
        // metadata before the validity check, so a negative slot uses the quick save.
        UnitySaveData.Metadata tSlot = UnitySaveData.GetQuickSaveSlot(0);
        if (aSlot >= 0)
        {
            string bFilename = Globals.g_pGlobalInfo.GetNameFileSlot(aSlot);
            tSlot.LoadFromFile(bFilename);
        }
        if (tSlot.IsValid())
        {
            // Clears the previous selection and purges the game before pointing s_saveGame at the
            // file.
            SetForLevelLoad();
            s_saveGame = tSlot.m_filename;
            SceneLoad.loadGame();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Escape quits unless the public-beta issue report window is open.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
        {
            return;
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    // Static functions

    public static void SetForLevelLoad()
    {
        // Purges the running game, then applies the same reset as SetForLevelLoadNoPurge.
        OriginalGame.PurgeGame();
        s_mapFolder = null;
        s_mapMission = null;
        s_saveGame = null;
        s_runGameCodeFlag = true;
        s_useTestTankFlag = false;
    }

    public static void SetForLevelLoadNoPurge()
    {
        s_mapFolder = null;
        s_mapMission = null;
        s_saveGame = null;
        s_runGameCodeFlag = true;
        s_useTestTankFlag = false;
    }

    public static void SetForLevelSelect()
    {
        s_mapFolder = null;
        s_mapMission = null;
        s_saveGame = null;
        s_runGameCodeFlag = s_instance.m_runGameCodeToggle.isOn;
        s_useTestTankFlag = s_instance.m_useTestTankToggle.isOn;
    }
}
