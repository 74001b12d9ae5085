using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;
using static Player.Parts;
using uibt = TutorialButtonInteractible.uibt;

namespace Player
{
	// The Level scene's play parts: the vehicle the level drives, pausing, the level music, the stress colours of
	// the links, the switch system and portal settings, the drive, end and pause screens with their buttons, and the
	// prefabs of the level objects.
	public static class LevelObjects
	{
		public static void Build(GameObject root)
		{
			StressColors(root.GetComponentInChildren<BridgeController>(true));
			Child(root, "GlobalSwitchSystem").AddComponent<SwitchSystem>();
			root.AddComponent<Portal2DConfiguration>();
			GameObject play = Child(root, "Drive");
			play.AddComponent<LevelVehiclesConfiguration>().vehiclePrefab = Vehicle();
			play.AddComponent<Pauser>();
			play.AddComponent<TimeScalePauser>();
			play.AddComponent<FarseerPauser>();
			// Not paused while the level loads either, so that the fade back to the menu from a refused level file runs while
			// the geometry batcher still holds the loading.
			Services.Set(play.AddComponent<LevelStatesPauser>(), "unPausedLevelStates",
				new List<LS> { LS.Unloaded, LS.Intro, LS.Build, LS.Simulate, LS.Drive, LS.Win, LS.Fail });
			LevelAudio audio = play.AddComponent<LevelAudio>();
			Services.Set(audio, "buildMusic", Music("BuildMusic"));
			Services.Set(audio, "driveMusic", Music("DriveMusic"));

			GameObject building = root.transform.Find("BuildScreen/BuildContent").gameObject;
			Drive(building, "DriveButton", SerializedLevel.Mode.NORMAL);
			// The Hard drive is offered once the level's Normal drive is done.
			DriveModeUnlockedVisibility hardUnlocked;
			Drive(Visible(building, "DriveHardUnlocked", out hardUnlocked), "DriveHardButton", SerializedLevel.Mode.HARD);
			hardUnlocked.mode = SerializedLevel.Mode.HARD;
			// The pause buttons show while the level may be paused.
			Button<PauseButton>(Visible<PauseableVisibility>(building, "Pauseable"), "PauseButton", uibt.Pause);

			GameObject driving = Screen(root, "Drive", LS.Drive);
			// A label of the difficulty being driven.
			foreach (SerializedLevel.Mode mode in new[] { SerializedLevel.Mode.NORMAL, SerializedLevel.Mode.HARD })
			{
				DriveModeDifficultyVisibility difficulty;
				Text<LocalizedText>(Child(Visible(driving, mode + "Difficulty", out difficulty), "Label"), "key", "LC_DRIVE_" + mode);
				difficulty.mode = mode;
			}
			PauseButton pause = Button<PauseButton>(Visible<PauseableVisibility>(driving, "DrivePauseable"), "DrivePauseButton", uibt.Pause);
			pause.listenOnButtonEvent = true;
			pause.buttonEvent = PortalInputActions.ButtonEvent.START;
			// Going back from driving to building asks for an interstitial ad too.
			Button<BuildButton>(driving, "DriveBackToBuildButton", uibt.BuildMode).gameObject.AddComponent<DriveToBuildModeInterstitialAdButton>();

			Button<BuildButton>(Screen(root, "End", LS.Win, LS.Fail), "RetryButton", uibt.Retry);

			GameObject paused = Screen(root, "Pause", LS.Pause);
			UnPauseButton unPause = Button<UnPauseButton>(paused, "UnPauseButton");
			unPause.listenOnButtonEvent = true;
			unPause.buttonEvent = PortalInputActions.ButtonEvent.START;
		}

		// A drive button of the difficulty, with the number of cars that the difficulty of the level sends.
		static void Drive(GameObject parent, string name, SerializedLevel.Mode mode)
		{
			DriveButton button = Button<DriveButton>(parent, name, uibt.DriveMode);
			button.driveType = mode;
			GameObject count = Child(button.gameObject, "VehicleCount");
			count.AddComponent<DriveConfigurationBinding>().mode = mode;
			Text<DriveConfigurationVehicleCount>(count);
		}

