/*
 * Keeps one active master entity among its child entities and, while the master passes through a
 * portal, a mirrored slave at the partner portal. Portal enter and leave callbacks only set flags.
 * The physics step callback from PhysicsSynchronizer then removes or creates the slave, copies the
 * master's body states to it through the portal, and replays the slave's contact impulses onto the
 * master. It swaps the two roles once the master's center of mass has crossed the portal.
 * Disabling and level resets make the first child the master again and drop any slave.
 */
using TordeRel;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parent and container for entities. Contains the master entity and maintains entity clones for teleportation.
/// </summary>
public class Portal2DEntityParent : LevelStateListeningInitializationBehaviour
{
	public enum EntityType
	{
		Vehicle, Pellet, WeightedCube, Turret
	}

	/// <summary>
	/// Fires when the master has exploded/is destroyed.
	/// </summary>
	public event Action<Portal2DEntityDestructionMeta> OnDestroyed;
	/// <summary>
	/// Some portal interactions might set the master change flag.
	/// It might even be that nothing changes, if the master left the portal before the
	/// teleportation process was finished. This event is triggered at every late update where the
	/// flag was set. The cars should then update the entity component.
	/// </summary>
	public event Action OnMasterChanged;
	/// <summary>
	/// Clone of a vehicle was just floating around. Let the renderer know to use the clipping shader.
	/// </summary>
	public event Action<Portal2D> OnCloneCreated;
	/// <summary>
	/// Clone of a vehicle is now not needed anymore. Return render mode to normal.
	/// </summary>
	public event Action<Portal2D> OnCloneDeactivated;
	/// <summary>
	/// This can be set to true, so the gameobject will not be destroyed even if the entity gets destroyed.
	/// Needed for Carthief appearance.
	/// </summary>
	public bool invulnerable;
	/// <summary>
	/// Set this to false, if you want to handle explosion/destruction of the gameobject yourself.
	/// </summary>
	public bool destroyGameobjectOnDeactivate;

	private bool _isDestroyed;
	/// <summary>
	/// Flips on every Swap and is cleared when a clone is created, so at slave removal true means
	/// an odd number of swaps, which counts as a completed teleport.
	/// </summary>
	private bool swapped;

	public bool isDestroyed
	{
		get { return _isDestroyed; }
		private set
		{
			// SetChanged runs only on a real change, not on repeated assignments of the same
			// value.
			if (_isDestroyed == value)
			{
				return;
			}

			_isDestroyed = value;
			SetChanged();
		}
	}

	[SerializeField]
	private EntityType _entityType;
	public EntityType entityType { get { return _entityType; } }

	private Portal2DEntity _master;
	private Portal2DEntity _slave;

	public Portal2DEntity master { get { return _master; } }

	public FarseerRigidbody farseerRigidbody
	{
		// Velocity access uses only the master's first body, while position and mass use mass data
		// for the whole entity.
		get { return _master.rigidBodies[0]; }
	}

	private Portal2D _masterPortal;

	/// <summary>
	/// Both flags are set by portal callbacks and consumed by the next Instance_Stepped, so slave
	/// changes happen inside the physics step.
	/// </summary>
	private bool _shouldClone;
	private bool _shouldKillSlave;

	public Vector2 masterPosition
	{
		get { return _master.GetTotalEntityMassData().worldCenterOfMass; }
	}

	public float masterMass
	{
		get { return _master.GetTotalEntityMassData().totalMass; }
	}

	public Vector2 masterLinearVelocity
	{
		get { return farseerRigidbody.velocity; }
		set { farseerRigidbody.velocity = value; }
	}

	public float masterAngularVelocity
	{
		get { return farseerRigidbody.angularVelocity; }
	}

	private bool hasSlave
	{
		// A slave that is assigned but inactive does not count.
		get { return _slave != null && _slave.gameObject.activeSelf; }
	}

	private bool isInitialized;

	private Portal2DEntity initialMaster;
	/// <summary>
	/// Holds the child entities plus any duplicates made at runtime; slaves are picked from this
	/// pool.
	/// </summary>
	private List<Portal2DEntity> instances = new List<Portal2DEntity>(4);

	public bool IsMaster(Portal2DEntity entity)
	{
		return entity == _master;
	}

	public bool IsTeleporting()
	{
		// True from the portal enter, while the clone is still pending, until the slave is
		// removed.
		return _shouldClone || hasSlave;
	}

	public Portal2D GetEntityPortal(Portal2DEntity entity)
	{
		// Any entity other than the master is placed at the partner of the master's portal.
		return entity == _master ? _masterPortal : _masterPortal.FindPartnerPortal();
	}

