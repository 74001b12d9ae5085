/*
 * Makes a seated figure leave its vehicle: it jumps off when the vehicle stays upside down in the
 * air, when the vehicle's bendy trigger fires, or when the vehicle is destroyed. Register must run
 * first, because it finds the parent components, registers with VehicleBendies by name and
 * subscribes to the trigger and destruction events. A jump spawns a separate falling or drowning
 * figure, whose prefab and motion depend on the cause, and VehicleBendies may tell other instances
 * through JumpedOnOtherInstance. Every jump path is gated by hasJumped so each figure escapes only
 * once per registration.
 */
using UnityEngine;

public class IngameBendyEscapeAnimator : MonoBehaviour
{
	public enum EscapeReason
	{
		Normal,
		VehicleExploded,
		VehicleDissolvedInGoo
	}

	public Vector3 zOffset = new Vector3(0f, 0f, -2f);

	public Transform bendyRoot;

	[UnityEngine.Serialization.FormerlySerializedAs("escapeBendyPrefab")]
	public GameObject fallingBendyPrefab;

	public GameObject drowningBendyPrefab;

	public Vector3 frontOnTopOffset;

	public Vector3 frontInsideOffset;

	public Vector3 backOnTopOffset;

	/// <summary>
	/// When set, only vehicle destruction can trigger a jump; the trigger and flip checks are
	/// skipped.
	/// </summary>
	public bool onlyJumpOnDestruction;

	private Portal2DEntityParent entityParent;

	private Animator _animator;

	private bool hasJumped;

	/// <summary>
	/// Seconds without ground contact since the last contact, used by the flip check.
	/// </summary>
	private float airTimeAccumulator;

	private VehicleBendies vehicleBendies;

	private Vehicle vehicle;

	private bool registered;

	private void OnEnable()
	{
		base.transform.SetChildrenActive(isActive: true);
	}

	public void Register()
	{
		hasJumped = false;
		if (vehicleBendies == null)
		{
			vehicleBendies = GetComponentInParent<VehicleBendies>();
		}
		if (entityParent == null)
		{
			entityParent = GetComponentInParent<Portal2DEntityParent>();
		}
		if (vehicle == null)
		{
			vehicle = GetComponentInParent<Vehicle>();
		}
		// The GameObject name is the key VehicleBendies uses to link this figure with its other
		// instances.
		vehicleBendies.RegisterBendy(base.name, this);
		airTimeAccumulator = 0f;
		if (!hasJumped)
		{
			base.transform.SetChildrenActive(isActive: true);
			_animator = bendyRoot.gameObject.GetComponent<Animator>();
			_animator.SetBool("escape", value: false);
			vehicleBendies.BendyTriggerCollided += OnBendyTriggerCollided;
			entityParent.OnDestroyed += OnVehicleDestroyed;
		}
		registered = true;
	}

	private void OnDisable()
	{
		if (entityParent != null)
		{
			entityParent.OnDestroyed -= OnVehicleDestroyed;
		}
		if (vehicleBendies != null)
		{
			vehicleBendies.BendyTriggerCollided -= OnBendyTriggerCollided;
		}
		registered = false;
	}

	private void OnVehicleDestroyed(Portal2DEntityDestructionMeta portal2DEntityDestruction)
	{
		if (hasJumped)
		{
			return;
		}
		// Reaching the finish spawns nothing; pellet, turret and laser-grid kills count as
		// explosions, and any other reason is treated as dissolving in goo.
		if (portal2DEntityDestruction.reason != Portal2DEntityDestructionMeta.DestructionReason.FinishReached)
		{
			bool explodes = portal2DEntityDestruction.reason == Portal2DEntityDestructionMeta.DestructionReason.HitByPellet || portal2DEntityDestruction.reason == Portal2DEntityDestructionMeta.DestructionReason.KilledByTurret || portal2DEntityDestruction.reason == Portal2DEntityDestructionMeta.DestructionReason.LaserGrid;
			if (explodes)
			{
				Jump(EscapeReason.VehicleExploded, portal2DEntityDestruction.hitPoint);
			}
			else
			{
				Jump(EscapeReason.VehicleDissolvedInGoo, portal2DEntityDestruction.hitPoint);
			}
		}
	}

	/// <summary>
	/// Another instance with the same name has jumped, so this copy hides its children, counts as
	/// jumped and drops its subscriptions.
	/// </summary>
	public void JumpedOnOtherInstance()
	{
		base.transform.SetChildrenActive(isActive: false);
		hasJumped = true;
		if (entityParent != null)
		{
			entityParent.OnDestroyed -= OnVehicleDestroyed;
		}
		if (vehicleBendies != null)
		{
			vehicleBendies.BendyTriggerCollided -= OnBendyTriggerCollided;
		}
	}

	private void OnBendyTriggerCollided()
	{
		if (!hasJumped && !onlyJumpOnDestruction)
		{
			Jump(EscapeReason.Normal, Vector2.zero);
		}
	}

