/*
 * Relays tile hover and click events to HUD_Inventory together with the panel that owns this grid,
 * which SetParent reads from the given transform. Controller clicks go through a short coroutine
 * that pauses UI navigation around the click.
 */
using UnityEngine;

public class InventoryGridParent : MonoBehaviour
{
	private Transform m_parent;
	private HUD_InventoryPanel m_parentPanel;

	public void SetParent(Transform aParent)
	{
		m_parent = aParent;
		m_parentPanel = m_parent.GetComponent<HUD_InventoryPanel>();
	}

	public HUD_InventoryPanel getParentPanel()
	{
		return m_parentPanel;
	}

	public void OnHighlightGrid(Vector2Int aGridRef)
	{
		HUD_Inventory.Instance().OnHighlightGrid(aGridRef, m_parentPanel);
	}

	public void OnUnHighlightGrid(Vector2Int aGridRef)
	{
		HUD_Inventory.Instance().OnUnHighlightGrid(aGridRef, m_parentPanel);
	}

	public void OnLeftClickGrid(Vector2Int aGridRef)
	{
		HUD_Inventory.Instance().OnLeftClickGrid(aGridRef, m_parentPanel, true);
	}

	public void ClickThis(InventoryTile tile)
	{
		base.StopAllCoroutines();
		base.StartCoroutine(this.ugh(tile));
	}

	/// <summary>
	/// With a controller connected, navigation events are switched off from 0.05 s before the click
	/// until 0.05 s after it; without a controller nothing happens.
	/// </summary>
	private System.Collections.IEnumerator ugh(InventoryTile t)
	{
		if (InputManager.isControllerConnected())
		{
			Debug.Log("[ADF] Inventory Grid Parent UGH --> " + t.name);
			UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = false;
			yield return new WaitForSeconds(0.05f);
			HUD_Inventory.Instance().OnLeftClickGrid(t.GetGridRef(), m_parentPanel, true);
			yield return new WaitForSeconds(0.05f);
			UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = true;
		}
		yield break;
	}

	/// <summary>
	/// Turns navigation back on, because a coroutine stopped mid-wait would otherwise leave it off.
	/// </summary>
	private void OnDisable()
	{
		base.StopAllCoroutines();
		UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = true;
	}
}
