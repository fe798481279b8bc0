/*
 * Keeps one shared record of each ally's face appearance and relays face animation requests to
 * every registered IGameFace handler. The first instance registers itself in Awake and clears the
 * static reference in OnDestroy, while any later copy removes its own component. Appearances are
 * stored per ally id and broadcast only when the value changes. Queries fan out to the handlers
 * and return the first positive duration or the first handler reporting playback. Handlers receive
 * nothing until added with AddFaceHandler.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameHudFaces : MonoBehaviour
{
	public static GameHudFaces s_instance = null;

	private List<IGameFace> m_handlers = new List<IGameFace>();
	private TAspectosCaras3D[] m_faceAppearances;
	
	public void Awake ()
	{
		if (s_instance == null) {
			s_instance = this;
		} else if (s_instance != this) {
			// Destroy(this) removes only this component, not its GameObject.
			Destroy (this);
		}
	}

	public void Start ()
	{
		// Skipped if SetFaceAppearance already built the array before Start, so appearances set
		// that early are kept.
		if (m_faceAppearances == null) {
			ResetFaceAppearance ();
		}
	}

	public void OnDestroy ()
	{
		if (s_instance == this) {
			s_instance = null;
		}
	}

	public static GameHudFaces Instance ()
	{
		return s_instance;
	}

	public void ResetFaceAppearance ()
	{
		// Fourteen slots let ally ids 1 to 13 index the array directly; slot 0 is only ever
		// written here.
		m_faceAppearances = new TAspectosCaras3D[14];
		for (int ii = 0; ii < m_faceAppearances.Length; ++ii) {
			m_faceAppearances [ii] = TAspectosCaras3D.ASPECTO_CARA_NORMAL;
		}
	}
	
	public void SetFaceAppearance (IdAliado.Val anAlliedId, TAspectosCaras3D anAppearance)
	{
		if (anAlliedId == IdAliado.Val.ID_SKULL) {
			Debug.Log ("[SetFaceAppearance] Set Skull");
		}
		
		// Ids outside 1 to 13 are ignored silently; the array is created lazily in case this runs
		// before Start.
		if ((int)anAlliedId >= 1 && (int)anAlliedId <= 13) {
			if (m_faceAppearances == null) {
				ResetFaceAppearance ();
			}
			int index = (int)anAlliedId;
			// Handlers hear only real changes: setting the same appearance twice notifies nothing
			// the second time.
			if (m_faceAppearances [index] != anAppearance) {
				m_faceAppearances [index] = anAppearance;
				foreach (IGameFace handler in m_handlers) {
					handler.AppearanceChanged (anAlliedId, anAppearance);
				}
			}
		}
	}
	
	public TAspectosCaras3D GetFaceAppearance (IdAliado.Val anAlliedId)
	{
		if (m_faceAppearances != null && (int)anAlliedId >= 1 && (int)anAlliedId <= 13) {
			int index = (int)anAlliedId;
			return m_faceAppearances [index];
		}
		// Out-of-range ids and an array not yet created both read as the normal face.
		return TAspectosCaras3D.ASPECTO_CARA_NORMAL;
	}

	/*C Functions' Bridge */
	public float GetAnimationDuration (IdAliado.Val anAlliedId, FaceAnimationIndex anAnimation)
	{
		// With a console handler present but no current character, no handler is asked and the
		// duration is 0.
		if(ConsoleInteractionHandler.Instance!= null && ConsoleInteractionHandler.Instance.currentCharacterBicho == null )
		return 0.0f;

		foreach (IGameFace handler in m_handlers) {
			float duration = handler.GetAnimationDuration (anAlliedId, anAnimation);
			// Handlers are tried in registration order and the first positive duration wins, e.g.
			// handlers returning 0 then 1.5 give 1.5.
			if (duration > 0.0f) {
				return duration;
			}
		}
		return 0.0f;
	}

	public bool IsFaceAnimating (IdAliado.Val aCharacterId)
	{
		foreach (IGameFace handler in m_handlers) {
			if (handler.IsPlayingAnimation (aCharacterId)) {
				return true;
			}
		}
		return false;
	}
	
	public void PlayFaceAnimation (IdAliado.Val aCharacterId, FaceAnimationIndex anAnimation)
	{
		foreach (IGameFace handler in m_handlers) {
			 handler.PlayAnimation (aCharacterId, anAnimation);
		}
	}

	public void StopFaceAnimation (IdAliado.Val aCharacterId)
	{
		foreach (IGameFace handler in m_handlers) {
			handler.StopAnimation (aCharacterId);
		}
	}

	public void AddFaceHandler (IGameFace aHandler)
	{
		// Duplicates are skipped so a handler is never called twice per broadcast.
		if (!m_handlers.Contains (aHandler)) {
			m_handlers.Add (aHandler);
		}
	}
	
	public void RemoveFaceHandler (IGameFace aHandler)
	{
		if (m_handlers.Contains (aHandler)) {
			m_handlers.Remove (aHandler);
		}
	}
}
