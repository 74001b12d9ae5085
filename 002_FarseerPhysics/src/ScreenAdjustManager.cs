/*
 * Lets the player move, shrink and grow the screen viewport rectangle with a gamepad or keyboard,
 * previews it on a scaled quad, and saves it to player preferences. Input callbacks only store the
 * latest axis values. Update applies them each frame through UpdateData, which edits r in viewport
 * units and repositions the quad. Confirming writes r to the same preference keys that SetViewPort
 * reads, while cancelling discards it. Either way the scene changes to MainMenu.
 */
using UnityEngine;
using System.Collections;
using TordeRel;
using CalraFen;
using UnityEngine.SceneManagement;

public class ScreenAdjustManager : InitializationBehaviour, IControllerInputHandler, IKeyboardInputHandler {

	/// <summary>
	/// Limits in viewport units: r's size is clamped to min..max, and its edges are kept within
	/// minX..maxX and minY..maxY.
	/// </summary>
	public float minWidth = 0.8f, minHeight = 0.8f, maxWidth = 1f, maxHeight = 1f;
	public float maxX = 1f, maxY = 1f;
	public float minX, minY;

	public float maxMoveStepSize = 0.001f;
	public float widthStepSize = 0.12f;
	public float heightStepSize = 0.12f;

	public AnimationCurve widthSpeedCurve;
	public AnimationCurve heightSpeedCurve;
	/// <summary>
	/// Seconds the size input has been held. These feed the speed curves, so resizing can change
	/// pace while held; they reset on release or at a limit.
	/// </summary>
	public float widthChangeButtonPressedTime;
	public float heightChangeButtonPressedTime;

	public Rect r;
	public GameObject QuadScaler;
	Vector3 initialQuadPosition;
	public Camera AdjustCam;
	

	PlayerPreferences.Float VP_X = new PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_X", 0f );
	PlayerPreferences.Float VP_Y = new PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_Y", 0f );
	PlayerPreferences.Float VP_W = new PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_W", 1f );
	PlayerPreferences.Float VP_H = new PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_H", 1f );

	public float screenwidthInUnits;
	public float screenheigthInUnits;

	float curX;
	float curY;
	float curW;
	float curH;
	

	protected override IEnumerable AwakeEx () {
		yield return base.AwakeEx();

		InputManager.RegisterInputHandler( this );
		if ( maxWidth < maxX - minX )
			Debug.LogError( "MaxWidth must be greater than maxX - minX" );
		if ( maxHeight < maxY - minY )
			Debug.LogError( "Maxheight must be greater than maxY - minY" );

		initialQuadPosition = QuadScaler.transform.position;

		// Sum of the absolute x of the viewport's left and right edges at the near plane. This
		// equals the visible width when the view spans world x = 0, and it converts viewport
		// offsets into world offsets.
		screenwidthInUnits = System.Math.Abs( AdjustCam.ViewportToWorldPoint( new Vector3( 1,0, AdjustCam.nearClipPlane ) ).x) + System.Math.Abs( AdjustCam.ViewportToWorldPoint( new Vector3( 0, 0, AdjustCam.nearClipPlane ) ).x );
		screenheigthInUnits = System.Math.Abs( AdjustCam.ViewportToWorldPoint( new Vector3( 0,1, AdjustCam.nearClipPlane ) ).y) + System.Math.Abs( AdjustCam.ViewportToWorldPoint( new Vector3( 0, 0, AdjustCam.nearClipPlane ) ).y );
		// Starts from the saved rectangle when a SetViewPort instance exists; otherwise r is full
		// screen and the quad is left where it is.
		if ( SetViewPort.Instance != null ) {
			r = SetViewPort.Instance.reloadViewportFromPlayerPrefs();
			setQuadPositionAndScale();
		}else{
			r = new Rect( 0, 0, 1, 1 );
		}
	}

	protected override void OnDestroyEx () {
		base.OnDestroyEx();
		InputManager.UnRegisterInputHandler( this );
	}

	void Update () {
		// Stored inputs persist until a callback sets them back to zero, so holding a stick keeps
		// adjusting every frame.
		if ( curX != 0 || curY != 0 || curW != 0 || curH != 0 ) {
			UpdateData( curX, curY, curW, curH );
		} else {
			widthChangeButtonPressedTime = 0;
			heightChangeButtonPressedTime = 0;
		}
	}


