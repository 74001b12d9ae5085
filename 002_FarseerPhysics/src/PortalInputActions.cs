/*
 * Turns CalraFen controller, keyboard and mouse callbacks into the ButtonEvent stream that
 * subclasses subscribe to through OnButtonEvent. Each public callback writes the device kind to
 * the PointerTypeManager singleton. It then passes the input on as a ButtonEvent or to an
 * overridable hook whose name starts with an underscore; the select button is only recorded. A
 * static list in enable order decides which layer is registered with CalraFen.InputManager. Stick
 * directions, and D-pad directions when allowButtonCycle is set, go through a per-gamepad repeat
 * timer that yields Pressed, Stay and repeated Released/Pressed events.
 */
using TordeRel;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Base for stacked input layers: only the layer enabled last holds focus and receives input from
/// CalraFen. Every device callback records which device was used before passing the input on.
/// </summary>
public abstract class PortalInputActions : InitializationBehaviour, CalraFen.IControllerInputHandler, CalraFen.IKeyboardInputHandler, CalraFen.IMouseInputHandler {

    public enum ButtonEvent {
        LEFT,
        Y,
        LB,
        DOWN,
        UP,
        START,
        RIGHT,
        RB,
        A,
        B,
        X,
        L3,
        R3
    }

    /// <summary>
    /// Maps a key name, as CalraFen reports it, to a ButtonEvent. With dontHandleAutomatically set
    /// the pair still goes into keyboardButtonEventMappingDict but is not fired by
    /// _OnKeyboardAxisInputAsButton, leaving it to a subclass.
    /// </summary>
    [Serializable]
    public struct KeyBoardButtonEventMapping {
        public string key;
        public ButtonEvent value;
        public bool dontHandleAutomatically;
    }

    [SerializeField]
    private List<KeyBoardButtonEventMapping> keyboardButtonEventMapping;

    /// <summary>
    /// When true the primary stick is snapped to one of four directions and sent as LEFT, RIGHT, UP
    /// or DOWN events instead of reaching _OnPrimaryAxis.
    /// </summary>
    public bool PrimaryAxisSimulatesButtons;

    /// <summary>
    /// Enables repeat presses for a held direction and sends D-pad presses through the same repeat
    /// timer as the stick.
    /// </summary>
    public bool allowButtonCycle;

    /// <summary>
    /// Rebuilt from the serialized list on every enable; Dictionary.Add throws on a repeated key,
    /// so keys in the list must be unique.
    /// </summary>
    protected Dictionary<string, ButtonEvent> keyboardButtonEventMappingDict = new Dictionary<string, ButtonEvent>();

    public delegate void ButtonDelegate( int gamePadId, ButtonEvent button, CalraFen.ButtonPressState state );

    public event ButtonDelegate OnButtonEvent;

    /// <summary>
    /// Cosine of 45 degrees, about 0.7071; a unit vector whose dot product with an axis exceeds it
    /// lies within 45 degrees of that axis.
    /// </summary>
    const float degree45 = 0.707f;

    /// <summary>
    /// Seconds between repeated presses while a direction is held.
    /// </summary>
    float timeBetweenPresses = 0.300f;
    /// <summary>
    /// Per-gamepad repeat state with four slots, so gamepadId must be 0 to 3 on the simulated
    /// paths.
    /// </summary>
    Vector2[] lastDirections = new Vector2[ 4 ];
    float[] lastDirectionTimes = new float[ 4 ];
    int[] lastSimulateFrameCounts = new int[ 4 ];


    /// <summary>
    /// True only for the layer at the top of the stack; ListViewInputActions skips its Update while
    /// it is false.
    /// </summary>
    protected bool HasFocus { get; set; }

    protected virtual void OnFocus() { }

    protected virtual void OnUnFocus() { }

    /// <summary>
    /// Registering with CalraFen.InputManager is what makes the layer receive callbacks; OnFocus
    /// runs before it.
    /// </summary>
    private void Focus() {
        this.HasFocus = true;
        this.OnFocus();

        CalraFen.InputManager.RegisterInputHandler( this );
    }

    private void UnFocus() {
        this.HasFocus = false;
        this.OnUnFocus();

        CalraFen.InputManager.UnRegisterInputHandler( this );
    }

    /// <summary>
    /// Reads and writes the shared PointerTypeManager singleton, so every layer sees the same
    /// device kind.
    /// </summary>
    public PointerTypeManager.PointerType lastPointerType {
        get {
            return PointerTypeManager.instance.lastPointerType;
        }

        set {
            PointerTypeManager.instance.lastPointerType = value;
        }
    }