		// Each link kind shows its stress in the vertex colours of a quad.
		static void StressColors(BridgeController bridge)
		{
			Mesh quad = new Mesh { name = "LinkQuad" };
			quad.vertices = new[] { new Vector3(0f, -0.1f, 0f), new Vector3(1f, -0.1f, 0f), new Vector3(1f, 0.1f, 0f), new Vector3(0f, 0.1f, 0f) };
			GameObject[] links = { bridge.BridgeLinkPrefab_Wood, bridge.BridgeLinkPrefab_Wood_noStrutting, bridge.BridgeLinkPrefab_Wood_Track, bridge.BridgeLinkPrefab_Steel,
				bridge.BridgeLinkPrefab_Steel_noStrutting, bridge.BridgeLinkPrefab_Steel_Track, bridge.BridgeLinkPrefab_Cable };
			foreach (GameObject link in links)
			{
				link.AddComponent<Portal2DEntityMeshPropertyManager>().meshes.Add(new MeshInstance { name = "main", meshToSet = quad });
				link.AddComponent<BridgeLinkColor>();
			}
		}

		static List<LevelAudio.LevelMusicPacket> Music(string item)
		{
			LevelAudio.LevelMusicPacket packet = new LevelAudio.LevelMusicPacket { startLevel = 0 };
			packet.audioItems = new List<LevelAudio.LevelMusicPacket.MusicProbability> { new LevelAudio.LevelMusicPacket.MusicProbability { audioItem = item, probability = 1f } };
			return new List<LevelAudio.LevelMusicPacket> { packet };
		}

		// A car: a chassis 2 by 0.6 on two wheels of radius 0.4, each held by a wheel joint; it drives towards +x.
		static GameObject Vehicle()
		{
			GameObject car = EngineHost.CreatePrefab("Car");
			car.AddComponent<Portal2DEntityParent>().destroyGameobjectOnDeactivate = true;
			car.AddComponent<Vehicle>();
			car.AddComponent<VehicleHealth>().health = 3;
			car.AddComponent<Portal2DEntityDissolver>();

			GameObject chassis = new GameObject("Chassis");
			chassis.transform.SetParent(car.transform);
			chassis.transform.localPosition = new Vector3(0f, 0.7f, 0f);
			FarseerRigidbody body = chassis.AddComponent<FarseerRigidbody>();
			body.bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			chassis.AddComponent<FarseerBoxCollider>().size = new Vector2(2f, 0.6f);
			Portal2DEntity entity = chassis.AddComponent<Portal2DEntity>();
			entity.rigidBodies = new List<FarseerRigidbody> { body };
			Child(chassis, "VisualCenter").AddComponent<VisualCenter>();

			foreach (float x in new[] { -0.7f, 0.7f })
			{
				GameObject wheel = new GameObject(x < 0f ? "FrontWheel" : "BackWheel");
				wheel.transform.SetParent(chassis.transform);
				wheel.transform.localPosition = new Vector3(x, -0.4f, 0f);
				FarseerRigidbody wheelBody = wheel.AddComponent<FarseerRigidbody>();
				wheelBody.bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
				wheel.AddComponent<FarseerCircleCollider>().radius = 0.4f;
				VehicleWheel vehicleWheel = wheel.AddComponent<VehicleWheel>();
				vehicleWheel.isFrontWheel = x < 0f;
				Services.Set(vehicleWheel, "vehicleBodyRigidbody", body);
				entity.rigidBodies.Add(wheelBody);
				FarseerWheelJoint joint = chassis.AddComponent<FarseerWheelJoint>();
				joint.farseerRigidbodyB = wheelBody;
				joint.anchor = new Vector2(x, -0.4f);
				joint.axis = Vector2.up;
			}
			return car;
		}

