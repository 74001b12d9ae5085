/*
 * Collects per-run gameplay statistics into five shared analytic objects. AwakeEx resolves their
 * bindings into static fields, which the static helpers then use, so those helpers work only
 * between AwakeEx completing and OnDestroyEx clearing the fields. Entering the Drive state resets
 * every statistic and starts adding physics step time, and any other state stops the timing.
 */
using UnityEngine;
using System.Collections;
using TordeRel;
using System.Text;

public class LevelAnalytic : LevelStateListeningInitializationBehaviour
{
    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx()
            , GetService<IBinding<TimeAnalytic>>(ref timeAnalyticBinding)
            , GetService<IBinding<TravelAnalytic>>(ref travelAnalyticBinding)
            , GetService<IBinding<ScoreAnalytic>>(ref scoreAnalyticBinding)
            , GetService<IBinding<PortalAnalytic>>(ref portalAnalyticBinding)
            , GetService<IBinding<BounceAnalytic>>(ref bounceAnalyticBinding));
    }

    protected override void OnDestroyEx()
    {
        // The fields are static, so they are cleared here to drop the references when this object
        // goes away.
        timeAnalyticBinding = null;
        travelAnalyticBinding = null;
        scoreAnalyticBinding = null;
        portalAnalyticBinding = null;
        bounceAnalyticBinding = null;

        base.OnDestroyEx();
    }

    public static TordeRel.IBinding<TimeAnalytic> timeAnalyticBinding;
    public static TordeRel.IBinding<TravelAnalytic> travelAnalyticBinding;
    public static TordeRel.IBinding<ScoreAnalytic> scoreAnalyticBinding;
    public static TordeRel.IBinding<PortalAnalytic> portalAnalyticBinding;
    public static TordeRel.IBinding<BounceAnalytic> bounceAnalyticBinding;

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        // Removing a handler that was never added does nothing for C# events, so every non-Drive
        // state can unsubscribe without checking.
        if (state == LS.Drive)
        {
            SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.HandleFixedUpdate += Instance_HandleFixedUpdate;
            timeAnalyticBinding.Data.ResetTime();
            travelAnalyticBinding.Data.ResetTravelData();
            scoreAnalyticBinding.Data.ResetScore();
            portalAnalyticBinding.Data.ResetPortalInfos();
            bounceAnalyticBinding.Data.ResetBounceInfos();
        }
        else
        {
            SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.HandleFixedUpdate -= Instance_HandleFixedUpdate;
        }
    }

    void Instance_HandleFixedUpdate()
    {   
        // Converts the physics step from seconds to whole milliseconds by truncating; a step of
        // 0.0166 s adds 16.
        timeAnalyticBinding.Data.AddMS((int)(SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime * 1000));
    }

    static StringBuilder sb;

    public static void DeltaTravelled(float dTravelled)
    {
        travelAnalyticBinding.Data.AddTravelDistance(dTravelled);
    }

    public static void DeltaAirTimeMS(long dAirTime)
    {
        travelAnalyticBinding.Data.AddAirTime(dAirTime);
    }

    public static void Scored(int score)
    {
        scoreAnalyticBinding.Data.AddScore(score);
    }

    public static void VehicleTeleported(Vehicle vehicle, Portal2D enter, Portal2D exit)
    {
        // The portal statistics identify vehicles by their start number.
        portalAnalyticBinding.Data.VehicleFullyTeleported(vehicle.startNumber, enter, exit);
    }

    public static void VehicleBounced(Vehicle vehicle)
    {
        bounceAnalyticBinding.Data.VehicleBounced(vehicle.startNumber);
    }
}
