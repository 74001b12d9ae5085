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

		[Fact]
		public void ADynamicObjectMovedWhileDrivingIsBackInItsPlaceAfterTheReset()
		{
			Play.StartBuilding("Level04");
			Vector2 start = Crate().position;
			Assert.Equal(new Vector2(21f, 20f), start);

			Click("DriveButton");
			RunUntil(1f);
			Assert.True(Crate().position.y < start.y - 0.5f);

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
	}
}
