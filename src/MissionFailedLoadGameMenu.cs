/*
 * Passes an Escape release or a right-click to the failed menu's back handler, if one is assigned.
 */
using UnityEngine;

public class MissionFailedLoadGameMenu : MonoBehaviour
{
	public MissionFailedMenu	m_mainMenu;

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetMouseButtonDown(1))
		{
			if (m_mainMenu)
			{
				m_mainMenu.OnBackPressed();
			}
		}
	}
}
