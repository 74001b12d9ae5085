using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

/// <summary>
/// Sets the time scale to fit the according to the isPaused state of Pauser
/// </summary>
public class TimeScalePauser : InitializationBehaviour
{
	/// <summary>
	/// This is the scale used while paused: near zero rather than zero, so time
	/// still advances by a tiny amount.
	/// </summary>
	const float pausedTimeScale = 1e-6f;

    Pauser pauser;

    protected override IEnumerable AwakeEx()
    {
        return WaitAll(
            base.AwakeEx(),
            GetService(out pauser)
            );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(pauser))
        {
            if (pauser.isPaused)
            {
                Time.timeScale = pausedTimeScale;
            }
            else
            {
                SetNormalTimeScale();
            }
        }
    }

    /// <summary>
    /// Restore normal time scale on destruction so a paused scale does not carry into the next
    /// scene.
    /// </summary>
    protected override void OnDestroyEx()
    {
        SetNormalTimeScale();

        base.OnDestroyEx();
    }

    static void SetNormalTimeScale()
    {
        Time.timeScale = 1.0f;
    }
}
