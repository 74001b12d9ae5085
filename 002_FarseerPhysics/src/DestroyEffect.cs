/*
 * Removes its own game object whenever the level state resets.
 */
using TordeRel;
using UnityEngine;

public class DestroyEffect : LevelStateListeningInitializationBehaviour
{
    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        GameObjectHelper.Destroy(gameObject);
    }
}
