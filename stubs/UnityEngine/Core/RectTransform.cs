// Stand-in for UnityEngine (engine core): RectTransform, the rectangle layout of UI objects.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);


		internal override void TakeOver(Transform old)
		{
			base.TakeOver(old);
			var p = Reference();
			m_AnchoredPosition = new Vector2(old.m_LocalPosition.x - p.x, old.m_LocalPosition.y - p.y);
		}

		RectTransform ParentRect => m_Parent as RectTransform;
		// Where the anchors put the pivot in the parent's space, before anchoredPosition.
		Vector2 Reference()
		{
			var pr = ParentRect;
			if (pr == null) return Vector2.zero;
			var r = pr.rect;
			var a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
			return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
		}

		public override Vector3 localPosition
		{
			get { var p = Reference(); return new Vector3(p.x + m_AnchoredPosition.x, p.y + m_AnchoredPosition.y, m_LocalPosition.z); }
			set { var p = Reference(); m_AnchoredPosition = new Vector2(value.x - p.x, value.y - p.y); m_LocalPosition = value; hasChanged = true; }
		}
		public Vector2 anchoredPosition { get => m_AnchoredPosition; set { m_AnchoredPosition = value; hasChanged = true; } }
		public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
		public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
		public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

		public Rect rect
		{
			get
			{
				var pr = ParentRect;
				var size = m_SizeDelta;
				if (pr != null) { var ps = pr.rect.size; size += Vector2.Scale(ps, m_AnchorMax - m_AnchorMin); }
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 offsetMin
		{
			get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
			set
			{
				var d = value - offsetMin;
				m_SizeDelta -= d;
				m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
			}
		}
		public Vector2 offsetMax
		{
			get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
			set
			{
				var d = value - offsetMax;
				m_SizeDelta += d;
				m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
			}
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float a = end ? 1f : 0f;
			var amin = m_AnchorMin; amin[axis] = a; m_AnchorMin = amin;
			var amax = m_AnchorMax; amax[axis] = a; m_AnchorMax = amax;
			var sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
			var ap = m_AnchoredPosition;
			ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
			m_AnchoredPosition = ap;
		}
	}
}
