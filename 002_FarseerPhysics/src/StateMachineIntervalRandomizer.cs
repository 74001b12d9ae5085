/*
 * Randomizes a looping state's speed inside set windows of each loop by writing the animator float
 * "AniSpeed". Entry resets it to 1. On each update, while outside an interval, reaching any window
 * picks a random speed from its range. While inside, the speed drops back to 1 when a new loop
 * begins or the window ends, unless the next window has already started.
 */
using UnityEngine;

/// <summary>
/// One window as a fraction of a single loop, from 0 to 1, plus its speed range; defaults of 1
/// leave the speed unchanged.
/// </summary>
[System.Serializable]
public class AnimationInterval
{
	public float startNormalizedTime;
	public float endNormalizedTime;
	
	public float minSpeed = 1.0f;
	public float maxSpeed = 1.0f;
}

public class StateMachineIntervalRandomizer : StateMachineBehaviour
{
	public AnimationInterval[] intervals;

	private bool inInterval;
	private float normalizedTime;
	private int currentLoop;
	private int previousLoop;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetFloat("AniSpeed", 1.0f);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		for (int i = 0; i < intervals.Length; i++)
		{
			// Fraction of the current loop: normalizedTime 2.3 gives 0.3, and currentLoop becomes
			// 2.
			normalizedTime = stateInfo.normalizedTime - Mathf.Floor(stateInfo.normalizedTime);
			
			// The loop counters are refreshed on every pass of the for loop, so a change of loop
			// is seen only on the pass for the first interval.
			previousLoop = currentLoop;
			currentLoop = (int)(stateInfo.normalizedTime - normalizedTime);
			
			if (inInterval)
			{
				if (previousLoop != currentLoop)
				{
					inInterval = false;
					animator.SetFloat("AniSpeed", 1.0f);
				}
				else if (normalizedTime > intervals[i].endNormalizedTime)
				{
					// not in last interval
					if (i != intervals.Length - 1)
					{
						// does next interval start before?
						if (normalizedTime >= intervals[i + 1].startNormalizedTime)
						{
							// Keeps the current speed across touching windows: with [0.2,0.4] and
							// [0.4,0.6], time 0.45 has left the first but is already inside the
							// second.
							continue;
						}
					}
				
					inInterval = false;
					animator.SetFloat("AniSpeed", 1.0f);
				}
			}
			else
			{
				if (normalizedTime >= intervals[i].startNormalizedTime && normalizedTime <= intervals[i].endNormalizedTime)
				{
					inInterval = true;
					animator.SetFloat("AniSpeed", Random.Range(intervals[i].minSpeed, intervals[i].maxSpeed));
				}
			}
		}
	}
}
