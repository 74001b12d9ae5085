using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class LevelBuildTests : EngineTest
	{
		public LevelBuildTests()
		{
			Player.Scenes.RegisterAll();
			EngineHost.LoadScene(0);
			for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "MainMenu"; i++)
				EngineHost.RunFrame();
			EngineHost.RunFrames(60);
		}

		// Selects the level as the level selection does and enters it through the quick loading scene.
		static void Enter(string level)
		{
			TargetInfo target = LevelPackages.instance.levelPackages.SelectMany(p => p.targets).Single(t => t.name == level);
			TargetManager.instance.SetSelectedTarget(target);
			SceneFader.instance.LoadScene("QuickLoadingScene", true);
			for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "Level"; i++)
				EngineHost.RunFrame();
			EngineHost.RunFrames(120);
		}

		// A button of the level's screens, shown or not.
		static Button Find(string name)
		{
			return Resources.FindObjectsOfTypeAll<Button>().Single(b => b.name == name);
		}

		[Fact]
		public void EnteringALevelLoadsItIntoTheIntroAndTheBuildButtonStartsBuilding()
		{
			Enter("Level01");
			Assert.Equal("Level", SceneManager.GetActiveScene().name);
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
			Assert.Equal(LoadingManager.LoadingState.Loaded, Object.FindObjectOfType<LoadingManager>().State);
			Assert.Equal(LS.Intro, LevelStateManager.instance.state);
			Assert.Equal(4, BridgeController.instance._brLinks.Count);

			Button build = Find("BuildButton");
			Assert.True(build.isActiveAndEnabled);
			build.onClick.Invoke();
			EngineHost.RunFrames(2);
			Assert.Equal(LS.Build, LevelStateManager.instance.state);
			Assert.Equal(4, BridgeController.instance._brLinks.Count);
			Assert.False(build.isActiveAndEnabled);
		}

		[Fact]
		public void SubmitStartsBuildingWithTheStoredBridgeOfTheLevelInsteadOfItsDefault()
		{
			LevelTargetInfo level = (LevelTargetInfo)LevelPackages.instance.levelPackages.SelectMany(p => p.targets).Single(t => t.name == "Level01");
			BridgeSaveData stored = new BridgeSaveData();
			stored.links.Add(new BridgeLinkSaveData(BridgeLinkType.Steel, new Vector2(-4f, 0f), new Vector2(-2f, 1f), BuildTrackMode.no));
			level.SaveBridge(stored);

			Enter("Level01");
			Input.SetButton("Submit", true);
			EngineHost.RunFrames(2);
			Input.SetButton("Submit", false);
			EngineHost.RunFrames(2);

			Assert.Equal(LS.Build, LevelStateManager.instance.state);
			BridgeLink link = BridgeController.instance._brLinks.Single();
			Assert.True(link.GetJoint(1).GetOriginalPos() == new Vector2(-2f, 1f));
		}

		[Fact]
		public void AChangedLevelFileIsRefusedAndTheGameReturnsToTheMenu()
		{
			string file = System.IO.Path.Combine(Application.streamingAssetsPath, "Project", "LevelsSerialized", "Level02.ldat");
			byte[] shipped = System.IO.File.ReadAllBytes(file);
			try
			{
				SerializedLevelData data;
				Assert.True(LevelDataSerializer.Deserialize(shipped, out data));
				data.levelObjects.RemoveAll(o => o.prefabName == "Finish");
				byte[] changed; int hash;
				Assert.True(LevelDataSerializer.Serialize(data, out changed, out hash));
				System.IO.File.WriteAllBytes(file, changed);

				Enter("Level02");
				for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "MainMenu"; i++)
					EngineHost.RunFrame();

				Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
				Assert.Contains("Level hash does not match or is not defined!", errors);
				Assert.Null(GameObject.Find(LevelDataSerialization.levelObjectsRootName));
			}
			finally
			{
				System.IO.File.WriteAllBytes(file, shipped);
			}
		}

		// Moves the mouse to the point of the construction plane and clicks there, then waits longer than a double click takes.
		static void ClickAt(Vector2 planePosition)
		{
			Vector2 screen = Object.FindObjectOfType<CameraPerspectiveEditor>().WorldToScreenPoint(BridgeController.PlaneToWorldCoord(planePosition));
			Input.SetMousePosition(screen);
			EngineHost.RunFrames(2);
			Input.SetMouseButton(0, true);
			EngineHost.RunFrames(2);
			Input.SetMouseButton(0, false);
			EngineHost.RunFrames(20);
		}

		[Fact]
		public void ClickingTheAnchorAndThenAPointBuildsALinkToAJointSnappedToTheGrid()
		{
			Enter("Level02");
			Find("BuildButton").onClick.Invoke();
			EngineHost.RunFrames(2);
			Assert.Empty(BridgeController.instance._brLinks);

			ClickAt(new Vector2(-5f, 0f));
			Assert.True(BridgeController.instance.isPlacingElement);
			ClickAt(new Vector2(-3.1f, 0.2f));

			BridgeLink link = BridgeController.instance._brLinks.Single();
			Assert.Equal(Object.FindObjectOfType<BridgeBuilder>().GetCurrentBuildType(), link.LinkType);
			Assert.True(link.GetJoint(0).GetOriginalPos() == new Vector2(-5f, 0f));
			Assert.True(link.GetJoint(1).GetOriginalPos() == new Vector2(-3f, 0f));
			Assert.False(link.GetJoint(1).Grounded);
		}

		[Fact]
		public void ALinkEndsAtTheMaterialsMaximumLengthAndNoneIsBuiltPastTheLinkLimit()
		{
			Enter("Level02");
			Find("BuildButton").onClick.Invoke();
			EngineHost.RunFrames(2);

			ClickAt(new Vector2(-5f, 0f));
			ClickAt(new Vector2(0f, 0f));
			BridgeLink link = BridgeController.instance._brLinks.Single();
			Assert.True(link.GetJoint(1).GetOriginalPos() == new Vector2(-5f + BridgeController.instance.GetMaxLength(link.LinkType), 0f));

			BridgeController.instance.MaximumAllowedLinks = 1;
			Assert.False(LayerManager.instance.IsSet("Windows", "BuildLimitMessage"));
			ClickAt(new Vector2(1f, 0f));
			Assert.Single(BridgeController.instance._brLinks);
			Assert.True(LayerManager.instance.IsSet("Windows", "BuildLimitMessage"));
		}
	}
}
