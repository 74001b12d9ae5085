/*
 * Turns touch, mouse, gamepad and keyboard input into pointer-level events (down, up, click,
 * double click, long press, pan drag, build drag, scroll) that other components subscribe to.
 * FingerGestures recognizers and the base class's input overrides first move the shared cursor in
 * CursorPosition, then go through ClickDown/ClickUp and the gesture helpers. Those helpers share
 * lastDownInformation, lastClickInformation and the mayDelete/mayLongPress flags. AwakeEx has to
 * finish before focus, because the handlers use the services it resolves without checking them.
 * OnFocus attaches the gesture sources and picks a cursor or touch handler from lastPointerType,
 * and OnUnFocus detaches them. downBlocked is refreshed on each press and set when focus changes;
 * while it is true, releases and drags are ignored.
 */
using UnityEngine;
using System.Collections;

using CalraFen;
using TordeRel;

using OldFingerGestures;


/// <summary>
/// This clas holds all classes necessary for input handling.
/// All input of the game is managed (in a unified fashion) by this component. 
/// This component should only store input states, state-independant things (context may be different where action should do somtething). 
/// State-aware input handling should be implemented by subscribing to the according events within their context/state.
/// </summary>
public class IngameInputActions : PortalInputActions
{
    /// <summary>
    /// Sampled with curControllerMoveTime, the seconds the left stick has been held off-center, so
    /// cursor speed can change the longer the stick stays pushed.
    /// </summary>
    public  AnimationCurve controllerMoveSpeedFactor;
    /// <summary>
    /// Same kind of ramp for stick or keyboard panning, sampled with curPanTime, which resets when
    /// the axis returns to zero.
    /// </summary>
    public  AnimationCurve controllerPanSpeedFactor;
    public  float controllerZoomFactor = 1;
    /// <summary>
    /// Largest on-screen distance, in centimetres, at which two taps still count as the same spot;
    /// TapDistanceOk converts it to screen units using the screen's dots per centimetre.
    /// </summary>
    public  float maxDoubleTapDistanceInCM = 0.4f;
    /// <summary>
    /// Applied to stick cursor movement and panning while the right shoulder button is held.
    /// </summary>
    public  float precisionModeMultiplier = 0.4f;
    public  float pinchZoomFactor = 0.05f;
    public  float scrollWheelZoomFactor = 1.5f;

    /// <summary>
    /// In seconds: a second click must come within this of the first one, and a B press must be
    /// released within it to count as a delete double click.
    /// </summary>
    private const float timeForDoubleTap = 0.30f;
    /// <summary>
    /// In seconds: how long the left mouse button must stay down after PrepareLongPress before a
    /// Stay event calls FinalizeLongPress.
    /// </summary>
    private const float timeForLongPress = 0.3f;
    /// <summary>
    /// In seconds: a release within this time of the last press can raise OnClick.
    /// </summary>
    private const float timeForSingleTap = 0.3f;

    private FingerGesturesInputMask fingerGesturesInputMask;
    private DragGestureRecognizer dragGestureRecognizer;
    /// <summary>
    /// Drags from this recognizer only pan and always mark the pointer as touch.
    /// </summary>
    private DragGestureRecognizer additionalPanDragGestureRecognizer;
    private LongPressGestureRecognizer longPressRecognizer;

    private PointerTypeManager pointerTypeManager;
    private LevelStateManager levelStateManager;

    private float curControllerMoveTime;
    private float curPanTime;

    /// <summary>
    /// While true, ClickUp and both drag handlers do nothing. CheckPositionBlocked rewrites it on
    /// each press, focus changes set it to true, and so does a pinch over the GUI.
    /// </summary>
    private bool downBlocked;
    /// <summary>
    /// Pending B-button delete. It is armed on press and becomes a double click on release,
    /// provided the release is quick enough and the cursor stayed near mayDeletePosition.
    /// </summary>
    private bool mayDelete;
    private Vector2 mayDeletePosition;

    /// <summary>
    /// Backing field for mayLongPress; write through the property so CursorPositionSnapper is told
    /// about changes.
    /// </summary>
    private bool _mayLongPress;
    private Vector2 mayLongPressPosition;

    private BridgeBuilder bridgeBuilder;
    private JointMover jointMover;

    /// <summary>
    /// Active handler, either cursorImpl or touchImpl, chosen in
    /// PointerTypeManager_OnInputTypeChanged; it stays null until the first OnFocus.
    /// </summary>
    private IIngameInputHandlerImplementation implementation;
    public  AIngameInputHandlerImplementation cursorImpl;
    public  AIngameInputHandlerImplementation touchImpl;