		// The level objects the level files name: a pressure plate on switch OFF1 and the destroy grid it switches on,
		// a crusher, a pair of physics portals, a pellet launcher firing at a pellet catcher on switch OFF2, a cube dispenser, a faith plate, a
		// repulsion gel, a moving and a rotating platform, and a turret.
		public static GameObject[] Prefabs()
		{
			GameObject plate = Static("PressurePlate", new Vector2(2f, 0.5f), true);
			plate.AddComponent<SwitchOverlay>().switchName = SwitchSystem.SwitchName.OFF1;

			GameObject grid = Static("DestroyGrid", new Vector2(0.5f, 4f), true);
			Portal2DEntityDestroyTrigger trigger = grid.AddComponent<Portal2DEntityDestroyTrigger>();
			trigger.switches = new List<SwitchSystem.SwitchName> { SwitchSystem.SwitchName.OFF1 };
			trigger.destroys = new List<Portal2DEntityParent.EntityType> { Portal2DEntityParent.EntityType.Vehicle, Portal2DEntityParent.EntityType.WeightedCube };
			trigger.destructionReason = Portal2DEntityDestructionMeta.DestructionReason.LaserGrid;

			GameObject catcher = Static("PelletCatcher", new Vector2(1f, 1f), false);
			catcher.AddComponent<EnergyPelletCatcherSwitch>().switchName = SwitchSystem.SwitchName.OFF2;

			FarseerRigidbody body;
			GameObject pellet = Entity("EnergyPellet", Portal2DEntityParent.EntityType.Pellet, out body);
			body.ignoreGravity = true;
			body.transform.parent.gameObject.AddComponent<EnergyPellet>().moveSpeed = 10f;
			body.gameObject.AddComponent<FarseerCircleCollider>().radius = 0.25f;
			body.gameObject.AddComponent<EnergyPelletCollider>();
			EnergyPelletLauncher launcher = EngineHost.CreatePrefab("PelletLauncher").AddComponent<EnergyPelletLauncher>();
			launcher.prefab = pellet;
			launcher.switches = new List<SwitchSystem.SwitchName>();

			GameObject cube = Entity("WeightedCube", Portal2DEntityParent.EntityType.WeightedCube, out body);
			body.gameObject.AddComponent<FarseerBoxCollider>().size = Vector2.one;
			WeightedCubeDispenser dispenser = EngineHost.CreatePrefab("CubeDispenser").AddComponent<WeightedCubeDispenser>();
			dispenser.prefab = cube;
			dispenser.switches = new List<SwitchSystem.SwitchName>();

			AerialFaithPlate faithPlate = Static("FaithPlate", new Vector2(2f, 0.5f), true).AddComponent<AerialFaithPlate>();
			faithPlate.launchAngle = -30f;
			faithPlate.launchSpeed = 15f;

			RepulsionGelSurface gel = Static("RepulsionGel", new Vector2(4f, 0.5f), true).AddComponent<RepulsionGelSurface>();
			gel.bouncyEntityTypes.Add(Portal2DEntityParent.EntityType.Vehicle);

			return new[] { plate, grid, catcher, launcher.gameObject, dispenser.gameObject, faithPlate.gameObject, gel.gameObject, Crusher(), MovingPlatform(), RotatingPlatform(), Turret(), Portal2DPair() };
		}

		// Two connected physics portals 10 units apart: the first faces -x, the second faces up.
		static GameObject Portal2DPair()
		{
			GameObject go = EngineHost.CreatePrefab("Portal2DPair");
			foreach (float x in new[] { 0f, 10f })
			{
				GameObject portal = Child(go, x == 0f ? "Portal2DA" : "Portal2DB");
				portal.transform.localPosition = new Vector3(x, 0f, 0f);
				portal.transform.localRotation = Quaternion.Euler(0f, 0f, x == 0f ? 0f : -90f);
				portal.layer = LayerMask.NameToLayer("Portal2D");
				portal.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Static;
				FarseerBoxCollider box = portal.AddComponent<FarseerBoxCollider>();
				box.size = new Vector2(0.2f, 4f);
				box.isTrigger = true;
				portal.AddComponent<Portal2D>().colorIndex = x == 0f ? Portal2D.ColorIndex.A : Portal2D.ColorIndex.B;
			}
			return go;
		}

		// A body of the given box, static, or a trigger where it only senses what passes.
		static GameObject Static(string name, Vector2 size, bool trigger)
		{
			GameObject go = EngineHost.CreatePrefab(name);
			go.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Static;
			FarseerBoxCollider box = go.AddComponent<FarseerBoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return go;
		}

