using System.Collections.Generic;
using System.Linq;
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
			// Each car starts with a sound and draws a trail.
			Services.Set(play.AddComponent<VehicleSpawnSound>(), "audioItem", "VehicleSpawn");
			GameObject trail = EngineHost.CreatePrefab("VehicleTrail");
			trail.AddComponent<TrailRenderer>().material = Blank();
			play.AddComponent<VehicleTrailManager>().prefab = trail;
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
			PadButton<UnPauseButton>(paused, "UnPauseButton", PortalInputActions.ButtonEvent.START);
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

		// Each link kind shows its stress in the vertex colours of a quad, which its mesh filter draws.
		static void StressColors(BridgeController bridge)
		{
			Mesh quad = new Mesh { name = "LinkQuad" };
			quad.vertices = new[] { new Vector3(0f, -0.1f, 0f), new Vector3(1f, -0.1f, 0f), new Vector3(1f, 0.1f, 0f), new Vector3(0f, 0.1f, 0f) };
			GameObject[] links = { bridge.BridgeLinkPrefab_Wood, bridge.BridgeLinkPrefab_Wood_noStrutting, bridge.BridgeLinkPrefab_Wood_Track, bridge.BridgeLinkPrefab_Steel,
				bridge.BridgeLinkPrefab_Steel_noStrutting, bridge.BridgeLinkPrefab_Steel_Track, bridge.BridgeLinkPrefab_Cable };
			foreach (GameObject link in links)
			{
				link.AddComponent<Portal2DEntityMeshPropertyManager>().meshes.Add(new MeshInstance { name = "main", meshToSet = quad });
				link.AddComponent<Portal2DEntityMeshFilterBase>().filter = new List<MeshFilter> { link.GetComponent<MeshFilter>() };
				link.AddComponent<BridgeLinkColor>();
			}
		}

		static List<LevelAudio.LevelMusicPacket> Music(string item)
		{
			LevelAudio.LevelMusicPacket packet = new LevelAudio.LevelMusicPacket { startLevel = 0 };
			packet.audioItems = new List<LevelAudio.LevelMusicPacket.MusicProbability> { new LevelAudio.LevelMusicPacket.MusicProbability { audioItem = item, probability = 1f } };
			return new List<LevelAudio.LevelMusicPacket> { packet };
		}

		// A car: a chassis 2 by 0.6 on two wheels of radius 0.4, each held by a wheel joint; it drives towards +x. The chassis is
		// the entity's master and the car's only child, so every part sits below it and goes along into its clone at a portal.
		static GameObject Vehicle()
		{
			GameObject car = EngineHost.CreatePrefab("Car");
			car.AddComponent<Portal2DEntityParent>().destroyGameobjectOnDeactivate = true;
			// Its mass, about that of its bodies, is what its engine pushes and its wheels weigh on the bridge with.
			Services.Set(car.AddComponent<Vehicle>(), "mass", 2f);
			car.AddComponent<VehicleHealth>().health = 3;
			car.AddComponent<Portal2DEntityDissolver>();
			car.AddComponent<VehicleBendies>();
			// The seat of the bendy, one of three, stays the same for the car's life.
			car.AddComponent<VehicleRandomValues>().randomConfigs.Add(new VehicleRandomValues.VehicleRandomConfig { identifier = "Seat", possibleNumberCount = 4, probabilities = new List<float> { 0f, 1f, 1f, 1f } });
			VehicleSounds sounds = car.AddComponent<VehicleSounds>();
			sounds.startingSound = "VehicleEngineStart";
			sounds.runningSound = "VehicleEngineRunning";
			sounds.fallbackDestructionReasonAudioID = "VehicleExplosion";
			sounds.destructionReasonSounds.Add(new VehicleSounds.DestructionReasonSound { reason = Portal2DEntityDestructionMeta.DestructionReason.FinishReached });
			Services.Set(sounds, "collisionSoundIntervals", new List<VehicleSounds.CollisionSoundInterval>
			{
				new VehicleSounds.CollisionSoundInterval { deltaSpeedThreshold = 2f, vehicleAudioItem = "VehicleCollision", bendyAudioItem = "BendyCollision", bendyAudioProbability = 0.5f },
			});
			car.AddComponent<Portal2DEntitySounds>();
			car.AddComponent<PortalTeleportable>().clonePrefab = EngineHost.CreatePrefab("CarClone");
			car.AddComponent<Portal2DEntityMaterialPropertyManager>().materials.Add(new MaterialContainer { name = "main", materialToSet = Blank() });
			car.AddComponent<Portal2DEntityRendererDissolver>();

			GameObject chassis = new GameObject("Chassis");
			chassis.transform.SetParent(car.transform);
			chassis.transform.localPosition = new Vector3(0f, 0.7f, 0f);
			chassis.layer = LayerMask.NameToLayer("Vehicle");
			FarseerRigidbody body = chassis.AddComponent<FarseerRigidbody>();
			body.bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			chassis.AddComponent<FarseerBoxCollider>().size = new Vector2(2f, 0.6f);
			Portal2DEntity entity = chassis.AddComponent<Portal2DEntity>();
			entity.rigidBodies = new List<FarseerRigidbody> { body };
			chassis.AddComponent<Portal2DEntityRendererClipper>();
			chassis.AddComponent<Portal2DEntityDissolveInitiation>().destructionPrefabMapping.Add(new Portal2DEntityDissolveInitiation.DestructionReasonDissolveInstantiationPrefab
			{
				reason = Portal2DEntityDestructionMeta.DestructionReason.HeavyDamage, prefab = EngineHost.CreatePrefab("VehicleWreck"), asChild = true,
				position = Portal2DEntityDissolveInitiation.DestructionReasonDissolveInstantiationPrefab.InstantiationPosition.LocalCenter, onlyEntityMaster = true,
			});
			// The chassis holds the wheel joints.
			chassis.AddComponent<Axle>();
			Child(chassis, "VisualCenter").AddComponent<VisualCenter>();
			// The art: the body, squashed by hard impacts, and a copy of each wheel that follows it and raises dust.
			GameObject visual = Child(chassis, "Visual");
			EntitySquash squash = visual.AddComponent<EntitySquash>();
			squash.squashNormal = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.3f, 0f));
			squash.squashParallelFactor = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.3f, 0.5f));
			MeshRenderer art = Art(visual, "Body");
			art.gameObject.AddComponent<Portal2DEntityRendererBase>().renderers = new List<Renderer> { art };

			foreach (float x in new[] { -0.7f, 0.7f })
			{
				GameObject wheel = new GameObject(x < 0f ? "FrontWheel" : "BackWheel");
				wheel.transform.SetParent(chassis.transform);
				wheel.transform.localPosition = new Vector3(x, -0.4f, 0f);
				wheel.layer = LayerMask.NameToLayer("VehicleWheel");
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
				// The rim turns with the car's speed.
				GameObject rim = Child(wheel, "Rim");
				rim.AddComponent<Animator>();
				rim.AddComponent<AnimateWheel>();
				GameObject copy = Child(visual, wheel.name + "Art");
				copy.AddComponent<MirrorTransform>().mirrorFromChildName = wheel.name;
				copy.AddComponent<AxleBreakageEffect>();
				GameObject dust = Child(copy, "Dust");
				dust.AddComponent<ParticleSystem>();
				dust.AddComponent<WheelEffect>();
			}
			Child(chassis, "TrailAnchor").AddComponent<VehicleTrailAnchor>();
			Bendy(chassis);
			PortalPart(chassis);
			return car;
		}

		// The bendy on its seat: the seat's animator starts in the state that registers it with the car's bendies and picks the seat; it jumps
		// out falling when the car turns over or explodes, and drowns where the car sinks. A trigger on the roof makes it jump
		// when the roof hits something.
		static void Bendy(GameObject chassis)
		{
			IngameBendyEscapeAnimator seat = Child(chassis, "Bendy").AddComponent<IngameBendyEscapeAnimator>();
			seat.bendyRoot = Child(seat.gameObject, "BendyRoot").transform;
			Animator animator = seat.bendyRoot.gameObject.AddComponent<Animator>();
			animator.SetDefaultState("Seated");
			animator.AddStateBehaviour("Seated", ScriptableObject.CreateInstance<RegisterBendy>());
			StateMachineConsistentRandomAnimationSetter position = ScriptableObject.CreateInstance<StateMachineConsistentRandomAnimationSetter>();
			position.intParameterName = "position";
			position.consistentRandomNumberIdentifier = "Seat";
			animator.AddStateBehaviour("Seated", position);
			seat.frontInsideOffset = new Vector3(-0.5f, 0f, 0f);
			seat.frontOnTopOffset = new Vector3(-0.5f, 0.5f, 0f);
			seat.backOnTopOffset = new Vector3(0.5f, 0.5f, 0f);

			IngameBendyFallingAnimator falling = EngineHost.CreatePrefab("FallingBendy").AddComponent<IngameBendyFallingAnimator>();
			falling.bendyRoot = Child(falling.gameObject, "BendyRoot").transform;
			falling.bendyRoot.gameObject.AddComponent<Animator>();
			falling.fireParticles = Child(falling.gameObject, "Fire").AddComponent<ParticleSystem>();
			falling.gravity = new Vector3(0f, -30f, 0f);
			seat.fallingBendyPrefab = falling.gameObject;
			IngameBendyDrowningAnimator drowning = EngineHost.CreatePrefab("DrowningBendy").AddComponent<IngameBendyDrowningAnimator>();
			drowning.dissolveRenderer = Art(drowning.gameObject, "BendyRoot");
			drowning.bendyRoot = drowning.dissolveRenderer.transform;
			seat.drowningBendyPrefab = drowning.gameObject;

			GameObject roof = Child(chassis, "BendyTrigger");
			roof.transform.localPosition = new Vector3(0f, 0.4f, 0f);
			FarseerCircleCollider trigger = roof.AddComponent<FarseerCircleCollider>();
			trigger.radius = 0.2f;
			trigger.density = 0f;
			trigger.isTrigger = true;
			roof.AddComponent<VehicleBendyTrigger>();
		}

		// The master part of an entity that passes portals: behind a portal its colliders collide with nothing while it passes,
		// and its impacts are reported to the entity's sounds.
		static void PortalPart(GameObject master)
		{
			foreach (FarseerCollider collider in master.GetComponentsInChildren<FarseerCollider>(true))
				collider.usedByEffector = true;
			master.AddComponent<FarseerPortalEffector>();
			master.AddComponent<DetectCollision>();
		}

		// A blank mesh drawn with a blank material.
		public static MeshRenderer Art(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<MeshFilter>();
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			renderer.material = Blank();
			return renderer;
		}

		// The level objects the level files name: a pressure plate on switch OFF1 and the destroy grid it switches on,
		// a crusher, a pair of physics portals, a pellet launcher firing at a pellet catcher on switch OFF2, a cube dispenser, a faith plate, a
		// repulsion gel, a moving and a rotating platform, and a turret.
		public static GameObject[] Prefabs()
		{
			GameObject plate = Static("PressurePlate", new Vector2(2f, 0.5f), true);
			plate.AddComponent<SwitchOverlay>().switchName = SwitchSystem.SwitchName.OFF1;
			Visible<SwitchPressableVisibility>(plate, "Pressable");
			Visible<SwitchBrokenVisibility>(plate, "Broken");

			GameObject grid = Static("DestroyGrid", new Vector2(0.5f, 4f), true);
			Portal2DEntityDestroyTrigger trigger = grid.AddComponent<Portal2DEntityDestroyTrigger>();
			trigger.switches = new List<SwitchSystem.SwitchName> { SwitchSystem.SwitchName.OFF1 };
			trigger.destroys = new List<Portal2DEntityParent.EntityType> { Portal2DEntityParent.EntityType.Vehicle, Portal2DEntityParent.EntityType.WeightedCube };
			trigger.destructionReason = Portal2DEntityDestructionMeta.DestructionReason.LaserGrid;
			// The laser sounds as it switches and shows its beams while on; the switch's light and the cable's colour follow OFF1;
			// a decoration beside it shakes at explosions.
			grid.AddComponent<LaserGridSound>();
			Visible<AObjectActivatorActiveVisibility>(grid, "Beams");
			IsSwitchOnVisibility light;
			Visible(grid, "SwitchLight", out light);
			light.switchName = SwitchSystem.SwitchName.OFF1;
			Cable3DColorLerpOnSwitch cable = Art(grid, "Cable").gameObject.AddComponent<Cable3DColorLerpOnSwitch>();
			cable.switchName = SwitchSystem.SwitchName.OFF1;
			cable.lerpTime = 0.5f;
			GameObject decoration = Child(grid, "Decoration");
			decoration.AddComponent<Animator>();
			decoration.AddComponent<ExplosionAnimationTrigger>();

			GameObject catcher = Static("PelletCatcher", new Vector2(1f, 1f), false);
			catcher.AddComponent<EnergyPelletCatcherSwitch>().switchName = SwitchSystem.SwitchName.OFF2;

			FarseerRigidbody body;
			GameObject pellet = Entity("EnergyPellet", Portal2DEntityParent.EntityType.Pellet, out body);
			body.ignoreGravity = true;
			body.transform.parent.gameObject.AddComponent<EnergyPellet>().moveSpeed = 10f;
			body.gameObject.AddComponent<FarseerCircleCollider>().radius = 0.25f;
			body.gameObject.AddComponent<EnergyPelletCollider>();
			body.gameObject.AddComponent<Animator>();
			body.gameObject.AddComponent<TriggerNova>();
			EnergyPelletLauncher launcher = EngineHost.CreatePrefab("PelletLauncher").AddComponent<EnergyPelletLauncher>();
			launcher.prefab = pellet;
			launcher.switches = new List<SwitchSystem.SwitchName>();

			GameObject cube = Entity("WeightedCube", Portal2DEntityParent.EntityType.WeightedCube, out body);
			body.gameObject.AddComponent<FarseerBoxCollider>().size = Vector2.one;
			PortalPart(body.gameObject);
			cube.AddComponent<WeightedCubeSound>().fallbackDestructionReasonAudioID = "CubeDestroyed";
			WeightedCubeDispenser dispenser = EngineHost.CreatePrefab("CubeDispenser").AddComponent<WeightedCubeDispenser>();
			dispenser.prefab = cube;
			dispenser.switches = new List<SwitchSystem.SwitchName>();
			// The dispenser's animation plays at each drop and starts over with the level.
			dispenser.triggerAnimatorOnLaunch = dispenser.gameObject.AddComponent<Animator>();
			dispenser.triggerName = "Drop";
			LevelStateAnimatorResetTrigger reset = dispenser.gameObject.AddComponent<LevelStateAnimatorResetTrigger>();
			reset.animator = dispenser.triggerAnimatorOnLaunch;
			reset.resetTriggerName = "Reset";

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
			GameObject glow = EngineHost.CreatePrefab("Portal2DGlow");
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
				// Its sign stays upright, its frame is clipped at its plane, and it lights its glow.
				Child(portal, "Sign").AddComponent<EnsureYWorldUp>();
				SetClipPlaneShaderParameter clip = Art(portal, "Frame").gameObject.AddComponent<SetClipPlaneShaderParameter>();
				clip.plane = portal.transform;
				clip.planeAxis = SetClipPlaneShaderParameter.PlaneAxis.YZ;
				Services.Set(portal.AddComponent<InstantiatePrefab>(), "prefab", glow);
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
			GameObject line = Child(go, "PathLine");
			line.AddComponent<LineRenderer>();
			line.AddComponent<PathToLineRenderer>();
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
			// A dying turret moves to a layer that does not collide with the vehicles' layers.
			body.gameObject.AddComponent<TurretCollision>();
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("DyingTurret"), LayerMask.NameToLayer("Vehicle"));
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("DyingTurret"), LayerMask.NameToLayer("VehicleWheel"));
			body.gameObject.AddComponent<DetectCollision>();
			go.AddComponent<TurretSound>().fallbackDestructionReasonAudioID = "TurretDestroyed";
			// The cone it sees in, drawn while building.
			TurretVisionCone cone = Child(body.gameObject, "VisionCone").AddComponent<TurretVisionCone>();
			cone.viewMeshFilter = Art(cone.gameObject, "ViewMesh").GetComponent<MeshFilter>();
			cone.meshResolution = 1f;
			cone.edgeResolveIterations = 4;
			cone.edgeDstThreshold = 0.5f;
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

		// The level objects of the switched platforms, movement surfaces and fields, hazards, joints and terrain: a switch
		// button on switch OFF3 and the platform it starts, a propulsion gel, an angular velocity field, a one-way platform,
		// a crate that comes back each run, a dispenser of an explosion, parts held by each kind of joint, and terrain along
		// a chain or a path with the palette of its surface patches.
		public static GameObject[] SwitchedJointedAndTerrainPrefabs()
		{
			GameObject button = Static("SwitchButton", new Vector2(2f, 0.5f), true);
			button.AddComponent<SwitchButton>().switchName = SwitchSystem.SwitchName.OFF3;

			GameObject gel = Static("PropulsionGel", new Vector2(4f, 0.5f), true);
			gel.AddComponent<PropulsionGelSurface>();

			// The field senses vehicles by the engine's 3D trigger messages.
			GameObject field = EngineHost.CreatePrefab("AngularVelocityField");
			field.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
			field.AddComponent<AngularVelocityField>().angularVelocity = 3f;

			GameObject oneWay = Static("OneWayPlatform", new Vector2(3f, 0.5f), false);
			oneWay.GetComponent<FarseerBoxCollider>().usedByEffector = true;
			oneWay.AddComponent<FarseerPlatformEffector>();

			GameObject crate = Static("Crate", Vector2.one, false);
			crate.GetComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			crate.AddComponent<DynamicObject>();

			// An explosion pushing what lies within 3 units, half a second after the dispenser drops it at the start of a run.
			FarseerExplosionForce explosion = EngineHost.CreatePrefab("Explosion").AddComponent<FarseerExplosionForce>();
			explosion.delay = 0.5f;
			explosion.explosionRadius = 3f;
			explosion.explosionPower = 500f;
			WeightedCubeDispenser dispenser = EngineHost.CreatePrefab("ExplosionDispenser").AddComponent<WeightedCubeDispenser>();
			dispenser.prefab = explosion.gameObject;
			dispenser.switches = new List<SwitchSystem.SwitchName>();

			// The hinged block's place, which the level file sets, puts its hinge on the post's edge.
			FarseerRevoluteJoint hinge = Jointed<FarseerRevoluteJoint>("HingedBlock", new Vector2(0.75f, 0f));
			hinge.anchor = new Vector2(-0.5f, 0f);
			hinge.gameObject.AddComponent<ChildTransformSerialize>();
			FarseerWeldJoint weld = Jointed<FarseerWeldJoint>("WeldedBlock", new Vector2(0.75f, 0f));
			weld.anchor = new Vector2(-0.5f, 0f);
			FarseerPrismaticJoint slider = Jointed<FarseerPrismaticJoint>("SlidingBlock", new Vector2(0f, -0.75f));
			slider.anchor = new Vector2(0f, 0.5f);
			slider.axis = Vector2.up;
			slider.limitEnabled = true;
			slider.lowerLimit = -2f;
			FarseerDistanceJoint spring = Jointed<FarseerDistanceJoint>("SpringBlock", new Vector2(0f, -2f));
			spring.anchor = new Vector2(0f, 0.5f);
			spring.connectedAnchor = new Vector2(0f, 2f);
			spring.length = 1.5f;
			FarseerRopeJoint rope = Jointed<FarseerRopeJoint>("HangingBlock", new Vector2(0f, -2f));
			rope.anchor = new Vector2(0f, 0.5f);
			rope.connectedAnchor = new Vector2(0f, 2f);
			rope.maxLength = 1.5f;

			// The chain's vertices come from the level file.
			GameObject chain = EngineHost.CreatePrefab("ChainTerrain");
			chain.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Static;
			chain.AddComponent<ChainColliderCreator>();

			FarseerJoint[] joints = { hinge, weld, slider, spring, rope };
			return new[] { button, SwitchedPlatform(), gel, field, oneWay, crate, dispenser.gameObject, chain, PathTerrain(), Palette() }
				.Concat(joints.Select(j => j.transform.parent.gameObject)).ToArray();
		}

		// A platform as the moving one that stays until switch OFF3 turns on; the level file sets its start offset.
		static GameObject SwitchedPlatform()
		{
			GameObject go = MovingPlatform();
			go.name = "SwitchedPlatform";
			go.GetComponent<AnimationTimer>().AutoStart = false;
			go.transform.Find("Platform").gameObject.AddComponent<AnimationTimerStartOffset>();
			Child(go, "SwitchController").AddComponent<StartAnimationTimerOnSwitch>().switches = new List<SwitchSystem.SwitchName> { SwitchSystem.SwitchName.OFF3 };
			return go;
		}

		// A static post holding a block of one unit at the given place by a joint of the given kind; both come back each run.
		static T Jointed<T>(string name, Vector2 partPosition) where T : FarseerJoint
		{
			GameObject go = Static(name, new Vector2(0.5f, 0.5f), false);
			go.AddComponent<DynamicObject>();
			GameObject part = Child(go, "Block");
			part.transform.localPosition = partPosition;
			part.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			part.AddComponent<FarseerBoxCollider>().size = Vector2.one;
			T joint = part.AddComponent<T>();
			Services.Set(joint, "farseerRigidbodyB", go.GetComponent<FarseerRigidbody>());
			return joint;
		}

		// Terrain along a closed path, whose nodes and surface segments come from the level file: its chain collider, its
		// strip mesh and the patches of its normal surface.
		static GameObject PathTerrain()
		{
			GameObject go = EngineHost.CreatePrefab("PathTerrain");
			go.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Static;
			go.AddComponent<Game.Path>();
			go.AddComponent<PathSegmentSetter>();
			go.AddComponent<PathSegmentSurfacePrefabInstantiator>().segmentPrefabDefinitions.Add(new SegmentPrefabDefinition
				{ surfaceType = PathSegment.SurfaceType.Normal, patchCollectionName = "Grass", settingsName = "Grass" });
			GameObject strip = Child(go, "Mesh");
			strip.AddComponent<MeshFilter>();
			strip.AddComponent<MeshRenderer>().material = Blank();
			strip.AddComponent<PathMeshCreator>();
			return go;
		}

		// The surface patches of path terrain: a blank grass patch every unit.
		static GameObject Palette()
		{
			GameObject patch = EngineHost.CreatePrefab("GrassPatch");
			patch.AddComponent<PrefabShadow>().prefab = patch;
			PatchPalette palette = EngineHost.CreatePrefab("PatchPalette").AddComponent<PatchPalette>();
			palette.collections.Add(new PatchCollection { name = "Grass", patches = { patch } });
			palette.settings.Add(new SegmentSettings { name = "Grass", objectsPerUnitOnSpline = 1f, FixedScaleMultiplier = 1f });
			return palette.gameObject;
		}
	}
}
