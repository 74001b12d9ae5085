/*
 * Abstract base that caches the object's Selectable on awake and forwards UI select events to
 * _OnSelect, dropping them while the GameObject's own active flag is off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using TordeRel;

public abstract class CSSelectable : InitializationBehaviour, ISelectHandler
{
    protected Selectable selectable;

    override protected IEnumerable AwakeEx()
    {
        selectable = GetComponent<Selectable>();

        return base.AwakeEx();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (gameObject.activeSelf)
            _OnSelect(eventData);
    }
    public abstract void _OnSelect(BaseEventData eventData);
}
