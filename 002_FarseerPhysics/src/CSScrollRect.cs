/*
 * Scroll rect that reports both drag starts and wheel scrolls through one onBeginDrag callback,
 * after the normal base handling has run.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CSScrollRect : ScrollRect {

	public Action onBeginDrag;

	/// <summary>
	/// Makes the base class's protected viewport available to outside callers such as the
	/// controller scroll helpers.
	/// </summary>
	public RectTransform viewRect {
		get {
			return base.viewRect;
		}
	}

	public override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);
		if(onBeginDrag != null)
			onBeginDrag();
	}
	
	public override void OnScroll (PointerEventData eventData)
	{
		base.OnScroll (eventData);
		if(onBeginDrag != null)
			onBeginDrag();
	}
}