	void UpdateData( float horizontalMove, float verticalMove, float widthChange, float heightChange ) {

		if ( horizontalMove != 0 || verticalMove != 0 || widthChange != 0 || heightChange != 0 ) {
			float widthStep = widthChange * widthStepSize * widthSpeedCurve.Evaluate( widthChangeButtonPressedTime );
			float heightStep = heightChange * heightStepSize * heightSpeedCurve.Evaluate( heightChangeButtonPressedTime );
			// Movement is a fixed amount per frame: a full stick of 1 times 0.001 moves r by 0.001
			// each frame.
			float horizontalMoveStep = horizontalMove * maxMoveStepSize;
			float verticalMoveStep = verticalMove * maxMoveStepSize;

			if ( Mathf.Abs( horizontalMoveStep ) > 0 )
				r.x += horizontalMoveStep;
			if (Mathf.Abs( verticalMoveStep ) > 0 )
				r.y += verticalMoveStep;

			// Resizes only when r is not already at the limit in that direction. Shifting x by
			// half the step keeps the centre: width 0.9 at x 0.05 grown by 0.02 becomes 0.92 at x
			// 0.04, and the centre stays at 0.5.
			if ( Mathf.Abs( widthStep ) > 0 && ( widthStep > 0 && !Mathf.Approximately( r.width, maxWidth ) || widthStep < 0 && !Mathf.Approximately( r.width, minWidth ) ) ) {
				r.width += widthStep;
				r.x -= widthStep / 2f;
				r.width = Mathf.Clamp( r.width, minWidth, maxWidth );
				widthChangeButtonPressedTime += Time.deltaTime;
			} else {
				widthChangeButtonPressedTime = 0;
			}
				
			if ( Mathf.Abs( heightStep ) > 0 && ( heightStep > 0 && !Mathf.Approximately( r.height, maxHeight ) || heightStep < 0 && !Mathf.Approximately( r.height, minHeight ) ) ) {
				r.height += heightStep;
				r.y -= heightStep / 2f;

				r.height = Mathf.Clamp( r.height, minHeight, maxHeight );
				heightChangeButtonPressedTime += Time.deltaTime;
			} else {
				heightChangeButtonPressedTime = 0;
			}

			// The right edge is checked first and the left second, so the left bound wins when
			// both are violated. For example, x 0.15 with width 0.9 and maxX 1 becomes x 0.1.
			r.x = r.x + r.width > maxX ? maxX - r.width : r.x;
			r.x = r.x < minX ? minX : r.x;

			r.y = r.y + r.height > maxY ? maxY - r.height : r.y;
			r.y = r.y < minY ? minY : r.y;
	

			setQuadPositionAndScale();
		}
	}

	/// <summary>
	/// Quad scale equals r's size. The quad is offset from its start position by the rect centre's
	/// fraction of the allowed range minus one half, times the screen size in units; a centre of
	/// 0.6 in 0..1 moves it 0.1 screen widths right.
	/// </summary>
	void setQuadPositionAndScale () {
		QuadScaler.transform.localScale = new Vector3( r.width, r.height, 1f );
		QuadScaler.transform.position = new Vector3(
			( Mathf.InverseLerp( minX, maxX, r.x + r.width / 2) - 0.5f ) * screenwidthInUnits + initialQuadPosition.x,
			( Mathf.InverseLerp( minY, maxY, r.y + r.height / 2) - 0.5f ) * screenheigthInUnits + initialQuadPosition.y,
			QuadScaler.transform.position.z
		);
	}

	void AdjustmentEnd ( bool save ) {
		if ( save ) {
			VP_X.value = r.x;
			VP_Y.value = r.y;
			VP_W.value = r.width;
			VP_H.value = r.height;
		}
		// Loaded directly through SceneManager; SetViewPort's sceneLoaded handler then rereads the
		// keys and applies them to the cameras.
		SceneManager.LoadScene( "MainMenu" );
	}

	#region IControllerInputHandler implementation

	public void OnPrimaryAxis ( int gamepadId, Vector2 value ) {
		curX = value.x;
		curY = value.y;
	}

	public void OnSecondaryAxis ( int gamepadId, Vector2 value ) {
	}

	public void OnDPadAxis ( int gamepadId, Vector2 value ) {
		// The D-pad x and y drive width and height changes, while the primary stick moves the
		// rectangle.
		curW = value.x;
		curH = value.y;
	}

	public void OnLeftTrigger ( int gamepadId, float value ) {
	}

	public void OnRightTrigger ( int gamepadId, float value ) {
	}

	public void OnStartButton ( int gamepadId, ButtonPressState state ) {
		
	}

	public void OnSelectButton ( int gamepadId, ButtonPressState state ) {
	}

	public void OnButton1 ( int gamepadId, ButtonPressState state ) {
		if ( state == ButtonPressState.Pressed ) {
			AdjustmentEnd( true );
		}
	}

	public void OnButton2 ( int gamepadId, ButtonPressState state ) {
		if ( state == ButtonPressState.Pressed ) {
			AdjustmentEnd( false );
		}
	}

	public void OnButton3 ( int gamepadId, ButtonPressState state ) {
	}

	public void OnButton4 ( int gamepadId, ButtonPressState state ) {
	}

	public void OnPrimaryAxisButton ( int gamepadId, ButtonPressState state ) {
	}

	public void OnSecondaryAxisButton ( int gamepadId, ButtonPressState state ) {
	}

	public void OnLeftBumper ( int gamepadId, ButtonPressState state ) {
	}

	public void OnRightBumper ( int gamepadId, ButtonPressState state ) {
	}

	#endregion
	#region IKeyboardInputHandler implementation

	public void OnKeyboardAxisInputAsAxis ( string key, float value ) {
		
		switch ( key ) {
		case "Horizontal":
			curX = value;
			break;
		case "Vertical":
			curY = value;	
			break;
		case "SecHorizontal":
			curW = value;
			break;
		case "SecVertical":
			curH = value;
			break;
		}
	}

	public void OnKeyboardAxisInputAsButton ( string key, ButtonPressState state ) {
		if ( state == ButtonPressState.Pressed ) {
			switch ( key ) {
			case "Submit":
				AdjustmentEnd( true );
				break;
			case "Cancel":
				AdjustmentEnd( false );
				break;
			}
		}
	}

	#endregion

	#region IInputHandler implementation

	public void OnDPadButton ( int gamepadId, DPadDirection direction, ButtonPressState state ) {
	}

	#endregion
}
