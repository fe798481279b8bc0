/*
 * Drives one entry in a load/save list. On enable, the slot hides itself if its index is beyond
 * the number of slots available for its type; otherwise it reads its save metadata and fills a
 * contracted view and an expanded view. Hover or selection tells the owning LoadSaveMenu to make
 * this the active, expanded slot, and the menu then calls Load, Save or Delete on it. Save marks
 * the slot dirty and re-reads it after 0.5 s, and Delete re-reads it at once. Load and Save both
 * spawn a LoadSaveConfirmation object that survives scene loads.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Represents a load/save slot
/// </summary>
[RequireComponent(typeof(Button))]
public class LoadSaveSlot : MonoBehaviour, IPointerEnterHandler, ISelectHandler
{
    /// <summary>
    /// Type of the Slot - indicating this is a normal slot, a quick save slot or a slot of the latest saves
    /// </summary>
    public enum SlotType { Normal, Quick, Latest }

    /// <summary>
    /// The menu that this slot is listed in
    /// </summary>
    public LoadSaveMenu m_slotManager;

    /// <summary>
    /// Indicates which kind of save this slot lists
    /// </summary>
    [Header("Load/save settings")]
    public SlotType m_slotType = SlotType.Normal;

    /// <summary>
    /// The slot of this save
    /// </summary>
    public int m_slot;

    [Header("Visual components")]
    /// <summary>
    /// The root object containing the contracted view
    /// </summary>
    public RectTransform m_slotNormal;

    /// <summary>
    /// Object holding the background of the contracted slot
    /// </summary>
    public Image m_Background;

    /// <summary>
    /// Text field for level name in contracted view
    /// </summary>
    public Text m_levelName;

    /// <summary>
    /// text field for save date in contracted view
    /// </summary>
    public Text m_saveDate;

    /// <summary>
    /// Text field for difficulty in contracted view
    /// </summary>
    public Text m_gameInfo;

    /// <summary>
    /// This marker is shown only for valid saves whose file name starts with 'Q'.
    /// </summary>
    public Image m_levelQuickSave;

    /// <summary>
    /// The root object containing the expanded view
    /// </summary>
    public RectTransform m_slotExpanded;

    /// <summary>
    /// Object holding the background of the expanded slot
    /// </summary>
    public Image m_BackgroundEx;

    /// <summary>
    /// Text field for level name in expanded view
    /// </summary>
    public Text m_levelNameEx;

    /// <summary>
    /// text field for save date in expanded view
    /// </summary>
    public Text m_saveDateEx;

    /// <summary>
    /// Text field for difficulty in expanded view
    /// </summary>
    public Text m_gameInfoEx;

    /// <summary>
    /// Icon to show level thumbnail
    /// </summary>
    public Image m_levelThumbnailEx;

    /// <summary>
    /// The delete button is shown only while the slot holds a valid save.
    /// </summary>
    public Button m_buttonDelete;

    /// <summary>
    /// These fields are cached in OnEnable. PopulateSlot and PopulateMe use them to switch the
    /// button's navigation between the inspector setting and automatic navigation.
    /// </summary>
    private Button m_slotButton;
    private UnityEngine.UI.Navigation m_navAuto;
    private UnityEngine.UI.Navigation m_navExplicit;

    private float m_slotWidth;

    /// <summary>
    /// The description of this saveslot
    /// </summary>
    private UnitySaveData.Metadata m_header;

    /// <summary>
    /// This is the backing value for Expanded. The LoadSaveMenu sets it so that the selected slot
    /// is the expanded one.
    /// </summary>
    private bool m_slotIsExpanded;

    // Since we hide the save slots when they are unused, we'd like to repopulate
    // the save slots when we return to the load/save menu.
    private void OnEnable()
    {
        // Latest slots skip this check and are never hidden here.
        switch (m_slotType)
        {
            // Hide normal save game slots that we don't have access to because we don't have the upgrades yet.
            case SlotType.Normal:
                // For example, if GetNormalSaveSlots returns 3, Normal slots 0 to 2 stay visible
                // and slot 3 deactivates itself. The early return then skips caching and
                // populating.
                if (m_slot >= UnitySaveData.GetNormalSaveSlots())
                {
                    gameObject.SetActive(false);
                    return;
                }
                break;
            // Hide quick save game slots that we don't have access to because we don't have the upgrades yet.
            case SlotType.Quick:
                if (m_slot >= UnitySaveData.GetQuickSaveSlots())
                {
                    gameObject.SetActive(false);
                    return;
                }
                break;
        }

        // The navigation set in the inspector is saved as the explicit mode before PopulateSlot
        // can overwrite the button's navigation.
        m_slotButton = GetComponent<Button>();
        m_navExplicit = m_slotButton.navigation;

        m_navAuto = new UnityEngine.UI.Navigation();
        m_navAuto.mode = UnityEngine.UI.Navigation.Mode.Automatic;

        // Repopulating on every enable means returning to the menu shows current save data.
        PopulateSlot(m_slot);
    }

    /// <summary>
    /// Handle mouse enter events
    /// </summary>
    public void OnPointerEnter(PointerEventData pointerEventData)
    {
        // Both hover and selection route through the menu, so mouse and controller use mark the
        // same slot as active.
        if (m_slotManager)
        {
            m_slotManager.Select(this);
        }
    }

    /// <summary>
    /// Handle select events
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (m_slotManager)
        {
            m_slotManager.Select(this);
        }
    }

    /// <summary>
    /// This re-reads the metadata without refreshing the slot's file in UnitySaveData, unlike
    /// PopulateMe.
    /// </summary>
    public void RefreshSlot()
    {
        PopulateSlot(m_slot);
    }

    public bool Expanded
    {
        get
        {
            return m_slotIsExpanded;
        }

        set
        {
            m_slotIsExpanded = value;

            // If either view is unassigned, only the flag changes and no layout is touched.
            if (m_slotNormal != null && m_slotExpanded != null)
            {
                m_slotNormal.gameObject.SetActive(!value);
                m_slotExpanded.gameObject.SetActive(value);

                // The height comes from the view being shown. For example, an expanded view 200
                // tall gives a preferred height of 200 and a sizeDelta of (current width, 200).
                float height = (value ? m_slotExpanded : m_slotNormal).rect.height;
                // The code expects a LayoutElement on this object; the layout system then gives
                // the slot the new height.
                GetComponent<LayoutElement>().preferredHeight = (value ? m_slotExpanded : m_slotNormal).rect.height;

                RectTransform rect = GetComponent<RectTransform>();

                if (rect)
                {
                    rect.sizeDelta = new Vector2(rect.rect.width, height);
                }
            }
        }
    }

    public bool IsUsed
    {
        get
        {
            // Before the first populate there is no header, so the slot counts as unused.
            if (m_header == null)
            {
                return false;
            }

            return m_header.IsValid();
        }
    }

    /// <summary>
    /// Reload all the information from the save game
    /// </summary>
    public void PopulateSlot(int aSlotIndex)
    {
        string logMessageSlotType = "";
        // Each slot type reads its metadata from a different UnitySaveData list at the given
        // index; only valid headers are logged.
        switch (m_slotType)
        {
            case SlotType.Quick:
                m_header = UnitySaveData.GetQuickSaveSlot(aSlotIndex);
                if (m_header.IsValid())
                {
                    logMessageSlotType = " - " + m_header.m_filename;
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + aSlotIndex + " (Quick)" + logMessageSlotType);
                }
                break;
            case SlotType.Latest:
                m_header = UnitySaveData.GetAllSavesSlot(aSlotIndex);
                if (m_header.IsValid())
                {
                    logMessageSlotType = " - " + m_header.m_filename;
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + aSlotIndex + " (Latest)" + logMessageSlotType);
                }
                break;
            case SlotType.Normal:
                m_header = UnitySaveData.GetNormalSaveSlot(aSlotIndex);
                if (m_header.IsValid())
                {
                    logMessageSlotType = " - " + m_header.m_filename;
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + aSlotIndex + " (Normal)" + logMessageSlotType);
                }
                break;
        }

        // A valid header fills every view from the save; an invalid one shows an unused-slot label
        // and clears or hides everything else.
        if (m_header.IsValid())
        {
            if (m_levelName)
            {
                // The level name is resolved from the save's directory and mission through the
                // campaign on the global application object.
                m_levelName.text = Globals.g_pGestorAplicacion.GetCampaign().GetLevelName(m_header.m_directory, m_header.m_mission);
            }

            if (m_gameInfo)
            {
                // The stored difficulty is cast to int to look up its display string.
                m_gameInfo.text = UnityToGame.GetDifficultyString((int)m_header.m_difficulty);
            }

            if (m_saveDate)
            {
                m_saveDate.text = m_header.m_info;
            }

            if (m_levelThumbnailEx)
            {
                // The thumbnail is looked up from the same directory and mission pair used for the
                // level name.
                Sprite levelSprite = LevelImages.FindImage(m_header.m_directory, m_header.m_mission);
                m_levelThumbnailEx.enabled = true;
                m_levelThumbnailEx.sprite = levelSprite;
            }

            if (m_levelQuickSave)
            {
                m_levelQuickSave.gameObject.SetActive(m_header.m_filename[0] == 'Q');
            }

            if (m_buttonDelete)
            {
                m_buttonDelete.gameObject.SetActive(true);
            }

            // A used slot gets the navigation set in the inspector; an empty slot gets automatic
            // navigation.
            m_slotButton.navigation = m_navExplicit;
        }
        else
        {
            if (m_levelName)
            {
                // Empty slots show a string fetched by key from the global string manager.
                m_levelName.text = Globals.g_pGestorStrGlobal.FindString("UNUS", false);
            }

            if (m_gameInfo)
            {
                m_gameInfo.text = "";
            }

            if (m_saveDate)
            {
                m_saveDate.text = "";
            }

            if (m_levelThumbnailEx)
            {
                m_levelThumbnailEx.enabled = false;
            }

            if (m_buttonDelete)
            {
                m_buttonDelete.gameObject.SetActive(false);
            }

            m_slotButton.navigation = m_navAuto;

            if (m_levelQuickSave)
            {
                m_levelQuickSave.gameObject.SetActive(false);
            }
        }

        // The expanded texts are copied from the contracted ones, so each expanded text field
        // expects its contracted counterpart to be assigned.
        if (m_levelNameEx)
        {
            m_levelNameEx.text = m_levelName.text;
        }

        if (m_gameInfoEx)
        {
            m_gameInfoEx.text = m_gameInfo.text;
        }

        if (m_saveDateEx)
        {
            m_saveDateEx.text = m_saveDate.text;
        }
    }

    /// <summary>
    /// This works like PopulateSlot for m_slot, but it first asks UnitySaveData to refresh this
    /// slot using the current file name, and it also logs when the slot is empty.
    /// </summary>
    public void PopulateMe()
    {
        // The file name comes from the header read before the refresh, so the slot must have been
        // populated at least once.
        UnitySaveData.RefreshSingleSlot(m_slot, m_slotType, m_header.m_filename);

        string logMessageSlotType = "";
        switch (m_slotType)
        {
            case SlotType.Quick:
                m_header = UnitySaveData.GetQuickSaveSlot(m_slot);
                if (m_header.IsValid())
                {
                    logMessageSlotType = " - " + m_header.m_filename;
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + m_slot + " (Quick)" + logMessageSlotType);
                }
                else
                {
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + m_slot + " (Quick) Empty");
                }
                break;
            case SlotType.Latest:
                m_header = UnitySaveData.GetAllSavesSlot(m_slot);
                if (m_header.IsValid())
                {
                    logMessageSlotType = " - " + m_header.m_filename;
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + m_slot + " (Latest)" + logMessageSlotType);
                }
                else
                {
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + m_slot + " (Latest) Empty");
                }
                break;
            case SlotType.Normal:
                m_header = UnitySaveData.GetNormalSaveSlot(m_slot);
                if (m_header.IsValid())
                {
                    logMessageSlotType = " - " + m_header.m_filename;
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + m_slot + " (Normal)" + logMessageSlotType);
                }
                else
                {
                    Debug.Log("[LOADSAVESLOT] " + name + " Populate slot --> " + m_slot + " (Normal) Empty");
                }
                break;
        }

        if (m_header.IsValid())
        {
            if (m_levelName)
            {
                m_levelName.text = Globals.g_pGestorAplicacion.GetCampaign().GetLevelName(m_header.m_directory, m_header.m_mission);
            }

            if (m_gameInfo)
            {
                m_gameInfo.text = UnityToGame.GetDifficultyString((int)m_header.m_difficulty);
            }

            if (m_saveDate)
            {
                m_saveDate.text = m_header.m_info;
            }

            if (m_levelThumbnailEx)
            {
                Sprite levelSprite = LevelImages.FindImage(m_header.m_directory, m_header.m_mission);
                m_levelThumbnailEx.enabled = true;
                m_levelThumbnailEx.sprite = levelSprite;
            }

            if (m_levelQuickSave)
            {
                m_levelQuickSave.gameObject.SetActive(m_header.m_filename[0] == 'Q');
            }

            if (m_buttonDelete)
            {
                m_buttonDelete.gameObject.SetActive(true);
            }

            m_slotButton.navigation = m_navExplicit;
        }
        else
        {
            if (m_levelName)
            {
                m_levelName.text = Globals.g_pGestorStrGlobal.FindString("UNUS", false);
            }

            if (m_gameInfo)
            {
                m_gameInfo.text = "";
            }

            if (m_saveDate)
            {
                m_saveDate.text = "";
            }

            if (m_levelThumbnailEx)
            {
                m_levelThumbnailEx.enabled = false;
            }

            if (m_buttonDelete)
            {
                m_buttonDelete.gameObject.SetActive(false);
            }

            m_slotButton.navigation = m_navAuto;

            if (m_levelQuickSave)
            {
                m_levelQuickSave.gameObject.SetActive(false);
            }
        }

        if (m_levelNameEx)
        {
            m_levelNameEx.text = m_levelName.text;
        }

        if (m_gameInfoEx)
        {
            m_gameInfoEx.text = m_gameInfo.text;
        }

        if (m_saveDateEx)
        {
            m_saveDateEx.text = m_saveDate.text;
        }
    }

    /// <summary>
    /// Only this slot's type and index are marked dirty, not the whole list.
    /// </summary>
    private void SetSlotDirty()
    {
        UnitySaveData.SetSaveSlotsDirty(m_slotType, m_slot);
    }

    /// <summary>
    /// Request a save of the game to this slot's file
    /// </summary>
    public void Save()
    {
        Debug.Log("[SAVE] Request save game: " + m_header.m_filename + " - slot --> " + m_slot);

        // The HUD clock is reset before the save request is made.
        HudComponents.Instance().ClockUIReset();
        // The save is requested with the file name from this slot's current header.
        Globals.g_pGlobalInfo.RequestSaveGame(m_header.m_filename);

        SetSlotDirty();

        // false selects the "saved" message.
        this.ShowLoadSaveConfirmation(false);

        // The slot is re-read after 0.5 s, giving the requested save time to appear before the
        // header is read again.
        StartCoroutine(DelayedRefresh(0.5f));
    }

    /// <summary>
    /// A new root object is used so the message is not a child of this menu. DontDestroyOnLoad
    /// keeps it alive through the scene load that Load starts, and it shows once the game mode is
    /// active.
    /// </summary>
    private void ShowLoadSaveConfirmation(bool isLoad)
    {
        GameObject loadConfirmationObject = new GameObject
        {
            name = "LoadSaveConfirmation",
        };
        DontDestroyOnLoad(loadConfirmationObject);

        LoadSaveConfirmation loadSaveConfirmation = loadConfirmationObject.AddComponent<LoadSaveConfirmation>();
        loadSaveConfirmation.Init(isLoad);
    }

    /// <summary>
    /// After waiting aTime seconds of scaled time, the slot refreshes and redraws itself.
    /// </summary>
    IEnumerator DelayedRefresh(float aTime)
    {
        yield return new WaitForSeconds(aTime);
        PopulateMe();
    }

    /// <summary>
    /// Load a game
    /// </summary>
    public void Load()
    {
        // An empty slot cannot be loaded, and the call is ignored.
        if (m_header.IsValid())
        {
            Debug.Log("[LOADSAVESLOT] Load slot --> " + m_slot);

            // The level select is prepared and the save file name is stored before the load is
            // started.
            LevelSelect.SetForLevelLoad();
            LevelSelect.s_saveGame = m_header.m_filename;
            
            // If an FEManager exists, the load goes through its "LoadLevel" menu; otherwise the
            // game scene is loaded directly.
            if (FEManager.Instance() != null)
            {
                FEManager.Instance().OpenMenuByName("LoadLevel");
            }
            else
            {
                SceneLoad.loadGame();
            }

            // The confirmation is created after the load begins; it waits for the game mode before
            // it appears.
            this.ShowLoadSaveConfirmation(true);
        }
    }

    public void Delete()
    {
        // Deleting an empty slot does nothing.
        if (m_header.IsValid())
        {
            Debug.Log("[LOADSAVESLOT] Delete slot --> " + m_slot + "  - File: " + m_header.m_filename);

            // The file is deleted first, and then the slot refreshes so it shows as unused.
            UnitySaveData.Delete(m_header.m_filename);
            if(m_slotManager != null)
            {
                this.PopulateMe();
            }
            else
            {
                this.PopulateMe();
            }
        }
    }
}
