// Stand-in for UnityEngine.UI (Unity UI): Button, Toggle, ToggleGroup, Slider; they hold their value and call their listeners.
// A slider moves by a step on Left/Right while selected, and takes the value at a pointer press on its rectangle.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		// A click or a submit on an active, interactable button calls its listeners.
		public void Press()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) => Press();
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[System.Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get => m_Group;
			set
			{
				SetToggleGroup(value, true);
			}
		}

		public bool isOn { get => m_IsOn; set => Set(value, true); }

		public void SetIsOnWithoutNotify(bool value) => Set(value, false);

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
				newGroup.RegisterToggle(this);
			if (newGroup != null && m_IsOn && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			// No check-mark graphic is shown or hidden here, which Toggle does before it calls the
			// listeners.
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
	}

	public class ToggleGroup : UIBehaviour
	{
		/// <summary>
		/// Unlike ToggleGroup, this stub never turns a toggle on by itself when none is on and
		/// switch-off is not allowed, which Unity's group does when it starts.
		/// </summary>
		[SerializeField] bool m_AllowSwitchOff;
		protected List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

		// Turns the other toggles of the group off.
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			// A toggle outside the group, or null, is accepted here, while ToggleGroup throws an
			// ArgumentException for it.
			foreach (Toggle t in m_Toggles.ToArray())
			{
				if (t == toggle)
					continue;
				if (sendCallback)
					t.isOn = false;
				else
					t.SetIsOnWithoutNotify(false);
			}
		}

		public bool AnyTogglesOn() => m_Toggles.Find(x => x.isOn) != null;

		public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(x => x.isOn);

		public void SetAllTogglesOff(bool sendCallback = true)
		{
			bool oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle t in m_Toggles.ToArray())
			{
				if (sendCallback)
					t.isOn = false;
				else
					t.SetIsOnWithoutNotify(false);
			}
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}

	public class Slider : Selectable
	{
		[System.Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public float minValue { get => m_MinValue; set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
		public float maxValue { get => m_MaxValue; set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
		public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value); } } }

		public virtual float value
		{
			get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
			set => Set(value);
		}

		public float normalizedValue
		{
			get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value);
			set => this.value = Mathf.Lerp(minValue, maxValue, value);
		}


		// A tenth of the range, or 1 for whole numbers.
		float stepSize => wholeNumbers ? 1 : (maxValue - minValue) * 0.1f;

		public override void OnMove(AxisEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				base.OnMove(eventData);
				return;
			}
			if (eventData.moveDir == MoveDirection.Left)
				Set(value - stepSize);
			else if (eventData.moveDir == MoveDirection.Right)
				Set(value + stepSize);
			else
				base.OnMove(eventData);
		}

		// Left and right move the value, so the automatic navigation leaves them.
		public override Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();
		/// <summary>
		/// Both sides assume a horizontal slider, while Slider drops left and right only when its
		/// direction is horizontal.
		/// </summary>
		public override Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left)
				return;
			base.OnPointerDown(eventData);
			RectTransform clickRect = transform as RectTransform;
			// The value is taken from the slider's own rectangle, left to right, and no drag
			// follows; Slider uses its handle or fill area and its direction, and also updates
			// while dragging.
			if (clickRect != null && clickRect.rect.width > 0 && RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, eventData.pressEventCamera, out Vector2 local))
				normalizedValue = Mathf.Clamp01((local.x - clickRect.rect.x) / clickRect.rect.width);
		}

		float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			return wholeNumbers ? Mathf.Round(newValue) : newValue;
		}

		protected virtual void Set(float input, bool sendCallback = true)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				m_OnValueChanged.Invoke(newValue);
		}
	}
}
