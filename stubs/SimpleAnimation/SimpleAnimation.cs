// Stand-in for SimpleAnimation (the playable-based player of animation clips, as the game's models use it):
// clips are added as states whose time runs with the frame loop by their speed, looping or ending by
// wrap mode. Poses are not evaluated: nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SimpleAnimation.StateAnimator))]
public class SimpleAnimation : MonoBehaviour
{
	public class State
	{
		public string m_name;
		public AnimationClip m_clip;
		public float m_clipLength;
		public bool m_enabled;
		public float m_playSpeed = 1f;
		public WrapMode m_wrapMode;
		float m_time;

		public float GetTime() { return m_time; }
		public void SetTime(float time) { m_time = time; }
		public float GetNormalizedTime() { return m_clipLength > 0f ? m_time / m_clipLength : 1f; }
		public void SetNormalizedTime(float normalizedTime) { m_time = normalizedTime * m_clipLength; }
		public void SetPlaySpeed(float speed) { m_playSpeed = speed; }
		// Sets how fast it plays, keeping the direction it plays in.
		public void ChangePlaySpeed(float speed) { m_playSpeed = m_playSpeed < 0f ? -Mathf.Abs(speed) : Mathf.Abs(speed); }
		public void SetWrapMode(WrapMode wrapMode) { m_wrapMode = wrapMode; }

		// Stopping rewinds the state.
		public void Stop()
		{
			m_enabled = false;
			m_time = 0f;
		}

		internal void Advance(float deltaTime)
		{
			if (!m_enabled)
				return;
			m_time += deltaTime * m_playSpeed;
			if (m_wrapMode == WrapMode.Loop)
			{
				if (m_clipLength > 0f)
				{
					m_time %= m_clipLength;
					if (m_time < 0f)
						m_time += m_clipLength;
				}
			}
			else if ((m_playSpeed >= 0f && m_time >= m_clipLength) || (m_playSpeed < 0f && m_time < 0f))
			{
				Stop(); // played once to its end
			}
		}
	}

	// The graph that runs the states; m_runThisFrame asks it to run in the current frame even if it
	// would skip it. It runs every frame here, so the request is met and cleared at each run.
	public class SimpleAnimationPlayable
	{
		public bool m_runThisFrame;
	}

	// The animator of the object: updating it by hand runs the states by that time.
	public class StateAnimator : Animator
	{
		internal SimpleAnimation m_owner;

		public new void Update(float deltaTime)
		{
			if (m_owner != null)
				m_owner.Refresh(deltaTime);
			base.Update(deltaTime);
		}
	}

	readonly List<State> m_States = new List<State>();
	public SimpleAnimationPlayable m_Playable = new SimpleAnimationPlayable();
	public bool animatePhysics;

	public StateAnimator animator
	{
		get
		{
			StateAnimator a = GetComponent<StateAnimator>();
			if (a == null)
				a = gameObject.AddComponent<StateAnimator>();
			a.m_owner = this;
			return a;
		}
	}

	public AnimatorCullingMode cullingMode
	{
		get { return animator.cullingMode; }
		set { animator.cullingMode = value; }
	}

	public bool isPlaying
	{
		get { return m_States.Exists(s => s.m_enabled); }
	}

	public void AddClip(AnimationClip clip, string newName, WrapMode wrapMode)
	{
		State state = GetState(newName);
		if (state == null)
		{
			state = new State { m_name = newName };
			m_States.Add(state);
		}
		state.m_clip = clip;
		state.m_clipLength = clip.length;
		state.m_wrapMode = wrapMode;
	}

	public State GetState(string stateName)
	{
		return m_States.Find(s => s.m_name == stateName);
	}

	// Plays the state from where it stands (the start, unless it is already playing) and stops the others.
	public State Play(State state)
	{
		if (state == null)
			return null;
		foreach (State s in m_States)
			if (s != state && s.m_enabled)
				s.Stop();
		state.m_enabled = true;
		return state;
	}

	public State Play(string stateName)
	{
		State state = GetState(stateName);
		if (state == null)
			Debug.LogError("SimpleAnimation: no state named " + stateName);
		return Play(state);
	}

	// The fade itself only blends poses, which are not evaluated: the state takes over at once.
	public State CrossFade(string stateName, float fadeLength)
	{
		return Play(stateName);
	}

	// Runs the playing states by deltaTime seconds.
	public void Refresh(float deltaTime)
	{
		foreach (State s in m_States)
			s.Advance(deltaTime);
	}

	public void Sample()
	{
		// Evaluates the pose at the states' current times: there is no skeleton to pose.
	}

	void Update()
	{
		Refresh(Time.deltaTime);
		m_Playable.m_runThisFrame = false;
	}
}
