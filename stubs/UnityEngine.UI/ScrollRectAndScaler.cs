// Stand-in for the Unity engine's ScrollRect and CanvasScaler (UnityEngine.UI): scroll positions kept as normalized values, canvas scale factors computed from the screen size.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ICanvasElement, ILayoutElement, ILayoutGroup
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] Scrollbar m_HorizontalScrollbar;
		[SerializeField] Scrollbar m_VerticalScrollbar;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
		public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}

		public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { SetNormalizedPosition(value, 0); } }
		public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { SetNormalizedPosition(value, 1); } }

		/// <summary>
		/// Only the stored value, the scrollbar and onValueChanged change here, and the content
		/// never moves. In Unity, the content's position is set from this value.
		/// </summary>
		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_NormalizedPosition[axis] == value) return;
			m_NormalizedPosition[axis] = value;
			Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
			if (bar != null) bar.value = value;
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		/// <summary>
		/// Wheel scrolling and the drag start and end callbacks do nothing here, while Unity's
		/// OnScroll moves the content by the scroll delta.
		/// </summary>
		public virtual void OnScroll(PointerEventData data) { }

		// The content follows the pointer: the normalized position moves by the drag over the part of the content hidden by the view.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null || viewRect == null) return;
			Vector2 hidden = m_Content.rect.size - viewRect.rect.size;
			if (m_Horizontal && hidden.x > 0f) SetNormalizedPosition(m_NormalizedPosition.x - eventData.delta.x / hidden.x, 0);
			if (m_Vertical && hidden.y > 0f) SetNormalizedPosition(m_NormalizedPosition.y - eventData.delta.y / hidden.y, 1);
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		// Grow is this code base's fourth mode: the larger of the two axis ratios.
		public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2, Grow = 3 }

		[SerializeField] protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
		[SerializeField] protected float m_ScaleFactor = 1f;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[SerializeField] protected float m_MatchWidthOrHeight = 0f;

		Canvas m_Canvas;

		public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
		public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

		protected override void OnEnable() { base.OnEnable(); m_Canvas = GetComponent<Canvas>(); Handle(); }

		protected override void OnDisable()
		{
			SetScaleFactor(1f);
			SetReferencePixelsPerUnit(100f);
			base.OnDisable();
		}

		protected virtual void Update() { Handle(); }

		protected virtual void Handle()
		{
			// ConstantPhysicalSize falls to the constant-pixel branch here, unlike Unity, which
			// derives the scale from the screen's DPI.
			if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize) HandleScaleWithScreenSize();
			else HandleConstantPixelSize();
		}

		protected virtual void HandleConstantPixelSize()
		{
			SetScaleFactor(m_ScaleFactor);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		protected virtual void HandleScaleWithScreenSize()
		{
			Vector2 screenSize = new Vector2(Screen.width, Screen.height);
			float ratioX = screenSize.x / m_ReferenceResolution.x, ratioY = screenSize.y / m_ReferenceResolution.y;
			float scale = 0f;
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.MatchWidthOrHeight:
					scale = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(ratioX, 2f), Mathf.Log(ratioY, 2f), m_MatchWidthOrHeight));
					break;
				case ScreenMatchMode.Expand: scale = Mathf.Min(ratioX, ratioY); break;
				case ScreenMatchMode.Shrink:
				case ScreenMatchMode.Grow: scale = Mathf.Max(ratioX, ratioY); break;
			}
			SetScaleFactor(scale);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		protected void SetScaleFactor(float scaleFactor)
		{
			if (m_Canvas != null) m_Canvas.scaleFactor = scaleFactor;
		}

		protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
		{
			if (m_Canvas != null) m_Canvas.referencePixelsPerUnit = referencePixelsPerUnit;
		}
	}
}
