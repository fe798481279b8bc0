/*
 * Keeps a static reference to the PC mission extras and gives the desktop HUD prefab to the UI
 * manager.
 */
using UnityEngine;

public class MissionAdditionalPC : MonoBehaviour
{
	public enum PlatformAdditionalsPC
	{
		PauseMenuDesktop = 0,
		DesktopHUD = 1
	}

	[SerializeField]
	private GameObject[] m_platformAdditionals = null;

	private static MissionAdditionalPC s_instance;

	private void Awake()
	{
		s_instance = this;
	}

	public static MissionAdditionalPC Instance()
	{
		return s_instance;
	}

	public void SetupPlatformSpecific(GameUIManager uiManager)
	{
		// Index 1 matches PlatformAdditionalsPC.DesktopHUD, so the array needs at least two
		// entries.
		uiManager.m_hudPrefabDesktop = m_platformAdditionals[1];
	}
}
