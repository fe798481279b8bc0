/*
 * Toggles m_container on each backquote key release, except while an inventory item is being moved
 * or, in public beta, while the issue report UI is open.
 */
using UnityEngine;

public class HUDCommonHotkeys : MonoBehaviour
{
	public GameObject m_container;

	private void Update()
	{
		if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
		{
			return;
		}
		if (Input.GetKeyUp(KeyCode.BackQuote))
		{
			if (HUD_Inventory.Instance().isItemMoving())
			{
				return;
			}
			if (m_container.activeSelf)
			{
				m_container.SetActive(value: false);
			}
			else
			{
				m_container.SetActive(value: true);
			}
		}
	}
}
