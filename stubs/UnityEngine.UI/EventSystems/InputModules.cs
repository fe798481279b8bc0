// Stand-in for UnityEngine.EventSystems (Unity UI): BaseInput, BaseInputModule, StandaloneInputModule.
namespace UnityEngine.EventSystems
{
	public class BaseInput : UIBehaviour
	{
		public virtual Vector2 mousePosition => Input.mousePosition;
		public virtual bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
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

	// Sends submit, cancel and move to the selected object from the named buttons and axes.
	// No raycaster finds anything, so pointer events are not sent from here.
	public class StandaloneInputModule : BaseInputModule
	{
		public string m_HorizontalAxis = "Horizontal";
		public string m_VerticalAxis = "Vertical";
		public string m_SubmitButton = "Submit";
		public string m_CancelButton = "Cancel";

		Vector2 m_LastMove;

		public string horizontalAxis { get => m_HorizontalAxis; set => m_HorizontalAxis = value; }
		public string verticalAxis { get => m_VerticalAxis; set => m_VerticalAxis = value; }
		public string submitButton { get => m_SubmitButton; set => m_SubmitButton = value; }
		public string cancelButton { get => m_CancelButton; set => m_CancelButton = value; }

		public override void Process()
		{
			if (eventSystem == null || !eventSystem.sendNavigationEvents)
				return;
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
	}
}
