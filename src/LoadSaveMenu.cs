/*
 * Coordinates a list of load/save slots. Selecting a slot expands it and collapses the previously
 * active one. Action either loads the active slot or saves to it, depending on the mode.
 * Overwriting a used slot, or deleting one, opens a confirmation panel and makes this menu's
 * CanvasGroup non-interactive until that panel is closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadSaveMenu : MonoBehaviour
{
    /// <summary>
    /// The load or save mode
    /// </summary>
    public enum SlotAction { Load, Save }

    public LoadSaveSlot m_activeSlot;
    public SlotAction m_slotAction;
    public RectTransform m_DeleteMenu;
    public RectTransform m_OverwriteMenu;
    private CanvasGroup m_canvas;
    private LoadSaveSlot[] m_slots;

    /// <summary>
    /// If a slot was assigned as active in the inspector, it starts out expanded.
    /// </summary>
    void Start()
    {
        if (m_activeSlot)
        {
            m_activeSlot.Expanded = true;
        }

        // The slot list is captured once here, so RefreshSlots reaches only the slot components
        // that GetComponentsInChildren returns at Start.
        m_slots = GetComponentsInChildren<LoadSaveSlot>();
    }

    private void OnEnable()
    {
        Debug.Log("[LOAD SAVE MENU] --> enable. Force slots sort");
        // Every time the menu is enabled, the save slot data is marked dirty so the slots are
        // sorted again.
        UnitySaveData.SetSaveSlotsDirty();
    }

    public void Select(LoadSaveSlot aSlot)
    {
        // Reselecting the active slot does nothing, so it is not collapsed and expanded again.
        if (aSlot == m_activeSlot)
        {
            return;
        }

        if (m_activeSlot)
        {
            m_activeSlot.Expanded = false;
        }
        
        m_activeSlot = aSlot;
        aSlot.Expanded = true;
    }

    /// <summary>
    /// With no active slot, Action does nothing.
    /// </summary>
    public void Action()
    {
        if (!m_activeSlot)
        {
            return;
        }

        if (m_slotAction == SlotAction.Load)
        {
            m_activeSlot.Load();
        }
        else
        {
            // Saving over a used slot does not happen right away: the menu is locked and the
            // overwrite panel opens, and ConfirmSave performs the save.
            if (m_activeSlot.IsUsed)
            {
                m_canvas = gameObject.GetComponent<CanvasGroup>();
                m_canvas.interactable = false;

                m_OverwriteMenu.gameObject.SetActive(true);
            }
            else
            {
                m_activeSlot.Save();
            }
        }
    }

    public void ConfirmSave()
    {
        // The panel is closed and the menu unlocked before the save is started.
        CloseOverwriteMenu();
        m_activeSlot.Save();
    }

    public void CloseOverwriteMenu()
    {
        if (m_OverwriteMenu != null)
        {
            m_OverwriteMenu.gameObject.SetActive(false);
        }
        // m_canvas is only assigned in Action or Delete, so this handler expects one of them to
        // have opened the panel first.
        m_canvas.interactable = true;
    }

    public void Delete()
    {
        // If OverwriteMenu is open don't interact anymore
        if ((m_OverwriteMenu != null) && m_OverwriteMenu.gameObject.activeSelf)
        {
            return;
        }

        // The CanvasGroup on this object is fetched again on every open, so the code expects one
        // to be present.
        m_canvas = gameObject.GetComponent<CanvasGroup>();
        m_canvas.interactable = false;

        m_DeleteMenu.gameObject.SetActive(true);
    }

    public void ConfirmDelete()
    {
        // The delete panel is closed and the menu unlocked before the slot's own Delete runs.
        CloseDeleteMenu();
        m_activeSlot.Delete();
    }

    public void CloseDeleteMenu()
    {
        m_DeleteMenu.gameObject.SetActive(false);
        m_canvas.interactable = true;
    }

    /// <summary>
    /// Each cached slot re-reads its save metadata and redraws itself.
    /// </summary>
    public void RefreshSlots()
    {
        foreach (LoadSaveSlot lLoadSaveSlot in m_slots)
        {
            lLoadSaveSlot.RefreshSlot();
        }
    }
}
