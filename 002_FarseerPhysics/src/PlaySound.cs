using UnityEngine;

/// <summary>
/// Plays a sound when you enable the game object.
/// </summary>
public class PlaySound : TordeRel.InitializationBehaviour
{
    [SerializeField]
    private string soundName;

    [SerializeField]
    private SpawnMode spawnMode;

    /// <summary>
    /// Where to play the sound.
    /// </summary>
    public enum SpawnMode
    {
        Global,
        AttachToGameObject,
        SpawnAtGameObject,
    }

    /// <summary>
    /// Plays on every enable, not only the first, so toggling the object replays the sound.
    /// </summary>
    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        switch (spawnMode)
        {
            case SpawnMode.Global:
                AudioController.Play(soundName);
                break;
            case SpawnMode.AttachToGameObject:
                AudioController.Play(soundName, this.transform);
                break;
            case SpawnMode.SpawnAtGameObject:
                // Plays at a fixed position, so the sound does not follow the object as it does in
                // AttachToGameObject.
                AudioController.Play(soundName, this.transform.position, null);
                break;
        }
    }
}
