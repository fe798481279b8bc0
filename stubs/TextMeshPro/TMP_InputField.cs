// Stand-in for TMPro.TMP_InputField (TextMeshPro): holds its text, takes typed characters (Input.inputString) while focused,
// and calls its listeners.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable, ISubmitHandler
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[System.Serializable]
		public class SubmitEvent : UnityEvent<string> { }
		[System.Serializable]
		public class OnChangeEvent : UnityEvent<string> { }
		[System.Serializable]
		public class SelectionEvent : UnityEvent<string> { }

		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] protected TMP_Text m_TextComponent;
		[SerializeField] LineType m_LineType = LineType.SingleLine;
		[SerializeField] int m_CharacterLimit;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
		[SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
		[SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();
		OnValidateInput m_OnValidateInput;
		bool m_HasFocus;

		public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }
		public bool isFocused => m_HasFocus;

		public string text
		{
			get => m_Text;
			set => SetText(value, true);
		}


		void SetText(string value, bool sendCallback)
		{
			value ??= string.Empty;
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				value = value.Substring(0, m_CharacterLimit);
			if (m_Text == value)
				return;
			m_Text = value;
			if (m_TextComponent != null)
				m_TextComponent.text = m_Text;
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
		}

		// Focuses the field; selecting it takes the selection (and so the focus) from any other field.
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
				EventSystem.current.SetSelectedGameObject(gameObject);
			m_HasFocus = true;
		}

		public void DeactivateInputField()
		{
			if (!m_HasFocus)
				return;
			m_HasFocus = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			m_OnSelect.Invoke(m_Text);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			m_OnDeselect.Invoke(m_Text);
			base.OnDeselect(eventData);
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (!m_HasFocus)
				ActivateInputField();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}

		// Takes the frame's typed characters: backspace deletes, return submits a single line, the rest pass onValidateInput.
		protected virtual void LateUpdate()
		{
			if (!m_HasFocus)
				return;
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					// Backspace drops the last character of the text, while TMP_InputField deletes
					// the selection or the character before the caret.
					if (m_Text.Length > 0)
						text = m_Text.Substring(0, m_Text.Length - 1);
					continue;
				}
				if ((c == '\n' || c == '\r') && m_LineType != LineType.MultiLineNewline)
				{
					m_OnSubmit.Invoke(m_Text);
					DeactivateInputField();
					return;
				}
				char added = c == '\r' ? '\n' : c;
				// Characters are always appended at the end, and onValidateInput gets the text's
				// length as the index, while TMP_InputField inserts at the caret and passes the
				// caret's position.
				if (m_OnValidateInput != null)
					added = m_OnValidateInput(m_Text, m_Text.Length, added);
				if (added == 0 || (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit))
					continue;
				text = m_Text + added;
			}
		}
	}
}
