/*
 * Each animation state on this object's Animation component gets a random speed between
 * speedRange.x and speedRange.y when it starts.
 */
using UnityEngine;


public class AnimationRandomizer : MonoBehaviour
{

    public Vector2 speedRange = new Vector2(1, 1);


	// Use this for initialization
	void Start () {
        foreach (AnimationState state in gameObject.GetComponent<Animation>())
        {
            state.speed = Random.Range(speedRange.x, speedRange.y);            
        }
	}  
}
