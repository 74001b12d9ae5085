// Stand-in for the Unity engine's UI controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar and InputField with their values, events and selection; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

		[SerializeField] Mode m_Mode;

		public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
		public static Navigation defaultNavigation { get { return new Navigation { m_Mode = Mode.Automatic }; } }
	}

	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		static readonly List<Selectable> s_List = new List<Selectable>();

		[SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] bool m_Interactable = true;

		public static List<Selectable> allSelectables { get { s_List.RemoveAll(s => s == null); return s_List; } }

		public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable() { return m_Interactable; }

		protected override void OnEnable() { base.OnEnable(); s_List.RemoveAll(s => s == null); s_List.Add(this); }
		protected override void OnDisable() { s_List.Remove(this); base.OnDisable(); }

		public virtual void Select()
		{
			EventSystem system = EventSystem.current;
			if (system == null || system.alreadySelecting) return;
			system.SetSelectedGameObject(gameObject);
		}

		/// <summary>
		/// Empty here, so move events never navigate. Unity's Selectable moves the selection to the
		/// neighbouring control in the move direction.
		/// </summary>
		public virtual void OnMove(AxisEventData eventData) { }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); }
		protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t != null && t.isOn); }

		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
			foreach (Toggle other in m_Toggles.ToArray())
			{
				if (other == toggle || other == null) continue;
				if (sendCallback) other.isOn = false;
				else other.SetIsOnWithoutNotify(false);
			}
		}
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler, ICanvasElement
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue = 0f;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
		public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		protected virtual void Set(float input, bool sendCallback = true)
		{
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) newValue = Mathf.Round(newValue);
			if (m_Value == newValue) return;
			m_Value = newValue;
			if (sendCallback) m_OnValueChanged.Invoke(newValue);
		}

		/// <summary>
		/// Dragging does nothing here, while Unity's slider sets its value from the pointer
		/// position along its fill area.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
	}

	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler, ICanvasElement
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float newValue = Mathf.Clamp01(value);
				if (m_Value == newValue) return;
				m_Value = newValue;
				m_OnValueChanged.Invoke(newValue);
			}
		}

		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>
		/// Drag callbacks are empty, so the value changes only when it is set in code. Unity's
		/// scrollbar moves its handle and value with the pointer.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		bool m_Focused;

		public string text
		{
			get { return m_Text; }
			// Text is kept as given, with only null turned into empty. Unlike Unity, no character
			// limit or content-type validation is applied.
			set
			{
				string newText = value ?? string.Empty;
				if (m_Text == newText) return;
				m_Text = newText;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public bool isFocused { get { return m_Focused; } }

		/// <summary>
		/// Focus is set at once and no on-screen keyboard opens, whereas Unity activates the field
		/// on its next update.
		/// </summary>
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_Focused = true;
		}

		protected override void OnDisable() { m_Focused = false; base.OnDisable(); }
	}
}
