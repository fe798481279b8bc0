// Stand-in for UnityEngine.EventSystems (Unity UI): event data, raycast results and the handler interfaces.

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
	public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

	public enum MoveDirection { Left, Up, Right, Down, None }

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;
		/// <summary>
		/// This stub has no Reset, so a used event stays used, while Unity's event data can be
		/// reset for reuse.
		/// </summary>
		public bool used { get; private set; }

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

		public void Use() { used = true; }
		public GameObject selectedObject
		{
			get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class AxisEventData : BaseEventData
	{
		public Vector2 moveVector;
		public MoveDirection moveDir;
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public int pointerId;
		public Vector2 position;
		public InputButton button;
		public int clickCount;

		// The camera of the raycaster that found the pressed object; no raycaster finds anything, so there is none.
		public Camera pressEventCamera => null;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		/// <summary>
		/// Only the hit object is kept, while Unity's RaycastResult also carries distance, module
		/// and screen position.
		/// </summary>
		public GameObject gameObject;
	}
}
