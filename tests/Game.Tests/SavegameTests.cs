using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SavegameTests : EngineTest
	{
		readonly LevelTargetInfo level;

		// Boots into the menu, enters Level02 (no default bridge) and starts building.
		public SavegameTests()
		{
			Play.Boot();
			level = Play.Level("Level02");
			Play.StartBuilding("Level02", 3);
		}

		// The level's buttons must be shown and usable when clicked; three frames run after each click.
		static void Click(string name)
		{
			Play.Click(name, true, 3);
		}

		// The name field of the open dialog.
		static InputField Field()
		{
			return Resources.FindObjectsOfTypeAll<InputField>().Single(f => f.isActiveAndEnabled);
		}

		// Builds a link from the anchor and a second one on from its end, where building goes on.
		static void BuildTwoLinks()
		{
			Play.ClickAt(new Vector2(-5f, 0f));
			Play.ClickAt(new Vector2(-3f, 0f));
			Play.ClickAt(new Vector2(-2f, 1f));
		}

		static string[] Links(BridgeSaveData data)
		{
			return data.links.Select(l => l.linkType + " " + l.posFrom + " " + l.posTo).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void ASlotSavesTheBuiltBridgeAndAnEmptyBridgeOffersNoSlot()
		{
			BuildTwoLinks();
			Click("SaveMenuButton");
			Click("SaveSlotButton2");

			Assert.True(LayerManager.instance.IsSet("Windows", string.Empty));
			Assert.Equal(Links(BridgeController.instance.GetBridgeSaveData()), Links(level.ReadBridge("slot2")));

			Click("ClearConstructionButton");
			Click("SaveMenuButton");
			Assert.False(Play.Button("SaveSlotButton2").isActiveAndEnabled);
			Assert.False(Play.Button("SaveAsButton").isActiveAndEnabled);
			Assert.Equal(2, level.ReadBridge("slot2").links.Count);
		}

		[Fact]
		public void LoadingASlotBuildsTheSavedBridgeAndEmptySlotsCannotBeLoaded()
		{
			BuildTwoLinks();
			Click("SaveMenuButton");
			Click("SaveSlotButton4");
			string[] saved = Links(level.ReadBridge("slot4"));
			Click("ClearConstructionButton");
			Assert.Empty(BridgeController.instance._brLinks);

			Click("LoadMenuButton");
			Assert.False(Play.Button("LoadSlotButton0").interactable);
			Assert.Empty(Entries());
			Assert.False(Play.Button("RenameMenuButton").isActiveAndEnabled);
			Click("LoadSlotButton4");

			Assert.Equal(2, saved.Length);
			Assert.Equal(saved, Links(BridgeController.instance.GetBridgeSaveData()));
			Assert.True(LayerManager.instance.IsSet("Windows", string.Empty));
			Assert.True(Play.Button("RenameMenuButton").isActiveAndEnabled);
		}

		[Fact]
		public void TheSaveDialogSavesUnderTheTypedNameAndIgnoresAnEmptyName()
		{
			BuildTwoLinks();
			Click("SaveMenuButton");
			Click("SaveAsButton");
			Assert.Equal("Bridge", Field().text);
			Field().text = "My bridge";
			Click("SaveDialogSaveButton");

			Assert.True(LayerManager.instance.IsSet("Windows", string.Empty));
			Assert.Equal(Links(BridgeController.instance.GetBridgeSaveData()), Links(level.ReadBridge("My bridge")));

			Click("SaveMenuButton");
			Click("SaveAsButton");
			Assert.Equal("Bridge", Field().text);
			Field().text = string.Empty;
			Click("SaveDialogSaveButton");
			Assert.Equal(new[] { "My bridge" }, TargetProfile.instance.GetOrCreateSerializedTarget(level).serializedBridgeSavegames.Select(b => b.name));
		}

		// Only a savegame picked in the load menu can be renamed or deleted: the list offers the one saved under a typed name (not
		// the autosave), loads and binds it, lists it under its new name after a rename, and after a delete neither lists nor binds it.
		[Fact]
		public void TheLoadMenuListsASavegameSavedUnderATypedNameForTheRenameAndDeleteDialogs()
		{
			BuildTwoLinks();
			foreach (string name in new[] { "autoSave", "Mine" })
			{
				Click("SaveMenuButton");
				Click("SaveAsButton");
				Field().text = name;
				Click("SaveDialogSaveButton");
			}
			string[] saved = Links(level.ReadBridge("Mine"));
			Click("ClearConstructionButton");
			Assert.False(Play.Button("RenameMenuButton").isActiveAndEnabled);
			Assert.False(Play.Button("DeleteMenuButton").isActiveAndEnabled);

			Click("LoadMenuButton");
			Assert.Equal(new[] { "Mine" }, Entries());
			Click("Mine");
			Assert.Equal(saved, Links(BridgeController.instance.GetBridgeSaveData()));
			Assert.True(LayerManager.instance.IsSet("Windows", string.Empty));

			Click("RenameMenuButton");
			Assert.Equal("Mine", Field().text);
			Field().text = "Renamed";
			Click("RenameDialogRenameButton");
			Assert.Equal(saved, Links(level.ReadBridge("Renamed")));
			Assert.False(level.HasBridgeSavegame("Mine"));
			Click("LoadMenuButton");
			Assert.Equal(new[] { "Renamed" }, Entries());

			Click("DeleteMenuButton");
			Click("DeleteDialogDeleteButton");
			Assert.False(level.HasBridgeSavegame("Renamed"));
			Assert.False(Play.Button("DeleteMenuButton").isActiveAndEnabled);
			Click("LoadMenuButton");
			Assert.Empty(Entries());
		}

		// The texts of the load menu's list's entries that are shown.
		static string[] Entries()
		{
			return Object.FindObjectOfType<Player.BridgeSavegameList>().entries.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy)
				.Select(t => t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text).ToArray();
		}
	}
}
