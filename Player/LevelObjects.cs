using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	// The Level scene's play parts: the vehicle the level drives, pausing, the level music, the stress colours of
	// the links, and the drive, end and pause screens with their buttons.
	public static class LevelObjects
	{
		public static void Build(GameObject root)
		{
			StressColors(root.GetComponentInChildren<BridgeController>(true));
			GameObject play = Child(root, "Drive");
			play.AddComponent<LevelVehiclesConfiguration>().vehiclePrefab = Vehicle();
			play.AddComponent<Pauser>();
			play.AddComponent<TimeScalePauser>();
			play.AddComponent<FarseerPauser>();
			Services.Set(play.AddComponent<LevelStatesPauser>(), "unPausedLevelStates",
				new List<LS> { LS.Intro, LS.Build, LS.Simulate, LS.Drive, LS.Win, LS.Fail });
			LevelAudio audio = play.AddComponent<LevelAudio>();
			Services.Set(audio, "buildMusic", Music("BuildMusic"));
			Services.Set(audio, "driveMusic", Music("DriveMusic"));

			GameObject building = root.transform.Find("BuildScreen/BuildContent").gameObject;
			Button<DriveButton>(building, "DriveButton").driveType = SerializedLevel.Mode.NORMAL;
			Button<DriveButton>(building, "DriveHardButton").driveType = SerializedLevel.Mode.HARD;
			Button<PauseButton>(building, "PauseButton");

			GameObject driving = Screen(root, "Drive", LS.Drive);
			Button<PauseButton>(driving, "DrivePauseButton");
			Button<BuildButton>(driving, "DriveBackToBuildButton");

			Button<BuildButton>(Screen(root, "End", LS.Win, LS.Fail), "RetryButton");

			GameObject paused = Screen(root, "Pause", LS.Pause);
			Button<UnPauseButton>(paused, "UnPauseButton");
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

		static GameObject Screen(GameObject root, string name, params LS[] states)
		{
			GameObject screen = Child(root, name + "Screen");
			screen.AddComponent<LevelStateVisibility>().visibleOn = states;
			return Child(screen, name + "Content");
		}

		static T Button<T>(GameObject parent, string name) where T : CSButton
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Button>();
			return go.AddComponent<T>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}
	}
}
