/*
 * Plays menu audio. It sets the volume of the AudioSource on this GameObject and turns it on or
 * off for background music, and it starts one-shot effects on sources taken from OriginalGame,
 * using the open-menu clip when no other clip is given.
 */
using UnityEngine;

public class AudioUI : MonoBehaviour
{
	public AudioClip m_openMenuEffect;

	AudioSource _musicSrc;
	/// <summary>
	/// Gets the AudioSource on first use and caches it. Unity's null check treats a destroyed
	/// source as null, so the lookup runs again after that.
	/// </summary>
	AudioSource m_musicSrc => _musicSrc == null ? _musicSrc = GetComponent<AudioSource>() : _musicSrc;

	public void SetBackgroundMusicVolume(float aVol = -1.0f)
	{
		if (m_musicSrc)
		{
			// A negative argument, including the default of -1, uses the stored music volume
			// option instead.
			m_musicSrc.volume = (aVol >= 0.0f) ? aVol : OriginalGameOptions.MusicVolume;
		}
	}

	public void EnableBackgroundMusic(bool aSetting)
	{
		if (m_musicSrc != null)
		{
			SetBackgroundMusicVolume();
			m_musicSrc.enabled = aSetting;
		}
	}

	public void StartSoundEffect(AudioClip aClip = null)
	{
		// Each call takes a new handle from the SFX pool, so effects can overlap. Nothing plays
		// when no source is returned.
		AudioSource aSrc = OriginalGame.AudioHandleToAudioSource(OriginalGame.AllocAudioHandle(OriginalGame.VolumeType.Sfx));
		if (aSrc != null)
		{
			aSrc.clip = aClip != null ? aClip : m_openMenuEffect;
			aSrc.panStereo = 0.0f;
			aSrc.volume = OriginalGameOptions.SfxVolume;
			aSrc.loop = false;
			aSrc.Play();
		}
	}
}
