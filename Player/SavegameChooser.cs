using System.Collections;
using System.Linq;
using TordeRel;
using UnityEngine;

namespace Player
{
	// The load menu's list of the level's savegames saved under a typed name (not the slots, not the autosave): one entry each,
	// built anew each time the menu opens. At each change of the layers (the delete dialog sets its layer after deleting), a bound
	// savegame that the level no longer holds is no longer bound.
	public class BridgeSavegameList : InitializationBehaviour
	{
		public GameObject entry;
		public Transform entries;
		private LayerManager layerManager;
		private IBinding<LevelTargetInfo> selectedLevelBinding;
		private RootBinding<SerializedBridgeSavegame> bridgeSavegameBinding;

		protected override IEnumerable AwakeEx()
		{
			yield return WaitAll(base.AwakeEx(), GetService(out layerManager), GetService(out selectedLevelBinding), GetService(out bridgeSavegameBinding));
		}

		protected override void OnServiceChanged()
		{
			base.OnServiceChanged();
			LevelTargetInfo level = selectedLevelBinding.Data;
			if (!HasChanged(layerManager))
				return;
			if (bridgeSavegameBinding.Data != null && !level.HasBridgeSavegame(bridgeSavegameBinding.Data.name))
				bridgeSavegameBinding.SetImmediate(null);
			if (!layerManager.IsSet("Windows", "LoadMenu"))
				return;
			foreach (Transform old in entries)
				Destroy(old.gameObject);
			foreach (SerializedBridgeSavegame savegame in TargetProfile.instance.GetOrCreateSerializedTarget(level).serializedBridgeSavegames)
				if (savegame.name != "autoSave" && !Enumerable.Range(0, SavegameUi.Slots).Any(i => savegame.name == "slot" + i))
					entry.Instantiate(entries, name: savegame.name).GetComponent<RootBinding<string>>().SetImmediate(savegame.name);
		}
	}

	// Binds the level's savegame named by its binding to the "Savegames" root, where the rename and delete dialogs read it; with
	// loadBridge set (a list's entry) it also loads the savegame's bridge, as a slot's LoadBridgeSavegameButton loads the slot's.
	public class ChooseBridgeSavegameButton : CSButton
	{
		public bool loadBridge;
		private IBinding<string> savegameName;
		private IBinding<LevelTargetInfo> selectedLevelBinding;
		private RootBinding<SerializedBridgeSavegame> bridgeSavegameBinding;
		private BridgeController bridgeController;

		protected override IEnumerable AwakeEx()
		{
			yield return WaitAll(base.AwakeEx(), GetService(out savegameName), GetService(out selectedLevelBinding), GetService(out bridgeSavegameBinding), GetService(out bridgeController));
		}

		protected override void OnClicked()
		{
			SerializedBridgeSavegame savegame = TargetProfile.instance.GetBridge(savegameName.Data, selectedLevelBinding.Data);
			if (loadBridge)
				bridgeController.SetBridgeFromSaveData(savegame.data);
			bridgeSavegameBinding.SetImmediate(savegame);
		}
	}
}
