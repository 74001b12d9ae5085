/*
 * Holds the kind of device used last as a singleton, hides the mouse cursor unless that kind is
 * MOUSE, and raises OnInputTypeChanged only when the kind actually changes.
 */
using TordeRel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PointerTypeManager : SingletonInitializationBehaviour<PointerTypeManager> {
    public enum PointerType {
        TOUCH,
        MOUSE,
        CONTROLLER
    }

    public event Action OnInputTypeChanged;

    private PointerType _lastPointerType;

    [TordeRel.CheatGui.CheatGuiDisplayable( true, true )]
    public PointerType lastPointerType {
        get {
            return this._lastPointerType;
        }

        set {
            // Cursor visibility is set on every write, before the unchanged check.
            Cursor.visible = value == PointerType.MOUSE;

            if ( this._lastPointerType == value )
                return;

            Debug.Log( $"Switch last pointer type from {this._lastPointerType.ToString()} to {value.ToString()}" );

            this._lastPointerType = value;

            this.SetChanged();

            if(OnInputTypeChanged != null ) {
                OnInputTypeChanged();
            }
        }
    }

    protected override IEnumerable AwakeEx() {
        yield return base.AwakeEx();

        // The field starts at TOUCH, the enum's zero value, so this first write counts as a change
        // and raises the event.
        this.lastPointerType = PointerType.MOUSE;
    }

    private void Update() {
        if ( Input.touchCount > 0 )
            this.lastPointerType = PointerType.TOUCH;
    }
}
