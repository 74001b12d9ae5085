/*
 * Drives the wheel Animator's "SpeedFactor" parameter from the forward speed of the Vehicle above
 * this wheel. The wheel and vehicle are found once in Awake, and the value is updated in
 * LateUpdate each frame.
 */
using UnityEngine;

public class AnimateWheel : MonoBehaviour
{
	[Tooltip("Tweak this value to match the visual rotation to the movement")]
	[SerializeField]
	private float speedFactor = 1.0f;

	private float speedDampingFactor = 0.2f;

	private Animator _animator;
	private Vehicle _vehicle;
	private VehicleWheel _wheel;

	private float _lastSpeed;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_wheel = GetComponentInParent<VehicleWheel>();
		_vehicle = _wheel.GetComponentInParent<Vehicle>();

		if (!_animator) {
			Debug.LogError("AnimateWheel requires Animator");
		}
	}

	private void LateUpdate()
	{
		if (_wheel.hasGroundContact) {
			_lastSpeed = _vehicle.localSpeed.x;
		} else {
			// While the wheel is off the ground, the last grounded speed decays by
			// exp(-deltaTime*0.2), so after one second in the air it is about 82% of its value.
			_lastSpeed *= Mathf.Exp(-Time.deltaTime * speedDampingFactor);
		}

		if (_animator) {
			// Example: localSpeed.x of 10 with currentMaxSpeed 20 and speedFactor 1 gives 0.5.
			var speed = _lastSpeed / _vehicle.currentMaxSpeed * speedFactor;
			_animator.SetFloat("SpeedFactor", speed);
		}
	}
}
