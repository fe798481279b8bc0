// Stand-in for LeanTween (DentedPixel): tweens advance with the engine's frame loop, driven from the
// Update of a hidden LeanTween object, and call their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	notUsed,
	linear,
	easeOutQuad,
	easeInCirc,
	easeOutCirc,
	easeInOutCirc,
	easeInBack,
	easeOutBack,
	easeOutSine,
	easeInBounce,
	animationCurve
}

public class LTDescr
{
	internal GameObject m_target;
	internal bool m_hasTarget;
	internal float m_time;
	internal float m_passed;
	internal float m_delay;
	internal int m_direction = 1;
	internal bool m_pingPong;
	internal bool m_started;
	internal float m_from, m_to = 1f; // what onUpdate is handed: the value of a value tween, else the eased ratio
	internal Func<Action<float>> m_init; // reads the start state, returns what applies an eased ratio
	internal Action<float> m_apply;
	internal LeanTweenType m_ease = LeanTweenType.linear;
	internal AnimationCurve m_curve;
	internal Action m_onStart, m_onComplete;
	internal Action<float> m_onUpdate;

	public LTDescr setEase(LeanTweenType easeType) { m_ease = easeType; return this; }
	public LTDescr setEase(AnimationCurve easeCurve) { m_ease = LeanTweenType.animationCurve; m_curve = easeCurve; return this; }
	public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
	public LTDescr setEaseOutSine() { return setEase(LeanTweenType.easeOutSine); }
	public LTDescr setEaseInBounce() { return setEase(LeanTweenType.easeInBounce); }
	public LTDescr setDelay(float delay) { m_delay = delay; return this; }
	public LTDescr setOnStart(Action onStart) { m_onStart = onStart; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { m_onUpdate = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { m_onComplete = onComplete; return this; }
	// Runs to the end and back again for ever, until cancelled.
	public LTDescr setLoopPingPong() { m_pingPong = true; return this; }

	internal float Ease(float t)
	{
		const float s = 1.70158f;
		switch (m_ease)
		{
			case LeanTweenType.easeOutQuad: return -t * (t - 2f);
			case LeanTweenType.easeInCirc: return -(Mathf.Sqrt(1f - t * t) - 1f);
			case LeanTweenType.easeOutCirc: t -= 1f; return Mathf.Sqrt(1f - t * t);
			case LeanTweenType.easeInOutCirc:
				t *= 2f;
				if (t < 1f)
					return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f);
				t -= 2f;
				return 0.5f * (Mathf.Sqrt(1f - t * t) + 1f);
			case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case LeanTweenType.easeInBounce: return 1f - BounceOut(1f - t);
			case LeanTweenType.animationCurve: return m_curve != null ? m_curve.Evaluate(t) : t;
			default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f)
			return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	// Advances by dt seconds; true once the tween has finished.
	internal bool Advance(float dt)
	{
		if (m_delay > 0f)
		{
			m_delay -= dt;
			if (m_delay > 0f)
				return false;
			dt = -m_delay;
		}
		if (!m_started)
		{
			m_started = true;
			m_onStart?.Invoke();
			m_apply = m_init?.Invoke();
		}
		m_passed += dt * m_direction;
		bool end = false;
		if (m_passed >= m_time)
		{
			m_passed = m_time;
			end = true;
			if (m_pingPong)
				m_direction = -1;
		}
		else if (m_passed <= 0f && m_direction < 0)
		{
			m_passed = 0f;
			m_direction = 1;
		}
		float ratio = Ease(m_time > 0f ? m_passed / m_time : 1f);
		m_apply?.Invoke(ratio);
		m_onUpdate?.Invoke(m_from + (m_to - m_from) * ratio);
		return end && !m_pingPong;
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	static LeanTween s_driver;

	void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr d in s_tweens.ToArray())
		{
			if (!s_tweens.Contains(d))
				continue; // cancelled by an earlier callback this frame
			if (d.m_hasTarget && d.m_target == null)
			{
				s_tweens.Remove(d); // its object was destroyed
				continue;
			}
			if (d.Advance(dt))
			{
				s_tweens.Remove(d);
				d.m_onComplete?.Invoke();
			}
		}
	}

	static LTDescr Add(GameObject target, float time, Func<Action<float>> init)
	{
		if (s_driver == null)
		{
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			s_driver = go.AddComponent<LeanTween>();
		}
		LTDescr d = new LTDescr { m_target = target, m_hasTarget = target != null, m_time = time, m_init = init };
		s_tweens.Add(d);
		return d;
	}

	static LTDescr TweenVector(GameObject go, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
	{
		return Add(go, time, () =>
		{
			Vector3 from = get();
			return r => set(from + (to - from) * r);
		});
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr d = Add(gameObject, time, null);
		d.m_from = from;
		d.m_to = to;
		return d;
	}

	public static LTDescr value(float from, float to, float time)
	{
		return value(null, from, to, time);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return TweenVector(gameObject, () => t.localScale, v => t.localScale = v, to, time);
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return scale(rectTrans.gameObject, to, time);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return TweenVector(gameObject, () => t.localPosition, v => t.localPosition = v, to, time);
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return TweenVector(gameObject, () => t.localPosition, v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z),
			new Vector3(to, 0f, 0f), time);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return TweenVector(gameObject, () => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z),
			new Vector3(0f, to, 0f), time);
	}

