/*
 * Keeps an ordered list of tip names taken from prefab names, stores their unlock state through
 * TipsProfile, and tracks one selected tip, calling SetChanged when the selection changes.
 * SelectedTipVisibility shows only the object whose name matches the selection. TipNumberText
 * shows the selection's position among unlocked tips over the unlocked count. TipsProfile is
 * resolved in AwakeEx before the lists are filled, so the query methods depend on that step having
 * run. Navigation moves only between unlocked tips and wraps at the ends only when allowLoops is
 * set.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class SelectedTipVisibility : Visibility
{
	private TipsManager tipsManager;
	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
		    base.AwakeEx(),
			GetService(ref tipsManager));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetVisible(tipsManager.selectedTip == gameObject.name);
	}
}
public class TipNumberText : UIText<TipsManager>
{
    private GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(32);
    protected override string GetText(TipsManager service)
    {
        // Resetting the length makes each call start from empty; with no selection the text reads
        // "-1/" followed by the unlocked count.
        sb.Length = 0;
        sb.Append(service.SelectedTipNumber());
        sb.Append("/");
        sb.Append(service.TipCount(true));
        return sb.ToString();
    }
}

public class TipsManager : SingletonInitializationBehaviour<TipsManager>
{
	public bool allowLoops = false;
	public List<GameObject> tipsPrefabs = new List<GameObject>();

	// tips
	private List<string> tips = new List<string>();
	[SerializeField]
	private List<GameObject> initiallyUnlockedTips = new List<GameObject>();

	private TipsProfile tipsProfile;

	public List<string> GetAllTipsNames()
	{
		return tips;
	}

	private string _selectedTip;
	public string selectedTip
	{
		get { return _selectedTip; }
		set
		{
			// Assigning the same name returns early, so listeners are notified only on a real
			// change.
			if (_selectedTip == value) {
				return;
			}
			_selectedTip = value;
			SetChanged();
		}
	}

	/// <summary>
	/// Fills tips from prefab names and unlocks the initial ones in the profile. It then selects
	/// the first unlocked tip in list order, or null when none is unlocked.
	/// </summary>
	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			GetService(ref tipsProfile));

		// get existing tips from folder
		for (int i = 0; i < tipsPrefabs.Count; ++i) {
			tips.Add(tipsPrefabs[i].name);
		}

		// init unlocked tips
		for (int i = 0; i < initiallyUnlockedTips.Count; ++i) {
			UnlockTip(initiallyUnlockedTips[i].name);
		}

		// select unlocked tips
		selectedTip = tips.FirstOrDefault(x => IsUnlocked(x));
	}

	public void UnlockTip(string tipID)
	{
		// Names outside the prefab list are rejected with an error and never stored.
		if (tips.Contains(tipID)) {
			tipsProfile.UnlockTip(tipID);
		} else {
			Debug.LogError("Tried to unlock tip " + tipID + " which does not exist");
		}
	}

	public bool IsUnlocked(string tipID)
	{
		return tips.Contains(tipID) && tipsProfile.IsTipUnlocked(tipID);
	}

	public bool AnyTipUnlocked()
	{
		return tipsProfile.IsAnyTipUnlocked(tips);
	}

	public void SelectNextTip()
	{
		if (string.IsNullOrEmpty(selectedTip)) {
            // With no selection, both directions start at the last unlocked tip.
            selectedTip = tips.LastOrDefault(x => IsUnlocked(x));
		} else if (HasNextTip())
		{
			int idx = tips.IndexOf(selectedTip);

			if (allowLoops)
			{
				// Tries offsets 1 to Count-1 with wrap-around; with four tips and idx 3 it checks
				// indices 0, 1 and 2 in that order.
				for (int i = 1; i < tips.Count; ++i) {
					var newName = tips[(idx + i) % tips.Count];
					if (IsUnlocked(newName)) {
						selectedTip = newName;
						break;
					}
				}
			}
			else
			{
				// HasNextTip has already confirmed that such a tip exists, so First finds a match.
				selectedTip = tips.First(x => IsUnlocked(x) && tips.IndexOf(x) > idx);
			}
		}
	}

	public void SelectPrevTip()
	{
		if (string.IsNullOrEmpty(selectedTip)) {
            selectedTip = tips.LastOrDefault(x => IsUnlocked(x));
		} else if (HasPrevTip()) {
			int idx = tips.IndexOf(selectedTip);

			if (allowLoops)
			{
				for (int i = 1; i < tips.Count; ++i) {
					// Adding Count keeps the index non-negative; with idx 0 of four tips it checks
					// 3, 2 and 1.
					var newName = tips[(idx - i + tips.Count) % tips.Count];
					if (IsUnlocked(newName)) {
						selectedTip = newName;
						break;
					}
				}
			}
			else
			{
				selectedTip = tips.Last(x => IsUnlocked(x) && tips.IndexOf(x) < idx);
			}
		}
	}

	public bool HasNextTip()
	{
		if (string.IsNullOrEmpty(selectedTip)) {
            return tips.Exists(x => IsUnlocked(x));
		}

		if (allowLoops) {
			return tips.Exists(x => x != selectedTip && IsUnlocked(x));
		} else {
			int idx = tips.IndexOf(selectedTip);
			return tips.Exists(x => IsUnlocked(x) && tips.IndexOf(x) > idx);
		}
	}

	public bool HasPrevTip()
	{
		if (string.IsNullOrEmpty(selectedTip)) {
			return tips.Exists(x => IsUnlocked(x));
		}

		if (allowLoops) {
			return tips.Exists(x => x != selectedTip && IsUnlocked(x));
		} else {
			var idx = tips.IndexOf(selectedTip);
			return tips.Exists(x => IsUnlocked(x) && tips.IndexOf(x) < idx);
		}
	}

	public int TipCount(bool unlocked)
	{
		return unlocked ?
			tipsProfile.GetUnlockedTipsCount(tips) :
			tips.Count;
	}

	public int SelectedTipNumber()
	{
		if (string.IsNullOrEmpty(selectedTip)) {
			return -1;
		}

		// Counts the unlocked tips listed before the selected one. With A and C unlocked out of A,
		// B, C and C selected, the result is 2. Returns -1 when the name is not in the list.
		int i = 1;
		for (int j = 0; j < tips.Count; ++j) {
			var tip = tips[j];
			if (tip == selectedTip) {
				return i;
			}
			if (IsUnlocked(tip)) {
				++i;
			}
		}

		return -1;
	}
}
