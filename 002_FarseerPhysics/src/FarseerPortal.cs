using System.Collections;
using UnityEngine;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using System;
using System.Collections.Generic;

using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
// Farseer related helper functionalities
public static partial class PortalExtensions {

	//Unity Invoke alternative provided with components based on MonoBehaviour
	public static FarseerCoroutine Invoke(this MonoBehaviour caller, Action invokeAction, float time = 0){
		FarseerCoroutine coroutine = null;
		// A zero delay runs the action at once and returns null, so callers must handle a null
		// coroutine.
		if(time == 0f){
			invokeAction();
		}else{
			coroutine = new FarseerCoroutine(caller,FarseerInvokeAction(invokeAction, time));
			coroutine.Start();
		}
		return coroutine;
	}


	static IEnumerator FarseerInvokeAction(Action invokeCall, float time){
		// Waits in simulated physics time, not Unity's frame time, so the delay follows the
		// physics step rate.
		yield return new FarseerWaitForSeconds(time);
		invokeCall();
	}

	// Starts a FarseerCoroutine
	public static FarseerCoroutine StartFarseerCoroutine(this MonoBehaviour caller, IEnumerator e){
		FarseerCoroutine coroutine = new FarseerCoroutine(caller,e);
		coroutine.Start();
		return coroutine;
	}

	// return vector 2 contact point at index
	public static Vector2 GetContactPoint(this Contact contact, int index){
		Vector2 normal;
		Vector2Pair points;
		contact.GetContactInfo(out normal, out points);
		// Only indices 0 and 1 exist; any other index returns Vector2.zero instead of throwing.
		switch(index){
		case 0:
			return points.v1;
		case 1:
			return points.v2;
		default : 
			return Vector2.zero;
		}
	}

	//returns a contact normal as Vector2
	public static Vector2 GetContactNormal(this Contact contact){
		Microsoft.Xna.Framework.Vector2 normal;
		FixedArray2<Microsoft.Xna.Framework.Vector2> points;
		contact.GetWorldManifold(out normal, out points);

		return normal.ToUnityVector();
		
	}

	//x and y of Vector3 as Vector2
	public static Vector2 XY(this Vector3 v){
		return new Vector2(v.x,v.y);
	}

	//returns Vector3 from Vector2 x,y with z = 0
	public static Vector3 XYZ(this Vector2 v){
		return new Vector3(v.x,v.y,0f);
	}

	//x and z of Vector3 as Vector2
	public static Vector2 XZ(this Vector3 v){
		return new Vector2(v.x,v.z);
	}

	//Adds a Vector2 to a Vector3
	public static Vector3 Add(this Vector3 v, Vector2 v2){
		return new Vector3(v.x + v2.x,v.y + v2.y,v.z);
	}

	//return -1 for flipped and 1 for not flipped
	//flips Z on 0
	public static float ZFlipValue(this UnityEngine.Transform transform){
		// Compares the transform's local forward with world forward: a negative dot product means
		// the Z axis is flipped. Exactly perpendicular (dot 0) counts as not flipped.
		return Vector3.Dot(transform.rotation * new Vector3(0,0,1),Vector3.forward) < 0 ? -1:1;
	}

	// returns angle between 2 Vector2 A and B
	public static float GetAngle(this Vector2 A, Vector2 B){
		// Signed angle in degrees in the range -180 to 180; positive when B is counterclockwise
		// from A. Example: A=(1,0), B=(0,1) gives atan2(1,0) = 90.
		return Mathf.Atan2(A.Cross(B), Vector2.Dot(A, B)) * Mathf.Rad2Deg;
	}

	// Cross product of 2 Vector2 A and B
	public static float Cross(this Vector2 A, Vector2 B){
		// Z component of the 3D cross product; its sign gives the turn direction from A to B.
		return A.x*B.y - A.y*B.x;
	}

}

// Helper class to work with Vector2 Pairs
[Serializable]
public struct Vector2Pair{
	public Vector2 v1;
	public Vector2 v2;
	public Vector2Pair(Vector2 v1,Vector2 v2){
		this.v1 = v1;
		this.v2 = v2;
	}

	public Vector2Pair(FixedArray2<Microsoft.Xna.Framework.Vector2> pts){
		v1 = pts[0].ToUnityVector ();
		v2 = pts[1].ToUnityVector ();
	}
}


// Special Coroutine implementation 
// Lets you start,abort and observe coroutines
// also recognizes removal of attached monobehaviour
public class FarseerCoroutine : CustomYieldInstruction{
	public MonoBehaviour m;
	public IEnumerator e;
	public CustomYieldInstruction p;

	public FarseerCoroutine(MonoBehaviour caller, IEnumerator e){
		this.e = e;
		this.m = caller;
		this.p = null;
		this.running = false;
		this.aborted = false;
		// Registered with the synchronizer right away, but it counts as active only after Start is
		// called.
		PhysicsSynchronizer.instance.AddFarseerCoroutine(this);
	}

	public bool running{get;private set;}
	public bool aborted{get;private set;}

	// returns true if caller exists and is not aborted
	public override bool keepWaiting
	{
		get 
		{ 
			// The wait also ends when the owning MonoBehaviour is destroyed, because Unity's null
			// check on the destroyed object then succeeds.
			return m != null && !aborted;
		}
	}

	// starts the coroutine, expected to be called once
	public void Start(){
		this.running = true;
	}

	// stops the coroutine
	public void Abort(){
		this.running = false;
		this.aborted = true;
	}

	// returns coroutine activity of caller exists and is not aborted
	public bool Active(){
		return m != null && running && !aborted; 
	}
}

// yield wait for seconds class
public class FarseerWaitForSeconds : CustomYieldInstruction{

	private float callThreshold;

	public FarseerWaitForSeconds(float sec){
		// The deadline is fixed at construction: simulated time plus sec.
		this.callThreshold = PhysicsSynchronizer.instance.simulatedTime + sec;
	}

	// returns true until simulated time and seconds parameter are finished
	public override bool keepWaiting{get{ return PhysicsSynchronizer.instance.simulatedTime < callThreshold;}}
}

// yield wait for steps class
public class FarseerWaitSteps : CustomYieldInstruction{

	private float stepsThreshold;

	public FarseerWaitSteps(int steps){
		// The target step count is fixed at construction; zero steps finishes at once.
		this.stepsThreshold = PhysicsSynchronizer.instance.steps + steps;
	}

	// returns true until simulated steps and seconds parameter are finished
	public override bool keepWaiting{get{ return PhysicsSynchronizer.instance.steps < stepsThreshold;}}
}
