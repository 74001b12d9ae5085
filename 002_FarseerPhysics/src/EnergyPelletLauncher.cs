/*
 * Spawns a pellet moving along the spawn transform's right axis, hands it the launcher's switch
 * system and starts its sounds. The launch coroutine then keeps running until the pellet object is
 * gone.
 */
using UnityEngine;
using System.Collections;

[SerializeWithLevel]
public class EnergyPelletLauncher : AObjectLauncher
{
    protected override IEnumerator LauncherExt(GameObject prefabInstance)
    {
		AudioController.Play ("PelletLaunch", transform);
		EnergyPellet pellet = prefabInstance.GetComponentInChildren<EnergyPellet> ();
		pellet.worldMoveDirection = spawnTransform.right;
		pellet.switchSystem = switchSystem;
		AudioController.Play ("PelletAlive", prefabInstance.transform);
        // Unity's overloaded null check becomes true once the pellet is destroyed.
        while (pellet != null)
        {
            yield return null;
        }
    }

	void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawSphere (spawnTransform.position, 0.6f);
		Gizmos.DrawLine (spawnTransform.position, spawnTransform.position + spawnTransform.right*2);
	}
}
