/*
 * Emits throttle particles for one wheel, 15 per second while that wheel touches ground and the
 * engine runs. The wheel is read from the mirrorFrom object of the parent MirrorTransform, and the
 * vehicle from a parent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TordeRel;
using TordeRel.Coroutines;

public class WheelEffect : InitializationBehaviour
{
    private VehicleWheel _wheel;
    private Vehicle vehicle;
    private ParticleSystem throttleParticleSytem;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx()
        );
        MirrorTransform MirrorTransform = GetComponentInParent<MirrorTransform>();
        _wheel = MirrorTransform.mirrorFrom.GetComponent<VehicleWheel>();
        throttleParticleSytem = this.GetComponent<ParticleSystem>();
        this.vehicle = GetComponentInParent<Vehicle>();
    }

    private void LateUpdate()
    {
        // The emission module refers to the live particle system, so these assignments apply
        // directly. Both rates are zeroed every frame, and the time rate is then raised only while
        // the conditions hold.
        var partCount = this.throttleParticleSytem.emission;
        partCount.rateOverDistance = 0;
        partCount.rateOverTime = 0;
        if (_wheel.hasGroundContact && this.vehicle.isEngineRunning)
        {
            partCount.rateOverTime = 15;
        }
    }
}
