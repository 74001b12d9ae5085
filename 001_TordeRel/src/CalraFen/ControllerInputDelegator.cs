/*
 * Routes controller input to registered handlers through static multicast delegates, one for each
 * stick, stick press, d-pad direction, face button, start and select button, bumper and trigger.
 * Code that reads the device calls the static Fire methods. Each one invokes whatever handler
 * methods RegisterInputHandler has chained onto the matching delegate, and UnRegisterInputHandler
 * takes them off again. SaveCurrentDelegateStates copies every delegate and the registered-handler
 * list into per-instance Hashtables under a string key. RestoreDelegateStates puts that snapshot
 * back once and then deletes the key. The delegates and the four-slot input-state array are static
 * and shared by every instance, while the saved tables belong to one instance; the register,
 * unregister, save, restore and reset calls each stop controller vibration first, and disabling
 * the component clears every delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CalraFen
{
    /// <summary>
    /// Name: ControllerInputDelegator
    /// Description: Maps controller inputs to a delegate function that informs
    /// the registered controller canvas about the current controller state.
    /// </summary>
    [RequireComponent(typeof(ControllerInputHandling))]
    public class ControllerInputDelegator : InputDelegateManager<IControllerInputHandler>
    {
        #region Delegates
        /// <summary>
        /// A delegate to pass controller input states
        /// </summary>
        public delegate void AxisInputDelegate(int inputSourceId, Vector2 value);

        /// <summary>
        /// A delegate to pass controller button states
        /// </summary>
        public delegate void ButtonDelegate(int inputSourceId, ButtonPressState state);

        /// <summary>
        /// A delegate to pass controller dpad button states
        /// </summary>
        public delegate void DPadButtonDelegate(int inputSourceId, DPadDirection direction, ButtonPressState state);

        /// <summary>
        /// A delegate to pass controller trigger states
        /// </summary>
        public delegate void SingleAxisInputDelegate(int inputSourceId, float value);

        #endregion

        #region Inputs
        /// <summary>
        /// Latest input state per player, where slots 0 to 3 hold players One to Four and
        /// PlayerIndex.Any shares slot 0 with One. Because the array is static, every instance
        /// reads and writes the same four slots, and a slot that was never set holds the element
        /// type's default value.
        /// </summary>
        private static ControllerInputState[] currentInputStates = new ControllerInputState[4];
        // The delegate manager instance for primary axis inputs
        public static AxisInputDelegate OnPrimaryAxis = null;

        // The delegate manager instance for primary axis button inputs
        public static ButtonDelegate OnPrimaryAxisPress = null;

        // The delegate manager instance for secondary axis inputs
        public static AxisInputDelegate OnSecondaryAxis = null;

        // The delegate manager instance for secondary axis button inputs
        public static ButtonDelegate OnSecondaryAxisPress = null;

        // The delegate manager instance for dPad axis inputs
        public static AxisInputDelegate OnDPadAxis = null;

        // The delegate manager instance for dPad left
        public static DPadButtonDelegate OnDPadLeft = null;

        // The delegate manager instance for dPad up
        public static DPadButtonDelegate OnDPadUp = null;

        // The delegate manager instance for dPad right
        public static DPadButtonDelegate OnDPadRight = null;

        // The delegate manager instance for dPad down
        public static DPadButtonDelegate OnDPadDown = null;

        // The delegate manager instance for button1(A)
        public static ButtonDelegate OnButton1 = null;

        // The delegate manager instance for button2(B)
        public static ButtonDelegate OnButton2 = null;

        // The delegate manager instance for button3(X)
        public static ButtonDelegate OnButton3 = null;

        // The delegate manager instance for button4(Y)
        public static ButtonDelegate OnButton4 = null;

        // The delegate manager instance for start button
        public static ButtonDelegate OnStartButton = null;

        // The delegate manager instance for select button
        public static ButtonDelegate OnSelectButton = null;

        // The delegate manager instance for left bumper
        public static ButtonDelegate OnLeftBumper = null;

        // The delegate manager instance for right bumper
        public static ButtonDelegate OnRightBumper = null;

        // The delegate manager instance for left trigger
        public static SingleAxisInputDelegate OnLeftTrigger = null;

        // The delegate manager instance for right trigger
        public static SingleAxisInputDelegate OnRightTrigger = null;

        //A place to save primary delegate.
        private Hashtable primaryInputTable = new Hashtable();

        //A place to save secondary delegate.
        private Hashtable secondaryInputTable = new Hashtable();

        //A place to save dpad delegate.
        private Hashtable dPadInputTable = new Hashtable();

        //A place to save left delegate.
        private Hashtable dPadLeftInputTable = new Hashtable();

        //A place to save up delegate.
        private Hashtable dPadUpInputTable = new Hashtable();

        //A place to save right delegate.
        private Hashtable dPadRightInputTable = new Hashtable();

        //A place to save down delegate.
        private Hashtable dPadDownInputTable = new Hashtable();

        //A place to save left trigger delegate.
        private Hashtable leftTriggerInputTable = new Hashtable();

        //A place to save right trigger delegate.
        private Hashtable rightTriggerInputTable = new Hashtable();

        //A place to save start button delegate.
        private Hashtable startButtonInputTable = new Hashtable();

        //A place to save select button delegate.
        private Hashtable selectButtonInputTable = new Hashtable();

        //A place to save button 1 delegate.
        private Hashtable button1InputTable = new Hashtable();

        //A place to save button 2 delegate.
        private Hashtable button2InputTable = new Hashtable();

        //A place to save button 3 delegate.
        private Hashtable button3InputTable = new Hashtable();

        //A place to save button 4 delegate.
        private Hashtable button4InputTable = new Hashtable();

        //A place to save primary axis press delegate.
        private Hashtable primaryAxisPressInputTable = new Hashtable();

        //A place to save secondary axis press delegate.
        private Hashtable secondaryAxisPressInputTable = new Hashtable();

        //A place to save left bumper delegate.
        private Hashtable leftBumperInputTable = new Hashtable();

        //A place to save right bumper delegate.
        private Hashtable rightBumperInputTable = new Hashtable();

        //A place to save registered input handlers.
        private Hashtable registeredInputHandlersTable = new Hashtable();

        #endregion

        /// <summary>
        /// Returns the current controller input state of the given player
        /// </summary>
        public static ControllerInputState GetCurrentInputState(PlayerIndex pidx = PlayerIndex.Any)
        {
            // Stored states are only returned while the static instance exists and is enabled.
            // Otherwise, and for any PlayerIndex value outside the five handled cases, control
            // falls through to a newly constructed state. Disabling the component hides the stored
            // states without clearing them, so they reappear unchanged once it is enabled again.
            if (ControllerInputDelegator.instance != null
                && ControllerInputDelegator.instance.enabled == true)
            {
                switch (pidx)
                {
                    // Any is treated as player One, so both read slot 0; calling
                    // GetCurrentInputState() with the default argument gives the same value as
                    // GetCurrentInputState(PlayerIndex.One).
                    case (PlayerIndex.Any):
                        return currentInputStates[0];
                    case (PlayerIndex.One):
                        return currentInputStates[0];
                    case (PlayerIndex.Two):
                        return currentInputStates[1];
                    case (PlayerIndex.Three):
                        return currentInputStates[2];
                    case (PlayerIndex.Four):
                        return currentInputStates[3];
                    default:
                        break;
                }
            }

            // Reached when there is no enabled instance or no case matched; a new value is built
            // on each call and the array is left untouched.
            return (new ControllerInputState());
        }

        /// <summary>
        /// Mirrors GetCurrentInputState, with the same guard and the same index mapping, so Any and
        /// One both overwrite slot 0. When no enabled instance exists the state is dropped without
        /// any error, so a value set during that time is lost rather than kept for later.
        /// </summary>
        public static void SetCurrentInputState(PlayerIndex pidx, ControllerInputState state)
        {
            if (ControllerInputDelegator.instance != null
                && ControllerInputDelegator.instance.enabled == true)
            {
                switch (pidx)
                {
                    case (PlayerIndex.Any):
                        currentInputStates[0] = state;
                        break;
                    case (PlayerIndex.One):
                        currentInputStates[0] = state;
                        break;
                    case (PlayerIndex.Two):
                        currentInputStates[1] = state;
                        break;
                    case (PlayerIndex.Three):
                        currentInputStates[2] = state;
                        break;
                    case (PlayerIndex.Four):
                        currentInputStates[3] = state;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Clears all delegates from the delegate list
        /// </summary>
        protected override void OnDisableEx()
        {
            // The base cleanup runs first, then every delegate is cleared and the handler list is
            // replaced, so a disabled component delivers no further Fire calls. Saved snapshots in
            // the tables are kept, so RestoreDelegateStates can still bring earlier subscriptions
            // back after this.
            base.OnDisableEx();
            ResetAllDelegates();
        }

        #region Overrides

        //OVERRIDES
        public override DelegateManagerType managerType
        {
            // Identifies this manager as the controller kind to code that switches on
            // DelegateManagerType.
            get { return DelegateManagerType.Controller; }
        }

        public override string providerName
        {
            // Rebuilt on each read from the GameObject's current name; an object named "Input"
            // yields "ControllerInputManager on Input".
            get { return "ControllerInputManager on " + gameObject.name; }
        }

        #region Button Fire Delegates

        /// <summary>
        /// Each Fire method checks for null before invoking, because a delegate field with no
        /// subscribers is null and invoking it would throw NullReferenceException. Every subscriber
        /// in the chain is called in the order it was added and receives the same id and value; if
        /// one throws, the later ones in that chain are not called.
        /// </summary>
        public static void FirePrimaryAxis(int InputID, Vector2 value)
        {
            if (OnPrimaryAxis != null)
                OnPrimaryAxis(InputID, value);
        }

        /// <summary>
        /// The primary stick press travels through OnPrimaryAxisPress, which RegisterInputHandler
        /// wires to the handler's OnPrimaryAxisButton, so the names differ between the Fire method,
        /// the delegate and the handler.
        /// </summary>
        public static void FirePrimaryAnalogPress(int InputID, ButtonPressState state)
        {
            if (OnPrimaryAxisPress != null)
                OnPrimaryAxisPress(InputID, state);
        }

        /// <summary>
        /// Secondary stick position, forwarded with the same null guard and call order as
        /// FirePrimaryAxis.
        /// </summary>
        public static void FireSecondaryAxis(int InputID, Vector2 value)
        {
            if (OnSecondaryAxis != null)
                OnSecondaryAxis(InputID, value);
        }

        /// <summary>
        /// Secondary stick press, delivered to each handler's OnSecondaryAxisButton.
        /// </summary>
        public static void FireSecondaryAnalogPress(int InputID, ButtonPressState state)
        {
            if (OnSecondaryAxisPress != null)
                OnSecondaryAxisPress(InputID, state);
        }

        /// <summary>
        /// The d-pad as a combined Vector2 is a separate event from the four per-direction button
        /// events below, so a handler receives both for one press if the caller fires both.
        /// </summary>
        public static void FireDPadAxis(int InputID, Vector2 value)
        {
            if (OnDPadAxis != null)
                OnDPadAxis(InputID, value);
        }

        /// <summary>
        /// The four d-pad Fire methods add a fixed DPadDirection because RegisterInputHandler
        /// subscribes the single handler.OnDPadButton method to all four delegates. The direction
        /// argument is the only way that method can tell them apart: FireDPadUp(2, state) reaches
        /// it as (2, DPadDirection.UP, state).
        /// </summary>
        public static void FireDPadLeft(int InputID, ButtonPressState state)
        {
            if (OnDPadLeft != null)
                OnDPadLeft(InputID, DPadDirection.LEFT, state);
        }

        public static void FireDPadUp(int InputID, ButtonPressState state)
        {
            if (OnDPadUp != null)
                OnDPadUp(InputID, DPadDirection.UP, state);
        }

        public static void FireDPadRight(int InputID, ButtonPressState state)
        {
            if (OnDPadRight != null)
                OnDPadRight(InputID, DPadDirection.RIGHT, state);
        }

        public static void FireDPadDown(int InputID, ButtonPressState state)
        {
            if (OnDPadDown != null)
                OnDPadDown(InputID, DPadDirection.DOWN, state);
        }


        /// <summary>
        /// Button1 through Button4 pass the id and press state unchanged to the handler method with
        /// the same number.
        /// </summary>
        public static void FireButton1(int InputID, ButtonPressState state)
        {
            if (OnButton1 != null)
                OnButton1(InputID, state);
        }


        public static void FireButton2(int InputID, ButtonPressState state)
        {
            if (OnButton2 != null)
                OnButton2(InputID, state);
        }


        public static void FireButton3(int InputID, ButtonPressState state)
        {
            if (OnButton3 != null)
                OnButton3(InputID, state);
        }


        public static void FireButton4(int InputID, ButtonPressState state)
        {
            if (OnButton4 != null)
                OnButton4(InputID, state);
        }


        /// <summary>
        /// Start, select and bumper events use the same ButtonDelegate shape as the face buttons,
        /// so the arguments never say which button it was; a handler knows only from which of its
        /// methods was called.
        /// </summary>
        public static void FireStartButton(int InputID, ButtonPressState state)
        {
            if (OnStartButton != null)
                OnStartButton(InputID, state);
        }


        public static void FireSelectButton(int InputID, ButtonPressState state)
        {
            if (OnSelectButton != null)
                OnSelectButton(InputID, state);
        }

        public static void FireLeftBumper(int InputID, ButtonPressState state)
        {
            if (OnLeftBumper != null)
                OnLeftBumper(InputID, state);
        }

        /// <summary>
        /// Right bumper, delivered to each handler's OnRightBumper with the state passed through as
        /// given.
        /// </summary>
        public static void FireRightBumper(int InputID, ButtonPressState state)
        {
            if (OnRightBumper != null)
                OnRightBumper(InputID, state);
        }

        /// <summary>
        /// Triggers carry a single float instead of a Vector2 or a press state, and the value is
        /// forwarded as given, with no clamping or threshold applied here.
        /// </summary>
        public static void FireLeftTrigger(int InputID, float value)
        {
            if (OnLeftTrigger != null)
                OnLeftTrigger(InputID, value);
        }

        /// <summary>
        /// Right trigger, forwarded in the same way as the left.
        /// </summary>
        public static void FireRightTrigger(int InputID, float value)
        {
            if (OnRightTrigger != null)
                OnRightTrigger(InputID, value);
        }
        #endregion Button Fire Delegates

        #region Button Register Handling

        /// <summary>
        /// Registers the controller handler to receive input delegates
        /// </summary>
        public override void RegisterInputHandler(IControllerInputHandler handler)
        {
            // Vibration is reset before the duplicate check, so even a repeated registration of a
            // known handler stops any running vibration.
            ResetVibrations();

            // The membership check keeps a handler from being chained twice; without it every Fire
            // call would reach that handler's method once per registration. The check assumes
            // registeredInputHandlers matches the delegates, which holds because save, restore and
            // reset always change both together.
            if (registeredInputHandlers.Contains(handler))
            {
                return;
            }

            registeredInputHandlers.Add(handler);
            // Each handler method is wrapped in a new delegate and appended to the static chain.
            // C# delegates are immutable, so each += replaces the field with a new combined
            // delegate and leaves any earlier saved reference as it was.
            OnPrimaryAxis += new AxisInputDelegate(handler.OnPrimaryAxis);
            OnSecondaryAxis += new AxisInputDelegate(handler.OnSecondaryAxis);

            OnDPadAxis += new AxisInputDelegate(handler.OnDPadAxis);
            // All four d-pad delegates point at the same handler method; the direction comes from
            // the Fire methods.
            OnDPadLeft += new DPadButtonDelegate(handler.OnDPadButton);
            OnDPadUp += new DPadButtonDelegate(handler.OnDPadButton);
            OnDPadRight += new DPadButtonDelegate(handler.OnDPadButton);
            OnDPadDown += new DPadButtonDelegate(handler.OnDPadButton);

            // Trigger, start and select subscriptions follow, each handler method matched to the
            // delegate of the same name.
            OnLeftTrigger += new SingleAxisInputDelegate(handler.OnLeftTrigger);
            OnRightTrigger += new SingleAxisInputDelegate(handler.OnRightTrigger);
            OnStartButton += new ButtonDelegate(handler.OnStartButton);
            OnSelectButton += new ButtonDelegate(handler.OnSelectButton);

            // Face buttons map one to one: OnButton1 to handler.OnButton1, and so on up to 4.
            OnButton1 += new ButtonDelegate(handler.OnButton1);
            OnButton2 += new ButtonDelegate(handler.OnButton2);
            OnButton3 += new ButtonDelegate(handler.OnButton3);
            OnButton4 += new ButtonDelegate(handler.OnButton4);

            // Stick presses go to the handler's ...AxisButton methods, and the bumpers to methods
            // of the same name.
            OnPrimaryAxisPress += new ButtonDelegate(handler.OnPrimaryAxisButton);
            OnSecondaryAxisPress += new ButtonDelegate(handler.OnSecondaryAxisButton);
            OnLeftBumper += new ButtonDelegate(handler.OnLeftBumper);
            OnRightBumper += new ButtonDelegate(handler.OnRightBumper);
        }

        /// <summary>
        /// Unregisters the controller handler, disabling it from receiving input delegates
        /// </summary>
        public override void UnRegisterInputHandler(IControllerInputHandler handler)
        {
            // Unregistering a handler that was never registered changes nothing: removing it from
            // the list does nothing, and subtracting a delegate not in a chain leaves that chain
            // as it was. Vibration is reset after the list removal but before the delegates are
            // detached.
            registeredInputHandlers.Remove(handler);
            ResetVibrations();
            
            // A freshly built delegate can undo the subscription because delegate equality
            // compares target object and method, not the wrapper instance. When the last
            // subscriber is removed the field returns to null, which the Fire methods check for.
            OnPrimaryAxis -= new AxisInputDelegate(handler.OnPrimaryAxis);
            OnSecondaryAxis -= new AxisInputDelegate(handler.OnSecondaryAxis);

            OnDPadAxis -= new AxisInputDelegate(handler.OnDPadAxis);
            // Each of these four removals takes off one of the four OnDPadButton entries that
            // registration added, one from each direction's delegate.
            OnDPadLeft -= new DPadButtonDelegate(handler.OnDPadButton);
            OnDPadUp -= new DPadButtonDelegate(handler.OnDPadButton);
            OnDPadRight -= new DPadButtonDelegate(handler.OnDPadButton);
            OnDPadDown -= new DPadButtonDelegate(handler.OnDPadButton);

            OnLeftTrigger -= new SingleAxisInputDelegate(handler.OnLeftTrigger);
            OnRightTrigger -= new SingleAxisInputDelegate(handler.OnRightTrigger);
            OnStartButton -= new ButtonDelegate(handler.OnStartButton);
            OnSelectButton -= new ButtonDelegate(handler.OnSelectButton);

            OnButton1 -= new ButtonDelegate(handler.OnButton1);
            OnButton2 -= new ButtonDelegate(handler.OnButton2);
            OnButton3 -= new ButtonDelegate(handler.OnButton3);
            OnButton4 -= new ButtonDelegate(handler.OnButton4);

            // Removal mirrors the order of registration, but order does not matter here since each
            // -= touches only its own field.
            OnPrimaryAxisPress -= new ButtonDelegate(handler.OnPrimaryAxisButton);
            OnSecondaryAxisPress -= new ButtonDelegate(handler.OnSecondaryAxisButton);
            OnLeftBumper -= new ButtonDelegate(handler.OnLeftBumper);
            OnRightBumper -= new ButtonDelegate(handler.OnRightBumper);
        }
        
        /// <summary>
        /// Resets controller vibration
        /// </summary>
        private void ResetVibrations()
        {
			// Vibration is only reset when the ControllerInputHandling singleton exists, so when
			// there is no instance the call does nothing.
			if ( ControllerInputHandling.DoesSingletonInstanceExist() )
			{
	            ControllerInputHandling.instance.resetVibration();
			}
        }
        #endregion Button Register Handling

        #region Save And Restore Input States

        /// <summary>
        /// Snapshots the current value of every static delegate under key, one entry per Hashtable,
        /// plus a copy of the handler list. Storing each field's current reference is enough,
        /// because later registrations replace the field with new delegate objects. A delegate with
        /// no subscribers is stored as a null value, which Hashtable accepts, and comes back as
        /// null on restore; a null key makes Hashtable throw ArgumentNullException.
        /// </summary>
        public override void SaveCurrentDelegateStates(string key, bool overrideValues)
        {
            ResetVibrations();
            
            // Only primaryInputTable is checked because every table in this class gains and loses
            // a key together. Saving "menu" twice with overrideValues false keeps the first
            // snapshot, while true replaces it with the current delegates.
            if (primaryInputTable.Contains(key) && (overrideValues == false))
            {
                return;
            }

            // Hashtable.Add throws ArgumentException for an existing key, so each table drops any
            // old entry before adding. The same remove-then-add pattern repeats for every table
            // below.
            if (primaryInputTable.Contains(key))
            {
                primaryInputTable.Remove(key);
            }
            // The reference stored here is the combined delegate as it is now; a later += or -= on
            // OnPrimaryAxis does not change it.
            primaryInputTable.Add(key, OnPrimaryAxis);

            if (secondaryInputTable.Contains(key))
            {
                secondaryInputTable.Remove(key);
            }
            secondaryInputTable.Add(key, OnSecondaryAxis);

            if (dPadInputTable.Contains(key))
            {
                dPadInputTable.Remove(key);
            }
            dPadInputTable.Add(key, OnDPadAxis);

            if (dPadLeftInputTable.Contains(key))
            {
                dPadLeftInputTable.Remove(key);
            }
            dPadLeftInputTable.Add(key, OnDPadLeft);

            if (dPadUpInputTable.Contains(key))
            {
                dPadUpInputTable.Remove(key);
            }
            dPadUpInputTable.Add(key, OnDPadUp);

            if (dPadRightInputTable.Contains(key))
            {
                dPadRightInputTable.Remove(key);
            }
            dPadRightInputTable.Add(key, OnDPadRight);

            if (dPadDownInputTable.Contains(key))
            {
                dPadDownInputTable.Remove(key);
            }
            dPadDownInputTable.Add(key, OnDPadDown);

            if (leftTriggerInputTable.Contains(key))
            {
                leftTriggerInputTable.Remove(key);
            }
            leftTriggerInputTable.Add(key, OnLeftTrigger);

            if (rightTriggerInputTable.Contains(key))
            {
                rightTriggerInputTable.Remove(key);
            }
            rightTriggerInputTable.Add(key, OnRightTrigger);

            if (startButtonInputTable.Contains(key))
            {
                startButtonInputTable.Remove(key);
            }
            startButtonInputTable.Add(key, OnStartButton);

            if (selectButtonInputTable.Contains(key))
            {
                selectButtonInputTable.Remove(key);
            }
            selectButtonInputTable.Add(key, OnSelectButton);


            if (button1InputTable.Contains(key))
            {
                button1InputTable.Remove(key);
            }
            button1InputTable.Add(key, OnButton1);

            if (button2InputTable.Contains(key))
            {
                button2InputTable.Remove(key);
            }
            button2InputTable.Add(key, OnButton2);

            if (button3InputTable.Contains(key))
            {
                button3InputTable.Remove(key);
            }
            button3InputTable.Add(key, OnButton3);

            if (button4InputTable.Contains(key))
            {
                button4InputTable.Remove(key);
            }
            button4InputTable.Add(key, OnButton4);

            if (primaryAxisPressInputTable.Contains(key))
            {
                primaryAxisPressInputTable.Remove(key);
            }
            primaryAxisPressInputTable.Add(key, OnPrimaryAxisPress);

            if (secondaryAxisPressInputTable.Contains(key))
            {
                secondaryAxisPressInputTable.Remove(key);
            }
            secondaryAxisPressInputTable.Add(key, OnSecondaryAxisPress);

            if (leftBumperInputTable.Contains(key))
            {
                leftBumperInputTable.Remove(key);
            }
            leftBumperInputTable.Add(key, OnLeftBumper);

            if (rightBumperInputTable.Contains(key))
            {
                rightBumperInputTable.Remove(key);
            }
            rightBumperInputTable.Add(key, OnRightBumper);

            // The handler list is saved last, under the same key, so a restore sets the list and
            // the delegates from the same moment.
            if (registeredInputHandlersTable.Contains(key))
            {
                registeredInputHandlersTable.Remove(key);
            }
            // The handler list is stored as a copy, so later Add or Remove calls on the current
            // list do not change the saved entry.
            registeredInputHandlersTable.Add(key, new List<IInputHandler>(registeredInputHandlers));
        }

        /// <summary>
        /// Sets every static delegate and the handler list from the snapshot under key, and uses
        /// null or an empty list for any table without that key. Current subscriptions are
        /// overwritten, not merged, so handlers registered since the save stop receiving input. The
        /// key is then deleted from all tables, so restoring is one-shot: a second
        /// RestoreDelegateStates("menu") finds nothing and clears everything, just as restoring a
        /// key never saved does.
        /// </summary>
        public override void RestoreDelegateStates(string key)
        {
            ResetVibrations();

            if (primaryInputTable.Contains(key))
            {
                // The cast matches the type stored by SaveCurrentDelegateStates, and a stored null
                // casts to null.
                OnPrimaryAxis = (AxisInputDelegate)primaryInputTable[key];
            }
            else
            {
                OnPrimaryAxis = null;
            }

            // Each following block repeats the same lookup, cast or null fallback for its own
            // delegate.
            if (secondaryInputTable.Contains(key))
            {
                OnSecondaryAxis = (AxisInputDelegate)secondaryInputTable[key];
            }
            else
            {
                OnSecondaryAxis = null;
            }

            if (dPadInputTable.Contains(key))
            {
                OnDPadAxis = (AxisInputDelegate)dPadInputTable[key];
            }
            else
            {
                OnDPadAxis = null;
            }

            if (dPadLeftInputTable.Contains(key))
            {
                OnDPadLeft = (DPadButtonDelegate)dPadLeftInputTable[key];
            }
            else
            {
                OnDPadLeft = null;
            }

            if (dPadUpInputTable.Contains(key))
            {
                OnDPadUp = (DPadButtonDelegate)dPadUpInputTable[key];
            }
            else
            {
                OnDPadUp = null;
            }

            if (dPadRightInputTable.Contains(key))
            {
                OnDPadRight = (DPadButtonDelegate)dPadRightInputTable[key];
            }
            else
            {
                OnDPadRight = null;
            }

            if (dPadDownInputTable.Contains(key))
            {
                OnDPadDown = (DPadButtonDelegate)dPadDownInputTable[key];
            }
            else
            {
                OnDPadDown = null;
            }

            if (leftTriggerInputTable.Contains(key))
            {
                OnLeftTrigger = (SingleAxisInputDelegate)leftTriggerInputTable[key];
            }
            else
            {
                OnLeftTrigger = null;
            }

            if (rightTriggerInputTable.Contains(key))
            {
                OnRightTrigger = (SingleAxisInputDelegate)rightTriggerInputTable[key];
            }
            else
            {
                OnRightTrigger = null;
            }

            if (startButtonInputTable.Contains(key))
            {
                OnStartButton = (ButtonDelegate)startButtonInputTable[key];
            }
            else
            {
                OnStartButton = null;
            }

            if (selectButtonInputTable.Contains(key))
            {
                OnSelectButton = (ButtonDelegate)selectButtonInputTable[key];
            }
            else
            {
                OnSelectButton = null;
            }

            if (button1InputTable.Contains(key))
            {
                OnButton1 = (ButtonDelegate)button1InputTable[key];
            }
            else
            {
                OnButton1 = null;
            }

            if (button2InputTable.Contains(key))
            {
                OnButton2 = (ButtonDelegate)button2InputTable[key];
            }
            else
            {
                OnButton2 = null;
            }

            if (button3InputTable.Contains(key))
            {
                OnButton3 = (ButtonDelegate)button3InputTable[key];
            }
            else
            {
                OnButton3 = null;
            }

            if (button4InputTable.Contains(key))
            {
                OnButton4 = (ButtonDelegate)button4InputTable[key];
            }
            else
            {
                OnButton4 = null;
            }

            if (primaryAxisPressInputTable.Contains(key))
            {
                OnPrimaryAxisPress = (ButtonDelegate)primaryAxisPressInputTable[key];
            }
            else
            {
                OnPrimaryAxisPress = null;
            }

            if (secondaryAxisPressInputTable.Contains(key))
            {
                OnSecondaryAxisPress = (ButtonDelegate)secondaryAxisPressInputTable[key];
            }
            else
            {
                OnSecondaryAxisPress = null;
            }

            if (leftBumperInputTable.Contains(key))
            {
                OnLeftBumper = (ButtonDelegate)leftBumperInputTable[key];
            }
            else
            {
                OnLeftBumper = null;
            }

            if (rightBumperInputTable.Contains(key))
            {
                OnRightBumper = (ButtonDelegate)rightBumperInputTable[key];
            }
            else
            {
                OnRightBumper = null;
            }

            // The stored list object itself becomes the live handler list, without a second copy;
            // its table entry is removed below.
            if (registeredInputHandlersTable.Contains(key))
            {
                // Stored as a copy taken earlier, so the restored list holds the handlers that
                // were registered at save time.
                registeredInputHandlers = (List<IInputHandler>)registeredInputHandlersTable[key];
            }
            else
            {
                registeredInputHandlers = new List<IInputHandler>();
            }

            // Remove when done reading.
            if (primaryInputTable.Contains(key))
            {
                primaryInputTable.Remove(key);
            }
            if (secondaryInputTable.Contains(key))
            {
                secondaryInputTable.Remove(key);
            }
            if (dPadInputTable.Contains(key))
            {
                dPadInputTable.Remove(key);
            }
            if (dPadLeftInputTable.Contains(key))
            {
                dPadLeftInputTable.Remove(key);
            }
            if (dPadUpInputTable.Contains(key))
            {
                dPadUpInputTable.Remove(key);
            }
            if (dPadRightInputTable.Contains(key))
            {
                dPadRightInputTable.Remove(key);
            }
            if (dPadDownInputTable.Contains(key))
            {
                dPadDownInputTable.Remove(key);
            }
            if (leftTriggerInputTable.Contains(key))
            {
                leftTriggerInputTable.Remove(key);
            }
            if (rightTriggerInputTable.Contains(key))
            {
                rightTriggerInputTable.Remove(key);
            }
            if (startButtonInputTable.Contains(key))
            {
                startButtonInputTable.Remove(key);
            }
            if (selectButtonInputTable.Contains(key))
            {
                selectButtonInputTable.Remove(key);
            }
            if (button1InputTable.Contains(key))
            {
                button1InputTable.Remove(key);
            }
            if (button2InputTable.Contains(key))
            {
                button2InputTable.Remove(key);
            }
            if (button3InputTable.Contains(key))
            {
                button3InputTable.Remove(key);
            }
            if (button4InputTable.Contains(key))
            {
                button4InputTable.Remove(key);
            }
            if (primaryAxisPressInputTable.Contains(key))
            {
                primaryAxisPressInputTable.Remove(key);
            }
            if (secondaryAxisPressInputTable.Contains(key))
            {
                secondaryAxisPressInputTable.Remove(key);
            }
            if (leftBumperInputTable.Contains(key))
            {
                leftBumperInputTable.Remove(key);
            }
            if (rightBumperInputTable.Contains(key))
            {
                rightBumperInputTable.Remove(key);
            }
            // After this last removal no table holds the key, so a new save under the same key
            // succeeds even with overrideValues false.
            if(registeredInputHandlersTable.Contains(key))
            {
                registeredInputHandlersTable.Remove(key);
            }
        }

        #endregion Save And Restore Input States

        /// <summary>
        /// Detaches every handler at once by nulling each delegate and starting a new empty list.
        /// Because the list is empty, RegisterInputHandler's duplicate check lets earlier handlers
        /// register again. Saved snapshots are untouched, so a later RestoreDelegateStates can
        /// still bring back what was saved.
        /// </summary>
        public override void ResetAllDelegates()
        {
            ResetVibrations();


            OnPrimaryAxis = null;
            OnSecondaryAxis = null;

            OnDPadAxis = null;
            OnDPadLeft = null;
            OnDPadUp = null;
            OnDPadRight = null;
            OnDPadDown = null;

            OnLeftTrigger = null;
            OnRightTrigger = null;
            OnStartButton = null;
            OnSelectButton = null;

            OnButton1 = null;
            OnButton2 = null;
            OnButton3 = null;
            OnButton4 = null;

            OnPrimaryAxisPress = null;
            OnSecondaryAxisPress = null;
            OnLeftBumper = null;
            OnRightBumper = null;

            // A new list is assigned rather than the old one being cleared, so a list that
            // RestoreDelegateStates took from a snapshot is replaced, not emptied.
            registeredInputHandlers = new List<IInputHandler>();
        }
        #endregion
    }

}
