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

		// Selects a stored savegame for the rename and delete dialogs, as an entry of a savegame list would.
		void Select(string name)
		{
			Object.FindObjectOfType<RootBinding<SerializedBridgeSavegame>>().SetImmediate(TargetProfile.instance.GetBridge(name, level));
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
			Click("LoadSlotButton4");

			Assert.Equal(2, saved.Length);
			Assert.Equal(saved, Links(BridgeController.instance.GetBridgeSaveData()));
			Assert.True(LayerManager.instance.IsSet("Windows", string.Empty));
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

		static BridgeSaveData OneLink()
		{
			BridgeSaveData data = new BridgeSaveData();
			data.links.Add(new BridgeLinkSaveData(BridgeLinkType.Steel, new Vector2(-5f, 0f), new Vector2(-3f, 0f), BuildTrackMode.no));
			return data;
		}

		[Fact]
		public void TheRenameDialogOffersTheNameAndStoresTheSavegameUnderTheTypedOne()
		{
			BridgeSaveData data = OneLink();
			level.SaveBridge(data, "Old");
			Select("Old");
			Click("RenameMenuButton");
			Assert.Equal("Old", Field().text);
			Field().text = "New";
			Click("RenameDialogRenameButton");

			Assert.True(LayerManager.instance.IsSet("Windows", string.Empty));
			Assert.Same(data, level.ReadBridge("New"));
			Assert.False(level.HasBridgeSavegame("Old"));
		}

		[Fact]
		public void TheDeleteDialogDeletesTheSavegameButNotTheAutosave()
		{
			level.SaveBridge(OneLink(), "Mine");
			level.SaveBridge(OneLink());
			Select("Mine");
			Click("DeleteMenuButton");
			Click("DeleteDialogDeleteButton");
			Assert.False(level.HasBridgeSavegame("Mine"));

			Select("autoSave");
			Click("DeleteMenuButton");
			Click("DeleteDialogDeleteButton");
			Assert.True(level.HasBridgeSavegame("autoSave"));
			Assert.True(LayerManager.instance.IsSet("Windows", string.Empty));
		}
	}
}
