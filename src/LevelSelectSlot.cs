/*
 * Level-select button: Start shows the level's image and the GameObject's name, and OnPressed
 * stores this slot's directory and mission in LevelSelect before loading the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectSlot : MonoBehaviour
{
	public string m_directory;

	public string m_mission;

	public Image m_thumbnail;

	public Text m_label;

	public void Start()
	{
		if ((bool)m_thumbnail)
		{
			m_thumbnail.sprite = LevelImages.FindImage(m_directory, m_mission);
		}
		if ((bool)m_label)
		{
			m_label.text = base.name;
		}
	}

	public void OnPressed()
	{
		LevelSelect.SetForLevelSelect();
		LevelSelect.s_mapFolder = m_directory;
		LevelSelect.s_mapMission = m_mission;
		SceneLoad.loadGame();
	}
}