    protected override void OnEnableEx() {
        base.OnEnableEx();

        this.keyboardButtonEventMappingDict.Clear();

        for ( int i = 0; i < this.keyboardButtonEventMapping.Count; i++ ) {
            var mapping = this.keyboardButtonEventMapping[ i ];

            this.keyboardButtonEventMappingDict.Add( mapping.key, mapping.value );
        }

        // The previous top layer loses focus before this one is pushed and focused, keeping focus
        // on the newest enabled layer.
        if(inputActionHandler.Count != 0)
        inputActionHandler.Last().UnFocus();

        inputActionHandler.Add( this );
        this.Focus();
    }

    protected override void OnDisableEx() {
        base.OnDisableEx();

        // Removing a layer from the middle changes nothing, since the top keeps focus; removing
        // the top hands focus to the layer enabled before it.
        if ( this.HasFocus )
            this.UnFocus();

        inputActionHandler.Remove( this );

        if ( inputActionHandler.Count != 0 && inputActionHandler.Last().HasFocus == false )
            inputActionHandler.Last().Focus();
    }

    /// <summary>
    /// Hooks with a leading underscore are the overridable part; the public callback around each
    /// one records the device first.
    /// </summary>
    public virtual void _OnPrimaryAxis( int gamepadId, Vector2 value ) { 
    }

    public void OnPrimaryAxis( int gamepadId, Vector2 value ) {
        // The device is recorded before either route, and the setter raises OnInputTypeChanged
        // synchronously, so listeners see the switch to CONTROLLER before the button event
        // arrives.
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( this.PrimaryAxisSimulatesButtons == false )
            this._OnPrimaryAxis( gamepadId, value );
        else
            this.SimulateDirectionButtons( gamepadId, value );
    }

    public virtual void _OnSecondaryAxis( int gamepadId, Vector2 value ) { 
    }

    public void OnSecondaryAxis( int gamepadId, Vector2 value ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        this._OnSecondaryAxis( gamepadId, value );
    }

    public virtual void _OnDPadAxis( int gamepadId, Vector2 value ) { 
    }

    public void OnDPadAxis( int gamepadId, Vector2 value ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        this._OnDPadAxis( gamepadId, value );
    }

    /// <summary>
    /// Maps each D-pad direction to the ButtonEvent of the same name.
    /// </summary>
    public virtual void OnDPadButton( int gamepadId, CalraFen.DPadDirection direction, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        switch ( direction ) {
            case CalraFen.DPadDirection.LEFT:
                // With button cycling the D-pad goes through the repeat timer, and a release is
                // passed on as a zero direction so the held button gets its Released.
                if ( this.allowButtonCycle )
                    this.SimulateButtonPress( gamepadId, state == CalraFen.ButtonPressState.Released ? Vector2.zero : Vector2.left );
                else if ( this.OnButtonEvent != null )
                    this.OnButtonEvent( gamepadId, ButtonEvent.LEFT, state );
                break;
            case CalraFen.DPadDirection.UP:
                if ( this.allowButtonCycle )
                    this.SimulateButtonPress( gamepadId, state == CalraFen.ButtonPressState.Released ? Vector2.zero : Vector2.up );
                else if ( this.OnButtonEvent != null )
                    this.OnButtonEvent( gamepadId, ButtonEvent.UP, state );
                break;
            case CalraFen.DPadDirection.RIGHT:
                if ( this.allowButtonCycle )
                    this.SimulateButtonPress( gamepadId, state == CalraFen.ButtonPressState.Released ? Vector2.zero : Vector2.right );
                else if ( this.OnButtonEvent != null )
                    this.OnButtonEvent( gamepadId, ButtonEvent.RIGHT, state );
                break;
            case CalraFen.DPadDirection.DOWN:
                if ( this.allowButtonCycle )
                    this.SimulateButtonPress( gamepadId, state == CalraFen.ButtonPressState.Released ? Vector2.zero : Vector2.down );
                else if ( this.OnButtonEvent != null )
                    this.OnButtonEvent( gamepadId, ButtonEvent.DOWN, state );
                break;
        }
    }

    public virtual void _OnLeftTrigger( int gamepadId, float value ) { 
    }

    public void OnLeftTrigger( int gamepadId, float value ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        this._OnLeftTrigger( gamepadId, value );
    }

