using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Steps the tests play the game with: booting, entering levels, finding and clicking buttons, clicking the plane.
	public static class Play
	{
		// Starts the Player's scenes at the entry scene and waits until the main menu is active, then the given frames more.
		public static void Boot(System.Action beforeWait = null, int thenFrames = 60)
		{
			Player.Scenes.RegisterAll();
			EngineHost.LoadScene(0);
			if (beforeWait != null)
				beforeWait();
			WaitFor("MainMenu", thenFrames, 300);
		}

		// Runs frames until the scene is active (at most maxFrames), then the given frames more.
		public static void WaitFor(string scene, int thenFrames = 0, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames && SceneManager.GetActiveScene().name != scene; i++)
				EngineHost.RunFrame();
			EngineHost.RunFrames(thenFrames);
		}

		// A developer build: the cheat prefab allows the GUI; the menu shown after that shows its button.
		public static void AllowCheatGui()
		{
			Player.Services.Set(Cheat.instance, "_allowGui", true);
			EngineHost.LoadScene("MainMenu");
			WaitFor("MainMenu", 60, 300);
		}

		// The target of the given name, from all level packages.
		public static TargetInfo Target(string name)
		{
			return LevelPackages.instance.levelPackages.SelectMany(p => p.targets).Single(t => t.name == name);
		}

		// The level target of the given name.
		public static LevelTargetInfo Level(string name)
		{
			return (LevelTargetInfo)Target(name);
		}

		// Selects the level as the level selection does and enters it through the quick loading scene.
		public static void Enter(string level)
		{
			TargetManager.instance.SetSelectedTarget(Target(level));
			SceneFader.instance.LoadScene("QuickLoadingScene", true);
			WaitFor("Level", 120);
		}

		// Enters the level as a player who has done its tutorial, which greys out the level's buttons while it runs, and
		// clicks the build button, which must be shown and usable.
		public static void StartBuilding(string level, int frames = 2)
		{
			TutorialProfile.instance.SetTutorialState(level, true);
			Enter(level);
			Click("BuildButton", true, frames);
		}

		// A button of the level's screens, shown or not.
		public static Button Button(string name)
		{
			return Resources.FindObjectsOfTypeAll<Button>().Single(b => b.name == name);
		}

		// An object under the menu's layers, shown or not.
		public static GameObject MenuObject(string name)
		{
			return LayerManager.instance.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Single(g => g.name == name);
		}

		// Clicks the button, which must be shown (and usable where asked), then runs the given frames.
		public static void Click(Button button, bool interactable = false, int frames = 2)
		{
			Assert.True(button.isActiveAndEnabled && (!interactable || button.interactable), button.name);
			button.onClick.Invoke();
			EngineHost.RunFrames(frames);
		}

		// Clicks a button of the level's screens by name.
		public static void Click(string name, bool interactable = false, int frames = 2)
		{
			Click(Button(name), interactable, frames);
		}

		// Clicks a button under the menu's layers by name.
		public static void ClickMenu(string name, bool interactable = false)
		{
			Click(MenuObject(name).GetComponent<Button>(), interactable);
		}

		// Moves the mouse to the point of the construction plane and clicks there, then waits longer than a double click takes.
		public static void ClickAt(Vector2 planePosition)
		{
			Input.SetMousePosition(Object.FindObjectOfType<CameraPerspectiveEditor>().WorldToScreenPoint(BridgeController.PlaneToWorldCoord(planePosition)));
			EngineHost.RunFrames(2);
			Input.SetMouseButton(0, true);
			EngineHost.RunFrames(2);
			Input.SetMouseButton(0, false);
			EngineHost.RunFrames(20);
		}
	}
}
