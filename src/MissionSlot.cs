/*
 * One level entry in the mission list. Populate fills in its image, texts and lock and complete
 * markers, and stores the level's folder and mission. Play does nothing while the slot is locked;
 * otherwise it plays the open sound, hands the stored values to LevelSelect and opens the
 * LoadLevel menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionSlot : MonoBehaviour
{
	public Image m_levelImage;
	public Text m_levelName;
	public Text m_levelNameLocked;
	public Text m_levelInfo;
	public GameObject m_lockImage;
	public GameObject m_completeImage;

	string m_levelFolder;
	string m_levelMission;
	bool m_locked;

	public void Populate(Sprite aImage, string aString, string aInfo, string aDirectory, string aMission, bool aLocked, bool aCompleted)
	{
		m_levelImage.sprite = aImage;
		m_levelName.text = aString;
		// A locked slot hides the info text and shows the localized locked label in place of the
		// name.
		m_levelInfo.text = (aLocked) ? "" : aInfo;
		m_locked = aLocked;
		m_lockImage.SetActive(m_locked);

		m_levelNameLocked.text = I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_LOCKED_LEVEL");
		m_levelName.gameObject.SetActive(!aLocked);
		m_levelNameLocked.gameObject.SetActive(aLocked);

		m_completeImage.SetActive(aCompleted);

		m_levelFolder = aDirectory;
		m_levelMission = aMission;
	}

	public void Play()
	{
		if (m_locked)
		{
			return;
		}

		// Requires an FEManager instance to exist.
		var feMng = FEManager.Instance();

		AudioUI audioepic = feMng.GetComponent<AudioUI>();
		if (audioepic)
		{
			audioepic.StartSoundEffect();
		}

		// This is the same sequence FEManager's new-game path uses, with this slot's folder and
		// mission in place of TU01.
		LevelSelect.SetForLevelLoad();
		LevelSelect.s_mapFolder = m_levelFolder;
		LevelSelect.s_mapMission = m_levelMission;

		FEManager.Instance().OpenMenuByName("LoadLevel");
	}
}
