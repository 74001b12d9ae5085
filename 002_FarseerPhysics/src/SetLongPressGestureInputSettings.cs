/*
 * Waits for base initialization and the InputSettings service, then applies the shared move
 * tolerance and the platform-dependent long-press duration to this GameObject's long-press
 * recognizer.
 */
using System.Collections;
using UnityEngine;
using TordeRel;
using OldFingerGestures;

public class SetLongPressGestureInputSettings : InitializationBehaviour
{
    protected override IEnumerable AwakeEx ()
    {
        InputSettings settings = null;
        yield return WaitAll (base.AwakeEx (), GetService<InputSettings>(ref settings, null, false, true));

        var recognizer = GetComponent<LongPressGestureRecognizer>();
        recognizer.MoveTolerance = settings.moveTolerance;
        recognizer.Duration = settings.longPressDuration;
    }
}
