using System.Linq;
using Dreamteck.Splines;
using UnityEngine;
using static Player.Parts;

namespace Player
{
	// The prefabs the Level scene and the level files name, built in code with blank placeholder art, and the asset bundles that hold them.
	public static class LevelPrefabs
	{
		public const string Theme = "default";

		// The bundle files of StreamingAssets/Project/AssetBundles: the level objects and the theme variant the levels use.
		public static void RegisterBundles()
		{
			EngineHost.RegisterAssetBundle(LevelDataSerialization.prefabBundleName, new[] { Ground(), Anchor(), BridgeStore(), VehicleStart(),
				Checkpoint("Checkpoint", global::Checkpoint.Type.Normal), Checkpoint("Finish", global::Checkpoint.Type.Final), PortalPair(), Corner(), CameraView() }.Concat(LevelObjects.Prefabs()).Concat(LevelObjects.SwitchedJointedAndTerrainPrefabs()).ToArray());
			EngineHost.RegisterAssetBundle("themesbundle." + Theme);
		}

		// A block of terrain, 10 by 4 world units, its top edge at the object's position.
		static GameObject Ground()
		{
			GameObject go = EngineHost.CreatePrefab("Ground");
			go.tag = "batch_at_runtime";
			go.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Static;
			FarseerBoxCollider box = go.AddComponent<FarseerBoxCollider>();
			box.size = new Vector2(10f, 4f);
			box.center = new Vector2(0f, -2f);
			return go;
		}

		// A grounded joint the bridge starts from.
		static GameObject Anchor()
		{
			GameObject go = Joint("Anchor");
			go.GetComponent<BridgeJoint>().Grounded = true;
			return go;
		}

		static GameObject BridgeStore()
		{
			GameObject go = EngineHost.CreatePrefab("Bridges");
			go.AddComponent<Bridges>();
			return go;
		}

		static GameObject VehicleStart()
		{
			GameObject go = EngineHost.CreatePrefab("VehicleStart");
			go.AddComponent<VehicleStartPosition>();
			// The arrow keeps its size and mirrors its depth with the start; a second one shows when the start is flipped.
			GameObject arrow = Child(go, "Arrow");
			arrow.transform.localPosition = new Vector3(0f, 0f, -1f);
			arrow.AddComponent<ZPositionOnZFlip>();
			arrow.AddComponent<resetScale>();
			Visible<VehicleStartPositionFlippedVisibility>(go, "Flipped");
			// The next car and its bendy wait on the start's spline and step forward as the cars start.
			GameObject spline = Child(go, "StartSpline");
			spline.tag = "StartSpline";
			spline.AddComponent<SplineComputer>();
			GameObject queued = Child(go, "QueuedVehicle");
			queued.AddComponent<MeshRenderer>();
			queued.AddComponent<SplinePositioner>();
			Services.Set(queued.AddComponent<VehicleSpawnStepAnimation>(), "position", 1);
			GameObject bendy = Child(go, "QueuedBendy");
			bendy.AddComponent<Animator>();
			Services.Set(bendy.AddComponent<BendySpawnStepAnimation>(), "position", 1);
			// The camera looks at the start once the level is loaded.
			go.AddComponent<CameraFocusLevelObjectStart>();
			return go;
		}

		// A view of the level the camera moves to, the first on entering, others when a tutorial step names them.
		static GameObject CameraView()
		{
			GameObject go = EngineHost.CreatePrefab("CameraPosition");
			go.AddComponent<CameraPosition>();
			return go;
		}

		static GameObject Checkpoint(string name, global::Checkpoint.Type type)
		{
			GameObject go = EngineHost.CreatePrefab(name);
			go.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Static;
			FarseerBoxCollider box = go.AddComponent<FarseerBoxCollider>();
			box.size = new Vector2(1f, 4f);
			box.isTrigger = true;
			Services.Set(go.AddComponent<global::Checkpoint>(), "type", type);
			// Its flags, kept at their size, show once a car has reached it and once every run has passed it.
			GameObject flags = Child(go, "Flags");
			flags.AddComponent<ResetTransform>();
			Visible<CheckpointReachedVisibility>(flags, "Reached");
			Visible<CheckpointPassedVisibility>(flags, "Passed");
			if (type == global::Checkpoint.Type.Final)
				Finish(go);
			return go;
		}

