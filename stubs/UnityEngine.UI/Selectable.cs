// Stand-in for UnityEngine.UI.Selectable (Unity UI): interactable state, navigation, selection and pointer state.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[System.Serializable]
	public struct Navigation
	{
		[System.Flags]
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }

		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}

	[System.Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color selectedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color32(255, 255, 255, 255),
			highlightedColor = new Color32(245, 245, 245, 255),
			pressedColor = new Color32(200, 200, 200, 255),
			selectedColor = new Color32(245, 245, 245, 255),
			disabledColor = new Color32(200, 200, 200, 128),
			colorMultiplier = 1f,
			fadeDuration = 0.1f
		};
	}

	[System.Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
	}

	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] SpriteState m_SpriteState;
		[SerializeField] bool m_Interactable = true;

		protected bool isPointerInside { get; set; }
		protected bool isPointerDown { get; set; }
		protected bool hasSelection { get; set; }


		public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
		public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
		public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }

		public bool interactable
		{
			get => m_Interactable;
			set
			{
				// This stub only records state, here and in every handler below, and applies no
				// color or sprite transition, unlike Unity's Selectable.
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		// Interactable unless a CanvasGroup above it (up to one that ignores its parents) says otherwise.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>())
			{
				if (!g.interactable)
					return false;
				if (g.ignoreParentGroups)
					break;
			}
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Selectables.Add(this);
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				hasSelection = true;
		}

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			isPointerInside = isPointerDown = hasSelection = false;
			base.OnDisable();
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				isPointerDown = false;
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			Selectable next = null;
			switch (eventData.moveDir)
			{
				case MoveDirection.Right: next = FindSelectableOnRight(); break;
				case MoveDirection.Up: next = FindSelectableOnUp(); break;
				case MoveDirection.Left: next = FindSelectableOnLeft(); break;
				case MoveDirection.Down: next = FindSelectableOnDown(); break;
			}
			if (next != null && next.IsActive())
			{
				eventData.Use();
				next.Select();
			}
		}

		/// <summary>
		/// Unity rotates these directions by the object's rotation, while this stub uses fixed
		/// world axes.
		/// </summary>
		public virtual Selectable FindSelectableOnLeft() => FindOn(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, new Vector3(-1, 0, 0));
		public virtual Selectable FindSelectableOnRight() => FindOn(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, new Vector3(1, 0, 0));
		public virtual Selectable FindSelectableOnUp() => FindOn(m_Navigation.selectOnUp, Navigation.Mode.Vertical, new Vector3(0, 1, 0));
		public virtual Selectable FindSelectableOnDown() => FindOn(m_Navigation.selectOnDown, Navigation.Mode.Vertical, new Vector3(0, -1, 0));

		Selectable FindOn(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return explicitTarget;
			return (m_Navigation.mode & axis) != 0 ? FindSelectable(dir) : null;
		}

		// The nearest other navigable selectable whose position lies ahead in that world direction.
		public Selectable FindSelectable(Vector3 dir)
		{
			// Unity measures from the point on this rect's edge toward dir to each candidate's
			// rect center, while this stub uses the transforms' positions.
			Vector3 pos = transform.position;
			Selectable best = null;
			float bestScore = float.NegativeInfinity;
			foreach (Selectable sel in s_Selectables)
			{
				if (sel == this || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
					continue;
				Vector3 v = sel.transform.position - pos;
				float dot = Vector3.Dot(dir, v);
				if (dot <= 0)
					continue;
				float score = dot / v.sqrMagnitude;
				if (score > bestScore)
				{
					bestScore = score;
					best = sel;
				}
			}
			return best;
		}
	}
}
