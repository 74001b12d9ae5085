/*
 * Drives a crusher panel back and forth along a fixed path and destroys vehicles it hits while
 * extending. Level-state callbacks start the cycle in Simulate or Drive and reset it in Build. The
 * Crush coroutine moves the panel in fixed-update steps and toggles isCrushing. OnVehicleHit reads
 * that flag when the panel's CrusherPanel reports a vehicle contact.
 */
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using System.Collections;
using UnityEngine;

public class Crusher : LevelStateListeningInitializationBehaviour {

    public Rigidbody panel;

    public Transform extendedPosition;

    public float startOffset, crushTime, holdTime, retractionTime, pauseInterval;

    /// <summary>
    /// True during the extend phase and the first 0.1 s of the hold; only then do hits destroy
    /// vehicles.
    /// </summary>
    bool isCrushing;

    protected override IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx());

        panel.GetComponent<CrusherPanel>().VehicleHit += OnVehicleHit;
    }

    protected override void OnLevelStateStart(LS lastState, LS state) {
        base.OnLevelStateStart(lastState, state);

        switch (state) {
            case LS.Simulate: StartCrusher(); break;
            case LS.Drive: StartCrusher(); break;
        }
    }

    protected override void OnLevelStateReset(LS lastState, LS state) {
        base.OnLevelStateReset(lastState, state);

        switch (state) {
            case LS.Build: ResetCrusher(); break;
        }
    }

    void OnVehicleHit(Transform vehicle) {
        if (isCrushing) {
            var vehicleColliders = vehicle.GetComponentsInChildren<FarseerCollider>();
            var panelCollider = panel.GetComponent<FarseerCollider>();
            // Collisions between the panel and every collider of the vehicle are ignored before
            // the vehicle entity is destroyed.
            foreach (var vc in vehicleColliders) {
                SingletonMonoBehaviour<FarseerWorld>.Instance.IgnoreCollision(panelCollider, vc, true);
            }
            vehicle.GetComponent<Portal2DEntityParent>().DestroyEntity(default(Portal2DEntityDestructionMeta));
        }
    }

    CoroutineEx crushCoroutine;

    public void ResetCrusher() {
        // Stopping the running coroutine first keeps two cycles from moving the panel at once.
        if (crushCoroutine != null) crushCoroutine.Stop();
        isCrushing = false;
        panel.MovePosition(transform.position);
    }

    public void StartCrusher() {
        if (crushCoroutine != null) crushCoroutine.Stop();

        panel.MovePosition(transform.position);
        crushCoroutine = StartCoroutine(Crush());
    }

    IEnumerable Crush() {
        yield return new WaitForSeconds(startOffset);

        while (true) {
            // Number of fixed steps for the stroke: crushTime 0.5 s at a 0.02 s physics step gives
            // 25 steps, each covering one twenty-fifth of the distance. A crushTime of 0 skips the
            // loop entirely.
            float timeSteps = crushTime / PhysicsSynchronizer.instance.deltaTime;
            var moveDelta = (extendedPosition.position - panel.transform.position) / timeSteps;

            isCrushing = true;
            while (timeSteps > 0) {
                panel.MovePosition(panel.transform.position + moveDelta);
                yield return new WaitForFixedUpdate();
                timeSteps--;
            }
            // Snap to the exact end point, since the step count need not be a whole number.
            panel.MovePosition(extendedPosition.position);

            // Crushing stays armed for 0.1 s into the hold, or for the whole hold when holdTime is
            // 0.1 s or shorter.
            if (holdTime > .1f) {
                yield return new WaitForSeconds(.1f);
                isCrushing = false;
                yield return new WaitForSeconds(holdTime - .1f);
            } else {
                yield return new WaitForSeconds(holdTime);
                isCrushing = false;
            }

            timeSteps = retractionTime / PhysicsSynchronizer.instance.deltaTime;
            moveDelta = (transform.position - extendedPosition.position) / timeSteps;
            while (timeSteps > 0) {
                panel.MovePosition(panel.transform.position + moveDelta);
                yield return new WaitForFixedUpdate();
                timeSteps--;
            }
            panel.MovePosition(transform.position);

            yield return new WaitForSeconds(pauseInterval);
        }
    }
}
