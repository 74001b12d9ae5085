/*
 * On state entry, sets an int animator parameter to a random index, either uniform or weighted by
 * the probabilities list.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateMachineRandomAnimationSetter : StateMachineBehaviour
{
    public string intParameterName;
    public int count;
    public bool useProbabilities;
    public List<double> probabilities;


    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The weighted list is filled once, on first entry, with index i weighted by
        // probabilities[i]; later edits to probabilities are not picked up.
        if (pList.Count == 0)
        {
            for (int i = 0; i < probabilities.Count; i++)
            {
                // Force valueID to int since we are lacking sensible entities for enums
                pList.Add(i, probabilities[i]);
            }
        }

        // The uniform branch excludes count, e.g. count 3 gives 0, 1 or 2.
        aniID = useProbabilities ? pList.GetRandomElement() : Random.Range(0, count);
        animator.SetInteger(intParameterName, aniID);
    }

    private int aniID;

    private TordeRel.Math.ProbabilityList<int> pList = new TordeRel.Math.ProbabilityList<int>();
}
