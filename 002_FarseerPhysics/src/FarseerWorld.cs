/*
 * Owns the Farseer world and every registered rigidbody, joint and collider component. Components
 * register through the Add methods at any time. If a world is running they are created at once;
 * otherwise StartSimulation builds a new world and creates bodies, then joints, then colliders,
 * each list sorted first. Step advances the world and copies body positions and angles back to the
 * GameObjects. StopSimulation and each restart dispose every component and drop the world. The
 * class also answers raycasts and overlap tests and handles per-pair collision ignoring.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using UnityEngine;
using Transform = FarseerPhysics.Common.Transform;
using Vector2 = UnityEngine.Vector2;

public class FarseerWorld : SingletonMonoBehaviour<FarseerWorld>
{
	private static readonly Func<FarseerRigidbody, FarseerRigidbody, int> rigidBodyComparer = BehaviourComparer.Compare;
	private static readonly Func<FarseerJoint, FarseerJoint, int> jointsComparer = BehaviourComparer.Compare;
	private static readonly Func<FarseerCollider, FarseerCollider, int> fixtureComparer = BehaviourComparer.Compare;
	public static readonly Color colliderGizmoOutlineColor = new Color(0f, 1f, 0f, 1f);
	public static readonly Color colliderGizmoFillColor = new Color(0f, 1f, 0f, 0.3f);
	public static readonly Color jointGizmoAnchorColor = new Color(8f, 2f, 0f, 1f);
	/// <summary>
	/// Null before the first StartSimulation and after StopSimulation; Step, ProcessChanges and the
	/// Initialize methods do nothing while it is null.
	/// </summary>
	private World world;
	private List<FarseerRigidbody> farseerRigidbodies = new List<FarseerRigidbody>();
	private List<FarseerCollider> farseerColliders = new List<FarseerCollider>();
	private List<FarseerJoint> farseerJoints = new List<FarseerJoint>();
	/// <summary>
	/// Maps each fixture to the fixtures it must not collide with. Pairs are stored in both
	/// directions, and the whole map is cleared whenever the world is dropped.
	/// </summary>
	private Dictionary<Fixture, List<Fixture>> ignoredCollisions = new Dictionary<Fixture, List<Fixture>>();
	/// <summary>
	/// Incremented on each StartSimulation, so callers can tell one world from the next.
	/// </summary>
	public static int worldGeneration { get; private set; }

	public event Action OnBeforeSimulationStart;

	public event Action OnSimulationEnd;

	/// <summary>
	/// OnBeforeSimulationStart fires before the old state is cleaned up. Gravity is copied from
	/// Unity's Physics2D setting at this moment only.
	/// </summary>
	public void StartSimulation()
	{
		if (this.OnBeforeSimulationStart != null)
		{
			this.OnBeforeSimulationStart.Invoke();
		}
		//啟動前先將上次的狀態清理掉
		Cleanup();
		Microsoft.Xna.Framework.Vector2 vector = new Microsoft.Xna.Framework.Vector2(Physics2D.gravity.x, Physics2D.gravity.y);
		FarseerWorld.worldGeneration++;
		//WORLD創建，OnContactFiltered事件註冊
		this.world = new World(vector);
		this.world.ContactManager.ContactFilter += new CollisionFilterDelegate(this.OnContactFiltered);
		//排序剛體跟JOINT跟FIXTURE並初始化
		this.CreateInitialEntities();
	}

	public void ProcessChanges()
	{
		if (this.world == null)
		{
			return;
		}
		this.world.ProcessChanges();
	}

	/// <summary>
	/// Bodies are created before joints because a joint's Create reads each rigidbody's body.
	/// </summary>
	private void CreateInitialEntities()
	{
		FarseerWorld.StableBubbleSort<FarseerRigidbody>(this.farseerRigidbodies, FarseerWorld.rigidBodyComparer);
		FarseerWorld.StableBubbleSort<FarseerJoint>(this.farseerJoints, FarseerWorld.jointsComparer);
		FarseerWorld.StableBubbleSort<FarseerCollider>(this.farseerColliders, FarseerWorld.fixtureComparer);
		for (int i = 0; i < this.farseerRigidbodies.Count; i++)
		{
			this.InitializeBody(this.farseerRigidbodies[i]);
		}
		for (int i = 0; i < this.farseerJoints.Count; i++)
		{
			this.InitializeJoint(this.farseerJoints[i]);
		}
		for (int i = 0; i < this.farseerColliders.Count; i++)
		{
			this.InitializeCollider(this.farseerColliders[i]);
		}
	}

	/// <summary>
	/// Duplicates are ignored. With no world running, the component only waits in the list until
	/// StartSimulation creates it.
	/// </summary>
	public void AddBody(FarseerRigidbody farseerRigidbody)
	{
		if (this.farseerRigidbodies.Contains(farseerRigidbody))
		{
			return;
		}
		this.farseerRigidbodies.Add(farseerRigidbody);
		this.InitializeBody(farseerRigidbody);
	}

	private void InitializeBody(FarseerRigidbody farseerRigidbody)
	{
		if (farseerRigidbody.isInitialized || this.world == null)
		{
			return;
		}
		farseerRigidbody.Create(this.world);
	}

	/// <summary>
	/// Removes and disposes the component; RemoveJoint and RemoveCollider do the same.
	/// </summary>
	public void RemoveBody(FarseerRigidbody farseerRigidbody)
	{
		this.farseerRigidbodies.Remove(farseerRigidbody);
		farseerRigidbody.Dispose();
	}

	public void AddJoint(FarseerJoint farseerJoint)
	{
		if (this.farseerJoints.Contains(farseerJoint))
		{
			return;
		}
		this.farseerJoints.Add(farseerJoint);
		this.InitializeJoint(farseerJoint);
	}

	private void InitializeJoint(FarseerJoint farseerJoint)
	{
		if (farseerJoint.isInitialized || this.world == null)
		{
			return;
		}
		// Only the joint's Create result is added to the world here; bodies and colliders get no
		// such call.
		this.world.AddJoint(farseerJoint.Create(this.world));
	}

	public void RemoveJoint(FarseerJoint farseerJoint)
	{
		this.farseerJoints.Remove(farseerJoint);
		farseerJoint.Dispose();
	}

	public void AddCollider(FarseerCollider farseerCollider)
	{
		if (this.farseerColliders.Contains(farseerCollider))
		{
			return;
		}
		this.farseerColliders.Add(farseerCollider);
		this.InitializeCollider(farseerCollider);
	}

	private void InitializeCollider(FarseerCollider farseerCollider)
	{
		if (farseerCollider.isInitialized || this.world == null)
		{
			return;
		}
		farseerCollider.Create();
	}

	public void RemoveCollider(FarseerCollider farseerCollider)
	{
		this.farseerColliders.Remove(farseerCollider);
		farseerCollider.Dispose();
	}

	public void StopSimulation()
	{
		this.Cleanup();
		if (this.OnSimulationEnd != null)
		{
			this.OnSimulationEnd.Invoke();
		}
	}

	/// <summary>
	/// Ignore pairs are cleared because their fixtures belong to the dropped world. Every component
	/// is then disposed; a joint's Dispose nulls its joint, so the next world recreates it.
	/// </summary>
	private void Cleanup()
	{
		this.ignoredCollisions.Clear();
		this.world = null;
		for (int i = 0; i < this.farseerRigidbodies.Count; i++)
		{
			this.farseerRigidbodies[i].Dispose();
		}
		for (int i = 0; i < this.farseerColliders.Count; i++)
		{
			this.farseerColliders[i].Dispose();
		}
		for (int i = 0; i < this.farseerJoints.Count; i++)
		{
			this.farseerJoints[i].Dispose();
		}
	}

	/// <summary>
	/// 執行物理步進計算
	/// </summary>
	/// <param name="deltaTime">每步時間</param>
	public void Step(float deltaTime)
	{
		if (this.world == null)
		{
			return;
		}
		this.world.Step(deltaTime);
		for (int i = 0; i < this.farseerColliders.Count; i++)
		{
			this.farseerColliders[i].EndOfStep();
		}
		this.UpdateTransforms();
	}

	//將計算後的POSITION及EULERANGLE給GameObject 
	private void UpdateTransforms()
	{
		// Keeps each GameObject's z position and writes only x and y from the body.
		for (int i = 0; i < this.farseerRigidbodies.Count; i++)
		{
			Body body = this.farseerRigidbodies[i].body;
			FarseerRigidbody farseerRigidbody = (FarseerRigidbody)body.UserData;
			GameObject gameObject = farseerRigidbody.gameObject;
			gameObject.transform.position = new Vector3(body.Position.X, body.Position.Y, gameObject.transform.position.z);
			// Rotation is in radians; Mathf.Rad2Deg converts it to degrees, and dividing by the flip
			// value reverses the sign for mirrored objects.
			farseerRigidbody.eulerZ = body.Rotation / PortalExtensions.ZFlipValue(farseerRigidbody.transform) * Mathf.Rad2Deg;
		}
	}

	/// <summary>
	/// Bubble sort that swaps only when the comparer returns more than 0, so equal items keep their
	/// order. Each pass ends at the last swap, beyond which the list is sorted. For example,
	/// [3,1,2] swaps twice to [1,2,3] with lastSwap 2; the next pass makes no swap, sets end to 1
	/// and stops. An empty list ends after one empty pass.
	/// </summary>
	public static void StableBubbleSort<T>(List<T> list, Func<T, T, int> comparer)
	{
		int end = list.Count;
		do
		{
			int lastSwap = 1;
			for (int i = 0; i < end - 1; i++)
			{
				if (comparer(list[i], list[i + 1]) > 0)
				{
					T value = list[i + 1];
					list[i + 1] = list[i];
					list[i] = value;
					lastSwap = i + 1;
				}
			}
			end = lastSwap;
		}
		while (end > 1);
	}

	public static void StableBubbleSort<T>(T[] list, Func<T, T, int> comparer)
	{
		int end = list.Length;
		do
		{
			int lastSwap = 1;
			for (int i = 0; i < end - 1; i++)
			{
				if (comparer(list[i], list[i + 1]) > 0)
				{
					T value = list[i + 1];
					list[i + 1] = list[i];
					list[i] = value;
					lastSwap = i + 1;
				}
			}
			end = lastSwap;
		}
		while (end > 1);
	}

	/// <summary>
	/// The ray runs from source to source + direction * maximumDistance. The hit's fraction times
	/// maximumDistance is a world distance only when direction has length 1: fraction 0.25 with
	/// maximum 8 gives 2. Returns true only when an accepted fixture was recorded, and the shared
	/// raycaster is reset afterwards so the next call starts empty.
	/// </summary>
	public bool Raycast(Vector2 source, Vector2 direction, out FarseerRaycastHit raycastHit, float maximumDistance, Category categoryMask, FarseerWorld.RaycastFilterPredicate predicate = null)
	{
		this.raycaster.categoryMask = categoryMask;
		this.Raycast(new FarseerWorld.RaycastCallback(this.GetClosestHitWithMatchingCategories), source, source + direction * maximumDistance, predicate);
		raycastHit = this.raycaster.farseerRaycastHit;
		raycastHit.distance *= maximumDistance;
		this.raycaster = default(FarseerWorld.FarseerRaycaster);
		return !(raycastHit.fixture == null);
	}

	/// <summary>
	/// Returning -1 tells Farseer to ignore this fixture. Returning the fraction clips the ray
	/// there, so later reports can only be nearer and the last one stored is the closest. A fixture
	/// passes when the mask is Category.All or shares a category with it, and the predicate, if
	/// given, must also accept it.
	/// </summary>
	private float GetClosestHitWithMatchingCategories(Fixture fixture, Vector2 point, Vector2 normal, float fraction, FarseerWorld.RaycastFilterPredicate predicate = null)
	{
		bool accepted = this.raycaster.categoryMask == Category.All || (fixture.CollisionCategories & this.raycaster.categoryMask) != Category.None;
		if (accepted && predicate != null)
		{
			accepted = predicate(fixture, point, normal);
		}
		if (!accepted)
		{
			return -1f;
		}
		this.raycaster.farseerRaycastHit.fixture = fixture;
		this.raycaster.farseerRaycastHit.point = point;
		this.raycaster.farseerRaycastHit.normal = normal;
		this.raycaster.farseerRaycastHit.distance = fraction;
		return fraction;
	}

	/// <summary>
	/// Wraps the callback so it receives Unity vectors; needs a running world.
	/// </summary>
	public void Raycast(FarseerWorld.RaycastCallback callback, Vector2 a, Vector2 b, FarseerWorld.RaycastFilterPredicate predicate = null)
	{
        world.RayCast((Fixture fixture, Microsoft.Xna.Framework.Vector2 point, Microsoft.Xna.Framework.Vector2 normal, float fraction) =>
        {
            return callback(fixture, point.ToUnityVector(), normal.ToUnityVector(), fraction, predicate);
        }, a.ToXnaVector(), b.ToXnaVector());
    }
	/// <summary>
    /// 射線測試，搜尋有打到的fixture
    /// </summary>
    /// <param name="a">物理單位</param>
    /// <param name="b">物理單位</param>
    /// <returns></returns>
	public List<FarseerCollider> RaycastAll(Vector2 a, Vector2 b)
	{
		// Returning 1 keeps the ray at full length, so every fixture it crosses is added. Each
		// fixture's UserData must be its FarseerCollider.
		List<FarseerCollider> colliders = new List<FarseerCollider>();
		this.world.RayCast(delegate(Fixture fixture, Microsoft.Xna.Framework.Vector2 point, Microsoft.Xna.Framework.Vector2 normal, float fraction)
		{
			colliders.Add((FarseerCollider)fixture.UserData);
			return 1f;
		}, a.ToXnaVector(), b.ToXnaVector());
		return colliders;
	}
	//World.ContactManager.ContactFilter 決定來源Fixture(fixtureA)與目標Fixture(fixtureB)是否可以碰撞呼叫之事件
    //IgnoreCollision取得ignoredCollisions回來判斷是否可以碰撞
	private void OnContactFiltered(Fixture fixtureA, Fixture fixtureB, ref ReturnBool enabled)
	{
        List<Fixture> list;
		if (!this.ignoredCollisions.TryGetValue(fixtureA, out list))
		{
			return;
		}
		enabled.value = !list.Contains(fixtureB);
	}

	/// <summary>
	/// Un-ignoring removes the pair from both lists but keeps the lists, even when they are empty.
	/// </summary>
	public void IgnoreCollision(FarseerCollider a, FarseerCollider b, bool ignore)
	{
		Fixture fixture = a.fixture;
		Fixture fixture2 = b.fixture;
        List<Fixture> collection;
        List<Fixture> collection2;
		if (ignore)
		{
			if (!this.ignoredCollisions.TryGetValue(fixture, out collection))
			{
				collection = new List<Fixture>();
				this.ignoredCollisions[fixture] = collection;
			}
			if (!this.ignoredCollisions.TryGetValue(fixture2, out collection2))
			{
				collection2 = new List<Fixture>();
				this.ignoredCollisions[fixture2] = collection2;
			}
			if (!collection.Contains(fixture2))
			{
				collection.Add(fixture2);
			}
			if (!collection2.Contains(fixture))
			{
				collection2.Add(fixture);
			}
			return;
		}
		if (!this.ignoredCollisions.TryGetValue(fixture, out collection))
		{
			return;
		}
		collection.Remove(fixture2);
		if (this.ignoredCollisions.TryGetValue(fixture2, out collection2))
		{
			collection2.Remove(fixture);
		}
	}
	/// <summary>
	/// 取回Farceer World Body
	/// </summary>
	public IEnumerable<Body> IterateOverBodies()
	{
		int index = 0;
		while (index < this.BodyList.Count)
		{
			yield return this.BodyList[index];
			index++;
		}
		yield break;
	}
	/// <summary>
	/// Farceer World Body
	/// </summary>
	public List<Body> BodyList
	{
		// Throws a NullReferenceException while no world exists.
		get
		{
			return this.world.BodyList;
		}
	}

	/// <summary>
	/// Returns false when either collider has not been created; otherwise both shapes use their
	/// body's current transform.
	/// </summary>
	public bool TestOverlap(FarseerCollider a, FarseerCollider b)
	{
		if (!a.isInitialized || !b.isInitialized)
		{
			return false;
		}
		Transform transform;
		a.farseerRigidbody.body.GetTransform(out transform);
		Transform transform2;
		b.farseerRigidbody.body.GetTransform(out transform2);
		return this.TestOverlap(a.fixture.Shape, b.fixture.Shape, transform, transform2);
	}

	public bool TestOverlap(Shape shapeA, Shape shapeB, Transform transformA, Transform transformB)
	{
		AABB aabb;
		shapeA.ComputeAABB(out aabb, ref transformA, 0);
		AABB aabb2;
		shapeB.ComputeAABB(out aabb2, ref transformB, 0);
		// A cheap bounding-box test runs first, and the exact shape test runs only when the boxes
		// overlap.
		return AABB.TestOverlap(ref aabb, ref aabb2) && FarseerPhysics.Collision.Collision.TestOverlap(shapeA, 0, shapeB, 0, ref transformA, ref transformB);
	}

	public List<FarseerCollider> OverlapCircle(Vector2 position, float radius)
	{
		// The circle sits at position under an identity transform, so position is a world point.
		CircleShape farseerPhysics_Shape = new CircleShape(radius, 1f)
		{
			Position = position.ToXnaVector()
		};
		Transform farseerPhysics_Transform = default(Transform);
		farseerPhysics_Transform.SetIdentity();
		List<FarseerCollider> list = new List<FarseerCollider>();
		// Colliders not yet created are skipped.
		for (int i = 0; i < this.farseerColliders.Count; i++)
		{
			FarseerCollider farseerCollider = this.farseerColliders[i];
			if (farseerCollider.isInitialized)
			{
				Transform farseerPhysics_Transform2;
				farseerCollider.farseerRigidbody.body.GetTransform(out farseerPhysics_Transform2);
				if (this.TestOverlap(farseerPhysics_Shape, farseerCollider.fixture.Shape, farseerPhysics_Transform, farseerPhysics_Transform2))
				{
					list.Add(farseerCollider);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Holds the mask and best hit for one Raycast call and is reset to default after each call.
	/// </summary>
	private FarseerWorld.FarseerRaycaster raycaster;

	public delegate float RaycastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction, FarseerWorld.RaycastFilterPredicate predicate = null);
	public delegate bool RaycastFilterPredicate(Fixture fixture, Vector2 point, Vector2 normal);
	private struct FarseerRaycaster
	{
		public Category categoryMask;
		public FarseerRaycastHit farseerRaycastHit;
	}
}
