/*
 * On state entry, sets the named int animator parameter to the fixed value.
 */
using UnityEngine;

public class StateMachineIntParameterSetter : StateMachineBehaviour
{
    public string parameterName;
    public int value;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger(parameterName, value);
    }
}
