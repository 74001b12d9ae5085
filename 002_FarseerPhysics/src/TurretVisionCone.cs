/*
 * Builds a fan mesh showing what a turret can see during the build state. Raycasts through the
 * Farseer world sample the cone at evenly spaced angles from the turret's shoot position. Where
 * neighbouring rays hit different fixtures or their distances jump, FindEdge bisects between them
 * to add points near the boundary. The points become a triangle fan around the shoot position in
 * local space. Joint moves, track toggles and placing a blocking link type only set a flag, and
 * LateUpdate rebuilds at most once per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using System.Collections;
using TordeRel;

public class TurretVisionCone : LevelStateListeningInitializationBehaviour
{
	/// <summary>
	/// Result of one ray: the fixture struck, the end point in world space, its distance from the
	/// shoot position and its global angle in degrees.
	/// </summary>
	public struct ViewCastInfo
	{
		public Fixture hit;
		public Vector2 point;
		public float dst;
		public float angle;

		/// <summary>
		/// _point arrives as a Vector3 and is stored as a Vector2, dropping z.
		/// </summary>
		public ViewCastInfo(Fixture _hit, Vector3 _point, float _dst, float _angle)
		{
			hit = _hit;
			point = _point;
			dst = _dst;
			angle = _angle;
		}
	}

	/// <summary>
	/// The two points bracketing an edge found by FindEdge. A zero vector marks a side the
	/// bisection never moved.
	/// </summary>
	public struct EdgeInfo
	{
		public Vector2 pointA;
		public Vector2 pointB;

		public EdgeInfo(Vector2 _pointA, Vector2 _pointB)
		{
			pointA = _pointA;
			pointB = _pointB;
		}
	}

	float viewAngle { get { return turret.viewAngle; } }
	float viewRadius { get { return turret.viewRadius; } }

	public float meshResolution;
	/// <summary>
	/// Bisection steps per edge. Each step halves the angular gap between the bracketing rays.
	/// </summary>
	public int edgeResolveIterations ;
	/// <summary>
	/// Distance difference between neighbouring rays above which they count as straddling an edge,
	/// even when both hit the same fixture.
	/// </summary>
	public float edgeDstThreshold ;

	public MeshFilter viewMeshFilter;
	Mesh viewMesh;

	BridgeBuilder bridgeBuilder;
	Turret turret;
	BridgeLinkToggler linkToggler;
	JointMover jointMover;

	List<Vector2> viewPoints = new List<Vector2>();

	/// <summary>
	/// Dirty flag consumed by LateUpdate. It is set at the end of AwakeEx so the first frame in the
	/// build state draws the cone.
	/// </summary>
	bool recreate;

	protected override IEnumerable AwakeEx ()
	{
		yield return WaitAll (
			base.AwakeEx (),
			GetService(ref turret),
			GetService(ref bridgeBuilder),
			GetService(ref linkToggler),
			GetService(ref jointMover)
		);

		viewMesh = new Mesh ();
		viewMesh.name = "View Mesh";
		viewMeshFilter.mesh = viewMesh;

		linkToggler.TrackToggled += LinkToggler_TrackToggled;
		jointMover.JointMoved += JointMover_JointMoved;

		recreate = true;
	}

	protected override void OnDestroyEx ()
	{
		base.OnDestroyEx ();

		linkToggler.TrackToggled -= LinkToggler_TrackToggled;
		jointMover.JointMoved -= JointMover_JointMoved;
	}

	void JointMover_JointMoved (JointMovement obj)
	{
		recreate = true;
	}

	void LinkToggler_TrackToggled ()
	{
		recreate = true;
	}

	void RecreateFieldOfView()
	{
		// Example: a viewAngle of 90 and a meshResolution of 0.5 give 45 steps of 2 degrees. That
		// makes 46 rays, from 45 degrees before the transform's z rotation to 45 degrees after it.
		int stepCount = Mathf.RoundToInt (turret.viewAngle * meshResolution);
		float stepAngleSize = viewAngle / stepCount;
		viewPoints.Clear ();
		ViewCastInfo oldViewCastInfo = new ViewCastInfo ();

		for(int i = 0; i <= stepCount; i++)
		{
			float angle = transform.eulerAngles.z - viewAngle / 2 + stepAngleSize * i;
			ViewCastInfo newViewCast = ViewCast (angle);
			if (i > 0)
			{
				bool edgeDstThresholdExceeded = Mathf.Abs (oldViewCastInfo.dst - newViewCast.dst) > edgeDstThreshold;
				// An edge is resolved when the fixture differs between neighbouring rays, or when
				// both hit something and the distance jumps past edgeDstThreshold.
				if (oldViewCastInfo.hit != newViewCast.hit || (oldViewCastInfo.hit != null && newViewCast.hit != null && edgeDstThresholdExceeded))
				{
					EdgeInfo edge = FindEdge (oldViewCastInfo, newViewCast);
					// Zero-valued edge points are sides the bisection never updated, so they are
					// left out.
					if (edge.pointA != Vector2.zero)
						viewPoints.Add (edge.pointA);
					if (edge.pointB != Vector2.zero)
						viewPoints.Add (edge.pointB);
				}
			}
			viewPoints.Add (newViewCast.point);
			oldViewCastInfo = newViewCast;
		}

		// Index 0 is the fan centre, so n view points give n+1 vertices and n-1 triangles, each
		// (0, i+1, i+2). For example, 4 points give 5 vertices, 3 triangles and 9 indices.
		int vertexCount = viewPoints.Count + 1;
		Vector3[] vertices = new Vector3[vertexCount];
		int[] triangles = new int[(vertexCount - 2) * 3];

		// Vertices are expressed in this transform's local space with z forced to 0, so the mesh
		// lies flat.
		vertices [0] = transform.InverseTransformPoint (turret.shootPosition);
		vertices [0].z = 0;

		for(int i = 0; i < vertexCount - 1; i++)
		{
			vertices [i + 1] = transform.InverseTransformPoint (viewPoints [i]);
			vertices [i + 1].z = 0;

			if (i < vertexCount - 2)
			{
				triangles [i * 3 + 0] = 0;
				triangles [i * 3 + 1] = i + 1;
				triangles [i * 3 + 2] = i + 2;
			}
		}

		viewMesh.Clear ();
		viewMesh.vertices = vertices;
		viewMesh.triangles = triangles;
		viewMesh.RecalculateNormals ();
	}

	/// <summary>
	/// Binary search between two angles. A midpoint ray that still matches the min ray's fixture
	/// and distance moves the min bound; otherwise it moves the max bound. After k iterations the
	/// two bounds are (max - min) / 2^k apart.
	/// </summary>
	EdgeInfo FindEdge(ViewCastInfo minViewCast, ViewCastInfo maxViewCast)
	{
		float minAngle = minViewCast.angle;
		float maxAngle = maxViewCast.angle;
		Vector2 minPoint = Vector2.zero;
		Vector2 maxPoint = Vector2.zero;

		for(int i = 0; i < edgeResolveIterations; i++)
		{
			float angle = (minAngle + maxAngle) / 2;
			ViewCastInfo newViewCast = ViewCast (angle);

			bool edgeDstThresholdExceeded = Mathf.Abs (minViewCast.dst - newViewCast.dst) > edgeDstThreshold;
			if (newViewCast.hit == minViewCast.hit && !edgeDstThresholdExceeded)
			{
				minAngle = angle;
				minPoint = newViewCast.point;
			} else
			{
				maxAngle = angle;
				maxPoint = newViewCast.point;
			}
		}

		return new EdgeInfo (minPoint, maxPoint);
	}

	ViewCastInfo ViewCast(float globalAngle)
	{
		Vector2 dir = DirFromAngle (globalAngle, true);

		FarseerRaycastHit hit;

		// The ray only considers the collision categories of the turret's sight obstacle layers
		// and is filtered by turret.RaycastValid. On a miss, the point lies at the full view
		// radius.
		if (FarseerWorld.Instance.Raycast (turret.shootPosition, dir, out hit, viewRadius, FarseerCollider.GetCategoryForLayers (turret.sightObstacleMask), turret.RaycastValid))
			return new ViewCastInfo (hit.fixture, hit.point, hit.distance, globalAngle);
		else
			return new ViewCastInfo (hit.fixture, turret.shootPosition + dir * viewRadius, viewRadius, globalAngle);
	}

	public Vector2 DirFromAngle(float angleInDegrees, bool angleIsGlobal) {
		if (!angleIsGlobal) 
			angleInDegrees += transform.eulerAngles.z;
		// Angle 0 points along +x and the sine is negated. Both components are multiplied by the
		// transform's ZFlipValue, so a negative value mirrors the direction.
		return new Vector2 (Mathf.Cos (angleInDegrees * Mathf.Deg2Rad) * transform.ZFlipValue(), -Mathf.Sin (angleInDegrees * Mathf.Deg2Rad) * transform.ZFlipValue());
	}

	void LateUpdate ()
	{
		// Rebuilds only when the component is initialized, a Farseer world exists and the level
		// state is Build.
		if (!this.IsInitialized () || !FarseerWorld.DoesInstanceExist() || levelStateManager.state != LS.Build)
			return;

		// While an element of a link type the turret cannot see through is being placed, the cone
		// is rebuilt every frame.
		if (bridgeBuilder.IsPlacingElementInBuildMode () && CurrentBuildTypeBlocks ())
			recreate = true;

		if (recreate)
		{
			recreate = false;
			RecreateFieldOfView ();
		}
	}

	bool CurrentBuildTypeBlocks ()
	{
		// Steel or wood blocks only when the turret's matching shoot-through flag is off. Every
		// other build type returns false.
		return	(bridgeBuilder.GetCurrentBuildType () == BridgeLinkType.Steel && !turret.shootThroughSteel) ||
				(bridgeBuilder.GetCurrentBuildType () == BridgeLinkType.Wood && !turret.shootThroughWood);
	}
}
