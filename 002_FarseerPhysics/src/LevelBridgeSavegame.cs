/*
 * Ties one numbered savegame slot to the selected level's data, saving, loading and checking
 * bridge saves under the key "slot" plus the zero-based index. Bridge contents come from the
 * injected bridge controller, and every service change marks this component changed so dependent
 * slot texts and buttons refresh.
 */
using System;
using System.Collections;
using System.Globalization;
using TordeRel;
using UnityEngine;

public class LevelBridgeSavegame : InitializationBehaviour
{
	[SerializeField, Range(0f, 6f)]
	private int savegameIndex;
	private IBinding<LevelTargetInfo> selectedLevelBinding;
	private BridgeController bridgeController;

	/// <summary>
	/// The shown slot number is one-based: index 2 is stored as "slot2" but displayed as "3".
	/// </summary>
	public string SavegameSlotToken { get { return (savegameIndex + 1).ToString(); } }
	private string saveGameName { get { return "slot" + savegameIndex; } }

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out selectedLevelBinding), GetService(out bridgeController));
	}

	public string GetSavegameTimestampString()
	{
		if (HasSavegame())
		{
			DateTime? timestamp = selectedLevelBinding.Data.GetBridgeSavegameTimestamp(saveGameName);

			if (!timestamp.HasValue)
			{
				Debug.LogWarning("No timestamp found for savegame " + saveGameName + ". Maybe old savegame?");
				return "Old Savegame";
			}

			// Formatted with the ja-JP culture, independent of the device locale.
			return timestamp.Value.ToString(new CultureInfo("ja-JP"));
		}

		return string.Empty;
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetChanged();
	}

	public void SaveBridge()
	{
		selectedLevelBinding.Data.SaveBridge(bridgeController.GetStoredBridgeForSerialization(), saveGameName);
	}

	public void LoadBridge()
	{
		bridgeController.SetBridgeFromSaveData(selectedLevelBinding.Data.ReadBridge(saveGameName));
	}

	public bool HasSavegame()
	{
		return selectedLevelBinding.Data.HasBridgeSavegame(saveGameName);
	}
}
