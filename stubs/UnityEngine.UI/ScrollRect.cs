// Stand-in for UnityEngine.UI.ScrollRect and InputField (Unity UI): scroll position from the content and viewport rects.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[System.Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public RectTransform content { get => m_Content; set => m_Content = value; }

		RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}

		public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
		public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

		// The content's lower edge and the part of it that the view hides, along an axis, in the view's space
		// (the content a child of the view, unscaled): 0 is the content's bottom/left edge at the view's, 1 its top/right.
		bool Extents(int axis, out float contentMin, out float viewMin, out float hidden)
		{
			contentMin = viewMin = hidden = 0;
			if (m_Content == null || viewRect == null)
				return false;
			Rect c = m_Content.rect, v = viewRect.rect;
			contentMin = m_Content.localPosition[axis] + (axis == 0 ? c.xMin : c.yMin);
			viewMin = axis == 0 ? v.xMin : v.yMin;
			hidden = (axis == 0 ? c.width - v.width : c.height - v.height);
			return true;
		}

		float GetNormalizedPosition(int axis)
		{
			if (!Extents(axis, out float contentMin, out float viewMin, out float hidden))
				return 0;
			if (hidden <= 0)
				return viewMin > contentMin ? 1 : 0;
			return (viewMin - contentMin) / hidden;
		}

		void SetNormalizedPosition(float value, int axis)
		{
			if (!Extents(axis, out float contentMin, out float viewMin, out float hidden))
				return;
			float delta = viewMin - value * hidden - contentMin;
			if (Mathf.Abs(delta) > 0.01f)
			{
				Vector3 local = m_Content.localPosition;
				local[axis] += delta;
				m_Content.localPosition = local;
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}
	}

	public class InputField : Selectable
	{
	}
}
