/*
 * Boots the game through the engine host and checks how start-up turns out. One test runs the
 * player entry point to the end and expects exit code 0, a single Steam error, the quit and
 * profile-write logs, a saved profile file and read configuration tables. The other boots with
 * Play.Boot and checks that the scenes load, the services sync, every initialization behaviour
 * finishes and the main menu state is reached. Both read the errors, logs and dataPath members
 * inherited from EngineTest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class StartTests : EngineTest
	{
		[Fact]
		public void TheStartEndsAtTheSteamCheckWithTheProfileWrittenAndTheTablesRead()
		{
			// Main still returns 0 even though Steam is not initialized, which is the one error
			// the next line expects.
			Assert.Equal(0, Player.Program.Main(new string[0]));

			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
			// Only the last two log entries are compared, because Skip(Count - 2) drops everything
			// before them.
			Assert.Equal(new[] { "OnApplicationQuit called", "Writing file complete" }, logs.Skip(logs.Count - 2));
			Assert.Equal("StartScene", SceneManager.GetActiveScene().name);
			Assert.True(File.Exists(System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename)));
			Configuration configuration = Configuration.instance;
			// Sequence equality is ordered, so Story01 must come between Level02 and Level03.
			Assert.Equal(new[] { "Level01", "Level02", "Story01", "Level03", "Level04" }, configuration.levelConfigurations.Select(l => l.name));
			Assert.Equal(2, configuration.iAPPackageConfigurations.Count);
			Assert.Equal("Level01", configuration.tutorialStepConfigurations[0].label);
		}

		[Fact]
		public void BehindTheCheckTheServicesSyncAndTheMainMenuLoads()
		{
			var loaded = new List<string>();
			// Subscribing before Boot records every scene loaded during boot, in load order.
			SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
			Play.Boot(thenFrames: 5);

			Assert.Equal(new[] { "StartScene", "MainMenu" }, loaded);
			var provider = UnityEngine.Object.FindObjectOfType<PrefabsServicesProvider>();
			Assert.Equal(SyncState.Done, provider.SyncState);
			// Passing true includes inactive children, so a disabled behaviour that never finished
			// is still reported by type name.
			var notDone = provider.GetComponentsInChildren<InitializationBehaviour>(true).Where(b => b.State != YieldState.Done).Select(b => b.GetType().Name);
			Assert.Empty(notDone);
			Assert.Equal(SceneState.State.MainMenu, UnityEngine.Object.FindObjectOfType<SceneState>().state);
			Assert.Equal("Chapter 1", UnityEngine.Object.FindObjectOfType<ConfigurableLocalizer>().Text(LevelPackages.instance.SelectedLevelPackage.name));
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}
	}
}
