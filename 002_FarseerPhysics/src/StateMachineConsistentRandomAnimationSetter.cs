/*
 * On state entry, sets an int animator parameter to the number that VehicleRandomValues on a
 * parent returns for the given identifier.
 */
using UnityEngine;

public class StateMachineConsistentRandomAnimationSetter : StateMachineBehaviour
{
	public string intParameterName;
	public string consistentRandomNumberIdentifier;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger(intParameterName, animator.GetComponentInParent<VehicleRandomValues>().GetRandomNumber(consistentRandomNumberIdentifier));
	}
}
