/*
 * Moves a pellet entity at a fixed speed by steering its parent entity's velocity, and destroys
 * the pellet once its accumulated physics time passes lifeTime. Direction changes are queued in
 * directionChange and applied on the next fixed step of the shared physics synchronizer, which the
 * pellet listens to only while enabled. When the pellet reaches a catcher, it switches on a switch
 * in the switch system it was given.
 */
using UnityEngine;
using TordeRel;

[CloneableAttribute]
public class EnergyPellet : MonoBehaviour {

	public Vector2 worldMoveDirection {
		get { return entityParent.masterLinearVelocity; }
		// Normalizing first means only the direction counts: setting (0,3) with moveSpeed 5 gives
		// a velocity of (0,5), and a zero vector gives zero velocity.
		set { entityParent.masterLinearVelocity = value.normalized * moveSpeed; }
	}

	public float moveSpeed;
	public float lifeTime = 10;
	// input from switch logic
	[System.NonSerialized]
	public SwitchSystem switchSystem;

	[System.NonSerialized]
	public float curTime;

	void Awake() {
		entityParent = GetComponent<Portal2DEntityParent>();
	}

	void OnEnable (){
		// hacky enough that the pellet has to dependence on PhysicsSynchronizer, but cleanest solution for the moment
		SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.HandleFixedUpdate += Instance_HandleFixedUpdate;
	}

	void OnDisable() {
		if(SingletonInitializationBehaviour<PhysicsSynchronizer>.DoesSingletonInstanceExist ()) {
			SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.HandleFixedUpdate -= Instance_HandleFixedUpdate;
		}
	}

	void Instance_HandleFixedUpdate() {
		if (directionChange != null) { 
			worldMoveDirection = directionChange.Value;
			directionChange = null;
		}

		curTime += SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime;
		// The test is strictly greater, so with lifeTime 10 the pellet is destroyed on the first
		// step after 10 seconds.
		if (curTime > lifeTime) {
			entityParent.DestroyEntity (new Portal2DEntityDestructionMeta (Portal2DEntityDestructionMeta.DestructionReason.Timeout));
			AudioController.Stop ("PelletAlive");
			AudioController.Play ("PelletDeath", transform.position);
		}
	}

	//debug stuff
	void OnDrawGizmos() {
		if (!Application.isPlaying)
			return;
		Gizmos.color = Color.black;
		Gizmos.DrawLine(entityParent.masterPosition, entityParent.masterPosition+worldMoveDirection.normalized*3);
	}

	public void CollidedWithCatcher () {
		switchSystem.SetSwitchStateManually(SwitchSystem.SwitchName.IOFF1, true);
		AudioController.Stop ("PelletAlive");
	}

	public Vector2? directionChange;
	Portal2DEntityParent entityParent;
}
