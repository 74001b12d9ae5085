/*
 * Base behaviour for bridge joints and links that owns a Farseer rigidbody and exposes change,
 * manipulation, break and destroy actions. InitElement must run first: it resolves the controller
 * and the body and makes the body kinematic and gravity-free with the controller's drag.
 * EnableRigidbody later switches the body to dynamic with a mass from GetMass. DestroyElement and
 * OnDestroyEx call DeInitElement only after initialization, and isDestroying blocks a second
 * teardown until the object is disabled again.
 */
using UnityEngine;
using TordeRel;

public abstract class BridgeConstructionElement : InitializationBehaviour {
	protected Material[] initialMaterials;
	public bool IsBuildingUIElement = false;

	protected FarseerRigidbody farseerRigidbody;

	public BridgeController bridgeController;

	public enum ConstructionElementType { Joint, Link }

	public abstract BridgeConstructionElement.ConstructionElementType elementType { get; }

	public bool isDestroying = false;
	protected bool isInitialized = false;

	public CSAction elementChanged = new CSAction ();
	public CSAction elementManipulated = new CSAction (); // e.g. drag start or drag start at mouse or touch position
	public CSAction elementBroken = new CSAction ();
	public CSAction onDestroy = new CSAction();

	protected void CallElementChanged() {
		elementChanged.Invoke ();
	}
	
	public void CallElementManipulated() {
		elementManipulated.Invoke ();
	}

	protected abstract void DeInitElement ();

	public bool isBatchable { get; set; }

	protected override void OnDisableEx() {
		base.OnDisableEx ();
		isDestroying = false;
	}

	protected override void OnDestroyEx() {
		base.OnDestroyEx ();
		if (isInitialized)
			DeInitElement ();
	}

	public virtual void InitElement()
	{
		if (bridgeController == null)
			bridgeController = BridgeController.instance;
		if (farseerRigidbody == null)
			farseerRigidbody = GetComponent<FarseerRigidbody> ();

		farseerRigidbody.bodyType = FarseerPhysics.Dynamics.BodyType.Kinematic;
		farseerRigidbody.ignoreGravity = true;
		farseerRigidbody.linearDamping = bridgeController.RigidbodyDragStrength;

		isInitialized = true;
	}
	
	public virtual float GetMass() {
		return 1.0f;
	}
	
	public void EnableRigidbody(bool enable)
	{        
		// Does nothing unless the physics synchronizer is running, so a call made while it is
		// stopped has no effect and is not repeated later.
		if(!PhysicsSynchronizer.instance.running)
            return;

		bool isEnabled = IsDynamic ();

		if (isEnabled && enable || !isEnabled && !enable) //rigidbody is already in a state in which it needs to be, continuing would lead to a normal reinitialization
			return;

		farseerRigidbody.bodyType = enable ? FarseerPhysics.Dynamics.BodyType.Dynamic : FarseerPhysics.Dynamics.BodyType.Kinematic;

		if(enable)
        {
			float mass = GetMass();
			// A non-positive mass from GetMass falls back to 1, so 0 or -2 both give a mass of 1.
			farseerRigidbody.mass = mass > 0.0f ? mass : 1.0f;
        }
	}
	
	protected bool IsDynamic() {
 		return farseerRigidbody.bodyType == FarseerPhysics.Dynamics.BodyType.Dynamic;
	}

	public void DestroyElement(bool callOnDestroy = false) {
		if (isDestroying || !isInitialized)
			return;

		isDestroying = true;

		DeInitElement ();

		if (callOnDestroy && onDestroy != null)
			onDestroy.Invoke ();

		// While the simulation runs, the object is handed to
		// GlobalEntityInstantiator.DestroyOnEndOfFrame; otherwise
		// ObjectPoolController.DestroyImmediate runs at once.
		if (bridgeController != null && bridgeController.isSimulationRunning)
			GlobalEntityInstantiator.DestroyOnEndOfFrame (gameObject);
		else
			ObjectPoolController.DestroyImmediate(gameObject);
	}

}
