/*
 * Waits for base initialization and the InputSettings service, then copies the pixel move
 * tolerance onto the drag recognizer on this GameObject.
 */
using System.Collections;
using TordeRel;

public class SetDragGestureInputSettings : InitializationBehaviour
{
    protected override IEnumerable AwakeEx ()
    {
        InputSettings settings = null;
        yield return WaitAll (base.AwakeEx (), GetService<InputSettings>(ref settings, null, false, true));
        var recognizer = GetComponent<OldFingerGestures.DragGestureRecognizer>();
        recognizer.MoveTolerance = settings.moveTolerance;
    }
}