    /// <summary>
    /// Frame in which _OnSecondaryAxis last panned. It limits panning to once per frame even when
    /// keyboard axes and the stick both call in.
    /// </summary>
    private int lastPanFrameCount = -1;

    /// <summary>
    /// Position, time and index of the last unblocked press. ClickUp times single clicks from it,
    /// and build drags use its position as their start.
    /// </summary>
    private PointerMeta lastDownInformation = new PointerMeta { valid = false };
    /// <summary>
    /// Last release that raised OnClick. The next click with the same translated index, within
    /// timeForDoubleTap and tap distance, becomes a double click. Every ClickUp that passes its
    /// early returns invalidates it, so three quick clicks give one double click and then a fresh
    /// single click.
    /// </summary>
    private PointerMeta lastClickInformation = new PointerMeta { valid = false };

    /// <summary>
    /// -1 until PrepareDelete or PrepareLongPress first stamps a time.
    /// </summary>
    private float mayDeleteTime = -1;
    private float mayLongPressTime = -1;


    /// <summary>
    /// True while the "AutoStrutting" key is held. It turns a left release into index 99 during
    /// build placement and gates "Undo". Any input type change clears it.
    /// </summary>
    private bool strgDown;

    /// <summary>
    /// WaitAll resolves the services together before JointMover and LevelStateManager are looked
    /// up. Only fingerGesturesInputMask is null-checked later; the other references are used
    /// directly.
    /// </summary>
    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return
            WaitAll(base.AwakeEx(),
                    GetService(ref dragGestureRecognizer, "GestureRecognizer", false, true),
                    GetService(ref additionalPanDragGestureRecognizer, "AdditionalTwoFingerDragGestureRecognizer", false, true),
                    GetService(ref longPressRecognizer, null, false, true),
                    GetService(ref fingerGesturesInputMask, null, false, true),
                    GetService(ref pointerTypeManager, null, false, true),
                    GetService(ref bridgeBuilder, null, false, true));

