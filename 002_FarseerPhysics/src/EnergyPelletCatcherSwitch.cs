/*
 * A switch that turns itself on when an energy pellet touches its Farseer body, consuming the
 * pellet and playing a catch sound. The collision handler is attached in Awake and detached on
 * destroy.
 */
using UnityEngine;
using TordeRel;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

[SerializeWithLevel]
public class EnergyPelletCatcherSwitch : Switch
{
	protected override void Awake()
	{
		base.Awake ();
		farseerRigidbody.OnCollision += FarseerRigidbody_OnCollision;
	}

	protected override void OnDestroyEx()
	{
        base.OnDestroyEx();
		if (farseerRigidbody != null)
		{
			farseerRigidbody.OnCollision -= FarseerRigidbody_OnCollision;
		}
	}

	void FarseerRigidbody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact, ref ReturnBool enabled)
	{
	    Portal2DEntity entity = (fixtureB.UserData as FarseerCollider).GetComponentInParent<Portal2DEntity> ();
        // Acts only while this switch is still off, so a pellet arriving after the first one is
        // not consumed.
        if (!switchSystem.IsSwitchOn(switchName) && entity != null && entity.entityType == Portal2DEntityParent.EntityType.Pellet)
        {
            entity.GetComponentInParent<EnergyPellet>().CollidedWithCatcher();
            entity.GetComponentInParent<Portal2DEntityParent>().DestroyEntity(new Portal2DEntityDestructionMeta(Portal2DEntityDestructionMeta.DestructionReason.Consumed));
            SetSwitch(true);

            AudioController.Play("PelletCatch", transform);
        }
    }
}
