// Stand-in for the Unity engine's event system (UnityEngine.EventSystems): UI behaviour base, selection, event data, handler interfaces and raycasts against targets the host registers.
using System;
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
		protected virtual void OnRectTransformDimensionsChange() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	/// <summary>
	/// Unlike Unity's EventSystem, this one has no Update and no input module, so it never
	/// processes input on its own: selection and pointer events happen only when code calls these
	/// methods.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();

		// Objects the raycast can hit: a target with a RectTransform is hit where its rectangle covers the point, any other target everywhere.
		public static readonly List<GameObject> raycastTargets = new List<GameObject>();

		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		public static EventSystem current
		{
			get
			{
				s_Systems.RemoveAll(s => s == null);
				return s_Systems.Count > 0 ? s_Systems[0] : null;
			}
		}

		public int pixelDragThreshold = 10;
		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
		public bool alreadySelecting { get { return m_SelectionGuard; } }

		protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected != m_CurrentSelected)
			{
				ExecuteEvents.Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
				m_CurrentSelected = selected;
				ExecuteEvents.Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
			}
			m_SelectionGuard = false;
		}

		/// <summary>
		/// Unlike Unity, which asks each active raycaster and sorts the hits by depth and distance,
		/// this tests only the objects in raycastTargets, in list order, and fills in only
		/// gameObject and screenPosition.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			raycastTargets.RemoveAll(t => t == null);
			foreach (GameObject target in raycastTargets)
			{
				if (!target.activeInHierarchy) continue;
				RectTransform rect = target.GetComponent<RectTransform>();
				if (rect != null && !RectTransformUtility.RectangleContainsScreenPoint(rect, eventData.position, null)) continue;
				raycastResults.Add(new RaycastResult { gameObject = target, screenPosition = eventData.position });
			}
		}
	}

	internal static class ExecuteEvents
	{
		public static bool Execute<T>(GameObject target, Action<T> handler) where T : class, IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool handled = false;
			foreach (Component component in target.GetComponents<Component>())
			{
				T h = component as T;
				if (h == null) continue;
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
				try { handler(h); }
				catch (Exception e) { Debug.LogException(e); }
				handled = true;
			}
			return handled;
		}
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Reset() { m_Used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 moveVector { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public Vector2 screenPosition;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}
