using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Component which attaches itself to a BridgeConstructionElement and handles its dissolving. 
/// </summary>
public class BridgeConstructionElementDissolver : LevelStateListeningInitializationBehaviour
{
	public float dissolveDuration = 1.5f;

	public event Action dissolveInitiated;
	public event Action<float> dissolveStep;

	float _dissolveValue;
	public float dissolveValue
	{
		get
		{
			return _dissolveValue;
		}
		private set
		{
			// Skipping equal values avoids raising dissolveStep and SetChanged when nothing
			// changed.
			if (_dissolveValue == value)
				return;
			
			_dissolveValue = value;
			
			if (dissolveStep != null)
				dissolveStep(value);
			
			SetChanged();
		}
	}

	float curDissolveDuration;
	BridgeConstructionElement bridgeConstructionElement;

	FarseerCoroutine dissolveCoroutine;

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		// if there is no manually set BridgeConstructionElement, find the one in our parents
		if (bridgeConstructionElement == null)
			bridgeConstructionElement = GetComponentInParent<BridgeConstructionElement>();

		// subscribe to the elementBroken event
		bridgeConstructionElement.elementBroken += StartDissolve;
	}
	
	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		// reset any internal values
		dissolveValue = 0;
		curDissolveDuration = 0;

		if (dissolveCoroutine != null)
		{
			dissolveCoroutine.Abort();
			dissolveCoroutine = null;
		}

		// if there is none, we don't have anything to dissapear from
		if (bridgeConstructionElement != null)
		{
			bridgeConstructionElement.elementBroken -= StartDissolve;
		}
	}
	
	protected override void OnLevelStateReset(LS lastState, LS state)
	{
		base.OnLevelStateReset(lastState, state);
		
		curDissolveDuration = 0;
		dissolveValue = 0;

		if (dissolveCoroutine != null)
		{
			dissolveCoroutine.Abort();
			dissolveCoroutine = null;
		}
	}

	/// <summary>
	/// Starts the dissolving.
	/// </summary>
	void StartDissolve()
	{
		// A second break while dissolving is logged and ignored, so the timer is not restarted.
		if (dissolveCoroutine == null)
		{
			dissolveCoroutine = this.StartFarseerCoroutine(Dissolve());
		}
		else
		{
			Debug.LogError("Already dissolving!");
		}
	}

	/// <summary>
	/// Handles the dissolution of the BridgeConstructionElement by increasing the 
	/// dissolveValue and destroying the element after dissolveDuration.
	/// </summary>
	IEnumerator Dissolve()
	{
		if (dissolveInitiated != null)
			dissolveInitiated();

		while (true)
		{
			// Advances with the physics delta time, so dissolving follows simulation speed, not
			// frame time.
			curDissolveDuration += TordeRel.SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime;
			// Lerp clamps the ratio, so the value stays at 1 after the duration, e.g. 0.75 s of
			// 1.5 s gives 0.5.
			dissolveValue = Mathf.Lerp(0f, 1f, curDissolveDuration / dissolveDuration);
			
			// give time for removing, remove
			if (curDissolveDuration > dissolveDuration)
			{
				bridgeConstructionElement.DestroyElement(false);
				dissolveCoroutine = null;
				yield break;
			}
			
			yield return null;
		}
	}
}
