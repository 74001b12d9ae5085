/*
 * Pauses or unpauses the shared Pauser according to the level state. Whenever the
 * LevelStateManager reports a change, the current state is looked up in the configured list of
 * unpaused states.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using TordeRel;
using UnityEngine;

/// <summary>
/// Depending on the state of the LevelStateManager, this Component sets a Pauser
/// </summary>
public class LevelStatesPauser : InitializationBehaviour
{
    [SerializeField]
    List<LS> unPausedLevelStates;

    LevelStateManager levelStateManager;
    Pauser pauser;

    protected override IEnumerable AwakeEx()
    {
        return WaitAll(
            base.AwakeEx(),
            GetService(out levelStateManager),
            GetService(out pauser)
            );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(levelStateManager))
        {
            // Any state missing from the list pauses; an empty list pauses in every state.
            var isPaused = !unPausedLevelStates.Contains(levelStateManager.state);
            // The setter signals a change on every write, so comparing first avoids notifications
            // when nothing changed.
            if (isPaused != pauser.isPaused)
            {
                pauser.isPaused = isPaused;
            }
        }
    }
}
