/*
 * Builds the game's input, store and level objects by hand and checks them end to end. Keys and
 * axes become button events on the top input layer, focus returns when a layer closes, the pointer
 * type follows the last device, an unknown product fails to purchase, and a level is won or failed
 * by its vehicle. Private serialized fields are set by reflection before objects activate. Store
 * failures are collected through a static event that the constructor subscribes to and Dispose
 * removes before the engine is reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CalraFen;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using TordeRel.InAppStore;
using UnityEngine;
using Xunit;
using ButtonEvent = PortalInputActions.ButtonEvent;

namespace Game.Tests
{
	public class FrontEndTests : EngineTest
	{
		readonly List<string> failures = new List<string>();

		public FrontEndTests()
		{
			InAppStore.OnProductPurchase_Failure += OnFailure;
		}

		public override void Dispose()
		{
			InAppStore.OnProductPurchase_Failure -= OnFailure;
			base.Dispose();
		}

		void OnFailure(InAppStoreProduct product, string reason) { failures.Add((product != null ? product.productID : "-") + ": " + reason); }

		/// <summary>
		/// GetField with NonPublic finds only fields declared on that exact type, not private
		/// fields of base classes, so the loop walks up the base types to the declaring one.
		/// </summary>
		static void SetField(object target, string name, object value)
		{
			var type = target.GetType();
			while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
				type = type.BaseType;
			type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		// The input objects of the entry scene: the input front end, the polling providers and the delegators.
		static void CreateInput()
		{
			var input = new GameObject("Input");
			input.AddComponent<InputManager>();
			input.AddComponent<ControllerInputHandling>();
			input.AddComponent<ControllerInputDelegator>();
			input.AddComponent<KeyboardAndMouseInputStateProvider>();
			input.AddComponent<KeyboardInputDelegator>();
			input.AddComponent<MouseInputDelegator>();
			input.AddComponent<PointerTypeManager>();
			// One frame lets the new components run their start-up before any layer is added.
			EngineHost.RunFrame();
		}

		// A menu input layer with Submit mapped to A; it takes the input focus when enabled.
		static ButtonEventsInputAction CreateLayer(string name, List<string> events)
		{
			var go = new GameObject(name);
			// The layer is built inactive so its Submit mapping is in place before it enables and
			// takes the focus.
			go.SetActive(false);
			var layer = go.AddComponent<ButtonEventsInputAction>();
			SetField(layer, "keyboardButtonEventMapping", new List<PortalInputActions.KeyBoardButtonEventMapping> { new PortalInputActions.KeyBoardButtonEventMapping { key = "Submit", value = ButtonEvent.A } });
			// Events are recorded as "pad button state".
			layer.OnButtonEvent += (pad, button, state) => events.Add(pad + " " + button + " " + state);
			go.SetActive(true);
			EngineHost.RunFrame();
			return layer;
		}

		[Fact]
		public void InputReachesTheFocusedLayerAsButtonEvents()
		{
			CreateInput();
			var events = new List<string>();
			CreateLayer("menu", events);

			Input.SetKey(KeyCode.JoystickButton0, true);
			EngineHost.RunFrames(2);
			Input.SetKey(KeyCode.JoystickButton0, false);
			EngineHost.RunFrame();
			Input.SetAxis("DPadX", -1f);
			EngineHost.RunFrame();
			Input.SetAxis("DPadX", 0f);
			Input.SetButton("Submit", true);
			EngineHost.RunFrames(2);
			Input.SetButton("Submit", false);
			EngineHost.RunFrame();

			// Joystick button 0 held for two frames gives Pressed then Stay, and its release gives
			// Released; the D-pad axis at -1 gives LEFT Pressed and at 0 LEFT Released; the Submit
			// button arrives as A on pad 1.
			Assert.Equal(new[] { "0 A Pressed", "0 A Stay", "0 A Released", "0 LEFT Pressed", "0 LEFT Released", "1 A Pressed" }, events);
		}

		[Fact]
		public void OnlyTheTopLayerHearsInputAndFocusReturnsWhenItCloses()
		{
			CreateInput();
			var below = new List<string>();
			var above = new List<string>();
			CreateLayer("menu", below);
			var popup = CreateLayer("popup", above);

			Input.SetKey(KeyCode.JoystickButton1, true);
			EngineHost.RunFrame();
			// The popup, enabled last, holds the focus and gets the press; closing it hands the
			// focus back, so the menu below gets the release.
			popup.gameObject.SetActive(false);
			Input.SetKey(KeyCode.JoystickButton1, false);
			EngineHost.RunFrame();

			Assert.Equal(new[] { "0 B Pressed" }, above);
			Assert.Equal(new[] { "0 B Released" }, below);
		}

		[Fact]
		public void ThePointerTypeFollowsTheLastDeviceUsed()
		{
			CreateInput();
			CreateLayer("menu", new List<string>());
			var pointer = PointerTypeManager.instance;

			Input.SetKey(KeyCode.JoystickButton7, true);
			EngineHost.RunFrame();
			// A controller button switches the pointer type to CONTROLLER and hides the cursor; a
			// mouse click switches back to MOUSE and shows it.
			Assert.Equal(PointerTypeManager.PointerType.CONTROLLER, pointer.lastPointerType);
			Assert.False(Cursor.visible);

			Input.SetMouseButton(0, true);
			EngineHost.RunFrame();
			Assert.Equal(PointerTypeManager.PointerType.MOUSE, pointer.lastPointerType);
			Assert.True(Cursor.visible);
		}

		[Fact]
		public void APurchaseOfAnUnknownProductFails()
		{
			var store = new GameObject("Store").AddComponent<InAppStore>();
			store.products = new[] { new InAppStoreProduct { productID = "p1" } };
			InAppStore.Initialize();

			// Only p1 is known, so the purchase fails with no product, which OnFailure writes as
			// "-".
			InAppStore.Purchase("other");

			Assert.Equal(new[] { "-: Unknown product other" }, failures);
		}

		// The services a level relies on and the level's own objects, as the entry and level scenes hold them, with
		// a truck of one body on one wheel that the level spawns once (runCount 1) at its start point.
		static Vehicles CreateLevel(out LevelStateManager states)
		{
			var services = new GameObject("Services");
			// Services are added while inactive, so none of them awakes before the rest are in
			// place.
			services.SetActive(false);
			var configuration = services.AddComponent<Configuration>();
			// Each configuration file gets the same one-line text.
			foreach (var file in new[] { "levelConfigurationsFile", "vehicleConfigurationsFile", "tutorialStepConfigurationsFile", "iAPPackageConfigurationsFile", "otherCostsConfigurationFile" })
				SetField(configuration, file, new TextAsset("Name\n"));
			services.AddComponent<CSFileSystem.FileSystem>();
			services.AddComponent<ProfileStorage>();
			services.AddComponent<Profile>();
			services.AddComponent<StatisticsProfile>();
			services.AddComponent<Purchaser>();
			services.AddComponent<TordeRel.Tracker.Tracker>().initializeOnAwake = true;
			services.AddComponent<TargetRootBinding>();
			services.AddComponent<SelectedLevelBinding>();
			services.AddComponent<GameTracker>();
			services.SetActive(true);

			var level = new GameObject("Level");
			level.SetActive(false);
			level.AddComponent<FarseerWorld>();
			level.AddComponent<LoadingManager>();
			states = level.AddComponent<LevelStateManager>();
			level.AddComponent<PhysicsSynchronizer>();
			level.AddComponent<LevelStatisticsUpdater>();
			level.AddComponent<TordeRel.FrameRate>();
			level.AddComponent<ConstructionPlane>();
			level.AddComponent<CameraPerspectiveEditor>();
			level.AddComponent<BridgeController>();
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			var vehicles = level.AddComponent<Vehicles>();
			level.AddComponent<Checkpoints>();
			var controller = level.AddComponent<LevelController>();
			level.SetActive(true);
			new GameObject("Start").AddComponent<VehicleStartPosition>().placeVehiclesOnGround = false;
			// Thirty frames let the level controller's start-up reach Done before the truck is
			// defined.
			EngineHost.RunFrames(30);
			Assert.Equal(YieldState.Done, controller.State);

			// The truck prefab is a dynamic body 3 units up with a box collider, and a dynamic
			// wheel under it with a circle collider.
			var truck = EngineHost.CreatePrefab("Truck");
			truck.AddComponent<Portal2DEntityParent>();
			truck.AddComponent<Vehicle>().triggerCheckpointIfExploded = false;
			var body = new GameObject("Body");
			body.transform.SetParent(truck.transform);
			body.transform.localPosition = new Vector3(0f, 3f, 0f);
			var entity = body.AddComponent<Portal2DEntity>();
			var bodyRigidbody = body.AddComponent<FarseerRigidbody>();
			bodyRigidbody.bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			entity.rigidBodies = new List<FarseerRigidbody> { bodyRigidbody };
			body.AddComponent<FarseerBoxCollider>();
			var wheel = new GameObject("Wheel");
			wheel.transform.SetParent(body.transform);
			wheel.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			wheel.AddComponent<FarseerCircleCollider>();
			wheel.AddComponent<VehicleWheel>();
			vehicles.SetVehicleSpecs(new VehicleSpecs { prefab = truck, runCount = 1, startSpeed = 0f, timeOffsetBetweenVehicles = 0f });
			return vehicles;
		}

		[Fact]
		public void ALevelIsWonWhenTheVehiclePassesItsCheckpoint()
		{
			LevelStateManager states;
			CreateLevel(out states);
			var goal = new GameObject("Checkpoint");
			goal.SetActive(false);
			// A static trigger box of 20 by 20 that the test expects the truck to pass within 120
			// frames of driving.
			goal.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Static;
			var sensor = goal.AddComponent<FarseerBoxCollider>();
			sensor.isTrigger = true;
			sensor.size = new Vector2(20f, 20f);
			goal.AddComponent<Checkpoint>();
			goal.SetActive(true);
			int finished = 0;
			Action onFinished = () => finished++;
			// The static event handler is removed in finally so a failing run does not leave it
			// attached; finished must end at exactly 1.
			LevelController.onLevelFinished += onFinished;
			try
			{
				states.DriveMode(true);
				EngineHost.RunFrames(120);
			}
			finally { LevelController.onLevelFinished -= onFinished; }

			Assert.Equal(LS.Win, states.state);
			Assert.Equal(1, finished);
		}

		[Fact]
		public void ALevelFailsWhenItsLastVehicleIsDestroyed()
		{
			LevelStateManager states;
			var vehicles = CreateLevel(out states);
			states.DriveMode(true);
			EngineHost.RunFrames(120);
			// With no checkpoint the level is still driving after 120 frames, and exactly one
			// truck has spawned.
			Assert.Equal(LS.Drive, states.state);
			var truck = Assert.Single(vehicles.spawnedVehicleReferences).Get();

			// Destroying that only vehicle through its entity parent fails the level on the next
			// frame.
			truck.GetComponent<Portal2DEntityParent>().DestroyEntity(new Portal2DEntityDestructionMeta(Portal2DEntityDestructionMeta.DestructionReason.HazardGoo));
			EngineHost.RunFrame();

			Assert.Equal(LS.Fail, states.state);
		}
	}
}
