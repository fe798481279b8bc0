/*
 * Holds per-item HUD settings set in the inspector: icons, the bound virtual key, and category and
 * slot for both keyboard and console layouts. It adds small queries on category and on the key's
 * display text.
 */
using UnityEngine;

public class HudItem : MonoBehaviour
{
	public Sprite m_consoleIcon;
	public Sprite m_icon;
	public Sprite m_highlightIcon;
	public TJVKey m_virtualKey;
	private string m_szJVKey = string.Empty;
    public enum ItemCatagory {
        WEAPONS, SCENARY, ONEPRESS, TWOPRESS, ADDITIONAL, BUTTON, STANCE, EXAMINE, TARGET
    }
	public ItemCatagory m_itemCatagory;
	public ItemCatagory m_consoleItemCatagory;
	public int m_itemSlot; 
	public int m_consoleItemSlot;
	public IdElem.Val m_itemInterfazID;
	public bool isLocked;
	public bool hasConsoleActionMode;
	public bool consoleItemDeployable;
	public bool consoleThrowable;
	public bool consoleIsContextualItem;


	public bool isButton()
	{
        if (m_itemCatagory != ItemCatagory.BUTTON) return false;
		return true;
	}

    /// <summary>
    /// Counts as bottom only for STANCE or EXAMINE. Every other category returns false.
    /// </summary>
    public bool isBottomCategory()
    {
        if ( m_itemCatagory != ItemCatagory.STANCE && m_itemCatagory != ItemCatagory.EXAMINE) return false;
        return true;
    }

	/// <summary>
	/// Text of the key bound to this item's action, as the key-bind texts give it; "" when none.
	/// </summary>
	public string getKeyString()
	{
		// Looks the name up again on every call and keeps the latest result in m_szJVKey.
		m_szJVKey = KeyBindInfo.GetKeyNameByJvkey(m_virtualKey);
		return m_szJVKey;
	}

    KeyCode m_lastkcode;
}
