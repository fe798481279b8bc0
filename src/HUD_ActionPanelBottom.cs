/*
 * Feeds three button slots in the bottom action panel from categorized HUD items. Each round
 * clears the stance, examine and target lists, SetItem routes active items into them by category,
 * and the end call compares each list with a snapshot of its last changed contents, updating the
 * button and remembered selection only when the list differs. When more than one target item is
 * active, the target button is swapped for a left and right flag pair showing the attack-on and
 * attack-off items.
 */
using Assets._04_Scripts;
using System.Collections.Generic;
using UnityEngine;

public class HUD_ActionPanelBottom : MonoBehaviour
{
    public HUD_MultiActionButton m_stanceButton;
    public HUD_MultiActionButton m_examineButton;
    public HUD_MultiActionButton m_targetButton;
    public HUD_MultiActionButton m_FlagLeft;
    public HUD_MultiActionButton m_FlagRight;
    public HudItem selectedStanceAction;
    public HudItem selectedExamineAction;
    public HudItem selectedTargetAction;

    public List<HudItem> m_activeStanceList = new List<HudItem>();
    public List<HudItem> m_activeExamineList = new List<HudItem>();
    public List<HudItem> m_activeTargetList = new List<HudItem>();
    private List<HudItem> prevActiveStanceList = new List<HudItem>();
    private List<HudItem> prevActiveExamineList = new List<HudItem>();
    private List<HudItem> prevActiveTargetList = new List<HudItem>();
    private HudItem.ItemCatagory m_activeCatagory = HudItem.ItemCatagory.STANCE;

    private static HUD_ActionPanelBottom s_instance;

    public HudItem hudAttackOn;
    public HudItem hudAttackOff;

    private void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            // A second panel removes only this component, not its GameObject, so s_instance keeps
            // pointing at the first one.
            Object.Destroy(this);
        }
    }


    public static HUD_ActionPanelBottom Instance()
    {
        return s_instance;
    }

    public void ClearAllItems()
    {
    }

    public void SetItem(HudItem aItem, bool isActiveFlag, bool isHighlighted, bool isLocked)
    {
        if (aItem == null) return;

        if (isActiveFlag)
        {
            SortActiveHudItems(aItem);
        }
    }

    public void OnStartUpdateItemsAndControls()
    {
        m_activeStanceList.Clear();
        m_activeExamineList.Clear();
        m_activeTargetList.Clear();

    }

    public void SortActiveHudItems(HudItem hudItem)
    {
        // Examine items are added once even if reported twice in a round; stance and target items
        // are appended every time, so a repeated target item counts twice toward the
        // more-than-one-target check.
        switch (hudItem.m_itemCatagory)
        {

            case HudItem.ItemCatagory.STANCE:
                m_activeStanceList.Add(hudItem);
                break;
            case HudItem.ItemCatagory.EXAMINE:
                if (!m_activeExamineList.Contains(hudItem))
                {
                    m_activeExamineList.Add(hudItem);
                }
                break;
            case HudItem.ItemCatagory.TARGET:
                m_activeTargetList.Add(hudItem);
                break;
        }
    }

    public void OnEndUpdateItemsAndControls()
    {
        // Nothing is refreshed until the game object, its super interface and an active sub
        // interface all exist; the lists filled this round stay as they are until the next start
        // call clears them.
        if (Globals.g_pJuego == null)
        {
            return;
        }

        if (Globals.g_pJuego.GetSupraInterfaz() == null)
        {
            return;
        }

        if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null)
        {
            return;
        }

        TempVoid(m_activeStanceList, ref selectedStanceAction, ref m_stanceButton, ref prevActiveStanceList);

        TempVoid(m_activeExamineList, ref selectedExamineAction, ref m_examineButton, ref prevActiveExamineList);

        TempVoid(m_activeTargetList, ref selectedTargetAction, ref m_targetButton, ref prevActiveTargetList);



        // With two or more targets the flag pair replaces the single target button, with zero or
        // one the single button returns; the SetActive swaps run only when the target button's
        // state disagrees, so each happens once per transition.
        if (m_activeTargetList.Count > 1)
        {

            // Flag items are assigned only while the right flag is empty, so later rounds keep
            // whatever the flags already show.
            if (m_FlagRight.GetHudItem() == null)
            {
                m_FlagLeft.SetItem(hudAttackOn, true, false);
                m_FlagRight.SetItem(hudAttackOff, true, false);
            }


            if (m_targetButton.gameObject.activeInHierarchy)
            {
                m_targetButton.gameObject.SetActive(false);
                m_FlagRight.gameObject.SetActive(true);
                m_FlagLeft.gameObject.SetActive(true);
            }

        }
        else
        {
            if (!m_targetButton.gameObject.activeInHierarchy)
            {
                m_targetButton.gameObject.SetActive(true);
                m_FlagRight.gameObject.SetActive(false);
                m_FlagLeft.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Refreshes one button from one category list; prevList holds the list as of its last change,
    /// and a match element by element leaves the button untouched, otherwise the snapshot is
    /// replaced before the button is updated.
    /// </summary>
    void TempVoid(List<HudItem> m_activeItemList, ref HudItem selectedItemDictionary, ref HUD_MultiActionButton multiActionButton, ref List<HudItem> prevList)
    {

        if (CompareList(m_activeItemList, prevList) == false)
        {
            prevList.Clear();

            AddToList(m_activeItemList, ref prevList);
        }
        else
        {
            return;
        }


        // With no selection, the first pass adopts item 0 and later passes re-show it; if the
        // selection has dropped out of the list, the button shows item 0 while
        // selectedItemDictionary keeps the old item.
        for (int i = 0; i < m_activeItemList.Count; i++)
        {
            if (selectedItemDictionary == null)
            {
                selectedItemDictionary = m_activeItemList[i];
                multiActionButton.SetItem(selectedItemDictionary, true, false);
            }
            else if (selectedItemDictionary != null)
            {
                if (m_activeItemList.Contains(selectedItemDictionary))
                {
                    multiActionButton.SetItem(selectedItemDictionary, true, false);
                }
                else
                {
                    multiActionButton.SetItem(m_activeItemList[0], true, false);
                }
            }
        }
        // An empty list clears both selection and button; CompareList reports an empty list as
        // changed, so this step is always reached for it.
        if (m_activeItemList.Count == 0 && selectedItemDictionary != null)
        {
            selectedItemDictionary = null;
            multiActionButton.ClearItem();
        }
    }

    /// <summary>
    /// True only for two non-empty lists of equal length holding the same items in the same order,
    /// compared by reference. Example: [A,B] vs [A,B] is true, [A,B] vs [B,A] is false, [] vs [] is
    /// false.
    /// </summary>
    public bool CompareList(List<HudItem> firstList, List<HudItem> secondList)
    {
        for (int i = 0; i < firstList.Count; i++)
        {

            if (secondList.Count != firstList.Count)
            {
                return false;
            }

            if (firstList[i] != secondList[i])
            {
                return false;
            }
        }

        //if was empty 
        if (firstList.Count == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Appends without clearing; TempVoid clears the snapshot first so it ends up an exact copy.
    /// </summary>
    public void AddToList(List<HudItem> items, ref List<HudItem> addToList)
    {
        foreach (HudItem item in items)
        {
            addToList.Add(item);
        }
    }
}