        jointMover = FindObjectOfType<JointMover>();
        levelStateManager = SingletonInitializationBehaviour<LevelStateManager>.instance;
    }

    public event System.Action OnBuildLimitExceeded;

    //mouse
    private Vector2 cursorPosition
    {
        get
        {
            // Every handler reads positions from here after calling SetCursorPosition, rather than
            // from the raw event arguments.
            return SingletonInitializationBehaviour<CursorPosition>.instance.cursorPositionScreenSpace;
        }
    }

    /// <summary>
    /// If UpdatePosition returns false, the stick acceleration ramp restarts. Otherwise, with a
    /// positive multiplier, the component is marked changed and the snapper re-picks its element
    /// with that radius multiplier. Passing 0 moves the cursor without snapping; touch and
    /// mouse-button handlers do this and rely on ClickDown or ClickUp to snap later.
    /// </summary>
    public void SetCursorPosition(Vector2 position, float updateElementRadiusMultiplier = 1)
    {
        if (!SingletonInitializationBehaviour<CursorPosition>.instance.UpdatePosition(position))
            curControllerMoveTime = 0;
        else if (updateElementRadiusMultiplier > 0)
        {
            SetChanged();

            SingletonInitializationBehaviour<CursorPositionSnapper>.instance.UpdateElementNow(updateElementRadiusMultiplier);
        }
    }

    public bool UseFingerOffset()
    {
        return implementation.useFingerOffset;
    }

    public delegate void PionterClickDelegate(Vector2 downPosition, Vector2 upPosition, int index);
    public event PionterClickDelegate OnClick;


    public delegate void PointerPositionDelegate(Vector2 position, int index);
    public event PointerPositionDelegate OnPointerDown;

    public event PointerPositionDelegate OnPointerUp;


    public delegate void BuildDragDelegate(Vector2 startPosition, Vector2 position, Vector2 deltaMove);
    public delegate void PanDragDelegate(Vector2 position, Vector2 deltaMove);
    public delegate void ScrollDelegate(float delta);

    public event PionterClickDelegate OnDoubleClick;
    public event BuildDragDelegate OnBuildDrag;
    public event PanDragDelegate OnPanDrag;
    public event ScrollDelegate OnScroll;

    public event PointerPositionDelegate OnLongPress;

    /// <summary>
    /// The setter notifies CursorPositionSnapper only when the value really changes, so repeated
    /// false writes do nothing extra.
    /// </summary>
    private bool mayLongPress
    {
        get
        {
            return _mayLongPress;
        }
        set
        {
            if (_mayLongPress == value)
                return;

            _mayLongPress = value;

            SingletonInitializationBehaviour<CursorPositionSnapper>.instance.SetCurrentElementManipulated();
        }
    }

    /// <summary>
    /// Attaches finger, pinch, drag, long-press and button handlers. Setting downBlocked means a
    /// release or drag that arrives before the first unblocked press after focus is ignored. The
    /// direct call to the type-change handler at the end installs an implementation right away.
    /// </summary>
    protected override void OnFocus()
    {
        base.OnFocus();

        // With Unity's touch-to-mouse simulation off, a touch reaches this class only through
        // FingerGestures and not also as mouse events.
        Input.simulateMouseWithTouches = false;
        FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
        FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;
        FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;

        downBlocked = true;
        dragGestureRecognizer.OnDragMove += DragGestureRecognizer_OnDragMove;
        additionalPanDragGestureRecognizer.OnDragMove += AdditionalPanDragGestureRecognizer_OnDragMove;
        longPressRecognizer.OnLongPress += LongPressRecognizer_OnLongPress;
        OnButtonEvent += IngameInputActions_OnButtonEvent;

        pointerTypeManager.OnInputTypeChanged += PointerTypeManager_OnInputTypeChanged;
        PointerTypeManager_OnInputTypeChanged();
    }

    /// <summary>
    /// Removes the gesture and button subscriptions that OnFocus added and blocks releases until
    /// the next unblocked press.
    /// </summary>
    protected override void OnUnFocus()
    {
        base.OnUnFocus();

        downBlocked = true;
        FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
        FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
        FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
        OnButtonEvent -= IngameInputActions_OnButtonEvent;
        dragGestureRecognizer.OnDragMove -= DragGestureRecognizer_OnDragMove;
        additionalPanDragGestureRecognizer.OnDragMove -= AdditionalPanDragGestureRecognizer_OnDragMove;
        longPressRecognizer.OnLongPress -= LongPressRecognizer_OnLongPress;
    }

    /// <summary>
    /// Controller and mouse both map to cursorImpl, touch maps to touchImpl, and any other type
    /// maps to null. If the result is the current handler, nothing changes. Otherwise the old
    /// handler is unregistered and loses the build-limit forwarding, and the new one gains both.
    /// strgDown is cleared first, even when the handler stays the same.
    /// </summary>
    void PointerTypeManager_OnInputTypeChanged()
    {
        strgDown = false;

        IIngameInputHandlerImplementation implementation = null;

        switch (lastPointerType)
        {
            case PointerTypeManager.PointerType.CONTROLLER:
            case PointerTypeManager.PointerType.MOUSE:
                implementation = cursorImpl;
                break;
            case PointerTypeManager.PointerType.TOUCH:
                implementation = touchImpl;
                break;
        }

        if (implementation == this.implementation)
            return;

        if (this.implementation != null)
        {
            this.implementation.UnRegisterHandler(this);
            this.implementation.OnBuildLimitExceeded -= FireBuildLimitExceeded;
        }

        this.implementation = implementation;

        if (this.implementation != null)
        {
            this.implementation.RegisterHandler(this);
            this.implementation.OnBuildLimitExceeded += FireBuildLimitExceeded;
        }
    }

    // Raises OnBuildLimitExceeded to whoever listens at the moment the handler reports the limit.
    void FireBuildLimitExceeded()
    {
        if (OnBuildLimitExceeded != null)
            OnBuildLimitExceeded();
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
        FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
        FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
        OnButtonEvent -= IngameInputActions_OnButtonEvent;
        dragGestureRecognizer.OnDragMove -= DragGestureRecognizer_OnDragMove;
        longPressRecognizer.OnLongPress -= LongPressRecognizer_OnLongPress;
    }

    /// <summary>
    /// Blocked during the intro state or when the GUI mask covers the cursor. The result is stored
    /// in downBlocked, so a press that lands on the GUI also swallows its later release in ClickUp.
    /// </summary>
    private bool CheckPositionBlocked()
    {
        downBlocked = levelStateManager.state == LS.Intro || (fingerGesturesInputMask != null && fingerGesturesInputMask.IsPointerBlockedByGui(cursorPosition));
        return downBlocked;
    }

    /// <summary>
    /// With updateCursorPosition set, the snapper refreshes its element before OnPointerDown
    /// listeners read cursorPosition. The press is then recorded for ClickUp's timing and for the
    /// start of build drags.
    /// </summary>
    private void ClickDown(int index, bool updateCursorPosition = false)
    {
        if (updateCursorPosition)
            SingletonInitializationBehaviour<CursorPositionSnapper>.instance.UpdateElementNow(1);

        if (OnPointerDown != null)
            OnPointerDown(cursorPosition, index);

        lastDownInformation.SetDataValid(cursorPosition, index);
    }

    private void ClickUp(int index)
    {
        if (downBlocked)
            return;

        // Index remapping examples: a left release (0) while jointMover is in control becomes 4. A
        // left release with strgDown, or a middle release (2), while an element is being placed
        // becomes 99, overriding the 4. If auto struttings are not allowed, 99 is dropped
        // entirely.
        var translatedIndex = (index == 0 && jointMover.isInControl) ? 4 : index;

        translatedIndex = (index == 0 && strgDown || index == 2) && bridgeBuilder.IsPlacingElementInBuildMode() ? 99 : translatedIndex;

        if (translatedIndex == 99 && !bridgeBuilder.allowAutoBuildStruttings)
            return;

        // Refreshes the snapped element before any distance checks or listeners read
        // cursorPosition.
        SingletonInitializationBehaviour<CursorPositionSnapper>.instance.UpdateElementNow(1);

        bool isDoubleClick = false;

        // Example with timeForDoubleTap 0.30: a previous click stamped at t=1.00 and this release
        // at t=1.25 gives 1.30 >= 1.25, so it is a double click. At t=1.35 it is not.
        if (lastClickInformation.valid
            && lastClickInformation.time + timeForDoubleTap >= Time.time
             && lastClickInformation.index == translatedIndex
            && TapDistanceOk(cursorPosition, lastClickInformation.position))
        {
            isDoubleClick = true;
            DoubleClick(lastClickInformation.position, cursorPosition, translatedIndex);
        }
        // Cleared whether or not it matched, so a double click cannot chain into a triple.
        lastClickInformation.valid = false;

        if (isDoubleClick)
            return;

        if (OnPointerUp != null)
            OnPointerUp(cursorPosition, translatedIndex);

        // A single click needs a release within timeForSingleTap of the last press and under 60
        // screen-space units from where the press happened. Only then is it remembered for a
        // possible double click.
        if (lastDownInformation.time + timeForSingleTap >= Time.time)
        {
            if ((lastDownInformation.position - cursorPosition).magnitude < 60f)
            {
                if (OnClick != null)
                    OnClick(lastDownInformation.position, cursorPosition, translatedIndex);

                lastClickInformation.SetDataValid(lastDownInformation.position, translatedIndex);
            }
        }

        // Touch releases clear the snapped element, so nothing stays selected once the finger is
        // gone.
        if (lastPointerType == PointerTypeManager.PointerType.TOUCH)
            SingletonInitializationBehaviour<CursorPositionSnapper>.instance.currentElement = null;
    }

    /// <summary>
    /// Example: 0.4 cm on a screen with 40 dots per centimetre allows 16 units.
    /// </summary>
    private bool TapDistanceOk(Vector2 curPos, Vector2 refPos)
    {
        return (curPos - refPos).magnitude <= maxDoubleTapDistanceInCM * ScreenDimension.GetDotsPerCentimeter();
    }

    private void DoubleClick(Vector2 downPosition, Vector2 curPosition, int index)
    {
        if (OnDoubleClick != null)
            OnDoubleClick(downPosition, curPosition, index);
    }

    private void LongPress(Vector2 position, int index)
    {
        if (OnLongPress != null)
            OnLongPress(position, index);
    }

    /// <summary>
    /// The sign is flipped before OnScroll, so a positive wheel or pinch delta reaches listeners as
    /// negative.
    /// </summary>
    private void Scroll(float delta)
    {
        CheckActiveGestureValidity();

        if (OnScroll != null)
            OnScroll(-delta);
    }

    private void PanDrag(Vector2 position, Vector2 deltaMove)
    {
        CheckActiveGestureValidity();

        if (OnPanDrag != null)
            OnPanDrag(position, deltaMove);
    }

    private void BuildDrag(Vector2 startPosition, Vector2 position, Vector2 deltaMove)
    {
        CheckActiveGestureValidity();

        if (OnBuildDrag != null)
            OnBuildDrag(startPosition, position, deltaMove);
    }

    /// <summary>
    /// Runs at the start of every scroll, pan and build drag. It cancels a pending delete or long
    /// press once the cursor has left tap distance of where that gesture was armed.
    /// </summary>
    private void CheckActiveGestureValidity()
    {
        if (mayDelete && !TapDistanceOk(cursorPosition, mayDeletePosition))
            mayDelete = false;

        if (mayLongPress && !TapDistanceOk(cursorPosition, mayLongPressPosition))
            mayLongPress = false;
    }

    /// <summary>
    /// Arms a B-button delete at the cursor. FinalizeDelete turns it into a double click with index
    /// 0 at the cursor, if the release comes within timeForDoubleTap and movement has not cancelled
    /// it.
    /// </summary>
    private void PrepareDelete()
    {
        mayDelete = true;
        mayDeleteTime = Time.time;
        mayDeletePosition = cursorPosition;
    }

    private void FinalizeDelete()
    {
        if (mayDelete && mayDeleteTime + timeForDoubleTap >= Time.time)
            DoubleClick(cursorPosition, cursorPosition, 0);

        mayDelete = false;
    }

    /// <summary>
    /// Time and position are set before the flag, whose setter notifies the snapper.
    /// </summary>
    private void PrepareLongPress()
    {
        mayLongPressTime = Time.time;
        mayLongPressPosition = cursorPosition;
        mayLongPress = true;
    }

    /// <summary>
    /// Raises OnLongPress with index 4 at the armed position without checking elapsed time; callers
    /// decide when to call it (X at once, the left mouse button after timeForLongPress).
    /// </summary>
    private void FinalizeLongPress()
    {
        LongPress(mayLongPressPosition, 4);
        mayLongPress = false;
    }

    /// <summary>
    /// Ignored unless touch is present right now. The cursor moves without snapping, and ClickDown
    /// then snaps it if the spot is not blocked.
    /// </summary>
    private void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        if (!IsTouchInput())
            return;

        lastPointerType = PointerTypeManager.PointerType.TOUCH;

        // move cursor in-mesh but do not snap
        SetCursorPosition(fingerPos, 0);

        if (!CheckPositionBlocked())
            ClickDown(fingerIndex, true);
    }

    /// <summary>
    /// Accepted only when the last pointer was touch on a touch platform; the finger index goes
    /// straight to ClickUp as the pointer index.
    /// </summary>
    private void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        if (lastPointerType != PointerTypeManager.PointerType.TOUCH || !DeviceInput.IsPlatformWithTouchInput())
            return;

        lastPointerType = PointerTypeManager.PointerType.TOUCH;

        // move cursor in-mesh but do not snap
        SetCursorPosition(fingerPos, 0);

        ClickUp(fingerIndex);
    }

    /// <summary>
    /// The pinch delta, scaled by pinchZoomFactor, goes through Scroll, so its sign flips as well.
    /// A pinch over the GUI sets downBlocked instead of zooming.
    /// </summary>
    private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        if (!IsTouchInput())
            return;

        lastPointerType = PointerTypeManager.PointerType.TOUCH;

        if (fingerGesturesInputMask != null && fingerGesturesInputMask.IsPointerBlockedByGui(cursorPosition))
        {
            downBlocked = true;
            return;
        }

        Scroll(pinchZoomFactor * delta);
    }

    /// <summary>
    /// For non-touch drags the cursor follows the drag even when blocked. Mouse drags pan unless an
    /// element is being placed with the left button held. Touch drags always build-drag from the
    /// last press position, and they also pan when nothing is being placed.
    /// </summary>
    private void DragGestureRecognizer_OnDragMove(DragGestureRecognizer source)
    {
        if (lastPointerType != PointerTypeManager.PointerType.TOUCH)  // only set cursor position on new (=mouse) events
            SetCursorPosition(source.Position);

        if (downBlocked)
            return;

        if (!IsTouchInput())
        {
            var mouse = MouseInputDelegator.GetCurrentInputState(PlayerIndex.One).Mouse;
            lastPointerType = PointerTypeManager.PointerType.MOUSE;
            if (!bridgeBuilder.IsPlacingElementInBuildMode() || !mouse.Left)
                PanDrag(source.Position, source.MoveDelta);
        }
        else
        {
            lastPointerType = PointerTypeManager.PointerType.TOUCH;
            BuildDrag(lastDownInformation.position, source.Position, source.MoveDelta);

            if (!bridgeBuilder.IsPlacingElementInBuildMode())
                PanDrag(source.Position, source.MoveDelta);
        }
    }

    /// <summary>
    /// Marks the pointer as touch even when blocked, then pans.
    /// </summary>
    private void AdditionalPanDragGestureRecognizer_OnDragMove(DragGestureRecognizer source)
    {
        lastPointerType = PointerTypeManager.PointerType.TOUCH;

        if (downBlocked)
            return;

        PanDrag(source.Position, source.MoveDelta);
    }

    /// <summary>
    /// Moves the cursor to where the press began, with snapping, and fires a long press with index
    /// 4 there.
    /// </summary>
    private void LongPressRecognizer_OnLongPress(LongPressGestureRecognizer source)
    {
        if (!IsTouchInput())
            return;

        lastPointerType = PointerTypeManager.PointerType.TOUCH;

        SetCursorPosition(source.StartPosition);
        LongPress(cursorPosition, 4);
    }

    /// <summary>
    /// True only on touch platforms that have at least one current touch.
    /// </summary>
    public static bool IsTouchInput()
    {
        return DeviceInput.IsPlatformWithTouchInput() && Input.touchCount > 0;
    }

    /// <summary>
    /// The left trigger scrolls with the negated sum of both trigger values, and the right trigger
    /// with the positive sum. Example: left at 0.5 with the right trigger released gives -0.5 *
    /// controllerZoomFactor, which Scroll passes on as +0.5 * controllerZoomFactor.
    /// </summary>
    public override void _OnLeftTrigger(int gamepadId, float value)
    {
        lastPointerType = PointerTypeManager.PointerType.CONTROLLER;

        Scroll((-value - ControllerInputDelegator.GetCurrentInputState(PlayerIndex.One).Triggers.Right) * controllerZoomFactor);
    }

    public override void _OnRightTrigger(int gamepadId, float value)
    {
        lastPointerType = PointerTypeManager.PointerType.CONTROLLER;
        Scroll((value + ControllerInputDelegator.GetCurrentInputState(PlayerIndex.One).Triggers.Left) * controllerZoomFactor);
    }

    /// <summary>
    /// A gives press and release with index 0. B deletes, or during placement gives an instant down
    /// and up with index 1. X fires a long press on press and releases with index 4. R3 presses and
    /// releases with index 99.
    /// </summary>
    private void IngameInputActions_OnButtonEvent(int gamePadId, ButtonEvent button, ButtonPressState state)
    {
        switch (button)
        {
            case ButtonEvent.A:
                if (state == ButtonPressState.Pressed)
                {
                    if (!CheckPositionBlocked())
                        ClickDown(0, true);
                }
                else if (state == ButtonPressState.Released)
                    ClickUp(0);
                break;
            case ButtonEvent.B:
                if (state == ButtonPressState.Pressed)
                {
                    if (!bridgeBuilder.IsPlacingElementInBuildMode())
                        PrepareDelete();
                }
                else if (state == ButtonPressState.Released)
                {
                    if (bridgeBuilder.IsPlacingElementInBuildMode())
                    {
                        // Down and up in the same call share the same time and position, so the
                        // release always counts as a single click.
                        ClickDown(1);
                        ClickUp(1);
                    }
                    else
                        FinalizeDelete();
                }
                break;
            case ButtonEvent.X:
                if (state == ButtonPressState.Pressed)
                {
                    if (!CheckPositionBlocked())
                    {
                        PrepareLongPress();
                        FinalizeLongPress();
                    }
                }
                else if (state == ButtonPressState.Released)
                    ClickUp(4);
                break;

            case ButtonEvent.R3:
                if (state == ButtonPressState.Pressed)
                {
                    if (!CheckPositionBlocked())
                        ClickDown(99);
                }
                else if (state == ButtonPressState.Released)
                    ClickUp(99);
                break;
        }
    }

    /// <summary>
    /// Example: at 60 fps (deltaTime about 1/60) the frame factor is 1, and at 30 fps it is 2, so
    /// the distance per second stays the same. The step is then scaled by Screen.width / 1920, so a
    /// 3840-wide screen doubles it. The ramp time resets when the stick centers.
    /// </summary>
    public override void _OnPrimaryAxis(int gamepadId, Vector2 value)
    {
        if (value.sqrMagnitude > 0)
            curControllerMoveTime += Time.deltaTime;
        else
        {
            curControllerMoveTime = 0;
            return;
        }

        float multiplier = ControllerInputDelegator.GetCurrentInputState(PlayerIndex.One).Buttons.RightShoulder ? precisionModeMultiplier : 1;

        multiplier *= SingletonInitializationBehaviour<OptionsProfile>.instance.cursorSensitivity;

        multiplier *= Time.deltaTime * 60f;

        Vector2 delta = value * controllerMoveSpeedFactor.Evaluate(curControllerMoveTime) * multiplier;
        delta = delta / 1920 * Screen.width;

        SetCursorPosition(cursorPosition + delta);
        // BuildDrag receives the delta before the screen-width scaling, while the cursor moved by
        // the scaled one.
        BuildDrag(lastDownInformation.position, cursorPosition, value * controllerMoveSpeedFactor.Evaluate(curControllerMoveTime) * multiplier);
    }

    /// <summary>
    /// Pans opposite to the input direction, at most once per frame. When the last pointer was the
    /// mouse, the pan is 1.3 times larger.
    /// </summary>
    public override void _OnSecondaryAxis(int gamepadId, Vector2 value)
    {
        if (value.sqrMagnitude == 0f)
        {
            curPanTime = 0;
            return;
        }

        if (lastPanFrameCount == Time.frameCount)
            return;

        float deltaTime = Time.deltaTime;
        curPanTime += deltaTime;

        float multiplier = ControllerInputDelegator.GetCurrentInputState(PlayerIndex.One).Buttons.RightShoulder ? precisionModeMultiplier : 1;

        multiplier *= SingletonInitializationBehaviour<OptionsProfile>.instance.cursorSensitivity;

        multiplier *= deltaTime * 60f;

        Vector2 delta = -value * controllerPanSpeedFactor.Evaluate(curPanTime) * multiplier;

        if (lastPointerType == PointerTypeManager.PointerType.MOUSE)
            delta *= 1.3f;

        PanDrag(Vector2.zero, delta);

        //update cursor position if pan actions occur
        SingletonInitializationBehaviour<CursorPosition>.instance.SetChanged();

        lastPanFrameCount = Time.frameCount;
    }

    /// <summary>
    /// The drag is the offset from the previous cursor, taken before the move; it becomes the
    /// BuildDrag delta, with the last press position as the start.
    /// </summary>
    public override void _OnMouseMove(float x, float y)
    {
        if (!InputManager.instance.MouseEnabled)
            return;

        Vector2 newPos = new Vector2(x, y);
        Vector2 drag = newPos - cursorPosition;

        SetCursorPosition(newPos);

        var mouse = MouseInputDelegator.GetCurrentInputState(PlayerIndex.One).Mouse;

        BuildDrag(lastDownInformation.position, cursorPosition, drag);
    }

    /// <summary>
    /// Sets the position with multiplier 0, so there is no snapping; ClickDown and ClickUp snap.
    /// Press does ClickDown and arms a long press. Stay fires it once timeForLongPress has passed,
    /// and clearing mayLongPress means it fires only once. Release does ClickUp and disarms.
    /// </summary>
    public override void _OnMouseLeftInput(ButtonPressState state)
    {
        if (!InputManager.instance.MouseEnabled)
            return;

        SetCursorPosition(MouseInputDelegator.GetCurrentInputState(PlayerIndex.One).Mouse.Position, 0);

        if (state == ButtonPressState.Pressed)
        {
            if (!CheckPositionBlocked())
            {
                ClickDown(0, true);
                PrepareLongPress();
            }
        }
        else if (state == ButtonPressState.Released)
        {
            ClickUp(0);
            mayLongPress = false;
        }
        else if (state == ButtonPressState.Stay)
        {
            if (mayLongPress && Time.time >= mayLongPressTime + timeForLongPress)
                FinalizeLongPress();
        }
    }

    /// <summary>
    /// The right button uses pointer index 1.
    /// </summary>
    public override void _OnMouseRightInput(ButtonPressState state)
    {
        if (!InputManager.instance.MouseEnabled)
            return;

        CheckPositionBlocked();

        if (state == ButtonPressState.Pressed)
        {
            if (!CheckPositionBlocked())
                ClickDown(1, true);
        }
        else if (state == ButtonPressState.Released)
        {
            ClickUp(1);
        }
    }

    /// <summary>
    /// The middle button uses index 2, which ClickUp turns into 99 while an element is being
    /// placed.
    /// </summary>
    public override void _OnMouseMiddleInput(ButtonPressState state)
    {
        if (!InputManager.instance.MouseEnabled)
            return;

        CheckPositionBlocked();

        if (state == ButtonPressState.Pressed)
        {
            if (!CheckPositionBlocked())
                ClickDown(2, true);
        }
        else if (state == ButtonPressState.Released)
            ClickUp(2);
    }

    public override void _OnMouseWheelInput(float delta)
    {
        if (!InputManager.instance.MouseEnabled)
            return;

        Scroll(scrollWheelZoomFactor * delta);
    }

    /// <summary>
    /// Reads the other axis from the current keyboard state so diagonal keys combine.
    /// ClampMagnitude keeps the length at most 1, so (1,1) becomes about (0.707,0.707). If the
    /// other axis has no value, that component is 0.
    /// </summary>
    public override void _OnKeyboardAxisInputAsAxis(string key, float value)
    {

        base._OnKeyboardAxisInputAsAxis(key, value);

        float otherValue = 0f;

        switch (key)
        {
            case "Horizontal":
                if (SingletonInitializationBehaviour<KeyboardAndMouseInputStateProvider>.instance.GetCurrentState(PlayerIndex.One).Keyboard.TryGetValue("Vertical", out otherValue))
                {
                    _OnSecondaryAxis(0, Vector2.ClampMagnitude(new Vector2(value, otherValue), 1f));
                }
                else
                {
                    _OnSecondaryAxis(0, new Vector2(value, 0));
                }
                break;
            case "Vertical":
                if (SingletonInitializationBehaviour<KeyboardAndMouseInputStateProvider>.instance.GetCurrentState(PlayerIndex.One).Keyboard.TryGetValue("Horizontal", out otherValue))
                {
                    _OnSecondaryAxis(0, Vector2.ClampMagnitude(new Vector2(otherValue, value), 1f));
                }
                else
                {
                    _OnSecondaryAxis(0, new Vector2(0, value));
                }
                break;
        }
    }

    /// <summary>
    /// Keyboard keys are turned into button events with id 1. FireButtonEvent always sends Pressed,
    /// and for Undo, Cancel, Submit and PauseDrive it happens on key release.
    /// </summary>
    public override void _OnKeyboardAxisInputAsButton(string key, ButtonPressState state)
    {
        base._OnKeyboardAxisInputAsButton(key, state);

        switch (key)
        {
            case "AutoStrutting":
                // The key counts as held on Pressed and Stay, and as let go on Released.
                strgDown = state == ButtonPressState.Pressed || state == ButtonPressState.Stay;
                break;
            case "SwapMaterial":
                if (state == ButtonPressState.Released)
                {
                    bridgeBuilder.SwapCurrentBuildType();
                }
                break;
            // Fires only while the AutoStrutting key is held, mapped through
            // keyboardButtonEventMappingDict.
            case "Undo":
                if (strgDown && state == ButtonPressState.Released)
                {
                    FireButtonEvent(1, keyboardButtonEventMappingDict[key], ButtonPressState.Pressed); // 1 == keyboard id
                }
                break;
            // In Build, Cancel becomes START. In Drive or Simulate it becomes B, and in Pause or
            // Intro it becomes A. Other states do nothing.
            case "Cancel":
                if (state != ButtonPressState.Released)
                {
                    return;
                }

                switch (levelStateManager.state)
                {
                    case LS.Build:
                        FireButtonEvent(1, ButtonEvent.START, ButtonPressState.Pressed); // 1 == keyboard id
                        break;
                    case LS.Drive:
                    case LS.Simulate:
                        FireButtonEvent(1, ButtonEvent.B, ButtonPressState.Pressed); // 1 == keyboard id
                        break;
                    case LS.Pause:
                    case LS.Intro:
                        FireButtonEvent(1, ButtonEvent.A, ButtonPressState.Pressed); // 1 == keyboard id
                        break;
                }
                break;
            // Submit becomes A only in Drive, Intro or Pause.
            case "Submit":
                if (state != ButtonPressState.Released)
                {
                    return;
                }

                switch (levelStateManager.state)
                {
                    case LS.Drive:
                    case LS.Intro:
                    case LS.Pause:
                        FireButtonEvent(1, ButtonEvent.A, ButtonPressState.Pressed); // 1 == keyboard id
                        break;
                }
                break;
            // Acts only in Drive or Pause.
            case "PauseDrive":
                if (levelStateManager.state == LS.Drive || levelStateManager.state == LS.Pause)
                {
                    if (state == ButtonPressState.Released)
                    {
                        FireButtonEvent(1, keyboardButtonEventMappingDict[key], ButtonPressState.Pressed); // 1 == keyboard id
                    }
                }
                break;
        }
    }

    public string CurrentImplementationDebugText()
    {
        return implementation.GetDebugText();
    }

    /// <summary>
    /// Fraction of the recognizer's Duration that has passed since the long press was armed.
    /// Example: armed 0.15 s ago with Duration 0.3 gives 0.5. Returns 0 whenever the indicator is
    /// hidden.
    /// </summary>
    public float GetCurrentLongPressTimePercentage()
    {
        return ShowLongPressIndicator() ? (Time.time - mayLongPressTime) / longPressRecognizer.Duration : 0;
    }

    /// <summary>
    /// The indicator shows for mouse or touch while a long press is armed, but not for a
    /// controller.
    /// </summary>
    public bool ShowLongPressIndicator()
    {
        return lastPointerType != PointerTypeManager.PointerType.CONTROLLER && mayLongPress;
    }

    /// <summary>
    /// Record of a press or a click. SetDataValid with the default time of -1 stamps the current
    /// Time.time; any other time is stored as given.
    /// </summary>
    public struct PointerMeta
    {
        public Vector2 position;

        public float time;
        public int index;
        public bool valid;

        public void SetDataValid(Vector2 position, int index, float time = -1)
        {
            this.position = position;
            this.index = index;
            this.time = time == -1 ? Time.time : time;
            valid = true;
        }
    }
}
