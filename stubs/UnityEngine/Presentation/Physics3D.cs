// Stand-in for the Unity engine's 3D physics and 2D collider data (UnityEngine): ray casts against box colliders are exact; rigidbodies keep their values and nothing is simulated.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return enabled && gameObject.activeInHierarchy && RaycastShape(ray, maxDistance, ref hitInfo);
		}

		/// <summary>
		/// In this stub a collider of any kind other than BoxCollider is never hit, unlike Unity,
		/// which ray casts every collider shape.
		/// </summary>
		internal virtual bool RaycastShape(Ray ray, float maxDistance, ref RaycastHit hit) { return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Slab test in the collider's local space; the transform is affine, so the ray parameter stays the world distance.
		internal override bool RaycastShape(Ray ray, float maxDistance, ref RaycastHit hit)
		{
			Transform t = transform;
			Vector3 origin = t.InverseTransformPoint(ray.origin);
			Vector3 dir = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
			origin -= center;
			float enter = float.NegativeInfinity, exit = maxDistance;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float half = Mathf.Abs(size[i]) * 0.5f;
				if (Mathf.Abs(dir[i]) < 1e-8f)
				{
					if (origin[i] < -half || origin[i] > half) return false;
					continue;
				}
				float t1 = (-half - origin[i]) / dir[i], t2 = (half - origin[i]) / dir[i];
				float s = -1f;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
				if (t1 > enter) { enter = t1; axis = i; sign = s; }
				if (t2 < exit) exit = t2;
				if (enter > exit) return false;
			}
			if (axis < 0 || enter < 0f) return false;
			Vector3 localNormal = Vector3.zero;
			localNormal[axis] = sign;
			hit.point = ray.GetPoint(enter);
			hit.normal = t.TransformDirection(localNormal);
			hit.distance = enter;
			hit.collider = this;
			return true;
		}
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float maxAngularVelocity = 7f;
		public float mass = 1f;

		// Moves the transform at once, as no physics step follows.
		public void MovePosition(Vector3 position) { transform.position = position; }

		/// <summary>
		/// This divides by mass, not by an inertia tensor as Unity does, so the change is the same
		/// about every axis. Nothing here later integrates angularVelocity into rotation.
		/// </summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			Vector3 change = transform.TransformDirection(torque);
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) change /= mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) change *= Time.fixedDeltaTime;
			Vector3 w = angularVelocity + change;
			angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
		}
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// The nearest hit among enabled colliders on active objects whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance)) { hitInfo = hit; found = true; }
			}
			return found;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public sealed class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { Vector2.zero, Vector2.right };
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
	}

	public sealed class PhysicsMaterial2D : Object
	{
		public float friction = 0.4f;
		public float bounciness;

		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }
	}
}