	// Moves the anchored position of a UI element.
	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		return TweenVector(rectTrans.gameObject, () => rectTrans.anchoredPosition, v => rectTrans.anchoredPosition = v, to, time);
	}

	public static LTDescr moveY(RectTransform rectTrans, float to, float time)
	{
		return TweenVector(rectTrans.gameObject, () => rectTrans.anchoredPosition,
			v => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, v.y), new Vector3(0f, to, 0f), time);
	}

	public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
	{
		return TweenVector(rectTrans.gameObject, () => rectTrans.sizeDelta, v => rectTrans.sizeDelta = v, to, time);
	}

	// Turns the object by add degrees about its local axis, on top of its rotation at the start.
	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		Transform t = gameObject.transform;
		float len = Mathf.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
		return Add(gameObject, time, () =>
		{
			Quaternion from = t.localRotation;
			return r =>
			{
				float half = add * r * Mathf.Deg2Rad * 0.5f, k = Mathf.Sin(half) / len;
				t.localRotation = from * new Quaternion(axis.x * k, axis.y * k, axis.z * k, Mathf.Cos(half));
			};
		});
	}

	// Turns the object's z angle to the given one, the short way round.
	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () =>
		{
			float from = t.eulerAngles.z;
			float diff = ((to - from) % 360f + 540f) % 360f - 180f;
			return r => t.eulerAngles = new Vector3(t.eulerAngles.x, t.eulerAngles.y, from + diff * r);
		});
	}

	// Tints the UI graphic (image, raw image, text) of the object.
	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		// In this stub a GameObject's tween tints only a UI Graphic on it, and an object without
		// one is left unchanged. LeanTween's color(GameObject) tints the object's renderer
		// (material or sprite colour) instead, and its color(RectTransform) is the call that tints
		// the UI Graphic.
		return Add(gameObject, time, () =>
		{
			Graphic g = gameObject.GetComponent<Graphic>();
			if (g == null)
				return null;
			Color from = g.color;
			return r => g.color = from + (to - from) * r;
		});
	}

	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		return color(rectTrans.gameObject, to, time);
	}

	public static void cancel(GameObject gameObject)
	{
		s_tweens.RemoveAll(d => d.m_hasTarget && d.m_target == gameObject);
	}

	public static void cancel(RectTransform rectTrans)
	{
		cancel(rectTrans.gameObject);
	}

	public static void cancelAll()
	{
		s_tweens.Clear();
	}
}