		// An entity of one dynamic body: the parent naming its type and, as its first child, the master part.
		static GameObject Entity(string name, Portal2DEntityParent.EntityType type, out FarseerRigidbody body)
		{
			GameObject go = EngineHost.CreatePrefab(name);
			Portal2DEntityParent parent = go.AddComponent<Portal2DEntityParent>();
			parent.destroyGameobjectOnDeactivate = true;
			Services.Set(parent, "_entityType", type);
			go.AddComponent<Portal2DEntityDissolver>();
			GameObject part = Child(go, name + "Master");
			body = part.AddComponent<FarseerRigidbody>();
			body.bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			part.AddComponent<Portal2DEntity>().rigidBodies = new List<FarseerRigidbody> { body };
			return go;
		}

		// A panel that moves 3 units down in 0.5 s, holds 0.5 s, and goes back up in 0.5 s, every 2 s.
		static GameObject Crusher()
		{
			GameObject go = EngineHost.CreatePrefab("Crusher");
			GameObject panel = Child(go, "Panel");
			panel.AddComponent<Rigidbody>();
			panel.AddComponent<CrusherPanel>();
			panel.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Kinematic;
			panel.AddComponent<FarseerBoxCollider>().size = new Vector2(3f, 1f);
			GameObject extended = Child(go, "Extended");
			extended.transform.localPosition = new Vector3(0f, -3f, 0f);
			Crusher crusher = go.AddComponent<global::Crusher>();
			crusher.panel = panel.GetComponent<Rigidbody>();
			crusher.extendedPosition = extended.transform;
			crusher.crushTime = crusher.holdTime = crusher.retractionTime = crusher.pauseInterval = 0.5f;
			return go;
		}

		// A platform moving 10 units along x in 2 s.
		static GameObject MovingPlatform()
		{
			GameObject go = EngineHost.CreatePrefab("MovingPlatform");
			go.AddComponent<AnimationTimer>();
			Game.Path path = go.AddComponent<Game.Path>();
			path.nodes = new List<PathPoint2D> { new PathPoint2D(Vector2.zero), new PathPoint2D(new Vector2(10f, 0f), 10f) };
			path.lengthOfPath = 10f;
			PathMover mover = go.AddComponent<PathMover>();
			mover.path = path;
			mover.curve = new AnimationCurve(new Keyframe(0f, 0f, 0.5f, 0.5f), new Keyframe(2f, 1f, 0.5f, 0.5f));
			Platform(go);
			return go;
		}

		// A platform turning once around in 4 s.
		static GameObject RotatingPlatform()
		{
			GameObject go = EngineHost.CreatePrefab("RotatingPlatform");
			go.AddComponent<AnimationTimer>();
			go.AddComponent<RotatingLevelObject>().rotationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0.25f, 0.25f), new Keyframe(4f, 1f, 0.25f, 0.25f));
			Platform(go);
			return go;
		}

		static void Platform(GameObject parent)
		{
			GameObject platform = Child(parent, "Platform");
			platform.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Kinematic;
			platform.AddComponent<FarseerBoxCollider>().size = new Vector2(3f, 0.5f);
		}

		// A turret looking along +x, 10 units far within 60 degrees, hitting 6 times a second.
		static GameObject Turret()
		{
			FarseerRigidbody body;
			GameObject go = Entity("Turret", Portal2DEntityParent.EntityType.Turret, out body);
			body.bodyType = FarseerPhysics.Dynamics.BodyType.Kinematic;
			body.gameObject.AddComponent<FarseerBoxCollider>().size = new Vector2(1f, 2f);
			Turret turret = go.AddComponent<global::Turret>();
			turret.viewRadius = 10f;
			turret.viewAngle = 60f;
			turret.dps = 6f;
			turret.laser = Child(go, "Laser").transform;
			Child(Child(turret.laser.gameObject, "Parent"), "FadingLaser");
			Child(turret.laser.Find("Parent").gameObject, "HittingLaser");
			turret.guns = Child(go, "Guns").transform;
			turret.particles = Child(go, "Particles").transform;
			turret.bullets = turret.particles.gameObject.AddComponent<ParticleSystem>();
			turret.muzzleFlash = Child(go, "MuzzleFlash").AddComponent<ParticleSystem>();
			turret.bulletCollisionPlane = Child(go, "BulletCollisionPlane").transform;
			return go;
		}
	}
}
