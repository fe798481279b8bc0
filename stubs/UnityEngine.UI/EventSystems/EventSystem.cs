// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, the EventSystem and its selection
// (logged, as nothing shows it).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		public GameObject m_FirstSelected;
		bool m_sendNavigationEvents = true;

		GameObject m_CurrentSelected;
		bool m_SelectionGuard;
		BaseInputModule m_CurrentInputModule;
		readonly List<BaseInputModule> m_SystemInputModules = new List<BaseInputModule>();

		public static EventSystem current
		{
			get => s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
			set
			{
				int index = s_EventSystems.IndexOf(value);
				// An EventSystem that is not in the list is ignored silently here, while Unity
				// logs an error for it.
				if (index > 0)
				{
					s_EventSystems.RemoveAt(index);
					s_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents { get => m_sendNavigationEvents; set => m_sendNavigationEvents = value; }
		public GameObject currentSelectedGameObject => m_CurrentSelected;
		public BaseInputModule currentInputModule => m_CurrentInputModule;
		public bool alreadySelecting => m_SelectionGuard;

		protected override void OnEnable()
		{
			base.OnEnable();
			s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = null;
			}
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		protected override void Start()
		{
			base.Start();
			if (m_FirstSelected != null && m_CurrentSelected == null)
				SetSelectedGameObject(m_FirstSelected);
		}

		// Sends OnDeselect to the old selection's handlers and OnSelect to the new one's.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected == m_CurrentSelected)
			{
				m_SelectionGuard = false;
				return;
			}
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			if (selected != null)
				Debug.Log("[EVENTSYSTEM] Selected " + selected.name);
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

		// Nothing is drawn, so no raycaster finds the UI under the pointer: the start names the object
		// that a click lands on (pointerOver), or none.
		public static GameObject pointerOver { get; set; }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			if (pointerOver != null && pointerOver.activeInHierarchy)
				raycastResults.Add(new RaycastResult { gameObject = pointerOver });
		}

		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
		public bool IsPointerOverGameObject(int pointerId) => m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);

		public void UpdateModules()
		{
			GetComponents(m_SystemInputModules);
			m_SystemInputModules.RemoveAll(m => m == null || !m.IsActive());
		}

		protected virtual void Update()
		{
			if (current != this)
				return;
			UpdateModules();
			// The first active module is taken without asking IsModuleSupported or
			// ShouldActivateModule, and it is processed in the frame it becomes current; Unity's
			// EventSystem asks both and skips Process in a frame where the module changed.
			BaseInputModule module = m_SystemInputModules.Count > 0 ? m_SystemInputModules[0] : null;
			if (module != m_CurrentInputModule)
			{
				if (m_CurrentInputModule != null)
					m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = module;
				if (module != null)
					module.ActivateModule();
			}
			if (m_CurrentInputModule != null)
				m_CurrentInputModule.Process();
		}
	}
}
