/*
 * Scrollbar that raises its onBeginDrag callback when a drag starts, without calling the base
 * drag-start handling.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CSScrollBar : Scrollbar {

	public Action onBeginDrag;

	public override void OnBeginDrag (PointerEventData eventData)
	{
		if(onBeginDrag != null)
			onBeginDrag();
	}

}
