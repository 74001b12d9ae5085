/*
 * A one-touch button: a pressable entity entering its trigger toggles the named switch in the
 * shared SwitchSystem, plays a press sound and raises OnCharacterSwitched. If OnTime is set, a
 * fixed-update timer turns the switch back off after it has been on that many seconds during the
 * Drive state.
 */
using TordeRel;
using FarseerPhysics.Dynamics;
using UnityEngine;

[SerializeWithLevel]
public class SwitchButton : Switch
{
	[SerializeFieldWithLevel(10, false)]
	public float OnTime = -1f;

	private float curTime;

	protected override void Awake()
	{
		base.Awake();
		farseerRigidbody.TriggerEntered += FarseerRigidbody_TriggerEntered;
		PhysicsSynchronizer.instance.HandleFixedUpdate += Instance_HandleFixedUpdate;
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		if (farseerRigidbody != null)
		{
			farseerRigidbody.TriggerEntered -= FarseerRigidbody_TriggerEntered;
		}
		if (SingletonInitializationBehaviour<PhysicsSynchronizer>.DoesSingletonInstanceExist())
		{
			PhysicsSynchronizer.instance.HandleFixedUpdate -= Instance_HandleFixedUpdate;
		}
	}

	private void FarseerRigidbody_TriggerEntered(Fixture connected, Fixture other, FarseerPhysics.Dynamics.Contacts.Contact contact)
	{
		Portal2DEntityParent componentInParent = (other.UserData as FarseerCollider).gameObject.GetComponentInParent<Portal2DEntityParent>();
		if (componentInParent != null && IsSwitchPressable(componentInParent))
		{
			switchSystem.TriggerSwitch(switchName);
			AudioController.Play("OneTouchButtonPress", base.transform);
			if (OnCharacterSwitched != null)
			{
				OnCharacterSwitched();
			}
		}
	}

	/// <summary>
	/// The default OnTime of -1 disables the timer. Time adds up only while the switch is on in
	/// Drive. For example, OnTime 2 with 0.02 s steps switches off on the step where curTime first
	/// passes 2, and the count restarts from zero.
	/// </summary>
	private void Instance_HandleFixedUpdate()
	{
		if (OnTime > -1f && switchSystem.IsSwitchOn(switchName) && levelStateManager.state == LS.Drive)
		{
			curTime += PhysicsSynchronizer.instance.deltaTime;
			if (curTime > OnTime)
			{
				curTime = 0f;
				SetSwitch(false);
			}
		}
	}

	protected override void OnLevelStateReset(LS lastState, LS state)
	{
		base.OnLevelStateReset(lastState, state);
		curTime = 0f;
	}
}
