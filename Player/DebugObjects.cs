using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	// The cheat and debug tools: the global ones beside the cheat services, with the cheat savegame to restart with, the rest
	// with the tips in the main menu.
	public static class DebugObjects
	{
		static readonly string[] Tips = { "TipBuild", "TipStress", "TipPortals" };

		public static void AddGlobal(GameObject cheats)
		{
			cheats.AddComponent<DisplayFPS>();
			cheats.AddComponent<disablecamera>();
			Services.Set(cheats.AddComponent<CheatSavegames>(), "savegames", new List<TextAsset> { Services.Data("Savegames/TwoLevelsDone.bytes") });
		}

		public static void AddToMainMenu(GameObject root)
		{
			GameObject cheat = Child(root, "CheatGuiAllowed");
			cheat.AddComponent<IsCheatGuiAllowedVisibility>();
			Button<CheatGuiButton>(cheat, "CheatGuiButton");
			GameObject pointerText = Child(cheat, "LastPointerTypeDebugText");
			pointerText.AddComponent<TextMeshProUGUI>();
			pointerText.AddComponent<LastPointerTypeDebugText>();

			GameObject tips = Child(root, "Tips");
			TipsManager manager = tips.AddComponent<TipsManager>();
			TipsUnlocker unlocker = tips.AddComponent<TipsUnlocker>();
			for (int i = 0; i < Tips.Length; i++)
			{
				manager.tipsPrefabs.Add(EngineHost.CreatePrefab(Tips[i]));
				unlocker.tipUnlockThresholds.Add(new TipsUnlocker.TipUnlockLevel { level = i, tipname = Tips[i] });
			}
			Services.Set(manager, "initiallyUnlockedTips", new List<GameObject> { manager.tipsPrefabs[0] });
			Button<SelectNextOrPrevTipButton>(tips, "PrevTipButton").prev = true;
			Button<SelectNextOrPrevTipButton>(tips, "NextTipButton");
		}

		static T Button<T>(GameObject parent, string name) where T : CSButton
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Button>();
			return go.AddComponent<T>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}
	}
}
