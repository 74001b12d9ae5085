using TordeRel;
using UnityEngine;
using UnityEngine.UI;
using static Player.Parts;
using uibt = TutorialButtonInteractible.uibt;

namespace Player
{
	// The level's bridge savegames: the buttons that open the save and load menus with their seven slots, and the save,
	// rename and delete dialogs, each a window of the Windows layer. The rename and delete dialogs act on the savegame held
	// by the root's binding, which loading a slot or an entry of the load menu's list binds; their buttons show only while it is bound.
	public static class SavegameUi
	{
		public const int Slots = 7;

		public static void Build(GameObject root)
		{
			GameObject savegames = Child(root, "Savegames");
			savegames.AddComponent<RootBinding<SerializedBridgeSavegame>>();
			BridgeSavegameList list = savegames.AddComponent<BridgeSavegameList>();

			GameObject buttons = Child(savegames, "SavegameButtons");
			buttons.AddComponent<LevelStateVisibility>().visibleOn = new[] { LS.Build };
			GameObject content = Child(buttons, "SavegameButtonsContent");
			// The tutorial greys out the save and load menus' buttons while its switches for them are off.
			Open(content, "SaveMenuButton", "SaveMenu").gameObject.AddComponent<TutorialButtonInteractible>().button = uibt.SaveConstruction;
			Open(content, "LoadMenuButton", "LoadMenu").gameObject.AddComponent<TutorialButtonInteractible>().button = uibt.LoadConstruction;
			// Rename and Delete show only while a savegame is bound: the binding visibility hides its content while its savegame is
			// bound, turned round by invert, and hides it once none is; as it decides nothing before any was bound, they start hidden.
			BindingVisibility<SerializedBridgeSavegame> bound;
			GameObject boundContent = Visible(content, "BoundSavegame", out bound);
			bound.invert = true;
			boundContent.SetActive(false);
			Open(boundContent, "RenameMenuButton", "RenameDialog");
			Open(boundContent, "DeleteMenuButton", "DeleteDialog");

			GameObject save = Child(Window(savegames, "SaveMenu", "SaveMenu"), "SaveSlots");
			save.AddComponent<SaveBridgeMenuVisibility>();
			for (int i = 0; i < Slots; i++)
				Close(Button<SaveBridgeSavegameButton>(Slot(save, "SaveSlot", i), "SaveSlotButton" + i).gameObject);
			Open(save, "SaveAsButton", "SaveDialog");

			GameObject loadMenu = Window(savegames, "LoadMenu", "LoadMenu");
			GameObject load = Child(loadMenu, "LoadSlots");
			load.AddComponent<LoadBridgeMenuVisibility>();
			for (int i = 0; i < Slots; i++)
			{
				// The slot's button also binds the savegame named by the slot's binding.
				GameObject slot = Slot(load, "LoadSlot", i);
				slot.AddComponent<RootBinding<string>>().SetImmediate("slot" + i);
				GameObject button = Button<LoadBridgeSavegameButton>(slot, "LoadSlotButton" + i).gameObject;
				button.AddComponent<SavegameSlotInteractability>();
				button.AddComponent<ChooseBridgeSavegameButton>();
				Close(button);
			}
			// Beside the slots, which show only while one holds a savegame: an entry, named and showing its name, per savegame saved
			// under a typed name.
			list.entries = Child(loadMenu, "LoadList").transform;
			list.entry = EngineHost.CreatePrefab("LoadListEntry");
			list.entry.AddComponent<Button>();
			list.entry.AddComponent<RootBinding<string>>();
			list.entry.AddComponent<ChooseBridgeSavegameButton>().loadBridge = true;
			Close(list.entry);
			Text<StringText>(Child(list.entry, "Name"));

			// The save dialog sits on its window, as it offers the default name again each time the window shows.
			GameObject saveWindow = Window(savegames, "SaveDialog", "SaveDialog");
			Dialog(saveWindow.transform.parent.gameObject.AddComponent<BridgeSavegameSaveDialog>(), "stateAfterSave");
			Text<SavegameSaveDialogHeaderText>(Child(saveWindow, "Header"));
			NameField<SavegameSaveDialogNameBinding>(saveWindow);
			DialogButtons<SavegameSaveDialogSaveButton, SavegameSaveDialogCancelButton>(saveWindow, "SaveDialog", "Save");

			// The rename and delete dialogs sit in their windows' content, so they read the bound savegame when they appear.
			GameObject rename = Window(savegames, "RenameDialog", "RenameDialog");
			Dialog(rename.AddComponent<BridgeSavegameRenameDialog>(), "stateAfterRename");
			Text<SavegameRenameDialogHeaderText>(Child(rename, "Header"));
			NameField<SavegameRenameDialogNameBinding>(rename);
			DialogButtons<SavegameRenameDialogRenameButton, SavegameRenameDialogeCancelButton>(rename, "RenameDialog", "Rename");

			GameObject delete = Window(savegames, "DeleteDialog", "DeleteDialog");
			Dialog(delete.AddComponent<BridgeSavegameDeleteDialog>(), "stateAfterDelete");
			DialogButtons<SavegameDeleteDialogDeleteButton, SavegameDeleteDialogCancelButton>(delete, "DeleteDialog", "Delete");
		}

		// A dialog returns the Windows layer to its empty state after its action or a cancel.
		static void Dialog(InitializationBehaviour dialog, string stateAfterAction)
		{
			Services.Set(dialog, "layer", "Windows");
			Services.Set(dialog, stateAfterAction, string.Empty);
			Services.Set(dialog, "stateAfterCancel", string.Empty);
		}

		// A dialog's action button, also pressed by the pad's A or Submit, and its cancel button, also pressed by the pad's B or Cancel,
		// through the dialog's input layer.
		static void DialogButtons<TAction, TCancel>(GameObject dialog, string name, string action) where TAction : CSButton where TCancel : CSButton
		{
			ButtonInput(dialog);
			PadButton<TAction>(dialog, name + action + "Button", PortalInputActions.ButtonEvent.A);
			PadButton<TCancel>(dialog, name + "CancelButton", PortalInputActions.ButtonEvent.B);
		}

		// The name the player types: the field writes each change into the dialog's name through the binding.
		static void NameField<T>(GameObject parent) where T : Binding<Name>
		{
			GameObject go = Child(parent, "NameInputField");
			InputField input = go.AddComponent<InputField>();
			go.AddComponent<T>();
			NameInputField field = go.AddComponent<NameInputField>();
			input.onValueChanged.AddListener(text => field.OnValueChange(input));
		}

		// A slot's button also closes its menu.
		static void Close(GameObject button)
		{
			Services.Set(button.AddComponent<LayerButton>(), "layer", "Windows");
		}

		static GameObject Slot(GameObject parent, string name, int index)
		{
			GameObject slot = Child(parent, name + index);
			Services.Set(slot.AddComponent<LevelBridgeSavegame>(), "savegameIndex", index);
			// The slot's number, and the time it was saved at once it holds a savegame.
			Services.Set(Text<LevelBridgeSavegameNameTokenReplacingText>(Child(slot, "Name"), "key", "LC_SaveConstruction_Slot"), "token", "[slot]");
			return slot;
		}

		static LayerButton Open(GameObject parent, string name, string window)
		{
			LayerButton button = Button<LayerButton>(parent, name);
			Services.Set(button, "layer", "Windows");
			Services.Set(button, "state", window);
			return button;
		}
	}
}
