/*
 * Moves this object to the snapper's snapped world-space cursor position whenever the snapper
 * reports a change.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class CursorMover : InitializationBehaviour {

    CursorPositionSnapper cursorPositionSnapper;

    protected override IEnumerable AwakeEx () {
        yield return InitializationBehaviour.WaitAll (
            base.AwakeEx (),
            GetService(ref cursorPositionSnapper)
        );
    }

    protected override void OnEnableEx () {
        base.OnEnableEx ();

        // Requests an update right away on each enable, so the position is refreshed at once.
        cursorPositionSnapper.UpdateElementNow (1f, false);
    }

    protected override void OnServiceChanged () {
        base.OnServiceChanged();

        transform.position = cursorPositionSnapper.snappedCursorPosition_WS;
    }
}
