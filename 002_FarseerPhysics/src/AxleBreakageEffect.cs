/*
 * Waits until the Axle service named by axleName is resolved, then subscribes to its break event.
 * When the axle breaks, this object becomes a free Farseer body and is pushed away. The handler is
 * removed on destroy.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class AxleBreakageEffect : InitializationBehaviour
{
	private Axle axle;
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("jointName")]
	[Tooltip("Name of the GameObject in the hierarchy of the vehicle that has the Axle to be used.\nOr empty if the first Axle found should be used")]
	private string axleName;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			GetService(ref axle, axleName));

		axle.Broke += OnAxleBroke;
	}

	protected override void OnDestroyEx()
	{
		// axle is still null if initialization never resolved it, so unsubscribe only when it is
		// set.
		if (axle != null) {
			axle.Broke -= OnAxleBroke;
		}
	}

	private void OnAxleBroke(float breakForce)
	{
		// The push is 10 units strong, in a direction drawn from the synchronizer's shared random
		// source, and is applied at this object's position.
		var farseerRigidbody = gameObject.AddComponent<FarseerRigidbody>();
		farseerRigidbody.ApplyForce(10f * RandomExtensions.OnUnitCircle(PhysicsSynchronizer.instance.random), transform.position);
	}
}
