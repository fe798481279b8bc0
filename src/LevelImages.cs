/*
 * Maps a directory and mission pair to a level image through a singleton whose entries are set in
 * the inspector.
 */
using System;
using UnityEngine;

public class LevelImages : MonoBehaviour
{
	[Serializable]
	public class Entry
	{
		public string m_directory;

		public string m_mission;

		public Sprite m_levelImage;
	}

	public Entry[] m_levels;

	private static LevelImages s_instance;

	public void Awake()
	{
		// The first instance persists across scene loads; later ones remove only their component.
		if (s_instance == null)
		{
			s_instance = this;
			UnityEngine.Object.DontDestroyOnLoad(this);
		}
		else
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	public static Sprite FindImage(string aDirectory, string aMission)
	{
		if ((bool)s_instance && s_instance.m_levels != null)
		{
			for (int i = 0; i < s_instance.m_levels.Length; i++)
			{
				// Both names match case-insensitively, and the first matching entry wins. Null is
				// returned when nothing matches or no instance exists.
				if (string.Compare(aDirectory, s_instance.m_levels[i].m_directory, ignoreCase: true) == 0 && string.Compare(aMission, s_instance.m_levels[i].m_mission, ignoreCase: true) == 0)
				{
					return s_instance.m_levels[i].m_levelImage;
				}
			}
		}
		return null;
	}
}
