// Stand-in for UnityEngine.UI (Unity UI) layout: layout groups, LayoutElement, AspectRatioFitter, LayoutRebuilder; they hold their settings.
// A vertical layout group stacks its active children top down each frame (their rectangles' heights and the spacing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		protected RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;
		[SerializeField] protected bool m_ChildForceExpandWidth = true;
		[SerializeField] protected bool m_ChildForceExpandHeight = true;
		[SerializeField] protected bool m_ChildControlWidth = true;
		[SerializeField] protected bool m_ChildControlHeight = true;

		public float spacing { get => m_Spacing; set => m_Spacing = value; }
	}


	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected virtual void LateUpdate()
		{
			float y = 0;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf)
					continue;
				float height = child is RectTransform r ? r.rect.height : 0;
				child.localPosition = new Vector3(0, y - height / 2, 0);
				y -= height + m_Spacing;
			}
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
		public enum Axis { Horizontal, Vertical }
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		[SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;
		[SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
		[SerializeField] protected int m_ConstraintCount = 2;

		public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
	}

	public class LayoutElement : UIBehaviour
	{
		[SerializeField] bool m_IgnoreLayout;
		[SerializeField] float m_MinWidth = -1;
		[SerializeField] float m_MinHeight = -1;
		[SerializeField] float m_PreferredWidth = -1;
		[SerializeField] float m_PreferredHeight = -1;
		[SerializeField] float m_FlexibleWidth = -1;
		[SerializeField] float m_FlexibleHeight = -1;

		public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

		[SerializeField] AspectMode m_AspectMode = AspectMode.None;
		[SerializeField] float m_AspectRatio = 1;

		public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
	}

	public static class LayoutRebuilder
	{
		// Nothing is laid out or drawn, so there is no layout to rebuild.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
