/*
 * Spawns bendy prefabs at this position for each vehicle that reaches the parent checkpoint's
 * finish. The finish handler adds that vehicle's remaining bendies to a counter. A coroutine
 * started in OnEnable takes one from the counter per spawn and waits 0.5 to 1 second after each
 * spawn, plus a 0.1 second poll. With 3 bendies queued, spawns happen about 0.6 to 1.1 seconds
 * apart. Disabling stops the coroutine and drops any pending count.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class InstantiateBendyOnFinishReached : MonoBehaviour
{
    [SerializeField]
    private GameObject bendyPrefab;

    Checkpoint checkpoint;

    private int queuedBendies = 0;
    
    Coroutine workBendyQueue;

    private void Awake()
    {
        this.checkpoint = GetComponentInParent<Checkpoint>();
    }

    private void OnEnable()
    {
        this.checkpoint.OnFinishReached += this.Checkpoint_OnCheckpointReached;
        this.workBendyQueue = StartCoroutine(WorkBendyQueue());
    }

    private void OnDisable()
    {
        this.checkpoint.OnFinishReached -= this.Checkpoint_OnCheckpointReached;
        StopCoroutine(this.workBendyQueue);
        this.workBendyQueue = null;
        this.queuedBendies = 0;
    }

    private void Checkpoint_OnCheckpointReached(Vehicle vehicle)
    {
        // Without a prefab nothing is queued, so the coroutine never instantiates a null prefab.
        if (this.bendyPrefab == null)
        {
            return;
        }

        var vehicleBendies = vehicle.GetComponent<VehicleBendies>();
        // Vehicles that carry no bendies add nothing to the queue.
        if (!vehicleBendies.areBendiesInVehicle) return;

        this.queuedBendies += vehicleBendies.remainingBendies;
    }

    private IEnumerator WorkBendyQueue()
    {
        while (true)
        {
            if (this.queuedBendies > 0)
            {
                this.queuedBendies--;
                GameObjectHelper.Instantiate(this.bendyPrefab, position: this.transform.position, rotation: Quaternion.identity);
                yield return new WaitForSeconds(Random.Range(0.5f, 1f));
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
}
