using UnityEngine;
using System.Collections;
using TordeRel;

public class CursorPosition : SingletonInitializationBehaviour<CursorPosition> {

	/// <summary>
	/// Backing field, which AwakeEx sets directly to skip change notification.
	/// </summary>
	private Vector2 _cursorPosition;

    public Vector2 cursorPositionScreenSpace {
        get { return _cursorPosition; }
		// Only a differing value calls SetChanged, so listeners are not notified on repeats.
		private set { 
			if (_cursorPosition == value)
				return;
			_cursorPosition = value; 
			SetChanged ();
		}
    }

	protected override IEnumerable AwakeEx () {
		yield return base.AwakeEx ();

        // Integer division: a 1921-pixel-wide screen gives x = 960.
        _cursorPosition = new Vector2(Screen.width / 2, Screen.height / 2);

        // The cursor recenters on a level state reset as well as on input type changes, both
        // through Instance_OnInputTypeChanged.
        SingletonInitializationBehaviour<LevelStateManager>.instance.AddResetAction (LevelStateReset);

        // Subscriptions made here are removed in OnDestroyEx.
        SingletonInitializationBehaviour<PointerTypeManager>.instance.OnInputTypeChanged += Instance_OnInputTypeChanged;
	}

    void Instance_OnInputTypeChanged()
    {
        // Only switching to a controller recenters the cursor, and the centre is computed with
        // integer halves as in AwakeEx.
        if (SingletonInitializationBehaviour<PointerTypeManager>.instance.lastPointerType == PointerTypeManager.PointerType.CONTROLLER)
        {
            this.UpdatePosition(new Vector2(Screen.width / 2, Screen.height / 2));
        }
    }
	

    protected override void OnDestroyEx()
    {
		base.OnDestroyEx ();

        // Existence checks avoid creating or touching managers that may already be gone during
        // teardown.
        if (SingletonInitializationBehaviour<LevelStateManager>.DoesSingletonInstanceExist())
        {
            SingletonInitializationBehaviour<LevelStateManager>.instance.RemoveResetAction(LevelStateReset);
        }

        if (SingletonInitializationBehaviour<PointerTypeManager>.DoesSingletonInstanceExist())
        {
            SingletonInitializationBehaviour<PointerTypeManager>.instance.OnInputTypeChanged -= Instance_OnInputTypeChanged;
        }
    }

    /// <summary>
    /// Both level-state arguments are ignored; only the current pointer type matters.
    /// </summary>
    void LevelStateReset(LS arg1, LS arg2)
    {
        Instance_OnInputTypeChanged();
	}

    /// <summary>
    /// Returns true only when the stored position actually changed.
    /// </summary>
    public bool UpdatePosition(Vector2 pointerScreenPosition)
    { // convert to world space omitted!
            Vector2 calculatedPos = pointerScreenPosition;

            // Out-of-range points are clamped per axis: on 1920×1080, (-50, 1200) becomes (0,
            // 1080).
            if (calculatedPos.x < 0 || calculatedPos.x > Screen.width ||
                calculatedPos.y < 0 || calculatedPos.y > Screen.height)
            {
                float posx = Mathf.Min(Mathf.Max(pointerScreenPosition.x, 0), Screen.width);
                float posy = Mathf.Min(Mathf.Max(pointerScreenPosition.y, 0), Screen.height);
                calculatedPos = new Vector2(posx, posy);
            }

            // Equal positions return false without calling the setter.
            if (cursorPositionScreenSpace == calculatedPos)
                return false;

            cursorPositionScreenSpace = calculatedPos;
            return true;
    }
        
}