		// The finish lets the bendies still in a car out one by one, and sends an exit car off along its spline.
		static void Finish(GameObject finish)
		{
			Services.Set(Child(finish, "BendyExit").AddComponent<InstantiateBendyOnFinishReached>(), "bendyPrefab", EngineHost.CreatePrefab("FinishBendy"));
			GameObject spline = Child(finish, "ExitSpline");
			spline.tag = "ExitSpline";
			spline.AddComponent<SplineComputer>();
			GameObject exitVehicle = EngineHost.CreatePrefab("ExitVehicle");
			exitVehicle.AddComponent<SplineFollower>();
			exitVehicle.AddComponent<SetSplineFollowerComputer>().tagName = spline.tag;
			InstantiateExitVehicle exit = Child(finish, "VehicleExit").AddComponent<InstantiateExitVehicle>();
			Services.Set(exit, "exitVehiclePrefab", exitVehicle);
			Services.Set(exit, "exitSplineTag", spline.tag);
		}

		// A corner of the region the camera may show.
		static GameObject Corner()
		{
			GameObject go = EngineHost.CreatePrefab("LevelCorner");
			go.AddComponent<LevelCorner>();
			return go;
		}

		// Two connected portals 10 world units apart, each movable within the 4 by 4 area around its start.
		static GameObject PortalPair()
		{
			GameObject go = EngineHost.CreatePrefab("PortalPair");
			Portal a = AddPortal(go, "PortalA", -5f), b = AddPortal(go, "PortalB", 5f);
			a.connectedPortal = b;
			b.connectedPortal = a;
			return go;
		}

		static Portal AddPortal(GameObject pair, string name, float x)
		{
			GameObject area = new GameObject(name + "MoveArea");
			area.transform.SetParent(pair.transform);
			area.transform.localPosition = new Vector3(x, 0f, 0f);
			area.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);

			GameObject go = new GameObject(name);
			go.transform.SetParent(pair.transform);
			go.transform.localPosition = new Vector3(x, 0f, 0f);
			go.layer = LayerMask.NameToLayer("Portal2D");
			go.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
			Portal portal = go.AddComponent<Portal>();
			portal.portalMoveArea = area.transform;
			return portal;
		}

		public static GameObject Joint(string name = "BridgeJoint")
		{
			GameObject go = EngineHost.CreatePrefab(name);
			go.AddComponent<FarseerRigidbody>();
			go.AddComponent<FarseerCircleCollider>().radius = 0.25f;
			go.AddComponent<BridgeJoint>();
			// The handle grows as the camera zooms out.
			Child(go, "Handle").AddComponent<JointHandleScaler>();
			// Markers shown on the joint a link is built from, in the colour of building or of moving a joint, on the joint it
			// is built to, on the joints in reach, on the moved joint, while the cursor is on the joint and on a long press.
			IsBuildStartJointVisibility start;
			MeshRenderer startMarker = Visible(go, "BuildStartMarker", out start).AddComponent<MeshRenderer>();
			startMarker.sharedMaterial = Blank();
			start.rend = startMarker;
			start.buildModeColor = Color.green;
			start.moveModeColor = Color.yellow;
			Visible<IsBuildEndJointVisibility>(go, "BuildEndMarker");
			Visible<IsJointInBuildRangeVisibility>(go, "BuildRangeMarker");
			Visible<IsMovedJointVisibility>(go, "MovedMarker");
			Visible<BridgeConstructionElementSelectedVisibility>(go, "SelectedMarker");
			Visible<BridgeConstructionElementLongPressIndicatorVisibility>(go, "LongPressMarker");
			return go;
		}

		// A link one world unit long along x; the bridge scales it to the distance of its joints.
		public static GameObject Link(string name)
		{
			GameObject go = EngineHost.CreatePrefab(name);
			go.AddComponent<FarseerRigidbody>();
			FarseerBoxCollider box = go.AddComponent<FarseerBoxCollider>();
			box.size = new Vector2(1f, 0.2f);
			box.center = new Vector2(0.5f, 0f);
			box._allowRescale = true;
			go.AddComponent<MeshFilter>();
			Material material = Blank();
			go.AddComponent<MeshRenderer>().material = material;
			go.AddComponent<BridgeLink>();
			// A link that breaks dissolves, its material's dissolve value rising, and is removed.
			go.AddComponent<BridgeConstructionElementDissolver>();
			go.AddComponent<Portal2DEntityMaterialPropertyManager>().materials.Add(new MaterialContainer { name = "main", materialToSet = material });
			go.AddComponent<BridgeConstructionElementRendererDissolver>();
			// Markers shown while the link is valid, while it is built or moved, and while the cursor is on it.
			Visible<BridgeLinkValidVisibility>(go, "ValidMarker");
			Visible<CurrentlyManipulatedObjectVisibility>(go, "ManipulatedMarker");
			Visible<BridgeConstructionElementSelectedVisibility>(go, "SelectedMarker");
			return go;
		}
	}
}
