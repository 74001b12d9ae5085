/*
 * Blends the camera between an orthographic-like and a perspective-like setup by interpolating
 * vertical lens shift, vertical position shift and dolly zoom on the attached
 * CameraPerspectiveEditor. Level state changes call BeginChange to pick a target and a per-second
 * speed. Update then advances perspectiveAmount, applies the blend and snaps to the end set once 0
 * or 1 is passed. Zoom scales a base orthographic size computed in AwakeEx.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

[RequireComponent(typeof(Camera))]
public class CameraProjection : LevelStateListeningInitializationBehaviour
{
	/// <summary>
	/// One end of the blend: perspectiveAmount 0 maps to the orthographic set (dolly zoom 1) and 1
	/// maps to the perspective set (dolly zoom 0).
	/// </summary>
	private struct CameraProperties
	{
		public float verticalLensShift;
		public float verticalPositionShift;
		public float dollyZoom;
	}

	private enum CamProjection { Ortho, Persp };

	public float TimeToChange = 0.5f;

	private float _orthographicZoom = 1f;
	private float _orthographicSize;
	public float baseOrthoSize { get; private set; }
	public float minOrthographicSize = 20;
	public float maxOrthographicSize = 120;

    public float orthographicZoom
    {
        get { return _orthographicZoom; }
        set
        {
            // The base size stays zero until AwakeEx computes it, so returning here avoids
            // dividing by zero in the clamp.
            if (baseOrthoSize == 0)
                return;

            // Keeps the resulting size between the min and max sizes; with a base size of 28.87
            // the zoom range is about 0.69 to 4.16.
            value = Mathf.Clamp(value, minOrthographicSize / baseOrthoSize, maxOrthographicSize / baseOrthoSize);
            if (value == _orthographicZoom)
                return;

            _orthographicZoom = value;
            orthographicSize = baseOrthoSize * orthographicZoom;

            //Update AspectScale so the Camera perspective effect works on zoom.
            float temp = baseOrthoSize / orthographicSize;
            cameraPerspectiveEditor.aspectScale = new Vector2(temp, temp);

            //Call OnPreCull for the CameraPerspectiveEditor script to send updated values to the shader.
            cameraPerspectiveEditor.OnPreCull();

        }
    }

    public float orthographicSizeLerpValue
    {
        get
        {
            return Mathf.Clamp01(Mathf.InverseLerp(minOrthographicSize, maxOrthographicSize, orthographicSize));
        }
    }

	public float orthographicSize
	{
		get { return _orthographicSize; }
		set
		{
			if(value == orthographicSize)
				return;

			_orthographicSize = value;			
			SetChanged();
		}
	}

	float interpolationSpeed;

	CameraPerspectiveEditor cameraPerspectiveEditor;

	CameraProperties orthographicProperties;
	CameraProperties perspectiveProperties;
	CameraProperties targetProperties;

	private float _perspectiveAmount;
	public float perspectiveAmount
	{
		get { return _perspectiveAmount; }
		private set
		{
			if(_perspectiveAmount == value)
				return;

			_perspectiveAmount = value;
			SetChanged();
		}
	}

	private bool _changing;

	protected override IEnumerable AwakeEx ()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx());

		cameraPerspectiveEditor = GetComponent<CameraPerspectiveEditor>();
		Camera camera = GetComponent<Camera>();

		float originalFov = camera.fieldOfView;
		float originalfocusLength = -transform.position.z;
		// Half the frustum height at the camera's distance from z 0; a camera at z -50 with a 60
		// degree field of view gives 50 * tan(30°) ≈ 28.87.
		baseOrthoSize = originalfocusLength * Mathf.Tan(Mathf.Deg2Rad * (originalFov * 0.5f));

		// The zoom setter returns early when the clamped value equals the stored 1, so the size is
		// also set directly on the next line.
		orthographicZoom = 1;
		orthographicSize = baseOrthoSize;

		orthographicProperties = new CameraProperties {
			verticalLensShift = 0f,
			verticalPositionShift = 0f,
			dollyZoom = 1f
		};

		perspectiveProperties = new CameraProperties {
			verticalLensShift = cameraPerspectiveEditor.lensShift.y,
			verticalPositionShift = cameraPerspectiveEditor.positionShift.y,
			dollyZoom = 0f
		};

		perspectiveAmount = (1 - cameraPerspectiveEditor.dollyZoom);

		cameraPerspectiveEditor.dollyZoomFocalTarget = Object.FindObjectOfType<ConstructionPlane>().transform;
	}

	protected override void OnLevelStateReset (LS lastState, LS state)
	{
		base.OnLevelStateReset (lastState, state);

		switch(state)
		{
		// Intro and Drive blend toward perspective, Build and Simulate toward orthographic; any
		// other state leaves the current blend running.
		case LS.Intro: 
			BeginChange(CamProjection.Persp);
			break;
		case LS.Build: 
			BeginChange(CamProjection.Ortho);
            break;
		case LS.Simulate: 
			BeginChange(CamProjection.Ortho);
			break;
		case LS.Drive: 
			BeginChange(CamProjection.Persp);
			break;
		}
	}

	public void Update()
	{
		orthographicSize = baseOrthoSize * orthographicZoom;

		if(_changing)
		{
			float deltaChange = interpolationSpeed * Time.deltaTime;

			if(deltaChange != 0f)
			{
				perspectiveAmount += deltaChange;

				CameraProperties current = Interpolate(orthographicProperties, perspectiveProperties, perspectiveAmount);

				Apply(current);

				// The sign of the speed tells which end is being approached, so only that end's
				// snap check runs.
				if(deltaChange < 0f)
				{
					PerspectiveToOrtho();
				}
				else
				{
					OrthoToPerspective();
				}
			}
		}

	}

	void OrthoToPerspective()
	{
		if(perspectiveAmount >= 1)
		{
			perspectiveAmount = 1;
			Apply(perspectiveProperties);
			_changing = false;
		}
	}

	void PerspectiveToOrtho()
	{
		if(perspectiveAmount <= 0)
		{
			perspectiveAmount = 0;
			Apply(orthographicProperties);
			_changing = false;
		}
	}

	void BeginChange(CamProjection toSetting)
	{
		_changing = true;

		float timeRemaining = TimeToChange;
		perspectiveAmount = (1 - cameraPerspectiveEditor.dollyZoom);

		if(toSetting == CamProjection.Persp)
		{
			// Scales the time by how far the blend already is; going to perspective from 0.5 takes
			// about 0.25 seconds, so the speed is (1 - 0.5) / 0.25 = 2 per second, the same rate
			// as a full 0.5-second change.
			timeRemaining = Mathf.SmoothStep(TimeToChange, 0.0001f, perspectiveAmount);
			targetProperties = perspectiveProperties;
		}
		else if(toSetting == CamProjection.Ortho)
		{
			timeRemaining = Mathf.SmoothStep(0.0001f, TimeToChange, perspectiveAmount);
			targetProperties = orthographicProperties;
		}

		float endAmount = 1 - targetProperties.dollyZoom;
		// A target that is already reached gives zero speed, and Update then leaves the properties
		// untouched.
		interpolationSpeed = (endAmount - perspectiveAmount) / timeRemaining;
	}

	CameraProperties Interpolate(CameraProperties a, CameraProperties b, float t)
	{
		return new CameraProperties {
			verticalLensShift = Mathf.Lerp(a.verticalLensShift, b.verticalLensShift, t),
			verticalPositionShift = Mathf.Lerp(a.verticalPositionShift, b.verticalPositionShift, t),
			dollyZoom = Mathf.Lerp(a.dollyZoom, b.dollyZoom, t)
		};
	}

	/// <summary>
	/// Replaces only the y components of the lens and position shifts, keeping x by reading the
	/// current vector first.
	/// </summary>
	private void Apply(CameraProperties cameraProperties)
	{
		Vector2 lens = cameraPerspectiveEditor.lensShift;
		lens.y = cameraProperties.verticalLensShift;
		cameraPerspectiveEditor.lensShift = lens;

		Vector2 positionShift = cameraPerspectiveEditor.positionShift;
		positionShift.y = cameraProperties.verticalPositionShift;
		cameraPerspectiveEditor.positionShift = positionShift;

		cameraPerspectiveEditor.dollyZoom = cameraProperties.dollyZoom;
	}
}
