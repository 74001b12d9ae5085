/*
 * Engine tests that boot into the menu, enter a level in build mode, click its buttons by name and
 * run frames until a simulated time or a level state is reached. They then check bridge links,
 * spawned vehicles, level objects, saved data, profile statistics and the logged audio requests.
 * RunUntil, Place, Spawned, Find and Body work together: a test drives until cars exist, takes one
 * from Spawned, moves it with Place onto a checkpoint, plate or portal, and reads the result after
 * the frames Place runs. Statistics in the profile add up within a test, so counts such as
 * vehicleDestructions reach 2 after two failed drives.
 */
using System.Linq;
using TordeRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Derives from EngineTest, whose logs, errors and dataPath fields the tests read.
	/// </summary>
	public class SimulationTests : EngineTest
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts from a freshly booted
		/// menu and must enter its own level.
		/// </summary>
		public SimulationTests()
		{
			Play.Boot();
		}

		// The level's buttons must be shown and usable when clicked.
		internal static void Click(string name)
		{
			Play.Click(name, true);
		}

		// Runs frames until the given simulated time has passed.
		internal static void RunUntil(float simulatedTime)
		{
			// The loop stops after 2000 frames even if the time is never reached, so a stalled
			// simulation fails the later asserts instead of hanging. The time is checked before
			// each frame, so a time already passed runs no frame.
			for (int i = 0; i < 2000 && PhysicsSynchronizer.instance.simulatedTime < simulatedTime; i++)
				EngineHost.RunFrame();
		}

		// The number of cars shown on the drive button.
		static string VehicleCount(string driveButton)
		{
			// Reads the first TextMeshProUGUI under the button: "2" for Level03's normal drive and
			// "3" for Level01's hard drive.
			return Play.Button(driveButton).GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
		}

		/// <summary>
		/// Resolves each reference the Vehicles component holds, in its list order; tests take
		/// index 0 as the first car spawned and index 1 as the second.
		/// </summary>
		internal static Vehicle[] Spawned()
		{
			return Object.FindObjectOfType<Vehicles>().spawnedVehicleReferences.Select(r => r.Get()).ToArray();
		}

		// The stand-in solves no contacts, so the way of a vehicle or cube is given: all its bodies are moved to the point, at rest
		// or at the given velocity.
		internal static void Place(Component entity, Vector3 point, Vector2 velocity = default(Vector2))
		{
			// The offset comes from the first body found, so that body lands exactly on the point
			// and the other bodies keep their places relative to it; the cast drops z.
			Vector2 offset = (Vector2)point - entity.GetComponentInChildren<FarseerRigidbody>().position;
			foreach (FarseerRigidbody body in entity.GetComponentsInChildren<FarseerRigidbody>())
			{
				body.position += offset;
				// Every body gets the same velocity, so the entity moves as one; the default
				// leaves it at rest.
				body.velocity = velocity;
			}
			// Tests assert right after Place, so these three frames are what lets triggers and
			// checkpoints respond to the new position.
			EngineHost.RunFrames(3);
		}

		[Fact]
		public void SimulatingSagsTheBridgeBreaksAnOverstressedLinkAndBackToBuildRestoresIt()
		{
			Play.StartBuilding("Level01");
			BridgeController bridge = BridgeController.instance;
			// The steel break force is set to 80 before simulating, and the test expects the
			// middle link to break within 300 frames.
			bridge.Steel_BreakForce = 80f;

			Click("SimulateButton");
			Assert.Equal(LS.Simulate, LevelStateManager.instance.state);
			// The link is found by its live joint position, which still equals its build position
			// right after simulation starts.
			BridgeLink middle = bridge._brLinks.Single(l => l.GetJointPosition(0) == new Vector2(-2f, 0f));
			BridgeJoint joint = middle.GetJoint(1);
			Mesh mesh = middle.GetComponent<MeshFilter>().sharedMesh;
			// Both values start at 0. The lowest value only moves down, so a sag below -0.3 must
			// be seen, and the stress colour keeps the highest red of the first vertex colour.
			float lowest = 0f, stressColour = 0f;
			for (int i = 0; i < 300 && !middle.isBroken; i++)
			{
				EngineHost.RunFrame();
				lowest = Mathf.Min(lowest, joint.transform.position.y);
				// The colour is sampled only while the link is unbroken, so the maximum is the
				// stress shown before the break.
				if (!middle.isBroken)
					stressColour = Mathf.Max(stressColour, mesh.colors[0].r);
			}
			Assert.True(lowest < -0.3f, "sag " + lowest);
			Assert.True(stressColour > 0.5f, "stress colour " + stressColour);
			Assert.True(middle.isBroken);
			Assert.False(bridge.isBridgeIntact);

			Click("BackToBuildButton");
			Assert.Equal(LS.Build, LevelStateManager.instance.state);
			// Four unbroken links are back, including the one from (-2,0) to (0,0) that broke, so
			// back to build restores the layout from before the simulation.
			Assert.Equal(4, bridge._brLinks.Count);
			Assert.All(bridge._brLinks, l => Assert.False(l.isBroken));
			Assert.Contains(bridge._brLinks, l => l.GetJointPosition(0) == new Vector2(-2f, 0f) && l.GetJointPosition(1) == new Vector2(0f, 0f));
		}

		[Fact]
		public void AWheelSunkDeepIntoATrackFromAboveIsSetBackJustOutsideItsMinimumDistance()
		{
			Play.StartBuilding("Level01");
			Click("DriveButton");
			RunUntil(0.5f);
			Vehicle vehicle = Assert.Single(Spawned());
			// The whole vehicle is first moved up to (0,30), so only the wheel placed by hand
			// below is near the link.
			Place(vehicle, new Vector3(0f, 30f, 0f));
			BridgeController bridge = BridgeController.instance;
			BridgeLink link = bridge._brLinks.Single(l => l.GetJoint(0).GetOriginalPos() == new Vector2(0f, 0f));
			VehicleWheel wheel = vehicle.GetComponentsInChildren<VehicleWheel>()[0];
			FarseerRigidbody body = wheel.GetComponent<FarseerRigidbody>();

			// At rest over the middle of the link, half the minimum distance above it.
			float minimum = (1 - bridge.maxPassThroughRadiusRatio) * wheel.Radius;
			Vector2 middle = (link.GetJointPosition(0) + link.GetJointPosition(1)) / 2f;
			// Example: with a ratio of 0.25 and a radius of 0.4, the minimum is 0.3 and the wheel
			// starts 0.15 above the middle of the link.
			body.position = (Vector2)BridgeController.PlaneToWorldCoord(middle + new Vector2(0f, minimum / 2f));
			body.velocity = Vector2.zero;
			// previousPosition is set to the new position, so the wheel shows no movement from its
			// old place into this frame.
			wheel.previousPosition = body.position;
			EngineHost.RunFrame();

			// The middle is taken again after the frame, since the push of the wheel can move the
			// link's joints.
			middle = (link.GetJointPosition(0) + link.GetJointPosition(1)) / 2f;
			// Expects the wheel to end the minimum plus 0.01 above the middle, checked to two
			// decimals; with the numbers above, that is 0.31.
			Assert.Equal(minimum + 0.01f, BridgeController.WorldToPlaneCoord(body.position).y - middle.y, 2);
		}

		[Fact]
		public void DrivingSpawnsTheLevelsVehiclesOneEveryTimeBetweenSpawnsAndHardWaitsForNormal()
		{
			Play.StartBuilding("Level03");
			// The hard drive is hidden before the level has been won on normal.
			Assert.False(Play.Button("DriveHardButton").isActiveAndEnabled);
			Assert.Equal("2", VehicleCount("DriveButton"));

			Click("DriveButton");
			Assert.Equal(LS.Drive, LevelStateManager.instance.state);
			Assert.Equal(SerializedLevel.Mode.NORMAL, LevelController.instance.currentDifficulty);
			RunUntil(0.3f);
			Vehicle first = Assert.Single(Spawned());
			// The first car appears at x -20, checked to one decimal.
			Assert.Equal(-20f, first.transform.position.x, 1);
			// At 1.2 s only one car exists, and by 1.3 s the second has spawned, so the time
			// between spawns lies in between. The count stays at 2 at 3 s, the number shown on the
			// button.
			RunUntil(1.2f);
			Assert.Single(Spawned());
			RunUntil(1.3f);
			Assert.Equal(2, Spawned().Length);
			RunUntil(3f);
			Assert.Equal(2, Spawned().Length);
		}

		[Fact]
		public void PauseFreezesTheDriveAndUnPauseResumesItWithoutAReset()
		{
			Play.StartBuilding("Level01");
			Click("DriveButton");
			RunUntil(0.5f);
			Vehicle vehicle = Assert.Single(Spawned());

			Click("DrivePauseButton");
			Assert.Equal(LS.Pause, LevelStateManager.instance.state);
			float time = PhysicsSynchronizer.instance.simulatedTime;
			Vector3 position = vehicle.transform.GetChild(0).position;
			// Thirty paused frames must leave the simulated time and the child's position exactly
			// unchanged.
			EngineHost.RunFrames(30);
			Assert.Equal(time, PhysicsSynchronizer.instance.simulatedTime);
			Assert.Equal(position, vehicle.transform.GetChild(0).position);
			Assert.True(Time.timeScale < 0.001f);

			Click("UnPauseButton");
			Assert.Equal(LS.Drive, LevelStateManager.instance.state);
			Assert.Equal(1f, Time.timeScale);
			EngineHost.RunFrames(10);
			// Assert.Same checks that this is the very same object, so unpausing neither respawned
			// nor reset the drive.
			Assert.Same(vehicle, Assert.Single(Spawned()));
			Assert.True(PhysicsSynchronizer.instance.simulatedTime > time);
		}

		[Fact]
		public void OnePressOfThePauseDriveKeyPausesTheDriveAndTheNextResumesIt()
		{
			// A level without the tutorial, whose open windows would take the keys.
			Play.StartBuilding("Level02");
			Click("DriveButton");
			int starts = 0;
			// Counts the START events raised by the input actions, to check that each press raises
			// exactly one.
			Object.FindObjectOfType<IngameInputActions>().OnButtonEvent += (pad, button, state) => starts += button == PortalInputActions.ButtonEvent.START ? 1 : 0;

			LS[] expected = { LS.Pause, LS.Drive };
			for (int i = 0; i < expected.Length; i++)
			{
				// Each press holds the button for two frames and releases it for two more before
				// checking. The first press pauses and the second resumes, with the START count at
				// 1 and then 2, so a held key does not toggle twice.
				Input.SetButton("PauseDrive", true);
				EngineHost.RunFrames(2);
				Input.SetButton("PauseDrive", false);
				EngineHost.RunFrames(2);
				Assert.Equal(expected[i], LevelStateManager.instance.state);
				Assert.Equal(i + 1, starts);
			}
		}

		[Fact]
		public void BackToBuildFromDriveRemovesTheVehiclesAndRebuildsTheStoredBridge()
		{
			Play.StartBuilding("Level01");
			Click("DriveButton");
			RunUntil(2f);
			Assert.Single(Spawned());

			Click("DriveBackToBuildButton");
			Assert.Equal(LS.Build, LevelStateManager.instance.state);
			Assert.Empty(Spawned());
			// Both the list of spawned vehicles and the scene must be free of vehicles.
			Assert.Empty(Object.FindObjectsOfType<Vehicle>());
			Assert.Equal(4, BridgeController.instance._brLinks.Count);
			// All four links have their first joint back at y 0, so any sag from driving is
			// undone.
			Assert.All(BridgeController.instance._brLinks, l => Assert.Equal(0f, l.GetJointPosition(0).y));
		}

		[Fact]
		public void AVehicleThroughTheCheckpointToTheFinishWinsTheLevelLetsItsBendyOutAndTheExitVehicleLeavesOnItsSpline()
		{
			Play.StartBuilding("Level01");
			Assert.False(Play.Level("Level02").IsTargetUnlocked());
			Click("DriveButton");
			RunUntil(0.5f);
			Vehicle vehicle = Assert.Single(Spawned());
			// Each vehicle starts with one bendy.
			Assert.Equal(1, vehicle.GetComponent<VehicleBendies>().remainingBendies);
			Checkpoint[] checkpoints = Object.FindObjectsOfType<Checkpoint>();
			// Single requires exactly one normal and one final checkpoint in Level01.
			Checkpoint normal = checkpoints.Single(c => !c.isFinal), finish = checkpoints.Single(c => c.isFinal);
			Portal2DEntityDestructionMeta.DestructionReason? destruction = null;
			// Records why the vehicle was destroyed; the value stays null unless OnDestroyed
			// fires.
			vehicle.GetComponent<Portal2DEntityParent>().OnDestroyed += m => destruction = m.reason;

			// The normal checkpoint counts the vehicle once and does not end the drive; only the
			// final one wins.
			Place(vehicle, normal.transform.position);
			Assert.Equal(1, normal.GetVehicleTriggeredCount());
			Assert.Equal(LS.Drive, LevelStateManager.instance.state);
			Place(vehicle, finish.transform.position);

			Assert.Equal(Portal2DEntityDestructionMeta.DestructionReason.FinishReached, destruction);
			Assert.Equal(1, finish.GetVehicleTriggeredCount());
			Assert.Equal(LS.Win, LevelStateManager.instance.state);
			Assert.True(Play.Level("Level01").IsTargetDone(SerializedLevel.Mode.NORMAL));
			// The score of this round becomes the high score for normal mode.
			Assert.Equal(LevelAnalytic.scoreAnalyticBinding.Data.ScoreThisRound, Play.Level("Level01").GetHighScore(SerializedLevel.Mode.NORMAL));
			Assert.True(Play.Level("Level02").IsTargetUnlocked());
			Assert.True(Play.Level("Level01").DifficultyUnlocked(SerializedLevel.Mode.HARD));
			Assert.Equal(1, StatisticsProfile.instance.vehicleDeliveries);
			// After the finish, exactly one SplineFollower exists, and it is bound to the
			// ExitSpline computer under the finish.
			Dreamteck.Splines.SplineFollower exitVehicle = Assert.Single(Object.FindObjectsOfType<Dreamteck.Splines.SplineFollower>());
			Assert.Same(finish.transform.Find("ExitSpline").GetComponent<Dreamteck.Splines.SplineComputer>(), exitVehicle.computer);
			// After sixty frames, exactly one object named [FinishBendy] must exist.
			EngineHost.RunFrames(60);
			Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "[FinishBendy]");
			// Audio requests are checked through the log messages that name each item.
			Assert.Contains("Audio item 'VehicleReachedGoal' does not exist.", logs);
			Assert.Contains("Audio item 'LevelSuccess' does not exist.", logs);

			Click("RetryButton");
			Assert.Equal("3", VehicleCount("DriveHardButton"));
			Click("DriveHardButton");
			Assert.Equal(SerializedLevel.Mode.HARD, LevelController.instance.currentDifficulty);
			// The first car of this drive is the finished one, taken again from the pool.
			RunUntil(PhysicsSynchronizer.instance.simulatedTime + 0.5f);
			Assert.Contains(vehicle, Spawned());
			// Every car of the hard drive also starts with one bendy.
			Assert.All(Spawned(), v => Assert.Equal(1, v.GetComponent<VehicleBendies>().remainingBendies));
			Click("DriveBackToBuildButton");
			// Across the whole test, errors must hold only this one message.
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
			Click("ExitLevelButton");
			Play.WaitFor("MainMenu");
			// Leaving after the win selects the next level, Level02, in the menu.
			Assert.Same(Play.Target("Level02"), TargetManager.instance.SelectedTarget);
		}

		[Fact]
		public void AVehicleDestroyedOnTheWayFailsTheLevel()
		{
			Play.StartBuilding("Level01");
			Click("DriveButton");
			RunUntil(0.5f);
			Vehicle vehicle = Assert.Single(Spawned());

			// Lowering health by 3 destroys the vehicle at once.
			vehicle.GetComponent<VehicleHealth>().Adjust(-3);
			Assert.True(vehicle.isDestroyed);
			// The fail state can take several frames, so frames run while the drive lasts, up to
			// 600.
			for (int i = 0; i < 600 && LevelStateManager.instance.state == LS.Drive; i++)
				EngineHost.RunFrame();

			Assert.Equal(LS.Fail, LevelStateManager.instance.state);
			Assert.False(Play.Level("Level01").IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.Equal(1, StatisticsProfile.instance.vehicleDestructions);
		}

		[Fact]
		public void TheBridgeIsSavedOnDrivingAndLeavingAndLoadedOnEntering()
		{
			Play.StartBuilding("Level02");
			Play.ClickAt(new Vector2(-5f, 0f));
			Play.ClickAt(new Vector2(-3f, 0f));
			Assert.Single(BridgeController.instance._brLinks);
			// Building one link writes no autosave.
			Assert.Null(Play.Level("Level02").ReadBridge("autoSave"));

			Click("DriveButton");
			// Starting a drive does not write the autosave either.
			Assert.Null(Play.Level("Level02").ReadBridge("autoSave"));
			Click("DriveBackToBuildButton");
			Play.ClickAt(new Vector2(-3f, 0f));
			Play.ClickAt(new Vector2(-1f, 0f));
			// Leaving the level writes the autosave with both links and the profile file under
			// dataPath.
			Click("ExitLevelButton");
			Play.WaitFor("MainMenu");
			Assert.Equal(2, Play.Level("Level02").ReadBridge("autoSave").links.Count);
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename)));

			// Entering the level again loads the autosave, so both links reappear.
			Play.StartBuilding("Level02");
			Assert.Equal(2, BridgeController.instance._brLinks.Count);
		}

		[Fact]
		public void EachDriveStartsFreshAnalyticsWhileTheStatisticsAddUp()
		{
			Play.StartBuilding("Level01");
			for (int run = 1; run <= 2; run++)
			{
				// Run 2 retries from the fail screen and then starts a new drive.
				Click(run == 1 ? "DriveButton" : "RetryButton");
				if (run == 2)
					Click("DriveButton");
				RunUntil(1f);
				// At 1 s the round time is 900 to 1100 ms in both runs, so the second run does not
				// carry on the first run's time.
				Assert.InRange(LevelAnalytic.timeAnalyticBinding.Data.TimeThisRoundMS, 900, 1100);
				Assert.Equal(0, LevelAnalytic.scoreAnalyticBinding.Data.ScoreThisRound);
				Assert.Single(Spawned()).GetComponent<VehicleHealth>().Adjust(-3);
				for (int i = 0; i < 600 && LevelStateManager.instance.state == LS.Drive; i++)
					EngineHost.RunFrame();
				// vehicleDestructions reads 1 and then 2, adding up across drives.
				Assert.Equal(run, StatisticsProfile.instance.vehicleDestructions);
			}
		}

		[Fact]
		public void TheLevelRequestsItsMusicAndEventSoundsFromTheAudioToolkit()
		{
			Play.StartBuilding("Level01");
			Assert.Contains("Audio item 'BuildMusic' does not exist.", logs);
			// Drive music is requested only on entering the drive.
			Assert.DoesNotContain("Audio item 'DriveMusic' does not exist.", logs);

			Click("DriveButton");
			Assert.Contains("Audio item 'DriveMusic' does not exist.", logs);
			Assert.Contains("Audio item 'EnterDrive' does not exist.", logs);
			RunUntil(0.5f);
			Spawned()[0].GetComponent<VehicleHealth>().Adjust(-3);
			for (int i = 0; i < 600 && LevelStateManager.instance.state == LS.Drive; i++)
				EngineHost.RunFrame();
			Assert.Contains("Audio item 'LevelFail' does not exist.", logs);
		}
	
		internal static T Find<T>() where T : Object
		{
			// Returns the first active object of type T, or null; tests use it where the level
			// holds a single such object.
			return Object.FindObjectOfType<T>();
		}

		internal static FarseerRigidbody Body(Component part)
		{
			// Picks the same first body that Place measures its offset from.
			return part.GetComponentInChildren<FarseerRigidbody>();
		}

		// Enters Level03, which holds the level objects, starts driving and takes the first vehicle.
		static Vehicle DriveLevelObjects()
		{
			Play.StartBuilding("Level03");
			Click("DriveButton");
			RunUntil(0.3f);
			// The first car spawned, by the order of Spawned.
			return Spawned()[0];
		}

		[Fact]
		public void APressurePlateSwitchesItsObjectOnWhilePressedAndOffWhenReleased()
		{
			Vehicle vehicle = DriveLevelObjects();
			SwitchSystem switches = Find<SwitchSystem>();
			Portal2DEntityDestroyTrigger grid = Find<Portal2DEntityDestroyTrigger>();
			Vector3 plate = Find<SwitchOverlay>().transform.position;
			// The destroy trigger starts inactive.
			Assert.False(grid.isActive);

			// On the plate, the vehicle turns switch OFF1 on, and the trigger with it.
			Place(vehicle, plate);
			Assert.True(switches.IsSwitchOn(SwitchSystem.SwitchName.OFF1));
			Assert.True(grid.isActive);
			Assert.Contains("Audio item 'CollisionButtonPress' does not exist.", logs);

			// Five units below the plate, the vehicle no longer presses it, and both turn off.
			Place(vehicle, plate + new Vector3(0f, -5f, 0f));
			Assert.False(switches.IsSwitchOn(SwitchSystem.SwitchName.OFF1));
			Assert.False(grid.isActive);
		}

		[Fact]
		public void TheCrusherMovesAndTheSwitchedOnGridDestroysAVehiclePassingIt()
		{
			Vehicle vehicle = DriveLevelObjects();
			Transform panel = Find<CrusherPanel>().transform;
			// lowest starts at the crusher's y and follows the panel over 60 frames; it must reach
			// three units lower.
			float top = Find<Crusher>().transform.position.y, lowest = top;
			for (int i = 0; i < 60; i++)
			{
				EngineHost.RunFrame();
				lowest = Mathf.Min(lowest, panel.position.y);
			}
			Assert.Equal(top - 3f, lowest, 1);
			// Half a second later, the panel is back at the top.
			RunUntil(PhysicsSynchronizer.instance.simulatedTime + 0.5f);
			Assert.Equal(top, panel.position.y, 1);

			// By 1.3 s the second car exists; the first one is left on the plate to keep the grid
			// on.
			RunUntil(1.3f);
			Vehicle second = Spawned()[1];
			Place(vehicle, Find<SwitchOverlay>().transform.position);
			Portal2DEntityDestructionMeta.DestructionReason? destruction = null;
			second.GetComponent<Portal2DEntityParent>().OnDestroyed += m => destruction = m.reason;
			// With the grid on, the second car is destroyed with reason LaserGrid, and one
			// destruction is counted.
			Place(second, Find<Portal2DEntityDestroyTrigger>().transform.position);
			Assert.Equal(Portal2DEntityDestructionMeta.DestructionReason.LaserGrid, destruction);
			Assert.Equal(1, StatisticsProfile.instance.vehicleDestructions);
		}

		[Fact]
		public void ATurretShootsAVehicleInItsConeAndATippedTurretIsDestroyedAndCounted()
		{
			Vehicle vehicle = DriveLevelObjects();
			Turret turret = Find<Turret>();
			Portal2DEntityDestructionMeta.DestructionReason? destruction = null;
			vehicle.GetComponent<Portal2DEntityParent>().OnDestroyed += m => destruction = m.reason;
			// Placed five units to the right of the turret, the vehicle must be shot within 40
			// frames.
			Place(vehicle, turret.transform.position + new Vector3(5f, 0f, 0f));
			EngineHost.RunFrames(40);
			Assert.Equal(Portal2DEntityDestructionMeta.DestructionReason.KilledByTurret, destruction);
			Assert.Contains("Audio item 'TurretShotImpact' does not exist.", logs);

			turret.GetComponent<Portal2DEntityParent>().OnDestroyed += m => destruction = m.reason;
			// Turning the turret's body to 90 degrees tips it; three frames later it is destroyed
			// with HeavyDamage and counted.
			Body(turret).rotation = 90f;
			EngineHost.RunFrames(3);
			Assert.Equal(Portal2DEntityDestructionMeta.DestructionReason.HeavyDamage, destruction);
			Assert.Equal(1, StatisticsProfile.instance.turretDestructions);
		}

		[Fact]
		public void PelletsBreakASteelTrackLinkAndBounceIntoTheCatcherAndTheDispenserDropsACube()
		{
			DriveLevelObjects();
			BridgeLink middle = BridgeController.instance._brLinks.Single(l => l.GetJoint(0).GetOriginalPos() == new Vector2(-2f, 0f));
			// The pellet found above y 20 must start moving right faster than 9.
			EnergyPellet pellet = Object.FindObjectsOfType<EnergyPellet>().Single(p => Body(p).position.y > 20f);
			Assert.True(Body(pellet).velocity.x > 9f);
			RunUntil(1f);
			// By 1 s it moves left faster than 9, and the middle link from (-2,0) has broken,
			// leaving two links unbroken.
			Assert.True(Body(pellet).velocity.x < -9f);
			Assert.True(middle.isBroken);
			Assert.Equal(2, BridgeController.instance._brLinks.Count(l => !l.isBroken));
			RunUntil(2f);
			// By 2 s, switch OFF2 is on.
			Assert.True(Find<SwitchSystem>().IsSwitchOn(SwitchSystem.SwitchName.OFF2));

			Portal2DEntityParent cube = Object.FindObjectsOfType<Portal2DEntityParent>().Single(p => p.entityType == Portal2DEntityParent.EntityType.WeightedCube);
			// The cube must be more than one unit below the dispenser, so it has dropped.
			Assert.True(Body(cube).position.y < Find<WeightedCubeDispenser>().transform.position.y - 1f);
		}

		[Fact]
		public void ALinkBrokenInTheDriveDissolvesAndIsRemoved()
		{
			DriveLevelObjects();
			BridgeLink middle = BridgeController.instance._brLinks.Single(l => l.GetJoint(0).GetOriginalPos() == new Vector2(-2f, 0f));
			// The material instance "main" is read so the test can follow its _Dissolve value.
			Material material = middle.GetComponent<Portal2DEntityMaterialPropertyManager>().GetMaterialInstance("main");
			for (int i = 0; i < 600 && !middle.isBroken; i++)
				EngineHost.RunFrame();
			// Later times are measured from the simulated time of the break.
			float broken = PhysicsSynchronizer.instance.simulatedTime;

			RunUntil(broken + 0.75f);
			// At 0.75 s, dissolve is between 0.4 and 0.6 and the link is still active.
			Assert.InRange(material.GetFloat("_Dissolve"), 0.4f, 0.6f);
			Assert.True(middle.gameObject.activeInHierarchy);
			RunUntil(broken + 1.6f);
			// One more frame after 1.6 s runs before the removal is checked.
			EngineHost.RunFrame();
			// Removed: out of the bridge, and back in the pool of links.
			Assert.False(middle.gameObject.activeInHierarchy);
			Assert.DoesNotContain(middle, BridgeController.instance._brLinks);
		}

		[Fact]
		public void TheFaithPlateAndTheGelChangeAVehiclesVelocityAndPlatformsFollowTheirPaths()
		{
			Vehicle vehicle = DriveLevelObjects();
			Place(vehicle, Find<AerialFaithPlate>().transform.position);
			Vector2 launched = Body(vehicle).velocity;
			// The launch points 30 degrees from straight up and to the right.
			Assert.Equal(30f, Vector2.Angle(Vector2.up, launched), 0);
			Assert.True(launched.x > 4f);

			Vector2 gel = Find<RepulsionGelSurface>().transform.position;
			foreach (FarseerRigidbody body in vehicle.GetComponentsInChildren<FarseerRigidbody>())
			{
				// Every body moves by the offset that puts the first body 0.6 above the gel,
				// falling at 5; three frames later it must rise faster than 3.
				body.position += gel + new Vector2(0f, 0.6f) - Body(vehicle).position;
				body.velocity = new Vector2(0f, -5f);
			}
			EngineHost.RunFrames(3);
			Assert.True(Body(vehicle).velocity.y > 3f);

			// That single bounce counts as the longest streak of one.
			Assert.Equal(1, StatisticsProfile.instance.longestBounceStreak);

			// After 1 s the platform has gone half its way and the rotating one a quarter turn.
			RunUntil(1f);
			// The platform's body must be five units to the right of its transform's x.
			Assert.Equal(Find<PathMover>().transform.position.x + 5f, Body(Find<PathMover>()).position.x, 1);
			Assert.Equal(90f, Body(Find<RotatingLevelObject>()).rotation, 0);
		}

		[Fact]
		public void AVehicleEnteringOnePortalComesOutOfTheOtherWithItsVelocityTurnedAndIsCounted()
		{
			Vehicle vehicle = DriveLevelObjects();
			// Sorted by x, index 0 is the left portal and index 1 the right.
			Portal2D[] portals = Object.FindObjectsOfType<Portal2D>().OrderBy(p => p.transform.position.x).ToArray();
			// Two units to the left of the left portal, every body is given a speed of 10 to the
			// right.
			Place(vehicle, portals[0].transform.position - new Vector3(2f, 0f, 0f));
			foreach (FarseerRigidbody body in vehicle.GetComponentsInChildren<FarseerRigidbody>())
				body.velocity = new Vector2(10f, 0f);
			EngineHost.RunFrames(30);

			// The chassis is taken as the first rigid body of the master.
			FarseerRigidbody chassis = vehicle.GetComponent<Portal2DEntityParent>().master.rigidBodies[0];
			Assert.True(Vector2.Distance(chassis.position, portals[1].transform.position) < 5f);
			// Near the right portal, it moves mostly upward, so its velocity was turned from
			// horizontal.
			Assert.True(chassis.velocity.y > 5f && Mathf.Abs(chassis.velocity.x) < 1f);
			Assert.Equal(1, StatisticsProfile.instance.portalDriveThroughs);
		}

		[Fact]
		public void WhileAVehiclePassesAPortalItsCollisionsBehindThePortalAreIgnored()
		{
			Vehicle vehicle = DriveLevelObjects();
			// By 2 s the cube has dropped, so exactly one exists.
			RunUntil(2f);
			Portal2DEntityParent cube = Object.FindObjectsOfType<Portal2DEntityParent>().Single(p => p.entityType == Portal2DEntityParent.EntityType.WeightedCube);
			Vector3 portal = Object.FindObjectsOfType<Portal2D>().OrderBy(p => p.transform.position.x).First().transform.position;
			int impacts = 0;
			// Counts every OnImpact of the vehicle's collision detector.
			vehicle.GetComponentInChildren<DetectCollision>().OnImpact += (entity, delta, point) => impacts++;

			// The chassis reaches half a unit through the portal: a cube just behind the portal is not hit, one in front of it is.
			Place(vehicle, portal - new Vector3(0.5f, 0f, 0f));
			// The vehicle counts as teleporting while it sits across the portal.
			Assert.True(vehicle.GetComponent<Portal2DEntityParent>().IsTeleporting());
			Place(cube, portal + new Vector3(0.6f, 0f, 0f));
			Assert.Equal(0, impacts);
			Place(cube, portal - new Vector3(1.2f, 0f, 0f));
			Assert.True(impacts > 0);
		}
	}
}