    public virtual void _OnRightTrigger( int gamepadId, float value ) { 
    }

    public void OnRightTrigger( int gamepadId, float value ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        this._OnRightTrigger( gamepadId, value );
    }

    public virtual void OnStartButton( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.START, state );
    }

    /// <summary>
    /// Only records the device; no ButtonEvent is raised for this button.
    /// </summary>
    public virtual void OnSelectButton( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;
    }

    /// <summary>
    /// Face buttons 1 to 4 are raised as A, B, X and Y, and the stick clicks and bumpers below as
    /// L3, R3, LB and RB.
    /// </summary>
    public void OnButton1( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.A, state );
    }

    public void OnButton2( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.B, state );
    }

    public void OnButton3( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.X, state );
    }

    public void OnButton4( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.Y, state );
    }

    public void OnPrimaryAxisButton( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.L3, state );
    }

    public void OnSecondaryAxisButton( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.R3, state );
    }

    public void OnLeftBumper( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.LB, state );
    }

    public void OnRightBumper( int gamepadId, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        if ( OnButtonEvent != null )
            OnButtonEvent( gamepadId, ButtonEvent.RB, state );
    }



    public virtual void _OnKeyboardAxisInputAsAxis( string key, float value ) { 
    }

    public void OnKeyboardAxisInputAsAxis( string key, float value ) {
        // Keyboard input counts as MOUSE, since the pointer types have no keyboard value.
        this.lastPointerType = PointerTypeManager.PointerType.MOUSE;

        this._OnKeyboardAxisInputAsAxis( key, value );
    }

    /// <summary>
    /// Scans the serialized list rather than the dictionary so the dontHandleAutomatically flag can
    /// be read; presses and holds of the key are ignored.
    /// </summary>
    public virtual void _OnKeyboardAxisInputAsButton( string key, CalraFen.ButtonPressState state ) {
        for ( int i = 0; i < this.keyboardButtonEventMapping.Count; i++ ) {
            var mapping = this.keyboardButtonEventMapping[ i ];

            if ( mapping.key != key || mapping.dontHandleAutomatically )
                continue;

            // Mapped keys fire on release, reported as Pressed on gamepad id 1.
            if ( state == CalraFen.ButtonPressState.Released )
                this.FireButtonEvent( 1, this.keyboardButtonEventMappingDict[ key ], CalraFen.ButtonPressState.Pressed );
        }
    }

    public void OnKeyboardAxisInputAsButton( string key, CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.MOUSE;

        this._OnKeyboardAxisInputAsButton( key, state );
    }



    public virtual void _OnMouseMove( float x, float y ) { 
    }

    public void OnMouseMove( float x, float y ) {
        this.lastPointerType = PointerTypeManager.PointerType.MOUSE;

        this._OnMouseMove( x, y );
    }

    public virtual void _OnMouseLeftInput( CalraFen.ButtonPressState state ) { 
    }

    public void OnMouseLeftInput( CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.MOUSE;

        this._OnMouseLeftInput( state );
    }

    public virtual void _OnMouseRightInput( CalraFen.ButtonPressState state ) { 
    }

    public void OnMouseRightInput( CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.MOUSE;

        this._OnMouseRightInput( state );
    }

    public virtual void _OnMouseMiddleInput( CalraFen.ButtonPressState state ) { 
    }

    public void OnMouseMiddleInput( CalraFen.ButtonPressState state ) {
        this.lastPointerType = PointerTypeManager.PointerType.MOUSE;

        this._OnMouseMiddleInput( state );
    }

    public virtual void _OnMouseWheelInput( float delta ) { 
    }

    public void OnMouseWheelInput( float delta ) {
        this.lastPointerType = PointerTypeManager.PointerType.MOUSE;

        this._OnMouseWheelInput( delta );
    }


    


    /// <summary>
    /// Enabled layers in enable order, shared by all subclasses; the last entry is the one that
    /// should hold focus.
    /// </summary>
    static List<PortalInputActions> inputActionHandler = new List<PortalInputActions>( );





    /// <summary>
    /// Snaps a nonzero stick value to the nearest axis. Every unit vector has a component of
    /// magnitude at least 0.7071, so one of the four tests passes: (1, 1) normalizes to about
    /// (0.7071, 0.7071) and, with the right test checked first, becomes RIGHT.
    /// </summary>
    private void SimulateDirectionButtons( int gamepadId, Vector2 value ) {
        if ( value == Vector2.zero )
            value = Vector2.zero;
        else {
            value = value.normalized;

            if ( Vector2.Dot( Vector2.right, value ) > degree45 )
                value = Vector2.right;
            else if ( Vector2.Dot( Vector2.right, -value ) > degree45 )
                value = Vector2.left;
            else if ( Vector2.Dot( Vector2.up, value ) > degree45 )
                value = Vector2.up;
            else if ( Vector2.Dot( Vector2.up, -value ) > degree45 )
                value = Vector2.down;
        }

        this.SimulateButtonPress( gamepadId, value );
    }

    /// <summary>
    /// Turns a per-frame direction into button events: a new direction releases the old one and
    /// presses at once, a held one sends Stay, and with cycling it presses again every
    /// timeBetweenPresses.
    /// </summary>
    private void SimulateButtonPress( int gamepadId, Vector2 value ) {
        var lastDirectionTime = this.lastDirectionTimes[ gamepadId ];
        var lastDirection = this.lastDirections[ gamepadId ];

        // Only the first call per frame and gamepad counts, so stick and D-pad input in the same
        // frame produce one step.
        if ( this.lastSimulateFrameCounts[ gamepadId ] >= Time.frameCount )
            return;
        this.lastSimulateFrameCounts[ gamepadId ] = Time.frameCount;

        // A new direction backdates the timer so it fires Pressed at once; without cycling a
        // held direction keeps resetting the timer, so it never repeats.
        if ( value != lastDirection )
            lastDirectionTime = Time.timeSinceLevelLoad - this.timeBetweenPresses;
        else if ( this.allowButtonCycle == false )
            lastDirectionTime = Time.timeSinceLevelLoad;

        // Zero releases the held direction, if any, and starts nothing new.
        if ( value == Vector2.zero ) {
            if ( lastDirection != Vector2.zero )
                this.SimButton( gamepadId, lastDirection, CalraFen.ButtonPressState.Released );
        } else {
            if ( lastDirection != Vector2.zero && lastDirection != value )
                this.SimButton( gamepadId, lastDirection, CalraFen.ButtonPressState.Released );

            // The 0.001 s slack lets the backdated timer fire, because now - (now - 0.3) can round
            // to just under 0.3. Trace with cycling: a press at t = 5.0 fires Pressed, frames
            // before about 5.3 send Stay, and at about 5.3 Released then Pressed are sent.
            if ( Time.timeSinceLevelLoad - lastDirectionTime >= this.timeBetweenPresses - 0.001f ) {
                lastDirectionTime = Time.timeSinceLevelLoad;

                // A repeat sends Released and then Pressed, so listeners see a fresh press every
                // 0.3 s while held.
                if ( lastDirection == value )
                    this.SimButton( gamepadId, value, CalraFen.ButtonPressState.Released );

                this.SimButton( gamepadId, value, CalraFen.ButtonPressState.Pressed );
            } else {
                // Between repeats a held direction reports Stay, which drives continuous
                // slider movement.
                this.SimButton( gamepadId, value, CalraFen.ButtonPressState.Stay );
            }
        }

        // Stored back even on zero input, so the next nonzero value counts as a new direction.
        this.lastDirectionTimes[ gamepadId ] = lastDirectionTime;
        this.lastDirections[ gamepadId ] = value;
    }

    /// <summary>
    /// Only exact unit axes map to events; any other vector raises nothing.
    /// </summary>
    private void SimButton( int gamepadId, Vector2 val, CalraFen.ButtonPressState state ) {
        if ( val == Vector2.right )
            this.FireButtonEvent( gamepadId, ButtonEvent.RIGHT, state );
        else if ( val == Vector2.left )
            this.FireButtonEvent( gamepadId, ButtonEvent.LEFT, state );
        else if ( val == Vector2.up )
            this.FireButtonEvent( gamepadId, ButtonEvent.UP, state );
        else if ( val == Vector2.down )
            this.FireButtonEvent( gamepadId, ButtonEvent.DOWN, state );
    }

    /// <summary>
    /// Protected so subclasses can raise events for their own inputs; with no subscribers nothing
    /// happens.
    /// </summary>
    protected void FireButtonEvent( int gamePadId, ButtonEvent ev, CalraFen.ButtonPressState state ) {
        if ( OnButtonEvent == null )
            return;

        OnButtonEvent( gamePadId, ev, state );
    }


    /// <summary>
    /// Empty virtual so subclasses can override it and call base.Update.
    /// </summary>
    protected virtual void Update() {
    }
}
