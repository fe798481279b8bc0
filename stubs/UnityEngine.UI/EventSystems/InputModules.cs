// Stand-in for UnityEngine.EventSystems (Unity UI): BaseInput, BaseInputModule, StandaloneInputModule.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class BaseInput : UIBehaviour
	{
		public virtual Vector2 mousePosition => Input.mousePosition;
		public virtual bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
		public virtual bool GetMouseButtonUp(int button) => Input.GetMouseButtonUp(button);
		public virtual bool GetButtonDown(string buttonName) => Input.GetButtonDown(buttonName);
		public virtual float GetAxisRaw(string axisName) => Input.GetAxisRaw(axisName);
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		BaseInput m_DefaultInput;
		BaseInput m_InputOverride;
		EventSystem m_EventSystem;

		protected EventSystem eventSystem => m_EventSystem;

		public BaseInput inputOverride { get => m_InputOverride; set => m_InputOverride = value; }

		public BaseInput input
		{
			get
			{
				if (m_InputOverride != null)
					return m_InputOverride;
				if (m_DefaultInput == null)
				{
					foreach (BaseInput b in GetComponents<BaseInput>())
						if (b != null && b.GetType() == typeof(BaseInput))
						{
							m_DefaultInput = b;
							break;
						}
					if (m_DefaultInput == null)
						m_DefaultInput = gameObject.AddComponent<BaseInput>();
				}
				return m_DefaultInput;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_EventSystem = GetComponent<EventSystem>();
			if (m_EventSystem != null)
				m_EventSystem.UpdateModules();
		}

		protected override void OnDisable()
		{
			if (m_EventSystem != null)
				m_EventSystem.UpdateModules();
			base.OnDisable();
		}

		public abstract void Process();
		public virtual void ActivateModule() { }
		public virtual void DeactivateModule() { }
		public virtual bool IsPointerOverGameObject(int pointerId) => false;
	}

	// Sends submit, cancel and move to the selected object from the named buttons and axes, and the
	// pointer's enter, exit, down, up and click to the object under it (see EventSystem.RaycastAll).
	public class StandaloneInputModule : BaseInputModule
	{
		public string m_HorizontalAxis = "Horizontal";
		public string m_VerticalAxis = "Vertical";
		public string m_SubmitButton = "Submit";
		public string m_CancelButton = "Cancel";

		Vector2 m_LastMove;
		GameObject m_PointerEnter;
		readonly GameObject[] m_PointerPress = new GameObject[3];
		readonly List<RaycastResult> m_RaycastResults = new List<RaycastResult>();

		public string horizontalAxis { get => m_HorizontalAxis; set => m_HorizontalAxis = value; }
		public string verticalAxis { get => m_VerticalAxis; set => m_VerticalAxis = value; }
		public string submitButton { get => m_SubmitButton; set => m_SubmitButton = value; }
		public string cancelButton { get => m_CancelButton; set => m_CancelButton = value; }

		/// <summary>
		/// This stub ignores pointerId and reports only whether the last raycast hit anything,
		/// while Unity looks up that pointer's own data.
		/// </summary>
		public override bool IsPointerOverGameObject(int pointerId) => m_PointerEnter != null;

		public override void Process()
		{
			if (eventSystem == null)
				return;
			// Unity sends update-selected even with navigation events off and tries move before
			// submit, while this stub sends it only with navigation on and handles submit and
			// cancel before move.
			if (eventSystem.sendNavigationEvents)
				ProcessNavigation();
			ProcessMouse();
		}

		void ProcessNavigation()
		{
			GameObject selected = eventSystem.currentSelectedGameObject;
			if (selected == null)
				return;
			var data = new BaseEventData(eventSystem);
			ExecuteEvents.Execute(selected, data, ExecuteEvents.updateSelectedHandler);
			if (data.used)
				return;
			if (input.GetButtonDown(m_SubmitButton))
				ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
			if (input.GetButtonDown(m_CancelButton))
				ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
			if (data.used)
				return;
			// A move is sent when an axis is first pushed past the dead zone.
			var move = new Vector2(input.GetAxisRaw(m_HorizontalAxis), input.GetAxisRaw(m_VerticalAxis));
			// A move fires once per push with no repeat while the axis is held, unlike Unity's
			// module, which repeats moves at a set rate.
			bool pushed = Mathf.Abs(move.x) > 0.5f || Mathf.Abs(move.y) > 0.5f;
			bool wasPushed = Mathf.Abs(m_LastMove.x) > 0.5f || Mathf.Abs(m_LastMove.y) > 0.5f;
			m_LastMove = move;
			if (!pushed || wasPushed)
				return;
			var axis = new AxisEventData(eventSystem) { moveVector = move };
			if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
				axis.moveDir = move.x > 0 ? MoveDirection.Right : MoveDirection.Left;
			else
				axis.moveDir = move.y > 0 ? MoveDirection.Up : MoveDirection.Down;
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axis, ExecuteEvents.moveHandler);
		}

		// Enter and exit as the pointer's object changes; for each button, down (which selects) on
		// press, then up, and a click when it is released over the object that took the press.
		void ProcessMouse()
		{
			var data = new PointerEventData(eventSystem) { position = input.mousePosition };
			eventSystem.RaycastAll(data, m_RaycastResults);
			GameObject over = m_RaycastResults.Count > 0 ? m_RaycastResults[0].gameObject : null;
			// Unity stops exit and enter at the common ancestor of the old and new objects, while
			// this stub sends them up both whole chains, so a shared parent gets exit and then
			// enter.
			if (over != m_PointerEnter)
			{
				for (Transform t = m_PointerEnter != null ? m_PointerEnter.transform : null; t != null; t = t.parent)
					ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
				m_PointerEnter = over;
				for (Transform t = over != null ? over.transform : null; t != null; t = t.parent)
					ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
			}
			for (int button = 0; button < m_PointerPress.Length; button++)
			{
				data = new PointerEventData(eventSystem) { position = input.mousePosition, button = (PointerEventData.InputButton)button, clickCount = 1 };
				if (input.GetMouseButtonDown(button))
				{
					if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != eventSystem.currentSelectedGameObject)
						eventSystem.SetSelectedGameObject(null, data);
					m_PointerPress[button] = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
				}
				if (input.GetMouseButtonUp(button) && m_PointerPress[button] != null)
				{
					ExecuteEvents.Execute(m_PointerPress[button], data, ExecuteEvents.pointerUpHandler);
					if (m_PointerPress[button] == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
						ExecuteEvents.Execute(m_PointerPress[button], data, ExecuteEvents.pointerClickHandler);
					m_PointerPress[button] = null;
				}
			}
		}
	}
}
