using System.Linq;
using TordeRel;
using UnityEngine;
using Xunit;
using static Game.Tests.SimulationTests;

namespace Game.Tests
{
	// The level objects Level04 holds besides its portals: switched platforms, surfaces, fields, hazards, joints and terrain.
	public class LevelObjectTests : EngineTest
	{
		public LevelObjectTests()
		{
			Play.Boot();
		}

		// The copy of the level's crate that the current run plays with.
		static FarseerRigidbody Crate()
		{
			return Find<DynamicObjectResetter>().GetComponentsInChildren<FarseerRigidbody>().Single(b => b.name.Contains("Crate"));
		}

		// Enters Level04, starts driving and takes the vehicle once a second has passed.
		static Vehicle Drive()
		{
			Play.StartBuilding("Level04");
			Click("DriveButton");
			RunUntil(1f);
			return Spawned()[0];
		}

		[Fact]
		public void ADynamicObjectMovedWhileDrivingIsBackInItsPlaceAfterTheReset()
		{
			Play.StartBuilding("Level04");
			Vector2 start = Crate().position;
			Assert.Equal(new Vector2(21f, 20f), start);

			Click("DriveButton");
			RunUntil(1f);
			Assert.True(Vector2.Distance(Crate().position, start) > 0.5f);

			Click("DriveBackToBuildButton");
			Assert.Equal(start, Crate().position);
		}

		[Fact]
		public void ASwitchButtonPressedByAVehicleStartsItsPlatform()
		{
			Play.StartBuilding("Level04");
			Click("DriveButton");
			SwitchSystem switches = Find<SwitchSystem>();
			Transform platform = Find<StartAnimationTimerOnSwitch>().transform.parent;
			// The platform waits a quarter of its 10 units ahead, as its start offset in the level file puts it.
			float start = platform.position.x + 2.5f;
			RunUntil(1f);
			Assert.Equal(start, Body(platform).position.x, 1);
			Assert.False(switches.IsSwitchOn(SwitchSystem.SwitchName.OFF3));

			Place(Spawned()[0], Find<SwitchButton>().transform.position);
			Assert.True(switches.IsSwitchOn(SwitchSystem.SwitchName.OFF3));
			RunUntil(PhysicsSynchronizer.instance.simulatedTime + 0.5f);
			Assert.True(Body(platform).position.x > start + 1f);
		}

		[Fact]
		public void APropulsionGelSpeedsAVehicleOnItUpAndDoublesItsSpeedLimitAndAccelerationUntilItLeaves()
		{
			Vehicle vehicle = Drive();
			float maxSpeed = vehicle.currentMaxSpeed, acceleration = vehicle.currentAcceleration;
			// The chassis 0.8 above the ground under the gel, whose middle is 0.25 above the ground, puts the wheels on the
			// ground within the gel.
			Vector2 gel = Find<PropulsionGelSurface>().transform.position;
			Vector2 onGround = new Vector2(0f, 0.55f);

			Place(vehicle, gel + onGround + new Vector2(3.5f, 0f));
			float speedOff = WheelSpeedAfterTenFrames(vehicle);
			Place(vehicle, gel + onGround);
			Assert.True(WheelSpeedAfterTenFrames(vehicle) > speedOff && speedOff > 0f);
			Place(vehicle, gel + onGround);
			Assert.Equal(2f * maxSpeed, vehicle.currentMaxSpeed);
			Assert.Equal(2f * acceleration, vehicle.currentAcceleration);
			Assert.All(vehicle.GetComponentsInChildren<VehicleWheel>(), wheel => Assert.True(wheel.infiniteFriction));
			Assert.Contains("Audio item 'CarOnPropulsion' does not exist.", logs);

			Place(vehicle, gel + onGround + new Vector2(3.5f, 0f));
			Assert.Equal(maxSpeed, vehicle.currentMaxSpeed);
			Assert.Equal(acceleration, vehicle.currentAcceleration);
		}

		// The speed the engine gives the wheels, which the stand-in's joints don't pass on to the chassis.
		static float WheelSpeedAfterTenFrames(Vehicle vehicle)
		{
			EngineHost.RunFrames(10);
			return vehicle.GetComponentsInChildren<VehicleWheel>().Min(wheel => Body(wheel).velocity.x);
		}

		[Fact]
		public void AOneWayPlatformLetsAVehicleComingUpPassWithoutContactAndTouchesOneComingDown()
		{
			Vehicle vehicle = Drive();
			// The chassis 0.4 above the platform's middle puts the wheels' centres in it.
			Vector3 inPlatform = Find<FarseerPlatformEffector>().transform.position + new Vector3(0f, 0.4f, 0f);

			Place(vehicle, inPlatform, Vector2.up);
			Assert.False(vehicle.hasGroundContact);
			Place(vehicle, inPlatform, Vector2.down);
			Assert.True(vehicle.hasGroundContact);
		}

		[Fact]
		public void TheExplosionDispensedAtTheStartOfARunPushesTheCrateBesideIt()
		{
			Play.StartBuilding("Level04");
			Click("DriveButton");
			RunUntil(0.45f);
			Vector2 falling = Crate().velocity;
			Assert.True(falling.magnitude < 1f);

			RunUntil(0.6f);
			// A push of 500 on the crate's mass of 1 for one step of 0.02 s, beside a little more fall.
			Assert.InRange((Crate().velocity - falling).magnitude, 9.5f, 10.5f);
		}

		[Fact]
		public void EachJointedBlockIsJoinedToItsPostAndTheHingeSitsWhereTheLevelPutsTheBlock()
		{
			Play.StartBuilding("Level04");
			Assert.Equal(5, Object.FindObjectsOfType<FarseerJoint>().Count(j => j.isInitialized));

			// The level file turns the hinged block a quarter round below its post, so the hinge at the block's left edge
			// lies on the post's bottom edge, for the block and the post alike.
			FarseerRevoluteJoint hinge = Find<FarseerRevoluteJoint>();
			Transform post = hinge.transform.parent;
			Vector2 edge = post.position + new Vector3(0f, -0.25f, 0f);
			Assert.True(Vector2.Distance(edge, hinge.transform.TransformPoint(hinge.anchorAUnflipped)) < 0.001f);
			Assert.True(Vector2.Distance(edge, post.TransformPoint(hinge.anchorBUnflipped)) < 0.001f);
		}
	}
}
