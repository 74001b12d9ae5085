/*
 * Tracks per-level tutorial completion in the list held by the Profile service's serialized
 * profile, taken in AwakeEx. Entries are matched by levelId with a linear search. Changes go
 * straight into that list and are saved whenever Profile next writes, for example on pause or
 * quit.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;
using Cursor = TordeRel.CheatGui.Cursor;

public class TutorialProfile : SingletonInitializationBehaviour<TutorialProfile>
{
	[System.NonSerialized]
	List<SerializedTutorialState> serializedTutorialStates;

	protected override IEnumerable AwakeEx ()
	{
		Profile profile;
		yield return WaitAll (base.AwakeEx (), GetService<Profile> (out profile));

		serializedTutorialStates = profile.serializedProfile.serializedTutorialStates;
	}

    public void SetTutorialState(string levelId, bool isTutorialFinished)
    {
        for (int i = 0; i < serializedTutorialStates.Count; i++)
        {
            SerializedTutorialState serializedLevelState = serializedTutorialStates[i];
            if (serializedLevelState.levelId == levelId)
            {
                serializedLevelState.isTutorialFinished = isTutorialFinished;
                return;
            }
        }

        // A new entry is appended only when no match was found, so a levelId set only through this
        // method has a single entry.
        serializedTutorialStates.Add(new SerializedTutorialState { levelId = levelId, isTutorialFinished = isTutorialFinished });
    }

    public bool HasTutorialState(string levelId)
    {
        for (int i = 0; i < serializedTutorialStates.Count; i++)
        {
            if (serializedTutorialStates[i].levelId == levelId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false both for a missing entry and for an unfinished one; use HasTutorialState to
    /// tell the two apart.
    /// </summary>
    public bool IsTutorialFinished(string levelId)
    {
        for (int i = 0; i < serializedTutorialStates.Count; i++) {
            SerializedTutorialState serializedLevelState = serializedTutorialStates[i];
            if (serializedLevelState.levelId == levelId)
            {
                return serializedLevelState.isTutorialFinished;
            }
        }

        return false;
    }

    [CheatGuiCustomContent]
    private Cursor DrawValueButtons(Cursor cursor, bool isRenderPass)
    {
        // Rows are allocated on every pass but drawn only when isRenderPass is true, so the cursor
        // advances the same way in each pass. For example, three states take four rows, the
        // heading included.
        Rect rect = cursor.Allocate(CheatGui.buttonHeight);

        if (isRenderPass)
        {
            GUI.Label(rect, "Tutorials for Levels:");
        }

        for (int i = 0; i < serializedTutorialStates.Count; i++)
        {
            rect = cursor.Allocate(CheatGui.buttonHeight);

            if (isRenderPass)
            {
                SerializedTutorialState state = serializedTutorialStates[i];
                state.isTutorialFinished = GUI.Toggle(rect, state.isTutorialFinished, state.levelId);
            }
        }

        return cursor;
    }
}
