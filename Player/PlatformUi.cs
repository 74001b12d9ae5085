using TordeRel.CloudStorage;
using UnityEngine;
using UnityEngine.UI;
using static Player.Parts;

namespace Player
{
	// The main menu's platform objects: the canvas scaled for the screen, gamers network buttons, the shop packages with
	// their purchase windows, restore, offer wall and banner, cloud buttons, the unlock-code settings, the buttons' click
	// and the pad's shortcuts.
	public static class PlatformUi
	{
		public static void Build(GameObject root)
		{
			root.AddComponent<PurchaseInProgressWindowLayerSetter>();
			root.AddComponent<PurchaseErrorWindowLayerSetter>();
			SetAppIDForUnlockCodeSystem unlockCodes = root.AddComponent<SetAppIDForUnlockCodeSystem>();
			unlockCodes.productLine = "PC";
			unlockCodes.appId = 1;
			unlockCodes.codeVersion = 1;

			ScaledCanvas(root);
			GameObject network = Child(root, "GamersNetwork");
			network.AddComponent<IsGamersNetworkEnabledVisibility>();
			Button<AchievementsButton>(network, "AchievementsButton");
			Button<LeaderboardsButton>(network, "LeaderboardsButton");
			Button<GamersNetworkLogInButton>(network, "GamersNetworkLogInButton");
			GameObject loggedIn = Child(network, "LoggedIn");
			loggedIn.AddComponent<IsGamersNetworkLoggedInVisibility>();
			Button<GamersNetworkLogOutButton>(Child(loggedIn, "LoggedInContent"), "GamersNetworkLogOutButton");

			// One package with its buy button per row of the package table, numbered from 1 as the binding's index is.
			int index = 0;
			Configuration.ReadLines(Services.Data("IAPPackages.csv"), csv => Package(root, ++index));
			GameObject restore = Child(root, "RestorePurchases");
			restore.AddComponent<RequiresRestorePurchasesVisibility>();
			Button<RestorePurchasesButton>(Child(restore, "RestorePurchasesContent"), "RestorePurchasesButton");
			Window(root, "PurchaseInProgressWindow", "PurchaseInProgressWindow");
			// The error window sounds when it shows and tells the purchaser's error.
			GameObject error = Window(root, "PurchaseErrorWindow", "PurchaseErrorWindow");
			error.AddComponent<PurchaserErrorBinding>();
			Services.Set(error.AddComponent<PlaySound>(), "soundName", "Ui_error");
			Text<StringText>(Child(error, "ErrorText"));
			Button<PurchaserConfirmErrorMessageButton>(error, "ConfirmErrorButton");

			Button<OfferWallButton>(root, "OfferWallButton");
			Child(root, "AdBanner").AddComponent<AdBanner>();

			GameObject cloud = Child(root, "Cloud");
			GameObject cloudOptions = Child(cloud, "CloudOptions");
			Services.Set(Button<ReinitializeCloudButton>(cloudOptions, "KeepCloudButton"), "mode", CloudSynchronizer.Mode.KeepCloud);
			ReloadAfterExternalChangeButton reload = Button<ReloadAfterExternalChangeButton>(cloudOptions, "ReloadAfterExternalChangeButton");
			reload.optionPanel = cloudOptions;
			reload.pleaseWaitPanel = Child(cloud, "PleaseWait");
			reload.pleaseWaitPanel.SetActive(false);

			// Every button of the menu clicks.
			foreach (Button button in root.GetComponentsInChildren<Button>(true))
				button.gameObject.AddComponent<OnButtonSound>().soundFile = "Ui_click";
		}

		// The menu's canvas, scaled to the main camera's part of the screen and by the screen's UI scale, with a drag
		// threshold set for the screen, and the canvas's camera, showing a fixed width.
		static void ScaledCanvas(GameObject root)
		{
			root.AddComponent<Canvas>();
			StuntsCanvasScaler scaler = root.AddComponent<StuntsCanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = new Vector2(1920f, 1080f);
			scaler.matchWidthOrHeight = 0.5f;
			root.AddComponent<SetCanvasScaler>();
			root.AddComponent<EventSystemPixelDragThresholdSetter>();
			GameObject camera = Child(root, "UICamera");
			camera.AddComponent<Camera>().orthographic = true;
			camera.AddComponent<CameraSize>();
		}

		// The pad's shortcut of a button listening on a pad button: the pad button's icon, shown while the button listens and
		// the pad was the last pointer, sized for the screen.
		internal static void PadShortcut(CSButton button)
		{
			GameObject shortcut = Child(button.gameObject, "PadShortcut");
			shortcut.AddComponent<ButtonControllerShortcutActiveVisibility>();
			GameObject icon = Child(shortcut, "PadShortcutIcon");
			icon.AddComponent<ControllerShortcutVisibility>();
			icon.AddComponent<ScaleTransformForScaledCanvas>();
			GameObject image = Child(icon, "PadShortcutImage");
			image.AddComponent<RectTransform>();
			image.AddComponent<Image>();
			image.AddComponent<SetControllerButtonSprite>();
			image.AddComponent<SetUIElementScale>();
		}

		static void Package(GameObject root, int index)
		{
			GameObject package = Child(root, "IAPPackage" + index);
			Services.Set(package.AddComponent<IAPPackageConfigurationBinding>(), "index", index);
			Text<IAPPackageCostText>(Child(package, "CostText" + index));
			Text<IAPPackageAmountText>(Child(package, "AmountText" + index));
			Button<BuyIAPPackageButton>(package, "BuyIAPPackageButton" + index);
		}
	}
}