	private void Jump(EscapeReason escapeReason, Vector2 locationOfReason)
	{
		hasJumped = true;
		vehicleBendies.Jump(base.name, this);
		_animator.SetBool("escape", value: true);
		// Position 0 has no seat offset, so the escape flag is set but no figure is spawned.
		int @integer = _animator.GetInteger("position");
		if (@integer == 0)
		{
			return;
		}
		Vector3 pos = bendyRoot.TransformPoint(GetLocalSpawnPosition(@integer));
		switch (escapeReason)
		{
		case EscapeReason.Normal:
		{
			float tiltAngle = Random.Range(-45f, 45f);
			GameObject obj = Object.Instantiate(fallingBendyPrefab, pos + zOffset, Quaternion.Euler(0f, 0f, tiltAngle));
			IngameBendyFallingAnimator component = obj.GetComponent<IngameBendyFallingAnimator>();
			component.SetSafeExit();
			// The sideways push leans against the tilt; a tilt of 30 degrees gives -sin(30°)*10 =
			// -5.
			float sidewaysSpeed = -Mathf.Sin(tiltAngle * Mathf.Deg2Rad) * 10f;
			// Half the vehicle's x speed plus the push, a fifth of its y speed plus 20 upward, and
			// -10 in z.
			Vector3 velocity = new Vector3(entityParent.masterLinearVelocity.x * 0.5f + sidewaysSpeed, entityParent.masterLinearVelocity.y * 0.2f + 20f, -10f);
			float angularVelocity = Random.Range(-45f, 45f);
			component.SetVelocity(velocity, angularVelocity);
			break;
		}
		case EscapeReason.VehicleExploded:
		{
			float tiltAngle = Random.Range(-45f, 45f);
			GameObject obj = Object.Instantiate(fallingBendyPrefab, pos + zOffset, Quaternion.Euler(0f, 0f, tiltAngle));
			IngameBendyFallingAnimator component = obj.GetComponent<IngameBendyFallingAnimator>();
			Vector3 velocity = new Vector3(entityParent.masterLinearVelocity.x * 0.5f, entityParent.masterLinearVelocity.y * 0.2f, -10f);
			// The explosion adds a push in a random direction with a magnitude between 20 and 40,
			// and no spin.
			velocity += (Vector3)(Random.insideUnitCircle.normalized * Random.Range(20f, 40f));
			component.SetVelocity(velocity, 0f);
			break;
		}
		case EscapeReason.VehicleDissolvedInGoo:
		{
			Vector3 seatOffset = Vector3.zero;
			// Seats 1, 2 and 3 spread the drowning figures at x = 2, 0 and -2 around the hit
			// point, with random jitter added below.
			switch (@integer)
			{
			case 1:
				seatOffset = new Vector3(2f, -1f, 1f);
				break;
			case 2:
				seatOffset = new Vector3(0f, -1f, 1f);
				break;
			case 3:
				seatOffset = new Vector3(-2f, -1f, 1f);
				break;
			}
			seatOffset.x += Random.Range(-1f, 1f);
			seatOffset.z += Random.Range(0f, 4f);
			// Vector2 to Vector3 gives z = 0, so the figure spawns in the hit point's plane,
			// shifted by the seat offset.
			GameObject obj = Object.Instantiate(drowningBendyPrefab, (Vector3)locationOfReason + seatOffset, Quaternion.Euler(0f, 0f, Random.Range(-30f, 30f)));
			IngameBendyDrowningAnimator component = obj.GetComponent<IngameBendyDrowningAnimator>();
			component.SetDrowning(locationOfReason);
			float spinSign = ((Random.value > 0.5f) ? 1 : (-1));
			float spinSpeed = spinSign * Random.Range(0f, 15f);
			component.SetAngularVelocity(spinSpeed);
			break;
		}
		}
	}

	private Vector3 GetLocalSpawnPosition(int animatorPosition)
	{
		switch (animatorPosition)
		{
		case 0:
			return Vector3.zero;
		case 1:
			return frontInsideOffset;
		case 2:
			return frontOnTopOffset;
		case 3:
			return backOnTopOffset;
		default:
			return Vector3.zero;
		}
	}

	private void Update()
	{
		if (!registered || hasJumped)
		{
			return;
		}
		// cos(110°) is about -0.34, so the test passes only when the vehicle's up axis is more
		// than 110 degrees from world up.
		float flipAngle = 110f;
		Transform transform = entityParent.farseerRigidbody.transform;
		Vector3 up = transform.up;
		float upDot = Vector2.Dot(up, Vector2.up);
		float flipCos = Mathf.Cos(flipAngle * Mathf.Deg2Rad);
		if (vehicle.hasGroundContact)
		{
			airTimeAccumulator = 0f;
		}
		else
		{
			airTimeAccumulator += Time.deltaTime;
		}
		// The flip counts only after more than 0.5 seconds in the air, so a short tumble on the
		// ground does not trigger it.
		if (upDot < flipCos && airTimeAccumulator > 0.5f && !onlyJumpOnDestruction)
		{
			Jump(EscapeReason.Normal, Vector2.zero);
		}
	}
}
