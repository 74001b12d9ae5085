/*
 * On entering an animator state, sets the enabled state of the MeshRenderer on the Animator's
 * object to this field.
 */
using UnityEngine;

public class StateMachineEnableMeshRendererOnEnter : StateMachineBehaviour
{
	public bool enable = true;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		MeshRenderer component = animator.gameObject.GetComponent<MeshRenderer>();
		component.enabled = enable;
	}
}
