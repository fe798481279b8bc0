// Stand-in for UnityEngine (animation): Animator, AnimationClip, AnimationCurve, Keyframe, RuntimeAnimatorController. Parameters and state are held; curves evaluate for real; nothing is posed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	public class Motion : Object { }

	public sealed class AnimationClip : Motion
	{
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash, shortNameHash;
		public float normalizedTime, length, speed;
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public AnimatorCullingMode cullingMode;

		Dictionary<int, object> m_params = new Dictionary<int, object>();
		protected internal override Object InstantiateCopy() { var a = (Animator)base.InstantiateCopy(); a.m_params = new Dictionary<int, object>(m_params); return a; }
		int m_state;
		string m_stateName;
		float m_normalizedTime;
		bool m_playback = true;

		public static int StringToHash(string name)
		{
			// A stable hash of the name (FNV-1a), standing in for the engine's.
			unchecked { uint h = 2166136261; foreach (char c in name ?? "") { h ^= c; h *= 16777619; } return (int)h; }
		}

		/// <summary>
		/// Parameters are only stored, and unlike Unity no transition ever reads them to change
		/// state.
		/// </summary>
		public void SetBool(string name, bool value) => m_params[StringToHash(name)] = value;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_stateName = stateName; Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (stateNameHash != m_state) { m_state = stateNameHash; m_normalizedTime = 0f; if (m_stateName != null && StringToHash(m_stateName) != stateNameHash) m_stateName = null; }
			if (!float.IsNegativeInfinity(normalizedTime)) m_normalizedTime = normalizedTime;
			m_playback = true;
		}
		public void StopPlayback() => m_playback = false;
		/// <summary>
		/// This stub has no transitions, so this is always false, whereas Unity reports whether the
		/// layer is mid-transition.
		/// </summary>
		public bool IsInTransition(int layerIndex) => false;

		float StateLength()
		{
			var clip = m_stateName == null || runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == m_stateName);
			return clip != null && clip.length > 0f ? clip.length : 1f;
		}
		// Advances the current state's time; the frame loop does not call it, the callers do.
		public void Update(float deltaTime) { if (m_playback) m_normalizedTime += deltaTime * speed / StateLength(); }
		/// <summary>
		/// The layer index is ignored, and fullPathHash equals shortNameHash, while in Unity the
		/// full path hash also covers the layer name.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
			=> new AnimatorStateInfo { fullPathHash = m_state, shortNameHash = m_state, normalizedTime = m_normalizedTime, length = StateLength(), speed = speed };
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { if (keys != null) m_keys.AddRange(keys.OrderBy(k => k.time)); }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}

		// Cubic Hermite between the two keys around the time, clamped at the ends.
		public float Evaluate(float time)
		{
			if (m_keys.Count == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			Keyframe last = m_keys[m_keys.Count - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_keys[i].time < time) i++;
			Keyframe a = m_keys[i - 1], b = m_keys[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
