// Stand-in for UnityEngine.EventSystems.ExecuteEvents (Unity UI): sends an event to the handlers on a GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Null data passes through as null in this stub; Unity's check throws on null as it does
		/// on a wrong type.
		/// </summary>
		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			if (data != null && !(data is T))
				throw new System.ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
			return data as T;
		}

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter(ValidateEventData<PointerEventData>(e));
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit(ValidateEventData<PointerEventData>(e));
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown(ValidateEventData<PointerEventData>(e));
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp(ValidateEventData<PointerEventData>(e));
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick(ValidateEventData<PointerEventData>(e));
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, e) => h.OnUpdateSelected(e);
		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, e) => h.OnSubmit(e);
		public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, e) => h.OnCancel(e);
		public static EventFunction<IMoveHandler> moveHandler { get; } = (h, e) => h.OnMove(ValidateEventData<AxisEventData>(e));

		// The handlers of the target: its components that implement T, on an active object and enabled.
		static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler
		{
			var list = new List<T>();
			if (target == null || !target.activeInHierarchy)
				return list;
			foreach (Component c in target.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
					list.Add(h);
			return list;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = GetHandlers<T>(target);
			foreach (T h in handlers)
			{
				try { functor(h, eventData); }
				catch (System.Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}

		public static bool CanHandle<T>(GameObject go) where T : IEventSystemHandler => GetHandlers<T>(go).Count > 0;

		// The first object from root up its parents that handles T, or null.
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (CanHandle<T>(t.gameObject))
					return t.gameObject;
			return null;
		}

		// Sends the event to the first object from root up that handles it; gives that object back.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}
}
