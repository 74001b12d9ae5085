/*
 * Models one bridge member between two joints in a physics bridge simulation. It registers with
 * the bridge controller and both joints in Init, and resolves its axial force once per physics
 * step. It turns that force into a smoothed break factor and breaks into a free rigid body when
 * the factor passes 1. While intact, a track link pushes vehicle wheels out of itself and hands
 * the reaction forces back to its joints. Collision impulses are shared out to the joints the same
 * way. PhysicsUpdate drives the per-step order, UpdateGeometryTransform keeps the rendered mesh
 * and collider on the joint segment, and DeInitElement returns the instance to its pre-init state.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using TordeRel.Math;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using UnityEngine;

public class BridgeLink : BridgeConstructionElement {
    /// <summary>
    /// Sequence number taken from a static counter in InitElement, so the first link initialised
    /// gets 1, the next 2, and so on.
    /// </summary>
    internal int _MyInstanceID;
    private Vehicles vehicles;

    protected float _length;

    [System.NonSerialized]
    public float Mass = 0;

    public bool isBroken { get; private set; }
    public bool IsTrack { get; private set; }

    private Vector2 _lastGeometryUpdatePosFrom = Vector2.zero;
    private Vector2 _lastGeometryUpdatePosTo = Vector2.zero;

    /// <summary>
    /// Axial force cached for the physics step stored in _lastForceUpdateSteps, so both joints
    /// asking in the same step share one computation.
    /// </summary>
    private Vector2 _lastForce = Vector2.zero;
    /// <summary>
    /// Exponentially smoothed ratio of squared force to squared break force; PhysicsUpdate breaks
    /// the link once it exceeds 1.
    /// </summary>
    private float _lastBreakFactor = 0.0f;
    private int _lastForceUpdateSteps = 0;

    /// <summary>
    /// Square of the per-type break force, stored squared so the break factor compares squared
    /// magnitudes without a square root.
    /// </summary>
    private float _cachedBreakForceSqr = 0;
    private float _lastBreakForce = 0;

    public CSAction validityChanged = new CSAction();

    private bool _isValid = false;
    public BridgeLinkType LinkType { get; protected set; }

    [SerializeField]
    private List<Renderer> scaleUCordRenderers = new List<Renderer>();
    /// <summary>
    /// Material instances gathered from scaleUCordRenderers in InitElement and destroyed in
    /// DeInitElement.
    /// </summary>
    private List<Material> scaleUCordMaterials = new List<Material>();

    private FarseerCollider farseerCollider;
    private static int _GlobalLinkInstantiateCount = 0;

    public float geometryScaleX { get; private set; }

    public float textureScaleU { get; private set; }

    public float lastBreakForce {
        get {
            return _lastBreakForce;
        }
        private set {
            _lastBreakForce = value;
        }
    }

    public bool isValid {
        get {
            return _isValid;
        }

        // Only a real change raises validityChanged and the change notifications, so setting the
        // same value twice is silent.
        set {
            if( _isValid == value ) {
                return;
            }
            _isValid = value;
            validityChanged.Invoke();
            SetChanged();
            CallElementChanged();
        }
    }

    public bool valid {
        get {
            return this.bridgeController != null && this.isInitialized;
        }
    }

    public override ConstructionElementType elementType {
        get {
            return ConstructionElementType.Link;
        }
    }

    /// <summary>
    /// Only sets a flag; the break itself runs in the next fixed-update callback, outside the
    /// collision callback that calls this.
    /// </summary>
    public void BreakAfterCollision() {
        this.shouldBreak = true;
    }

    #region InstanceInitialization

    protected BridgeJoint[] _joints = new BridgeJoint[2];

    public int MaterialTileCount = 1;
    public float MaterialTileWorldLength = 1;

    bool shouldBreak = false;

    /// <summary>
    /// Waits for base initialisation and for the Vehicles service, which ComputeWheelForces reads
    /// for wheel suspension friction.
    /// </summary>
    protected override System.Collections.IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll(
                    base.AwakeEx(),
                    GetService<Vehicles>(ref vehicles)
               );
    }

    void Instance_HandleFixedUpdate()
    {
        // The isBroken check stops a second Break when the flag is still set from an earlier
        // collision.
        if( this.shouldBreak && !this.isBroken )
            this.Break();
    }

    public override void InitElement() {
        // Guards against double subscription to the collision and fixed-update events when Init
        // calls this on an instance that is already initialised.
        if( this.isInitialized ) {
            return;
        }

        for( int i = 0; i < scaleUCordRenderers.Count; i++ ) {
            var renderer = scaleUCordRenderers[i];
            // Unity's Renderer.materials hands back per-renderer material instances, which is why
            // DeInitElement destroys each collected entry.
            var materials = renderer.materials;
            for( int j = 0; j < materials.Length; j++ ) {
                if( materials[j] != null ) {
                    this.scaleUCordMaterials.Add( materials[j] );
                }
            }
        }

        base.InitElement();

        _GlobalLinkInstantiateCount++;
        _MyInstanceID = _GlobalLinkInstantiateCount;
        this.geometryScaleX = 1;

        if( farseerCollider == null ) {
            farseerCollider = GetComponent<FarseerCollider>();
        }

        // These two subscriptions are undone in DeInitElement; the fixed-update one only while the
        // PhysicsSynchronizer singleton still exists.
        farseerRigidbody.AfterCollision += FarseerRigidbody_AfterCollision;
        PhysicsSynchronizer.instance.HandleFixedUpdate += Instance_HandleFixedUpdate;

    }

    /// <summary>
    /// Unregisters the link, drops both event handlers and resets every field to its starting
    /// value, including isInitialized, so InitElement and Init can run again on this same instance.
    /// </summary>
    protected override void DeInitElement() {
        if( this.bridgeController != null ) {
            this.bridgeController.UnregisterLink(this);
        }

        if( farseerRigidbody != null ) {
            farseerRigidbody.AfterCollision -= FarseerRigidbody_AfterCollision;
        }
        if( TordeRel.SingletonInitializationBehaviour<PhysicsSynchronizer>.DoesSingletonInstanceExist() ) {
            PhysicsSynchronizer.instance.HandleFixedUpdate -= Instance_HandleFixedUpdate;
        }
        for (int i = 0; i < scaleUCordMaterials.Count; i++) {
            Destroy(scaleUCordMaterials[i]);
        }

        _lastForce = Vector2.zero;
        _lastBreakFactor = 0.0f;
        _lastForceUpdateSteps = 0;
        _cachedBreakForceSqr = 0.0f;
        _lastBreakForce = 0.0f;

        _isValid = false;

        this.shouldBreak = false;
        this.isBroken = false;
        this.IsTrack = false;
        LinkType = default(BridgeLinkType);
        this.geometryScaleX = 0;
        this.textureScaleU = 0;
        this._joints[0] = default(BridgeJoint);
        this._joints[1] = default(BridgeJoint);
        this._length = 0;
        this.Mass = 0;
        this.MaterialTileCount = 1;
        this.MaterialTileWorldLength = 1;

        _lastGeometryUpdatePosFrom = Vector2.zero;
        _lastGeometryUpdatePosTo = Vector2.zero;

        this.isBroken = false;
        this.isInitialized = false;
    }

    #endregion

    #region public methods

    public override float GetMass() {
        return this.Mass;
    }

    /// <summary>
    /// Average of the two joint velocities, e.g. (2,0) and (0,2) give (1,1); it needs both joints
    /// attached.
    /// </summary>
    public Vector2 GetVelocity() {
        return (_joints[0].GetVelocity() + _joints[1].GetVelocity()) * 0.5f;
    }

    #endregion

    #region private methods
    /// <summary>
    /// A link with no controller counts as batchable; otherwise the controller's batchableLinks
    /// setting decides.
    /// </summary>
    private bool _GetIsBatchable() {
        if( !this.bridgeController ) {
            return true;
        }
        if( this.bridgeController.batchableLinks ) {
            return true;
        }
        return false;
    }

    #endregion

    #region public methods

    #region Initialization

    /// <summary>
    /// Order matters here: joints must be stored before UpdateLength, and the length before Mass,
    /// which is per-type mass times length. Then the link attaches to both joints as slot 0 and 1
    /// and registers with the controller. Last come validity, the collision layer and the cached
    /// break force.
    /// </summary>
    public void Init(BridgeLinkType type, BridgeJoint jointFrom, BridgeJoint jointTo, BuildTrackMode trackMode, bool isBuildingUI, bool setInvalid = false) {
        this.InitElement();
        
        this.IsBuildingUIElement = isBuildingUI;
        // Wood is always replaced by Steel here, so the Wood branch in GetCosts is only
        // reached if LinkType is set some other way.
        if (type == BridgeLinkType.Wood) {
            UnityEngine.Debug.Log("Found Wood tile!", this);
            type = BridgeLinkType.Steel;
        }
        this.LinkType = type;
        this.isBatchable = _GetIsBatchable();

        if( jointFrom == null || jointTo == null ) {
            Debug.LogError( "Null pointer joints" );
        }

        this._joints[0] = jointFrom;
        this._joints[1] = jointTo;

        this.UpdateLength();
        this.Mass = bridgeController.GetMass(type) * this._length;

        jointFrom.AttachLink( this, 0 );
        jointTo.AttachLink( this, 1 );

        this.bridgeController.RegisterLink( this );

        this.IsTrack = trackMode == BuildTrackMode.yes;

        if ( isBuildingUI ) {
            // Building-UI previews can start invalid through setInvalid; simulation links are
            // always valid.
            this.isValid = !setInvalid;
        } else {           
            this.isValid = true;
        }

        SwapCollisionLayer( false );

        var breakFactor = this.bridgeController.GetBreakForce( this.LinkType );
        // Break force B is stored as B squared, e.g. B = 100 gives 10000, so ComputeBreakFactor
        // yields (|F| / B) squared.
        this._cachedBreakForceSqr = breakFactor * breakFactor;

        SetChanged();
        CallElementChanged();

        
    }

    /// <summary>
    /// _length is the rest length used for force, mass and cost; it is left unchanged if either
    /// joint is missing.
    /// </summary>
    public void UpdateLength() {
        var fromJoint = this._joints[0];
        var toJoint = this._joints[1];

        if( fromJoint != null && toJoint != null ) {
            this._length = (fromJoint.GetCurrentPos() - toJoint.GetCurrentPos()).magnitude;
        }
    }

    public void UpdateColliderShape() {
        if( this.farseerCollider != null && this.farseerCollider.isInitialized ) {
            this.farseerCollider.UpdateShape();
        }
    }

    /// <summary>
    /// Intact links collide only when they are track links; broken links use a layer chosen by the
    /// controller's broken-link precision. An unmatched precision value leaves layer 0.
    /// </summary>
    public void SwapCollisionLayer(bool broken) {
        if( this.bridgeController == null ) {
            return;
        }

        int layerID = 0;
        if( broken ) {
            switch( this.bridgeController.brokenLinkCollisionPrecision ) {
                case BridgeController.CollisionPrecision.high:
                    layerID = LayerMask.NameToLayer( "Broken_Link_HQ" );
                    break;
                case BridgeController.CollisionPrecision.low:
                    layerID = LayerMask.NameToLayer( "Broken_Link_LQ" );
                    break;
                case BridgeController.CollisionPrecision.disabled:
                    layerID = LayerMask.NameToLayer( "Link_No_Collision" );
                    break;
            }
        } else {
            if( IsTrack ) {
                layerID = LayerMask.NameToLayer( "Intact_Link_Track" );
            } else {
                layerID = LayerMask.NameToLayer( "Link_No_Collision" );
            }
        }

        this.gameObject.layer = layerID;
        // Collision masks can only be refreshed on an initialised collider; before that the new
        // layer just stays on the GameObject.
        if( this.farseerCollider.isInitialized ) {
            this.farseerCollider.UpdateCollisionMasks();
        }
    }
    #endregion
    /// <summary>
    /// Saves the joints' original positions, not their current positions under load.
    /// </summary>
    public BridgeLinkSaveData GetSaveData() {
        BridgeLinkSaveData linkSaveData = new BridgeLinkSaveData() {
            linkType = LinkType,
            posFrom = this.GetJoint( 0 ).GetOriginalPos(),
            posTo = this.GetJoint( 1 ).GetOriginalPos(),
            isTrack = IsTrack ? BuildTrackMode.yes : BuildTrackMode.no
        };
        return linkSaveData;
    }

    #region Geometry methods

    /// <summary>
    /// Tests each segment's endpoints against the other segment, because _DoesOverlap only checks
    /// the first pair's endpoints.
    /// </summary>
    public bool DoesOverlap(Vector2 posFrom, Vector2 posTo)  {
        var linkPosFrom = this.GetJoint(0).GetOriginalPos();
        var linkPosTo = this.GetJoint(1).GetOriginalPos();

        return _DoesOverlap( linkPosFrom, linkPosTo, posFrom, posTo)
            || _DoesOverlap( posFrom, posTo, linkPosFrom, linkPosTo);
    }

    private bool _DoesOverlap(Vector2 linkPosFrom, Vector2 linkPosTo, Vector2 posFrom, Vector2 posTo) {
        if( this.bridgeController == null) {
            return false;
        }

        // Positions compared exactly; two links sharing both endpoints in either order count as
        // overlapping.
        var sharesPositionFrom = (posFrom == linkPosFrom || posTo == linkPosFrom);
        var sharesPositionTo = (posFrom == linkPosTo || posTo == linkPosTo);

        if( sharesPositionFrom && sharesPositionTo ) {
            return true;
        }

       
        var linkOrigin = linkPosTo - linkPosFrom;
        var otherOrigin = posTo - posFrom;
        var angle = Vector2.Angle(linkOrigin, otherOrigin);
        // Folds the 0 to 180 degree angle into 0 to 90 so direction doesn't matter, e.g. 170
        // becomes 10; only nearly parallel segments get the proximity test.
        angle = Mathf.Min(angle, 180 - angle);

        if(angle < this.bridgeController.MinOverlappingLinkAngle) {
            if( !sharesPositionFrom && this._IsPositionNearLink(linkPosFrom, posFrom, posTo)) {
                return true;
            }
            if( !sharesPositionTo && this._IsPositionNearLink(linkPosTo, posFrom, posTo)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds an affine frame whose x axis is the unnormalised segment and whose y axis is its
    /// perpendicular of the same length. Local x in [0,1] then means the point projects inside the
    /// segment. Example: segment (0,0) to (2,0), point (1,0.5) gives local (0.5,-0.25), distance
    /// 0.25 * 2 = 0.5.
    /// </summary>
    private bool _IsPositionNearLink(Vector2 pos, Vector2 posFrom, Vector2 posTo) {
        var localToWorld = Matrix4x4.identity;

        var xUnitVector = posTo - posFrom;
        localToWorld.SetColumn(0, xUnitVector);
        localToWorld.SetColumn(1, new Vector2(xUnitVector.y, -xUnitVector.x));
        
        localToWorld.SetColumn(3, posFrom);
        localToWorld[3, 3] = 1;

        var worldToLocal = localToWorld.inverse;
        var localPos = worldToLocal.MultiplyPoint3x4(pos);

        if( localPos.x < 0 || localPos.x > 1 ) {
            return false;
        }

        var distance = Mathf.Abs( localPos.y ) * xUnitVector.magnitude;
        var nearLink = distance < this.bridgeController.MinOverlappingLinkJointDistance;
        
        return nearLink;
    }

    /// <summary>
    /// Maps a plane position into a frame with its origin at joint 0 and unit axes along and across
    /// the link, so local x is distance along the link.
    /// </summary>
    private Vector2 TransformToLocalCoords(Vector2 v) {
        Matrix4x4 localToWorld = _GetLocalUnitMatrix();
        Matrix4x4 worldToLocal = localToWorld.inverse;

        var t = worldToLocal.MultiplyPoint3x4(v);
        return t;
    }

    #endregion

    #region Physics methods

    /// <summary>
    /// Per-step order: smooth the break factor, then apply wheel forces for intact track links,
    /// then break or move the geometry, then notify listeners. Broken links only get gravity scaled
    /// by mass and a velocity limit.
    /// </summary>
    public void PhysicsUpdate() {
        if( this.bridgeController == null) {
            Debug.LogError("bc null");
            return;

        }
        if( !isBroken ) {
            _UpdateLastBreakFactor();
            if(IsTrack) {
                var localToWorld = _GetLocalWorldUnitMatrix();
                var worldToLocal = localToWorld.inverse;

                var linkLengthSqr = GetLengthSqr();
                // Column 1 of the local frame is the link normal; it is turned into plane
                // coordinates here and reused for every wheel in ComputeWheelForces.
                var linkNormal = BridgeController.WorldToPlaneCoord(localToWorld.GetColumn(1)).normalized;
                var previousLinkVelocity = GetVelocity();

                ComputeWheelForces(ref localToWorld, ref worldToLocal, linkLengthSqr, ref linkNormal, ref previousLinkVelocity);

            }
        } else {
            var brokenGravitation = this.bridgeController.GetGravityForAcceleration() * this.Mass;            
            this.farseerRigidbody.ApplyForce(BridgeController.PlaneToWorldCoord(brokenGravitation).XY());
            this.bridgeController.LimitVelocity(farseerRigidbody);
        }

        // After Break the joints are null, so this block is skipped for broken links and the
        // geometry follows the free rigid body instead.
        if( this.isInitialized && this._joints[0] != null && this._joints[1] != null ) {
            if( this.GetBreakFactor() > 1 ) {
                this.Break();
            } else {
                this.UpdateGeometryTransform();
            }
        }

        SetChanged();
        CallElementChanged();
    }
    
    /// <summary>
    /// For each wheel with a rigid body whose projection falls on this link, optionally pushes it
    /// out of the link. A wheel touching the track then gets a spring force along the normal plus
    /// damping of its normal speed relative to the link. An opposite share, reduced by
    /// BridgeStabilityFactor, is split between the two joints.
    /// </summary>
    private void ComputeWheelForces(ref Matrix4x4 localToWorld, ref Matrix4x4 worldToLocal, float linkLengthSqr, ref  Vector2 linkNormal, ref Vector2 linkVelocity) {
        var vehicleWheels = bridgeController.vehicleWheels;

        for (int i = 0; i < vehicleWheels.Count; i++) {
            var vehicleWheel = vehicleWheels[i];
            var wheelRigidbody = vehicleWheel.GetComponent<FarseerRigidbody>();
            if (wheelRigidbody == null) {
                continue;
            }

            var previousLocalWheelPosition = GetPreviousLocalWheelPosition(worldToLocal, vehicleWheel);
            var localWheelPosition = GetLocalWheelPosition(worldToLocal, wheelRigidbody);

            // Sign-preserving square, compared with the squared link length so the bound test
            // needs no square root.
            var squaredWheelX = Mathf.Sign(localWheelPosition.x) * (localWheelPosition.x * localWheelPosition.x);
            bool wheelIsNotToTheLeft = localWheelPosition.x >= 0;
            bool wheelIsNotToTheRight = squaredWheelX <= linkLengthSqr;

            if (wheelIsNotToTheLeft && wheelIsNotToTheRight) {
                if (bridgeController.preventsWheelsFromPassingThroughTracks) {                   
                    var didPreventWheelFromPassingThroughLink = PreventWheelFromPassingThroughLink(wheelRigidbody, vehicleWheel.Radius, previousLocalWheelPosition, localWheelPosition, linkNormal, linkVelocity);
                    if (didPreventWheelFromPassingThroughLink) {
                        // We need to update the relative position as it has now been synchronized to the (possibly directly) changed rigidbody position
                        localWheelPosition = GetLocalWheelPosition(worldToLocal, wheelRigidbody);
                    }
                }

                var bridgePenetration = vehicleWheel.GetBridgeTrackPenetrationForce(Mathf.Abs(localWheelPosition.y));
                var hadGroundContact = bridgePenetration > 0;
                // OR-ed in, so contact with any link during the step marks the wheel as touching
                // the bridge.
                vehicleWheel.hasBridgeGroundContact |= hadGroundContact;
                if (hadGroundContact) {
                    // Apply Suspension force to rigidbody; damping depending on relative velocity between wheel and track
                    var localWheelVelocity = BridgeController.WorldToPlaneCoord(wheelRigidbody.velocity);
                    var relativeLocalWheelVelocity = localWheelVelocity - linkVelocity;
                    var normalRelativeWheelSpeed = Vector2.Dot(relativeLocalWheelVelocity, linkNormal);
                    var frictionOrientation = BridgeController.PlaneToWorldCoord(linkNormal) * normalRelativeWheelSpeed * -vehicles.wheelSuspensionFriction;
                    
                    vehicleWheel.groundContactNormal = linkNormal * Mathf.Sign(localWheelPosition.y);
                    vehicleWheel.groundContactCollision.hasContact = false;

                    // Penetration takes the sign of the wheel's side of the link, so the
                    // suspension force points away from the link on that side.
                    bridgePenetration *= Mathf.Sign(localWheelPosition.y);
                    var suspensionOrientation = (Vector3)(localToWorld.GetColumn(1) * bridgePenetration) * 2;
                    var vehicleMassPerWheel = vehicleWheel.GetVehicleMassPerWheel();

                    var forceOnVehicle = (suspensionOrientation + frictionOrientation) * vehicleMassPerWheel;
                    wheelRigidbody.ApplyForce(forceOnVehicle.XY());

                    vehicleWheel.bridgeLinkNormalForce = forceOnVehicle.magnitude;

                    //Split wheel force at position between joints
                    var relativeX = squaredWheelX / linkLengthSqr;

                    var forceFrom = -suspensionOrientation * vehicleWheel.GetVehicleBridgeMassPerWheel() / bridgeController.BridgeStabilityFactor;
                    var forceFromJointAcceleration = forceFrom * relativeX;
                    var forceToJointAcceleration = forceFrom * (1 - relativeX);

                    GetJoint(0).AddForce_world(forceToJointAcceleration);
                    GetJoint(1).AddForce_world(forceFromJointAcceleration);
                }
            }
        }
    }
    
    /// <summary>
    /// Both wheel helpers halve the transformed point, so previous and current positions are in the
    /// same scale for the side comparison.
    /// </summary>
    private Vector2 GetPreviousLocalWheelPosition(Matrix4x4 worldToLocal, VehicleWheel vehicleWheel) {
        var previousPosition = worldToLocal.MultiplyPoint3x4(vehicleWheel.previousPosition) / 2;
        return previousPosition;
    }
    
    private Vector2 GetLocalWheelPosition(Matrix4x4 worldToLocal, FarseerRigidbody wheelRigidbody) {
        var wheelPosition = worldToLocal.MultiplyPoint3x4(wheelRigidbody.position) / 2;
        return wheelPosition;
    }

    /// <summary>
    /// Corrects a wheel that passed through or intersects the link by moving it back along the link normal
    /// and cancelling its velocity component along that normal.
    /// </summary>
    /// <param name="wheelRigidbody">Wheel rigidbody to be corrected</param>
    /// <param name="previousLocalWheelPosition">Relative position of wheel in the previous frame</param>
    /// <param name="localWheelPosition">Relative position of wheel</param>
    /// <returns>Whether the wheel position was corrected</returns>
    private bool PreventWheelFromPassingThroughLink(FarseerRigidbody wheelRigidbody, float wheelRadius, Vector2 previousLocalWheelPosition, Vector2 localWheelPosition, Vector2 linkNormal, Vector2 linkVelocity) {
        // A change of sign in local y between steps means the wheel centre crossed the link line
        // during the step.
        var wheelPassedThroughLink = Mathf.Sign(previousLocalWheelPosition.y) != Mathf.Sign(localWheelPosition.y);
        if (wheelPassedThroughLink) {
            FixPenetration(wheelRigidbody, wheelRadius, linkNormal, previousLocalWheelPosition, localWheelPosition, linkVelocity);
            return true;
        }

        // Minimum clearance is the wheel radius reduced by maxPassThroughRadiusRatio, e.g. ratio
        // 0.25 and radius 0.4 give 0.3. Then |y| = 0.1 needs a 0.2 correction.
        var linkRadius = (1 - bridgeController.maxPassThroughRadiusRatio) * wheelRadius;
        var penetrationDistance = linkRadius - Mathf.Abs(localWheelPosition.y);
        var needsPenetrationFix = penetrationDistance > 0;
        if (needsPenetrationFix) {
            FixIntersection(wheelRigidbody, linkNormal, localWheelPosition, linkVelocity, linkRadius);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Offset is minus the current local y minus the movement sign times the radius. Example: y
    /// went from 0.2 to -0.1 with radius 0.3, so the sign is -1 and the offset is 0.1 + 0.3 = 0.4
    /// along the normal, back toward the side the wheel came from.
    /// </summary>
    private void FixPenetration(FarseerRigidbody wheelRigidbody, float wheelRadius, Vector2 linkNormal, Vector3 previousLocalWheelPosition, Vector3 localWheelPosition, Vector2 linkVelocity) {
        var movementSign = Mathf.Sign(localWheelPosition.y - previousLocalWheelPosition.y);
        var valueToLinkThickness = - localWheelPosition.y;
        var valueFromLinkThickness = - movementSign * wheelRadius;
        var offset = valueToLinkThickness + valueFromLinkThickness;

        var normal3d = BridgeController.PlaneToWorldCoord(linkNormal);
        wheelRigidbody.position += offset * normal3d.XY();

        CancelNormalVelocityComponent(wheelRigidbody, linkVelocity, movementSign * normal3d);
    }

    private void FixIntersection(FarseerRigidbody wheelRigidbody, Vector2 linkNormal, Vector2 localWheelPosition, Vector2 linkVelocity, float minimumDistance) {
        var valueToLinkThickness = minimumDistance - Mathf.Abs(localWheelPosition.y);
        var normal3d = BridgeController.PlaneToWorldCoord(linkNormal) * Mathf.Sign(localWheelPosition.y);
        // Pushes the wheel out along the normal on its own side by the missing clearance plus
        // 0.01, so the next step doesn't still find it inside.
        wheelRigidbody.position += (valueToLinkThickness + 0.01f) * normal3d.XY();

        CancelNormalVelocityComponent(wheelRigidbody, linkVelocity, normal3d);
    }

    /// <summary>
    /// Removes only the part of the wheel velocity along the normal, measured relative to the link,
    /// and keeps the tangential part plus the link's own velocity.
    /// </summary>
    private static void CancelNormalVelocityComponent(FarseerRigidbody wheelRigidbody, Vector2 linkVelocity, Vector3 normal3d) {
        Vector2 linkVelocity2d = new Vector2(linkVelocity.x, linkVelocity.y);

        var relativeVelocity = wheelRigidbody.velocity - linkVelocity2d;
        var normalVelocityComponent = Vector3.Project(relativeVelocity, normal3d).XY();
        var tangentVelocityComponent = relativeVelocity - normalVelocityComponent;
        wheelRigidbody.velocity = tangentVelocityComponent + linkVelocity2d;
    }

    /// <summary>
    /// Plays the collision sound for every contact, even on broken links. For intact links, each
    /// contact point within the link span sends its impulse to the joints and the rigid body moves
    /// nothing itself.
    /// </summary>
    private void FarseerRigidbody_AfterCollision(Fixture fixtureA, Fixture fixtureB, Contact contact, ContactVelocityConstraint impulse) {
        if (bridgeController == null) {
            return;
        }

        if (bridgeController != null) {
            bridgeController.PlayCollisionSound(this, "LinkCollision");
        }

        if (isBroken) {
            return;
        }

        var localToWorld = _GetLocalWorldUnitMatrix();
        
        var linkLengthSqr = GetLengthSqr();

        FarseerRigidbody mainBody = (fixtureA.UserData as FarseerCollider).farseerRigidbody;
        Matrix4x4 mainBodyToWorld = mainBody.GetTranformationMatrix();

        Vector2 from = Vector2.zero;
        Vector2 to = Vector2.zero;

        for( int i = 0; i < impulse.pointCount; i++ ) {
            var constraintPoint = impulse.points[i];
            var normalImpulse = constraintPoint.normalImpulse / constraintPoint.normalMass;
            // Normal impulse per unit mass is damped by a power, e.g. a reduction of 2 turns 9
            // into 3, and then scaled by the mass again.
            normalImpulse = Mathf.Pow(normalImpulse, 1 / bridgeController.bridgeCollisionImpactReduction);
            var impulse_world = FarseerVectorHelper.ToUnityVector(impulse.normal) * normalImpulse * constraintPoint.normalMass;

            // The sign is flipped when this callback's fixtureA is the contact's FixtureA, so the
            // result depends on which side of the contact the link fixture sits.
            if (contact.FixtureA == fixtureA) {
                impulse_world *= -1;
            }

            var contactPoint = contact.GetContactPoint(i);

            var contactPointInBridgePlane = BridgeController.WorldToPlaneCoord(mainBodyToWorld.inverse.MultiplyPoint(contactPoint));
            var squaredX = Mathf.Sign(contactPointInBridgePlane.x) * (contactPointInBridgePlane.x * contactPointInBridgePlane.x);
            bool contactPointIsNotToTheLeft = contactPointInBridgePlane.x >= 0;
            bool contactPointIsNotToTheRight = squaredX <= linkLengthSqr;
            if (contactPointIsNotToTheLeft && contactPointIsNotToTheRight) {
                Vector3 xUnitVector = localToWorld.GetColumn(0);

                var impulseOnTangent = Vector3Helper.Project(impulse_world, xUnitVector).XY();
                var impulseOnNormal = impulse_world - impulseOnTangent;

                // The normal part is split by the squared position ratio, as in
                // ComputeWheelForces: from goes to joint 1, to goes to joint 0. The tangential
                // part is shared evenly.
                var relative = squaredX / linkLengthSqr;
                from += impulseOnNormal * relative;
                to += impulseOnNormal * (1 - relative);

                from += impulseOnTangent * 0.5f;
                to += impulseOnTangent * 0.5f;
            }
        }
        GetJoint(0).AddImpulse_world(to / bridgeController.BridgeStabilityFactor);
        GetJoint(1).AddImpulse_world(from / bridgeController.BridgeStabilityFactor);
    }
    #endregion
    #region Renderer methods

    /// <summary>
    /// Always records the U scale in textureScaleU; material instances are only touched for
    /// non-batchable links, which avoids creating per-link materials for batched ones.
    /// </summary>
    protected void _ScaleRenderObjUCoord(Renderer renderObj, float scaleU) {
        this.textureScaleU = scaleU;

        if (isBatchable) {
            return;
        }

        foreach( var m in renderObj.materials ) {
            _ScaleMaterialUCoord( m, scaleU );
        }
    }

    protected void _ScaleMaterialUCoord(Material material, float scaleU) {
        var textureScale = material.mainTextureScale;
        textureScale.x = scaleU;
        material.mainTextureScale = textureScale;
    }

    #endregion

    #region Update methods

    /// <summary>
    /// Uses the joints' rigid-body positions, then exposes the resulting x scale through
    /// geometryScaleX.
    /// </summary>
    public void UpdateGeometryTransform() {
        var from = this.GetJoint( 0 ).GetCurrentRigidbodyPos();
        var to = this.GetJoint( 1 ).GetCurrentRigidbodyPos();
        this.UpdateGeometryTransform( from, to );
        geometryScaleX = transform.localScale.x;
    }

    /// <summary>
    /// Unless force is set, skips the update when both ends moved less than epsilon since the last
    /// stored update; track links use a fixed 0.01. A forced update doesn't refresh the stored
    /// positions.
    /// </summary>
    public void UpdateGeometryTransform(Vector2 from, Vector2 to, bool force = false) {
        this.InitElement();

        if( !force ) {
            float epsilon = bridgeController.struttingTransformUpdateMoveEpsilon;
            if (IsTrack) {
                epsilon = 0.01f;
            }

            if (Vector2.Distance(from, _lastGeometryUpdatePosFrom) < epsilon) {
                if( Vector2.Distance(to, _lastGeometryUpdatePosTo) < epsilon ) {
                    return;
                }
            }
            _lastGeometryUpdatePosFrom = from;
            _lastGeometryUpdatePosTo = to;
        }

        var lengthVector = to - from;
        var newLength = lengthVector.magnitude;
        // Comes out as the vector's angle in degrees, e.g. (1,1) gives 45.
        var newRotation = -Mathf.Rad2Deg * Mathf.Atan2(-lengthVector.y, lengthVector.x);

        // Texture repeat is the length rounded to whole tiles, divided by the tile count. Example:
        // length 3.7, tile length 1 and tile count 2 give 4 / 2 = 2.
        var modDistanceFloat = (float) Mathf.RoundToInt(newLength / MaterialTileWorldLength) / (float) MaterialTileCount;
        _ScaleRenderObjUCoord(GetComponentInChildren<Renderer>(true), modDistanceFloat);

        var positionToLinkThickness = BridgeController.PlaneToWorldCoord(from);
        farseerRigidbody.SetPositionAndRotation(positionToLinkThickness, newRotation);
        // Before the rigid body is initialised, the transform is set directly so the mesh is still
        // placed correctly.
        if (!farseerRigidbody.isInitialized) {
            transform.position = positionToLinkThickness;
            transform.rotation = Quaternion.Euler(0, 0, newRotation);
        }

        // The mesh is scaled to twice the world length, matching the halved local wheel
        // coordinates used elsewhere.
        transform.localScale = new Vector3( newLength * 2.0f, transform.localScale.y, transform.localScale.z );
    }

    #endregion

    /// <summary>
    /// Sag amount for a link shorter than its rest length, e.g. rest 3 and current 2.4 give 0.3;
    /// intact links that are stretched or broken links give 0.
    /// </summary>
    public float ComputeParabolaStrength() {
        if( this.isBroken ) {
            return 0.0f;
        }

        var lengthDiff = this._length - this.GetLength();
        if( lengthDiff > 0 ) {
            return lengthDiff * 0.5f;
        }

        return 0.0f;
    }

    public void Break() {
        if( this.bridgeController == null ) {
            return;
        }

        AudioController.Play( "LinkBreak", transform );

        this.EnableRigidbody( true );
        // The velocity must be read from the joints before DetachJoints clears them; the free body
        // starts with their average.
        this.farseerRigidbody.velocity = BridgeController.PlaneToWorldCoord( ( this.GetJoint( 0 ).GetVelocity() + this.GetJoint( 1 ).GetVelocity() ) * 0.5f ).XY();

        this.DetachJoints();
        
        this.SwapCollisionLayer( true );

        float maxTorque = 0.2f;
        // Spin is drawn from the synchronizer's shared random source within plus or minus 0.2.
        this.farseerRigidbody.ApplyTorque( RandomExtensions.Range( PhysicsSynchronizer.instance.random, -maxTorque, maxTorque ) );

        this.isBroken = true;
        if( this.elementBroken != null ) {
            this.elementBroken.Invoke();
        }
        this.bridgeController._NotifyBridgeLinkBroken( this );
    }

    /// <summary>
    /// Detaches this link from each attached joint and clears both slots, so later joint lookups on
    /// this link return null.
    /// </summary>
    public void DetachJoints() {
        for( int i = 0; i < 2; i++ ) {
            BridgeJoint joint = this._joints[i];
            if( joint != null ) {
                joint.DetachLink(this);
            }
            this._joints[i] = null;
        }
    }

    public BridgeJoint GetJoint(int index) {
        return this._joints[index];
    }
    
    public Vector2 GetJointPosition(int index) {
        return this._joints[index].GetCurrentPos();
    }

    public Vector2 GetLengthVector() {
        return this.GetJointPosition(1) - this.GetJointPosition(0);
    }

    /// <summary>
    /// Broken links have no joints, so they report the stored rest length instead.
    /// </summary>
    public float GetLength() {
        if( this.isBroken) {
            return this._length;
        }

        return this.GetLengthVector().magnitude;
    }

    public float GetLengthSqr() {
        if( this.isBroken ) {
            return this._length;
        }

        return this.GetLengthVector().sqrMagnitude;
    }

    /// <summary>
    /// The force is recomputed at most once per physics step. Joint 0 gets the negated force and
    /// joint 1 gets it as computed, along the direction from joint 0 to joint 1. An unknown joint
    /// logs an error and gets zero.
    /// </summary>
    public Vector2 GetForce(BridgeJoint joint) {
        if( this.bridgeController == null) {
            return Vector2.zero;
        }
        if( _lastForceUpdateSteps< PhysicsSynchronizer.instance.steps) {
            _lastForce = this._ComputeForce();
            _lastForceUpdateSteps= PhysicsSynchronizer.instance.steps;
        }
        
        var index = this._GetJointIndex(joint);
        if( index < 0 ) {
            Debug.LogError("invalid joint in GetForce");
            return new Vector2(0, 0);
        }
        if( index == 0 ) {
            return -_lastForce;
        } else {
            return _lastForce;
        }
    }

    private Vector2 _ComputeForce() {
        if( isBroken ) {
            return new Vector2(0, 0);
        }
        
        var lengthVector = this.GetLengthVector();
        var length = lengthVector.magnitude;
        // Zero length has no direction, so zero force is returned; the error is logged for every
        // link type except cables.
        if( length == 0 ) {
            if( LinkType != BridgeLinkType.Cable ) {
                Debug.LogError("Link with length 0");
            }
            return Vector2.zero;
        }
         
        float force = bridgeController.ComputeLinkForce(LinkType, this._length, length);
        Vector2 forceDir = lengthVector / length;
        return forceDir * force;
    }

    private int _GetJointIndex(BridgeJoint joint) {
        if( joint == this._joints[0] ) {
            return 0;
        } else if( joint == this._joints[1] ) {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Weighted running average with weight n on the old value, e.g. n = 3, old 0.5, new 1.5 gives
    /// (1.5 + 1.5) / 4 = 0.75. It resets to 0 while the simulation is stopped.
    /// </summary>
    private void _UpdateLastBreakFactor() {
        if( this.bridgeController.isSimulationRunning ) {
            this.ComputeBreakFactor();
            var n = this.bridgeController.LinkForceSmoothFactor;
            this._lastBreakFactor = ( this._lastBreakFactor * n + this.lastBreakForce ) / (n + 1);
        } else {
            this._lastBreakFactor = 0;
        }
    }

    /// <summary>
    /// Ratio of squared force to squared break force, e.g. force 150 and break force 100 give 2.25;
    /// it is 0 once joint 0 is gone.
    /// </summary>
    public void ComputeBreakFactor() {
        var joint = this.GetJoint(0);
        if( joint == null ) {
            this.lastBreakForce = 0;
            return;
        }
        this.lastBreakForce = this.GetForce(joint).sqrMagnitude / this._cachedBreakForceSqr;
    }

    public float GetBreakFactor() {
        return this._lastBreakFactor;
    }

    /// <summary>
    /// Cost is the per-type rate times rest length plus 1, rounded, then cut down to a multiple of
    /// 50 by integer division. Example: rate 100, length 2.3 gives 330, 330 / 50 = 6, and 6 * 50 =
    /// 300.
    /// </summary>
    internal int GetCosts() {
        if( this.bridgeController == null ) {
            return 0;
        }

        float concreteCosts = 0.0f;
        switch( this.LinkType ) {
            case BridgeLinkType.Wood:
                concreteCosts = this.bridgeController.Wood_Costs;
                break;
            case BridgeLinkType.Steel:
                concreteCosts = this.bridgeController.Steel_Costs;
                break;
            case BridgeLinkType.Cable:
                concreteCosts = this.bridgeController.Cable_Costs;
                break;
        }

        return Mathf.RoundToInt( concreteCosts * ( this._length + 1 ) ) / 50 * 50;
    }

    /// <summary>
    /// True when the position lies along the link from joint 0 to its current length, within radius
    /// across it, with 0.01 tolerance on each bound.
    /// </summary>
    public bool IsPositionBlocked( Vector2 pos, float radius) {
        var p = TransformToLocalCoords(pos);
        var epsilon = 0.01f;
        if( p.x >= - epsilon && p.x < this.GetLength() + epsilon && Mathf.Abs( p.y ) <= radius + epsilon ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Matches a saved link in either direction, comparing against current joint positions.
    /// </summary>
    internal bool Approximates( BridgeLinkSaveData linkSaveData ) {
        var selfFrom = this.GetJoint( 0 ).GetCurrentPos();
        var selfTo = this.GetJoint( 1 ).GetCurrentPos();
        var posFrom = linkSaveData.posFrom;
        var posTo = linkSaveData.posTo;

        return BridgeController.AreJointPositionsTheSame( selfFrom, posFrom ) && BridgeController.AreJointPositionsTheSame( selfTo, posTo )
            || BridgeController.AreJointPositionsTheSame( selfFrom, posTo ) && BridgeController.AreJointPositionsTheSame( selfTo, posFrom );
    }

    /// <summary>
    /// 3D frame at joint 0 with a unit x axis along the link and z out of the plane. Its y axis is
    /// x cross z, so a link along +x has the normal (0,-1,0).
    /// </summary>
    private Matrix4x4 _GetLocalWorldUnitMatrix() {
        Matrix4x4 localToWorld = new Matrix4x4();
        localToWorld = Matrix4x4.identity;

        var xUnitVector = BridgeController.PlaneToWorldCoord( this.GetLengthVector() );
        xUnitVector.Normalize();
        localToWorld.SetColumn( 0, xUnitVector );
        localToWorld.SetColumn( 1, Vector3.Cross(xUnitVector, new Vector3(0, 0, 1)));
        localToWorld.SetColumn( 2, new Vector3(0, 0, 1));
        localToWorld.SetColumn( 3, BridgeController.PlaneToWorldCoord(this.GetJoint(0).GetCurrentPos()));
        localToWorld[3, 3] = 1;

        return localToWorld;
    }

    /// <summary>
    /// Plane version of the same frame; column 1 (y, -x) gives the same normal orientation as the
    /// 3D frame.
    /// </summary>
    private Matrix4x4 _GetLocalUnitMatrix() {
        Matrix4x4 localToWorld = new Matrix4x4();
        localToWorld = Matrix4x4.identity;

        var xUnitVector = this.GetLengthVector();
        xUnitVector.Normalize();
        localToWorld.SetColumn( 0, xUnitVector );
        localToWorld.SetColumn( 1, new Vector2( xUnitVector.y, -xUnitVector.x ) );
        localToWorld.SetColumn( 3, this.GetJoint(0).GetCurrentPos() );
        localToWorld[3, 3] = 1;

        return localToWorld;

    }
    #endregion
}
