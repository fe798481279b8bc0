// Stand-in for UnityEngine.UI (Unity UI) layout: layout groups, LayoutElement, AspectRatioFitter, LayoutRebuilder; they hold the settings the game sets.
// A vertical layout group stacks its active children top down each frame (their rectangles' heights and the spacing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;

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
	}

	public class LayoutElement : UIBehaviour
	{
		[SerializeField] float m_PreferredHeight = -1;

		public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		[SerializeField] float m_AspectRatio = 1;

		public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
	}

	public static class LayoutRebuilder
	{
		// Nothing is laid out or drawn, so there is no layout to rebuild.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
