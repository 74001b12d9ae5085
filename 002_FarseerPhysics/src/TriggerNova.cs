/*
 * Each frame, as long as a FarseerCircleCollider was found in Awake, tells the Animator to play
 * the "AnimateTrigger" state.
 */
using UnityEngine;


public class TriggerNova : MonoBehaviour
{
	private FarseerCircleCollider farseerCircleCollider;

	private Animator _animator;

	private void Awake()
	{
		farseerCircleCollider = GetComponent<FarseerCircleCollider>();
		_animator = GetComponent<Animator>();
	}

	private void Update()
	{
		if (farseerCircleCollider != null) {
			_animator.Play("AnimateTrigger");
		}
	}
}
