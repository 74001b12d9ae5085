/*
 * Holds editor handle settings for a level object: static handle scale and grid size shared by all
 * instances, and a list of pivots.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class LevelObject : MonoBehaviour
{
	public static float handleScaleFactor = 1f;
	public static float gridSize = 1f;

	public bool showChildHandles;

	[System.Serializable]
	public struct Pivot
	{
		[Range(0.5f, 2f)]
		public float _gridMultiply;

		public float gridMultiply
		{
			get
			{
				// A zero multiplier, as in a default struct, is treated as 1.
				if (_gridMultiply == 0) _gridMultiply = 1f;
				return _gridMultiply;
			}
		}

		public Transform parentTransform;
		public Vector3 offset;
		public Vector3 gridOffset;
		public Vector3 WorldOffset
		{
			get
			{
				if (parentTransform == null)
				{
					return offset;
				}
				else
				{
					// TransformDirection applies only the parent's rotation, ignoring its position
					// and scale.
					return parentTransform.TransformDirection(offset);
				}
			}
		}

		public bool allowRotation;
		public bool nativeHandle;
	}

	public Pivot[] pivots = new Pivot[0];
}