	/// <summary>
	/// Repeated calls do nothing; invulnerable entities only log a warning. Statistics ignore
	/// FinishReached, and OnDestroyed fires before isDestroyed is set.
	/// </summary>
	public void DestroyEntity(Portal2DEntityDestructionMeta meta)
	{
		if (isDestroyed)
		{
			return;
		}

		if (invulnerable)
		{
			Debug.LogWarning("would have exploded", this);
			return;
		}

		if (meta.reason != Portal2DEntityDestructionMeta.DestructionReason.FinishReached)
		{
			LevelStatisticsUpdater.instance.EntityDestroyed(this);
		}

		if (OnDestroyed != null)
			OnDestroyed(meta);

		isDestroyed = true;

		if (meta.launchImpulse != Vector2.zero)
		{
			// The impulse is scaled by total master mass, e.g. launchImpulse (0,5) on a 2-unit
			// mass gives (0,10), applied at hitPoint on the first body.
			farseerRigidbody.ApplyLinearImpulse(meta.launchImpulse * masterMass, meta.hitPoint);
		}
	}

	public void DeactivateEntity()
	{
		_master.gameObject.SetActive(false);

		if (hasSlave)
		{
			_slave.gameObject.SetActive(false);
		}

		if (destroyGameobjectOnDeactivate)
		{
			// The whole parent is destroyed at end of frame only when this flag is set; otherwise
			// only the entities are hidden.
			GlobalEntityInstantiator.DestroyOnEndOfFrame(gameObject);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		if (!isInitialized)
		{
			Initialize();
		}
	}

	private void Initialize()
	{
		isInitialized = true;

		for (int i = 0; i < transform.childCount; ++i)
		{
			// Every child must carry a Portal2DEntity, and child order decides the initial master.
			instances.Add(transform.GetChild(i).GetComponent<Portal2DEntity>());
		}

		initialMaster = instances[0]; // The master is always the first
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		PhysicsSynchronizer.instance.StepVehicle_Portals += Instance_Stepped;

		// Every enable restarts with the initial master. Only the master is subscribed to portal
		// events here; a slave subscribes in CreateClone.
		_master = initialMaster;
		_master.gameObject.SetActive(true);

		if (OnMasterChanged != null)
			OnMasterChanged();

		_master.EnteredPortal += OnEntityPortalEnter;
		_master.LeftPortal += OnEntityPortalLeave;
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		//cannot reach SingletonMonoBehaviour after Destroy was called
		if (SingletonMonoBehaviour<FarseerWorld>.DoesInstanceExist())
		{
			PhysicsSynchronizer.instance.StepVehicle_Portals -= Instance_Stepped;
		}

		ResetEntity();
	}

	private void ResetEntity()
	{
		isDestroyed = false;
		// The slave is removed first so its subscriptions go. Then, if a swap left another entity
		// as master, the portal subscriptions move back to the initial one.
		KillSlave();

		if (_master != initialMaster)
		{
			_master.EnteredPortal -= OnEntityPortalEnter;
			_master.LeftPortal -= OnEntityPortalLeave;

			_master.gameObject.SetActive(false);
			_master = initialMaster;

			_master.EnteredPortal += OnEntityPortalEnter;
			_master.LeftPortal += OnEntityPortalLeave;
		}
		_master.gameObject.SetActive(true);

		// Clears pending work so a clone or removal queued before the reset does not run
		// afterwards.
		_shouldClone = false;
		_shouldKillSlave = false;
	}

	protected override void OnLevelStateReset(LS lastState, LS state)
	{
		base.OnLevelStateReset(lastState, state);

		ResetEntity();
	}

	private void Instance_Stepped()
	{
		// A pending removal is handled before a pending clone.
		if (_shouldKillSlave)
		{
			_shouldKillSlave = false;
			KillSlave();
		}

		if (_shouldClone)
		{
			_shouldClone = false;
			swapped = false;
			CreateClone();
		}

		if (hasSlave)
		{
			// Replays contact impulses gathered from the slave since the last step onto the
			// master, before the slave is re-synced.
			if (slaveCollisionSolver != null)
			{
				slaveCollisionSolver();
			}

			SyncSlave(UpdateSlaveRigidbodyTransform);

			var masterMassData = _master.GetTotalEntityMassData();

			// Direction from the portal to the master's center of mass, compared with the portal's
			// right axis. If the absolute angle between them is under 90, e.g. the center lies
			// straight along that axis, the master has crossed and roles swap; straight opposite
			// gives 180 and no swap.
			var centerOfMassDirection = (masterMassData.worldCenterOfMass - _masterPortal.transform.position.XY()).normalized;
			var surfaceNormal = _masterPortal.transform.right.XY();

			var dotAngle = Mathf.Abs(centerOfMassDirection.GetAngle(surfaceNormal));

			if (dotAngle < 90)
			{
				Swap();

				if (OnMasterChanged != null)
					OnMasterChanged();
			}
		}

		// Cleared on every step, so collected impulses never carry into a later step.
		slaveCollisionSolver = null;
	}

	private void KillSlave()
	{
		if (_slave == null)
		{
			return;
		}

		_slave.EnteredPortal -= OnEntityPortalEnter;
		_slave.LeftPortal -= OnEntityPortalLeave;
		// Removes everything CreateClone subscribed, then hides the slave and tells listeners with
		// the current portal.
		_slave.OnAfterCollision -= SolveSlaveCollision;

		_slave.gameObject.SetActive(false);

		if (OnCloneDeactivated != null)
			OnCloneDeactivated(_masterPortal);

		if (swapped && entityType == EntityType.Vehicle)
		{
			// After an odd number of swaps the partner of _masterPortal is the portal originally
			// entered, so it is passed first and the current one second.
			LevelAnalytic.VehicleTeleported(GetComponent<Vehicle>(), _masterPortal.FindPartnerPortal(), _masterPortal);
		}

		_masterPortal = null;
		// Clearing both makes hasSlave false and IsTeleporting false unless a clone is pending.
		_slave = null;
	}

	private GameObject CreateDuplicate(float zFlipValue)
	{
		// The copy is parented here, turned 180 degrees about Y when zFlipValue is positive, and
		// named with the pool size as its index.
		GameObject duplicate = GlobalEntityInstantiator.InstantiateObject(
				_master.gameObject,
				transform,
				null,
				_master.transform.localRotation * Quaternion.Euler(Vector3.up * (zFlipValue > 0 ? 180 : 0)),
				null,
				_master.gameObject.name + "_" + instances.Count
			);

		// Placement is left at local zero; SyncSlave sets the real body positions.
		duplicate.transform.localPosition = Vector3.zero;

		return duplicate;
	}

	private void CreateClone()
	{
		bool createdDummy = false;
		var masterZFlipValue = _master.transform.ZFlipValue();
		var slaveZFlipValue = masterZFlipValue;

		// A flipping portal means the slave needs the opposite z-flip sign to the master, e.g.
		// master +1 needs a slave with sign at or below zero.
		if (_masterPortal.ShouldFlipY())
		{
			slaveZFlipValue *= -1;
		}

		_slave = null;
		// Picks a non-master instance whose z-flip sign matches; if several match, the last one
		// wins.
		for (int i = 0; i < instances.Count; ++i)
		{
			var instance = instances[i];
			if (instance != _master)
			{
				var portalValue = instance.transform.ZFlipValue() > 0;

				if (portalValue == (slaveZFlipValue > 0))
				{
					_slave = instance;
				}
			}
		}

		if (_slave == null)
		{
			// When no match exists, the master is duplicated with the needed orientation and added
			// to the pool.
			GameObject duplicate = CreateDuplicate(_masterPortal.ShouldFlipY() ? 1 : -1);

			_slave = duplicate.GetComponent<Portal2DEntity>();
			instances.Add(_slave);
			createdDummy = true;
		}

		//sync slave so it does not materialize somewhere on the edge
		if (!_slave.gameObject.activeSelf)
		{
			// A reused inactive instance is moved to its mirrored place before it is activated; a
			// new duplicate skips this step.
			if (!createdDummy)
				SyncSlave(UpdateSlaveRigidbodyTransform);

			// Copies state from master to slave before the slave turns on.
			CloneableAttribute.MirrorGameObject(_master.gameObject, _slave.gameObject);

			_slave.gameObject.SetActive(true);
		}

		if (OnCloneCreated != null)
			OnCloneCreated(_masterPortal);

		// Synced again after activation, which also covers a slave that was already active.
		SyncSlave(UpdateSlaveRigidbodyTransform);

		_slave.EnteredPortal += OnEntityPortalEnter;
		_slave.LeftPortal += OnEntityPortalLeave;
		// Only the slave forwards collisions, so its contacts push the master.
		_slave.OnAfterCollision += SolveSlaveCollision;
	}

	private void SyncSlave(Action<int> action)
	{
		// Assumes the slave has at least as many bodies as the master, in the same order.
		for (int i = 0; i < _master.rigidBodies.Count; ++i)
		{
			action(i);
		}
	}

	private void UpdateSlaveRigidbodyTransform(int rigidBodyIndex)
	{
		var masterRb = _master.rigidBodies[rigidBodyIndex];
		var slaveRb = _slave.rigidBodies[rigidBodyIndex];

		// Pose and velocity are mapped into the exit portal's space; angular velocity is copied
		// unchanged.
		slaveRb.rotation = _masterPortal.TransformRB2DRotationToExitPortalSpace(masterRb.rotation);
		slaveRb.position = _masterPortal.TransformPositionToExitPortalSpace(masterRb.position);
		slaveRb.velocity = _masterPortal.TransformDirectionToExitPortalSpace(masterRb.velocity);
		slaveRb.angularVelocity = masterRb.angularVelocity;
	}

	private void UpdateSlaveRigidbodyVelocity(int rigidBodyIndex)
	{
		var masterRb = _master.rigidBodies[rigidBodyIndex];
		var slaveRb = _slave.rigidBodies[rigidBodyIndex];

		var velocity = _masterPortal.TransformDirectionToExitPortalSpace(masterRb.velocity);

		// Used at swap time: an upward exit velocity slower than minPortalLeaveSpeed is raised to
		// that speed, keeping its direction, e.g. minimum 5 turns (0,2) into (0,5). Downward or
		// faster velocities stay as they are.
		if (velocity.y > 0 && velocity.magnitude < Portal2DConfiguration.instance.minPortalLeaveSpeed)
		{
			velocity = velocity.normalized * Portal2DConfiguration.instance.minPortalLeaveSpeed;
		}

		slaveRb.velocity = velocity;
		slaveRb.angularVelocity = masterRb.angularVelocity;
	}

	private System.Action slaveCollisionSolver;

	private void SolveSlaveCollision(Portal2DEntity entity, FarseerCollider thisCollider, FarseerCollider otherCollider, FarseerPhysics.Dynamics.Contacts.Contact contact, FarseerPhysics.Dynamics.Contacts.ContactVelocityConstraint impulse)
	{
		// Contacts reported by any entity other than the current slave are ignored.
		if (entity != _slave)
		{
			return;
		}

		// The index links the slave body that was hit to the master body at the same index.
		var affectedBodyIndex = _slave.rigidBodies.IndexOf(thisCollider.farseerRigidbody);

		for (int i = 0; i < impulse.pointCount; ++i)
		{
			var ip = contact.GetContactNormal() * impulse.points[i].normalImpulse;
			var point = contact.GetContactPoint(i);

			// The contact normal points from fixture A to B, so the slave's impulse has its sign
			// reversed when the slave is A.
			if (contact.FixtureA == thisCollider.fixture)
			{
				// Queued closures run at the next step in Instance_Stepped, not inside the
				// collision callback.
				slaveCollisionSolver += () => ApplyForce(affectedBodyIndex, -ip, point);
			}
			else
			{
				slaveCollisionSolver += () => ApplyForce(affectedBodyIndex, ip, point);
			}
		}
	}

	private void ApplyForce(int rigidBodyIndex, Vector2 impulse, Vector2 point)
	{
		// Maps the impulse and point back from exit space to the master's side.
		impulse = _masterPortal.TransformDirectionFromExitPortalSpace(impulse);
		point = _masterPortal.TransformPositionFromExitPortalSpace(point);

		var masterRb = _master.rigidBodies[rigidBodyIndex];
		masterRb.ApplyLinearImpulse(impulse, point);
	}

	private void OnEntityPortalEnter(Portal2DEntity entity, Portal2D obj)
	{
		// Only the master starts a teleport, and only when none is pending or active.
		if (entity != _master || _shouldClone || hasSlave)
		{
			return;
		}

		_masterPortal = obj;
		_shouldClone = true;
		// Both the entered portal and its partner register this entity.
		_masterPortal.EnterPortal(this);
		_masterPortal.FindPartnerPortal().EnterPortal(this);
	}

	private void OnEntityPortalLeave(Portal2DEntity entity)
	{
		// Nothing happens when removal is already queued or there is no slave.
		if (_shouldKillSlave || !hasSlave)
		{
			return;
		}

		// The slave stays while the other entity of the pair still touches a portal.
		if (entity == _master && _slave.IsStillCollidingWithPortal())
		{
			return;
		}

		if (entity == _slave && _master.IsStillCollidingWithPortal())
		{
			return;
		}

		_shouldKillSlave = true;
		_masterPortal.ExitPortal(this);
		_masterPortal.FindPartnerPortal().ExitPortal(this);
	}

	private void Swap()
	{
		if (!hasSlave)
		{
			return;
		}

		swapped = !swapped;

		// Velocities are synced, with the leave-speed floor, while the master is still on the
		// entry side.
		SyncSlave(UpdateSlaveRigidbodyVelocity);

		_slave.OnAfterCollision -= SolveSlaveCollision;

		var swapper = _master;
		_master = _slave;
		_slave = swapper;

		_slave.OnAfterCollision += SolveSlaveCollision;

		// The reference now points at the portal the new master is near, so exit-space transforms
		// run the other way.
		_masterPortal = _masterPortal.FindPartnerPortal();
		SetChanged();
	}
}
