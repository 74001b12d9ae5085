/*
 * Manages a bridge of joints and links on a 2D construction plane, whose coordinates are world
 * coordinates divided by WorldScaleFactor. Building calls validate each link (length, overlap,
 * blocking colliders, link count), create any missing joints, pick a prefab and record the
 * opposite action on an undo stack. Committed elements and building-UI previews are kept in
 * separate joint and link lists; each element registers itself into the list its
 * IsBuildingUIElement flag selects. The level state manager drives the lifecycle: a reset stops
 * simulation, stores the bridge when leaving Build and deletes it, and a start restores it and,
 * for Drive or Simulate, enables rigidbodies. While simulating, each physics synchronizer step
 * updates links, joints and registered wheels in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using ProtoBuf.UnityDataTypes;
using UnityEngine;
using VirtualResolution;
using Random = UnityEngine.Random;

public class BridgeController : SingletonInitializationBehaviour<BridgeController>
{
    /// <summary>
    /// How freely broken links collide; _AdjustGameFromQualitySettings picks the value from the
    /// graphics quality.
    /// </summary>
    public enum CollisionPrecision
    {
        high,
        low,
        disabled
    }

    /// <summary>
    /// Members are in rising quality order, and _AdjustGameFromQualitySettings compares them with
    /// &gt; and &gt;=, so reordering them changes which collision precision is chosen.
    /// </summary>
    public enum GraphicsQuality
    {
        Fastest,
        Fast,
        Good,
        Fantastic
    }

    /// <summary>
    /// Subscribers get true when the change came from loading save data, and false when it came
    /// from editing, undo or clearing.
    /// </summary>
    public delegate void BridgeChange(bool wasLoaded);

    public const float TrackWidth = 2f;
    public float RigidbodyDragStrength;
    /// <summary>
    /// Plane units are multiplied by this to get world units. For example, plane point (3, 1) is
    /// world point (6, 2, 0).
    /// </summary>
    public const float WorldScaleFactor = 2f;

    public GameObject BridgeJointPrefab;
    public GameObject BridgeLinkPrefab_Wood;
    public GameObject BridgeLinkPrefab_Wood_noStrutting;
    public GameObject BridgeLinkPrefab_Steel;
    public GameObject BridgeLinkPrefab_Steel_noStrutting;
    public GameObject BridgeLinkPrefab_Cable;
    public GameObject BridgeLinkPrefab_Wood_Track;
    public GameObject BridgeLinkPrefab_Steel_Track;
    public GameObject BridgeLinkPrefab_LQ_Wood;
    public GameObject BridgeLinkPrefab_LQ_Wood_noStrutting;
    public GameObject BridgeLinkPrefab_LQ_Steel;
    public GameObject BridgeLinkPrefab_LQ_Steel_noStrutting;
    public GameObject BridgeLinkPrefab_LQ_Cable;
    public GameObject BridgeLinkPrefab_LQ_Wood_Track;
    public GameObject BridgeLinkPrefab_LQ_Steel_Track;
    public GameObject achievementPopupGUIPrefab;
    /// <summary>
    /// Snapshot of the committed links, taken when leaving Build or on demand while editing, and
    /// rebuilt by RestoreBridge after each level reset.
    /// </summary>
    private BridgeSaveData storedBridge;
    /// <summary>
    /// Cost captured when simulation starts, so GetBridgeValue reports a fixed number while joints
    /// move or links break.
    /// </summary>
    private int _bridgeCostsAtSimulationStart;

    #region Constants

    /// <summary>
    /// Tolerance for comparing joint positions and link lengths. Two joints closer than 0.01 plane
    /// units count as the same joint.
    /// </summary>
    private const float LINK_LENGTH_EPSILON = 0.01f; //error in length calculations
    /// <summary>
    /// Shortest link accepted by CanAddLink, after the tolerance is taken off: lengths below 0.49
    /// are rejected.
    /// </summary>
    private const float minimalLinkLength = 0.5f;

    #endregion

    public float runtimeAmbientLightIntesity = 0.8f;

    #region Editor Params

    public float GravityForAcceleration = 1.0f;
    public float BridgeStabilityFactor = 1.0f;
    public int CostsPerJoint = 200;
    public int MaximumAllowedLinks = 100;

    public float Joint_Mass = 1.0f;

    public float Wood_SpringForce = 5000.0f;
    public float Wood_BreakForce = 500.0f;
    public float Wood_Mass = 1.0f;
    public float Wood_MaxLength = 4.0f;
    public float Wood_Costs = 100.0f;

    public float Steel_SpringForce = 5000.0f;
    public float Steel_BreakForce = 1000.0f;
    public float Steel_Mass = 2.0f;
    public float Steel_MaxLength = 4.0f;
    public float Steel_Costs = 500.0f;

    public float Cable_SpringForce = 5000.0f;
    public float Cable_BreakForce = 750.0f;
    public float Cable_Mass = 0.5f;
    public float Cable_MaxLength = 20.0f;
    public float Cable_Costs = 150.0f;

    public float ExponentialVelocityDamping = 1f;
    public float ConstantDragStrength = 1f;
    public float ConstantDragMaxVelocity = 0.1f;

    public float LinkForceSmoothFactor = 3.0f;
    public float LinkForceSmoothFactorColor = 20.0f;

    public float MaxPhysicsVelocity = 5f;
    public float MaxPhysicsVelocityAngular = 500f;

    public float MinDeltaLength = 0.001f;

    public bool preventsWheelsFromPassingThroughTracks = true;
    /// <summary>
    /// A ratio of the wheel radius, not an absolute distance.
    /// </summary>
    public float maxPassThroughRadiusRatio = 0.5f; //percentage of the radius

    [Tooltip(
        "Legt die Kurve fest wie rasch die Vehicle Horizontalbeschleunigung in die normale Beschleunigung übergeht mit der die Steigung der Rampe. Zwischen 0 (kein Übergang) und +inf (sofort Maximalbeschl.)"
    )]
    public float horizontalAccelerationCurvePower = 1;

    [Tooltip("A factor decreasing the impact when the vehicle collides with a bridge link")]
    public float bridgeCollisionImpactReduction = 1f;

    public float MinOverlappingLinkAngle = 10;
    public float MinOverlappingLinkJointDistance = 0.35f;
    public float MinVelocityForCollisionSound = 1;

    #endregion

    /// <summary>
    /// Stress display is shown only while the simulation runs; see GetShowStress.
    /// </summary>
    internal bool ShowStress = true;
    public Color stressColorMin = new Color(0, 1, 0);
    public Color stressColorMax = new Color(1, 0, 0);

    public AnimationCurve stressColorAlpha = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.5f));
    public AnimationCurve stressColorBlendMinMax = new AnimationCurve(new Keyframe(0, 0f), new Keyframe(1, 1f));

    /// <summary>
    /// Committed bridge joints, including grounded ones. Physics, costs, saving and hit tests read
    /// this list.
    /// </summary>
    public List<BridgeJoint> _brJoints = new List<BridgeJoint>();
    public List<BridgeLink> _brLinks = new List<BridgeLink>();
    /// <summary>
    /// Preview joints and links created by the building UI. They never enter save data, and
    /// GetBridgeValue counts them only when asked to.
    /// </summary>
    private List<BridgeJoint> _brJoints_buildingUI = new List<BridgeJoint>();
    private List<BridgeLink> _brLinks_buildingUI = new List<BridgeLink>();

    private List<VehicleWheel> _vehicleWheels = new List<VehicleWheel>();

    public float trackWheelDistanceOffset = 0.2f;
    public float struttingTransformUpdateMoveEpsilon = 0.05f;

    // Auto-Tracking
    [NonSerialized] public Vector2 previousEndJointPosition = new Vector2(Single.PositiveInfinity, Single.PositiveInfinity);

    public bool allowAutoBuildStruttings = true;

    public float explosionStrength = 100f;
    /// <summary>
    /// Per-type vertex buffers shared by every link of that type and track variant;
    /// GetLinkVertexData resizes them when the mesh vertex count changes.
    /// </summary>
    private BridgeLinkVertexData Wood_VertexData = new BridgeLinkVertexData();
    private BridgeLinkVertexData Wood_VertexData_Track = new BridgeLinkVertexData();
    private BridgeLinkVertexData Steel_VertexData = new BridgeLinkVertexData();
    private BridgeLinkVertexData Steel_VertexData_Track = new BridgeLinkVertexData();
    private BridgeLinkVertexData Cable_VertexData = new BridgeLinkVertexData();
    /// <summary>
    /// Records the opposite of each user edit. _undoStackStored is a clone taken with storedBridge,
    /// so an undo history survives the delete and rebuild of a level reset.
    /// </summary>
    private BridgeConstructionStack _undoStack = new BridgeConstructionStack();
    private BridgeConstructionStack _undoStackStored;

    private ConstructionPlane constructionPlane;
    [NonSerialized] public bool isPlacingElement;
    [NonSerialized] public BridgeBuilder.AutoTrackBuildConstraints autoTrackBuildConstraints;
    private FrameRate frameRate;
    private float defaultTimeScale;

    /// <summary>
    /// Reused scratch list for CanAddLink. It is cleared at the start of each call.
    /// </summary>
    private readonly List<BridgeLink> tmpLinkList = new List<BridgeLink>();


    #region Privates

    public GameObject jointSnapEffect;
    private JointMover _jointMover;

    #endregion

    private GameObject _FogObject;
    /// <summary>
    /// Set once in AwakeEx from the graphics quality.
    /// </summary>
    internal CollisionPrecision brokenLinkCollisionPrecision;
    /// <summary>
    /// When true, _GetLinkPrefab returns the LQ prefab variants.
    /// </summary>
    internal bool batchableLinks;

    public List<VehicleWheel> vehicleWheels
    {
        get { return this._vehicleWheels; }
        set { this._vehicleWheels = value; }
    }

    /// <summary>
    /// Set true when the bridge is restored or simulation starts, and set false by the first broken
    /// link reported through _NotifyBridgeLinkBroken.
    /// </summary>
    public bool isBridgeIntact { get; set; }

    /// <summary>
    /// Looks up the first JointMover in the scene on first access and caches it. While none exists,
    /// every access searches again.
    /// </summary>
    private JointMover jointMover
    {
        get
        {
            if (_jointMover == null) { _jointMover = FindObjectOfType<JointMover>(); }
            return _jointMover;
        }
    }

    public bool isSimulationRunning { get; private set; }

    private PhysicsSynchronizer physicsSynchronizer;
    private LevelStateManager levelStateManager;
    private CameraPerspectiveEditor cameraPerspectiveEditor;
    /// <summary>
    /// Waits until the base class and every needed service are ready before wiring events, because
    /// the handlers below use those services. Gravity is set in world units: a
    /// GravityForAcceleration of 1 becomes (0, -2).
    /// </summary>
    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(ref frameRate), GetService(ref constructionPlane),
            GetService(ref physicsSynchronizer), GetService(ref levelStateManager),GetService(ref cameraPerspectiveEditor));

        physicsSynchronizer.StepBridge += OnBridgeStepped;

        this.useGUILayout = false;
        this._GetDefaultTimeScale();
        this._AdjustGameFromQualitySettings();

        Physics2D.gravity = PlaneToWorldCoord(GetGravityForAcceleration());
        RenderSettings.ambientIntensity = this.runtimeAmbientLightIntesity;

        var levelTop = GameObject.Find("LevelTop");
        var levelBottom = GameObject.Find("LevelBottom");

        _DisableRenderer(levelTop);
        _DisableRenderer(levelBottom);

        var configPosition = transform.position;
        configPosition.x -= 1000f;

        Time.timeScale = this.defaultTimeScale;

        this._FogObject = GameObject.Find("Fog");

        if (_FogObject != null)
        {
            Camera.main.depthTextureMode = DepthTextureMode.Depth;
        }

        levelStateManager.AddResetAction(OnLevelStateReset);
        levelStateManager.AddStartAction(OnLevelStateStart);

        TryPreload(BridgeJointPrefab);
        TryPreload(BridgeLinkPrefab_Wood);
        TryPreload(BridgeLinkPrefab_Wood_noStrutting);
        TryPreload(BridgeLinkPrefab_Steel);
        TryPreload(BridgeLinkPrefab_Steel_noStrutting);
        TryPreload(BridgeLinkPrefab_Cable);
        TryPreload(BridgeLinkPrefab_Wood_Track);
        TryPreload(BridgeLinkPrefab_Steel_Track);
    }

    /// <summary>
    /// Preloads only the prefabs that are assigned, so unassigned ones are skipped.
    /// </summary>
    private void TryPreload(GameObject go)
    {
        if (go != null)
        {
            ObjectPoolController.Preload(go);
        }
    }

    /// <summary>
    /// For Build, Drive and Simulate, physics is switched off first. Then, when leaving Build, the
    /// bridge is stored before DeleteBridge destroys it, because DeleteBridge empties the link list
    /// that StoreBridge reads. bridgeResetting stays true until OnLevelStateStart, which stops
    /// GetStoredBridgeForSerialization from overwriting the snapshot with the emptied bridge.
    /// </summary>
    private void OnLevelStateReset(LS lastState, LS state)
    {
        switch (state)
        {
            case LS.Build:
            case LS.Drive:
            case LS.Simulate:

                DisableSimulation();

                if (lastState == LS.Build)
                {
                    StoreBridge();
                }

                bridgeResetting = true;
                DeleteBridge();
                break;
        }
    }

    private bool bridgeResetting;

    /// <summary>
    /// Rebuilds the stored bridge in every construction state, then turns on rigidbodies only for
    /// Drive and Simulate. The bridge must exist before EnableSimulation, which captures its costs
    /// and enables its joints.
    /// </summary>
    private void OnLevelStateStart(LS lastState, LS state)
    {
        switch (state)
        {
            case LS.Build:
            case LS.Drive:
            case LS.Simulate:
                RestoreBridge();
                bridgeResetting = false;
                switch (state)
                {
                    case LS.Drive:
                    case LS.Simulate:
                        EnableSimulation();
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Unsubscribes from the synchronizer and restores the default frame rate. The level state
    /// actions are removed only when that singleton still exists, so teardown order does not matter
    /// here.
    /// </summary>
    protected override void OnDestroyEx()
    {
        if (physicsSynchronizer != null)
        {
            physicsSynchronizer.StepBridge -= OnBridgeStepped;
        }
        frameRate.AdjustTargetFPS(FrameRate.FPSConfig.Default);
        if (LevelStateManager.DoesSingletonInstanceExist())
        {
            LevelStateManager.instance.RemoveResetAction(OnLevelStateReset);
            LevelStateManager.instance.RemoveStartAction(OnLevelStateStart);
        }
        base.OnDestroyEx();
    }

    public event Action BuildCancelAction;

    public event BridgeChange BridgeChanged;
    public event Action BridgeElementDeletedByUser;

    public event Action<BridgeLink> BridgeLinkBroken;

    public void RegisterVehicleWheel(VehicleWheel wheel)
    {
        this.vehicleWheels.Add(wheel);
    }

    public void UnRegisterVehicleWheel(VehicleWheel wheel)
    {
        this.vehicleWheels.Remove(wheel);
    }

    /// <summary>
    /// Captures Time.timeScale only while the stored value is still zero, so later calls keep the
    /// first captured value.
    /// </summary>
    private void _GetDefaultTimeScale()
    {
        if (this.defaultTimeScale == 0.0f)
        {
            this.defaultTimeScale = Time.timeScale;
        }
    }

    private void Start()
    {
        this._AdjustMainCameraParams();
    }

    private void _AdjustMainCameraParams()
    {
        Camera.main.nearClipPlane = 1.5f;
    }

    /// <summary>
    /// Maps the active quality level's name onto the enum. Any name outside the four known ones is
    /// treated as Fastest.
    /// </summary>
    public static GraphicsQuality GetGraphicsQuality()
    {
        var qualityLevel = QualitySettings.GetQualityLevel();
        switch (QualitySettings.names[qualityLevel])
        {
            case "Fastest":
                return GraphicsQuality.Fastest;
            case "Fast":
                return GraphicsQuality.Fast;
            case "Good":
                return GraphicsQuality.Good;
            case "Fantastic":
                return GraphicsQuality.Fantastic;
            default:
                return GraphicsQuality.Fastest;
        }
    }

    /// <summary>
    /// Finds the quality level whose name equals the enum name and applies the first match. If no
    /// level matches, it logs an error and leaves quality unchanged.
    /// </summary>
    public static void SetGraphicsQuality(GraphicsQuality quality)
    {
        var name = quality.ToString();
        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            string qualityName = QualitySettings.names[i];
            if (qualityName == name)
            {
                QualitySettings.SetQualityLevel (i);
                return;
            }
        }
        Debug.LogError ("No quality setting with name " + name);
    }

    /// <summary>
    /// Fantastic gives high precision, Good gives low, and Fast or Fastest disable broken-link
    /// collisions. It also sets batchableLinks to true, which makes _GetLinkPrefab return the LQ
    /// prefabs.
    /// </summary>
    private void _AdjustGameFromQualitySettings()
    {
        this.batchableLinks = true;
        if (GetGraphicsQuality() > GraphicsQuality.Good)
        {
            this.brokenLinkCollisionPrecision = CollisionPrecision.high;
        }
        else if (GetGraphicsQuality() >= GraphicsQuality.Good)
        {
            this.brokenLinkCollisionPrecision = CollisionPrecision.low;
        }
        else
        {
            this.brokenLinkCollisionPrecision = CollisionPrecision.disabled;
        }
    }

    private void _DisableRenderer(GameObject go)
    {
        if (go && go.GetComponent<Renderer>())
        {
            go.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// The invert flag is flipped on macOS editor and player and on Linux player before it is
    /// written to the fog material's _InvertDepthY. Nothing happens when there is no Fog object.
    /// </summary>
    internal void _SetFogParameters(bool invertY)
    {
        if (this._FogObject)
        {
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer)
            {
                invertY = !invertY;
            }
            this._FogObject.GetComponent<Renderer>()
                .material.SetFloat("_InvertDepthY", (invertY ? 1.0f : 0.0f));
        }
    }

    /// <summary>
    /// Runs on each bridge step from PhysicsSynchronizer. It lowers the target frame rate while
    /// simulating or placing an element and advances physics only while the simulation runs.
    /// </summary>
    void OnBridgeStepped()
    {
        frameRate.AdjustTargetFPS(isSimulationRunning || isPlacingElement ? FrameRate.FPSConfig.Min : FrameRate.FPSConfig.Default);
        if (isSimulationRunning)
        {
            PhysicsUpdate();
        }
    }

    /// <summary>
    /// Wheel ground-contact flags are cleared at the start of every step, so a flag never carries
    /// over from the previous step. Then links, joints and finally wheels are updated, each over
    /// the committed lists only.
    /// </summary>
    private void PhysicsUpdate()
    {
        for (int i = 0; i < this.vehicleWheels.Count; i++)
        {
            vehicleWheels[i].hasBridgeGroundContact = false;
        }

        List<BridgeLink> links = _GetLinkList(false);
        for (int i = 0; i < links.Count; i++)
        {
            links[i].PhysicsUpdate();
        }

        List<BridgeJoint> joints = this._GetJointList(false);
        for (int i = 0; i < joints.Count; i++)
        {
            joints[i].PhysicsUpdate();
        }

        for (int i = 0; i < this.vehicleWheels.Count; i++)
        {
            this.vehicleWheels[i].PhysicsUpdate();
        }
    }

    /// <summary>
    /// Applies the same frame-rate rule as OnBridgeStepped every frame, and requests inverted fog
    /// depth when the main camera renders with the forward path.
    /// </summary>
    private void Update()
    {
        frameRate.AdjustTargetFPS(isSimulationRunning || isPlacingElement ? FrameRate.FPSConfig.Min : FrameRate.FPSConfig.Default);

        if (Camera.main)
        {
            _SetFogParameters(Camera.main.actualRenderingPath == RenderingPath.Forward);
        }
        else
        {
            Debug.Log("Camera.mainCamera == null");
        }
    }

    public void FireBridgeChangedEvent(bool wasLoaded)
    {
        if (this.BridgeChanged != null)
        {
            this.BridgeChanged(wasLoaded);
        }
    }

    /// <summary>
    /// Returns joints first, then links. Grounded joints are left out unless includeGroundLinks is
    /// true, while links are always included. Building-UI elements are never part of the result.
    /// </summary>
    public List<BridgeConstructionElement> GetAllConstructionElements(bool includeGroundLinks=false)
    {
        List<BridgeConstructionElement> retVal = new List<BridgeConstructionElement>();

        List<BridgeJoint> joints = this._GetJointList(false);
        List<BridgeLink> links = this._GetLinkList(false);
        for (int i = 0; i < joints.Count; i++)
        {
            var joint = joints[i];
            if (joint.Grounded && !includeGroundLinks) { continue; }
            retVal.Add(joint);
        }
        for (int i = 0; i < links.Count; i++)
        {
            retVal.Add(links[i]);
        }

        return retVal;
    }


    /// <summary>
    /// Cable has a single prefab per branch, since it has no track or strutting variant. An
    /// unrecognised type falls through to the wood choices.
    /// </summary>
    private GameObject _GetLinkPrefab(BridgeLinkType type, bool isTrack, bool useStrutting)
    {
        if (this.batchableLinks)
        {
            switch (type)
            {
                case BridgeLinkType.Wood:
                default:
                    return isTrack ? BridgeLinkPrefab_LQ_Wood_Track : (useStrutting ? BridgeLinkPrefab_LQ_Wood : BridgeLinkPrefab_LQ_Wood_noStrutting);
                case BridgeLinkType.Steel:
                    return isTrack ? BridgeLinkPrefab_LQ_Steel_Track : (useStrutting ? BridgeLinkPrefab_LQ_Steel : BridgeLinkPrefab_LQ_Steel_noStrutting);
                case BridgeLinkType.Cable:
                    return BridgeLinkPrefab_LQ_Cable;
            }
        }
        else
        {
            switch (type)
            {
                case BridgeLinkType.Wood:
                default:
                    return isTrack ? BridgeLinkPrefab_Wood_Track : (useStrutting ? BridgeLinkPrefab_Wood : BridgeLinkPrefab_Wood_noStrutting);
                case BridgeLinkType.Steel:
                    return isTrack ? BridgeLinkPrefab_Steel_Track : (useStrutting ? BridgeLinkPrefab_Steel : BridgeLinkPrefab_Steel_noStrutting);
                case BridgeLinkType.Cable:
                    return BridgeLinkPrefab_Cable;
            }
        }
    }

    public bool IsJointAtPos(Vector2 pos, BridgeJoint ignoredJoint = null)
    {
        return _GetJointAtPos(pos, false, false, ignoredJoint) != null;
    }

    /// <summary>
    /// When both creating and building UI, the search checks committed joints first, then preview
    /// joints, and creates a preview joint only if neither has one. A preview link can therefore
    /// attach to an existing bridge joint. Otherwise only the list selected by isBuildingUI is
    /// searched, and the first joint within LINK_LENGTH_EPSILON wins.
    /// </summary>
    BridgeJoint _GetJointAtPos(Vector2 pos, bool createIfNotExisting, bool isBuildingUI, BridgeJoint ignoredJoint = null)
    {
        BridgeJoint brJnt = null;
        if (createIfNotExisting && isBuildingUI)
        {
            brJnt = _GetJointAtPos(pos, false, false, ignoredJoint);
            if (brJnt == null)
            {
                brJnt = _GetJointAtPos(pos, false, true, ignoredJoint);
                if (brJnt == null)
                {
                    brJnt = AddJoint(pos, isBuildingUI);
                }
            }
            return brJnt;
        }

        List<BridgeJoint> joints = this._GetJointList(isBuildingUI);
        for (int i = 0; i < joints.Count; i++)
        {
            var b = joints[i];
            if (b == ignoredJoint) { continue; }
            if (this._IsJointAtPos(b, pos))
            {
                brJnt = b;
                break;
            }
        }

        if (brJnt == null && createIfNotExisting)
        {
            brJnt = AddJoint(pos, isBuildingUI);
        }
        return brJnt;
    }

    /// <summary>
    /// Compares against the joint's original (build) position, not its simulated one, so hit tests
    /// match the layout as it was built.
    /// </summary>
    protected bool _IsJointAtPos(BridgeJoint j, Vector2 alignedPosition)
    {
        return AreJointPositionsTheSame(j.GetOriginalPos(), alignedPosition);
    }

    /// <summary>
    /// Reports only whether anything was hit. The cast ends at origin + direction * distance, and
    /// the hit point and normal are discarded.
    /// </summary>
    private static bool Raycast(FarseerCollider farseerCollider, Ray ray, float distance)
    {
        Vector2 unusedHitPos, unusedHitNorm;
        var returnValue = farseerCollider.Raycast(ray.origin, ray.origin + ray.direction * distance, out unusedHitPos,
            out unusedHitNorm);
        return returnValue;
    }

    /// <summary>
    /// Only a start position needs an existing joint. When pinAllJoints is set, a start in empty
    /// space is also accepted.
    /// </summary>
    public BuildingResult CanAddLinkAtPosition(Vector2 pos, bool isStartPos, BridgeJoint ignoredJoint = null)
    {
        if (!IsJointAtPos(pos, ignoredJoint) && isStartPos)
        {
            // when All joints are set to pinned it is possible to start links in mid-air
            if (BridgeJoint.pinAllJoints)
            {
                return BuildingResult.Ok;
            }
            return BuildingResult.NoStartJoint;
        }

        return BuildingResult.Ok;
    }

    /// <summary>
    /// For example, with Wood_MaxLength 4, a length of 4.005 passes and 4.02 fails.
    /// </summary>
    internal bool IsValidLinkBuildLength(BridgeLinkType type, float length)
    {
        return length <= GetMaxLength(type) + LINK_LENGTH_EPSILON;
    }
    /// <summary>
    /// Checks run in a fixed order and the first failure is returned: too short, too long, overlap
    /// with an existing link, a blocking collider, then the link limit. So a link that is both too
    /// long and over the limit reports LengthError.
    /// </summary>
    public BuildingResult CanAddLink(BridgeLinkType type, Vector2 startPosition, Vector2 endPosition,
        BridgeLink ignoredLink = null, bool alsoCheckBuildingUIElement = false)
    {
        float len = (startPosition - endPosition).magnitude;
        if (len < minimalLinkLength - LINK_LENGTH_EPSILON)
        {
            return BuildingResult.LengthError;
        }

        if (!IsValidLinkBuildLength(type, len))
        {
            return BuildingResult.LengthError;
        }

        this.tmpLinkList.Clear();
        this.tmpLinkList.AddRange(_GetLinkList(false));
        if (alsoCheckBuildingUIElement)
        {
            this.tmpLinkList.AddRange(_GetLinkList(true));
        }
        for (int i = 0; i < tmpLinkList.Count; i++)
        {
            var link = tmpLinkList[i];
            if (ignoredLink != null && ignoredLink == link)
            {
                continue;
            }
            // Links whose two joints sit at the same position are skipped.
            if (AreJointPositionsTheSame(link.GetJoint(0).GetOriginalPos(), link.GetJoint(1).GetOriginalPos()))
                      continue;
            if (link.DoesOverlap (startPosition, endPosition)) {
                                      return BuildingResult.Collision;
                                  }
        }

        if (this._IsBuildingLineObstructed(startPosition, endPosition))
        {
            return BuildingResult.Collision;
        }

        if (IsMaximumLinkCountReached())
        {
            return BuildingResult.MaxLimitExceeded;
        }

        return BuildingResult.Ok;
    }

    /// <summary>
    /// Converts to world coordinates and casts the segment once from each end. Each end becomes a
    /// ray origin, so a blocking collider is looked for from both directions.
    /// </summary>
    private bool
        _IsBuildingLineObstructed(Vector2 posFrom, Vector2 posTo)
    {
        Vector2 from = PlaneToWorldCoord(posFrom).XY();
        Vector2 to = PlaneToWorldCoord(posTo).XY();

        Vector2 deltaToCheck = to - from;

        var collidersFrom = FarseerWorld.Instance.RaycastAll(from, from + deltaToCheck);
        for (int i = 0; i < collidersFrom.Count; i++)
        {
            FarseerCollider obj = collidersFrom[i];
            if (_DoesObjectPreventBuilding(obj))
            {
                return true;
            }
        }

        var collidersTo = FarseerWorld.Instance.RaycastAll(to, to - deltaToCheck);
        for (int i = 0; i < collidersTo.Count; i++)
        {
            FarseerCollider obj = collidersTo[i];
            if (_DoesObjectPreventBuilding(obj))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Disabled colliders never block. The DisallowBuilding tag counts on the collider's own object
    /// or on its direct parent only.
    /// </summary>
    private bool _DoesObjectPreventBuilding(FarseerCollider farseerCollider)
    {
        if (!farseerCollider.enabled) { return false; }
        var tag = "DisallowBuilding";
        bool hasTag = farseerCollider.gameObject.CompareTag(tag);
        if (!hasTag && farseerCollider.gameObject.transform.parent != null)
        {
            hasTag = farseerCollider.gameObject.transform.parent.gameObject.CompareTag(tag);
        }
        return hasTag;
    }

    /// <summary>
    /// Loading path. The saved track flag is used as stored, with no undo step and no building-UI
    /// state.
    /// </summary>
    void AddLink(BridgeLinkSaveData l)
    {
        AddLink(l.linkType, l.posFrom, l.posTo, l.isTrack, false, false, isLoading: true);
    }

    public BridgeLink AddLinkWithChangeNotification(BridgeLinkType type, Vector2 startPosition, Vector2 endPosition,
        BuildTrackMode trackMode, bool isBuildingUI, bool addToUndoStack, bool isLoading, bool setInvalid = false,
        Vector2? triggeredByTap = null)
    {
        var link = AddLink(type, startPosition, endPosition, trackMode, isBuildingUI, addToUndoStack, isLoading,
            setInvalid, triggeredByTap);
        FireBridgeChangedEvent(false);
        return link;
    }

    /// <summary>
    /// Orders the endpoints, finds or creates both joints, decides whether the link is a track and
    /// whether it uses strutting, instantiates the prefab and initialises it with the joints.
    /// Whether both joints already existed is recorded before any are created, because the snap
    /// effect depends on it.
    /// </summary>
    public BridgeLink AddLink(BridgeLinkType type, Vector2 startPosition, Vector2 endPosition, BuildTrackMode trackMode,
        bool isBuildingUI, bool addToUndoStack, bool isLoading, bool setInvalid = false, Vector2? triggeredByTap = null)
    {
        Vector2 endPositionBeforeSwitch = endPosition;

        // make sure joint at left position is first
        // it is required by the VehicleBridgePassThrough
        if (startPosition.x > endPosition.x + LINK_LENGTH_EPSILON)
        {
            Vector2 p = startPosition;
            startPosition = endPosition;
            endPosition = p;
        }
        else if (startPosition.x > endPosition.x - LINK_LENGTH_EPSILON && startPosition.y > endPosition.y)
        {
            Vector2 p = startPosition;
            startPosition = endPosition;
            endPosition = p;
        }

        // remember whether the joints already exist on the bridge
        var startJoint = _GetJointAtPos(startPosition, false, false);
        var endJoint = _GetJointAtPos(endPosition, false, false);
        var beginJointExisting = startJoint != null;
        var endJointExists = endJoint != null;

        if (!beginJointExisting)
        {
            startJoint = _GetJointAtPos(startPosition, true, isBuildingUI);
        }
        if (!endJointExists)
        {
            endJoint = _GetJointAtPos(endPosition, true, isBuildingUI);
        }

        var saveData = new BridgeLinkSaveData(type, startPosition, endPosition, trackMode);
        // When loading, the saved flag is trusted. Otherwise IsTrackLink resolves auto mode
        // against the current bridge.
        bool isTrackBridge = isLoading ? trackMode == BuildTrackMode.yes : IsTrackLink(saveData);

        saveData.isTrack = isTrackBridge ? BuildTrackMode.yes : BuildTrackMode.no;
        var isUsingStrutting = Struts.HasStrutting(saveData, _GetLinkList(false), GetJointAt);
        var linkPrefab = this._GetLinkPrefab(type, isTrackBridge, isUsingStrutting);

        var position = PlaneToWorldCoord(startPosition);

        // add some random z-coord to avoid Depth-Buffer flickering
        var prng = Mathf.RoundToInt(Vector2.Angle(startPosition, endPosition) + startPosition.x + startPosition.y);
        position.z += (prng.RandomRangeWithSeed(-1f, 1f) * 0.05f);
        var go = GlobalEntityInstantiator.InstantiateObject(linkPrefab, "Links",
        position,
            Quaternion.identity);
        var brLink = go.GetComponent<BridgeLink>();
        // Geometry is placed at the joints' current positions before Init and before activation.
        brLink.UpdateGeometryTransform(startJoint.GetCurrentPos(), endJoint.GetCurrentPos(), true);
        brLink.IsBuildingUIElement = isBuildingUI;
        go.SetActive (true);
        brLink.Init(type, startJoint, endJoint, saveData.isTrack, isBuildingUI, setInvalid);

        // before data modification to undo stack!
        if (addToUndoStack)
        {
            // Adding a link pushes a RemoveLink step, so undoing it deletes the link again.
            AddRemoveLinkUndoStep(startPosition, endPosition, saveData.isTrack == BuildTrackMode.yes, triggeredByTap);
        }

        // The snap effect plays only for a valid preview link whose two joints both already
        // existed, and only when the end position differs from the previous call's. Dragging over
        // the same joint therefore does not repeat it. The unswapped end is used so that the
        // comparison follows the pointer.
        if (isBuildingUI && beginJointExisting && endJointExists && brLink.isValid &&
            endPositionBeforeSwitch != previousEndJointPosition)
        {
            InstantiateJointSnapEffect(endPositionBeforeSwitch);
        }

        previousEndJointPosition = endPositionBeforeSwitch;

        return brLink;
    }

    public void InstantiateJointSnapEffect(Vector2 gridAlignedPlanePosition)
    {
        GameObjectHelper.Instantiate (this.jointSnapEffect, null, PlaneToWorldCoord(gridAlignedPlanePosition), null, null, null, ActivationType.AlwaysActivate);
    }

    /// <summary>
    /// The list is chosen from the joint's IsBuildingUIElement flag. The flag must not change
    /// between RegisterJoint and UnregisterJoint, or the removal targets the other list.
    /// </summary>
    public void RegisterJoint(BridgeJoint joint)
    {
        this._GetJointList(joint.IsBuildingUIElement).Add(joint);
    }

    public int GetTotalLinkCount()
    {
        return this._brLinks.Count;
    }

    public int GetTotalLinkCountBuildingUI()
    {
        return this._brLinks_buildingUI.Count;
    }

    /// <summary>
    /// Searches committed joints by original position. A maxDistancePS of zero or less means no
    /// limit. nearestPositionPS is written only when a joint is found, and null is returned when
    /// none is.
    /// </summary>
    public BridgeConstructionElement GetNearestJointPositionPS(Vector2 positionPS, ref Vector2 nearestPositionPS,
        float maxDistancePS = -1)
    {
        BridgeConstructionElement elem = null;
        List<BridgeJoint> joints = this._GetJointList(false);
        float nearestDistance = Single.PositiveInfinity;
        for (int i = 0; i < joints.Count; i++)
        {
            var b = joints[i];
            Vector2 jointPositionPS = b.GetOriginalPos();
            float dist = (jointPositionPS - positionPS).magnitude;
            if (maxDistancePS > 0 && dist > maxDistancePS)
            {
                continue;
            }
            if (dist < nearestDistance)
            {
                elem = b;
                nearestDistance = dist;
                nearestPositionPS = jointPositionPS;
            }
        }
        return elem;
    }

    /// <summary>
    /// Same search as the joint version, but measures to the closest point on each committed link
    /// segment. It uses the links' joint positions as returned by GetJointPosition.
    /// </summary>
    public BridgeConstructionElement GetNearestLinkPositionPS(Vector2 positionPS, ref Vector2 nearestPositionPS,
        float maxDistancePS = -1)
    {
        BridgeConstructionElement elem = null;
        List<BridgeLink> links = this._GetLinkList(false);
        float nearestDistance = Single.PositiveInfinity;
        for (int i = 0; i < links.Count; i++)
        {
            var link = links[i];
            var j0 = link.GetJointPosition(0);
            var j1 = link.GetJointPosition(1);
            var nearHere = NearestPointOnLink(j0, j1, positionPS);
            float dist = (nearHere - positionPS).magnitude;
            if (maxDistancePS > 0 && dist > maxDistancePS)
            {
                continue;
            }
            if (dist < nearestDistance)
            {
                elem = link;
                nearestDistance = dist;
                nearestPositionPS = nearHere;
            }
        }
        return elem;
    }

    /// <summary>
    /// Projects pt onto the segment and clamps the parameter to [0, 1]. Example: j0 (0,0), j1
    /// (4,0), pt (5,2) give t = 20/16 = 1.25, clamped to 1, so the result is (4,0). A zero-length
    /// segment returns j0.
    /// </summary>
    private Vector2 NearestPointOnLink(Vector2 j0, Vector2 j1, Vector2 pt)
    {
        var ab2 = (j1 - j0).sqrMagnitude;
        if (ab2 == 0.0)
            return j0;
        float t = Mathf.Max(0.0f, Mathf.Min(1.0f, Vector2.Dot(pt - j0, j1 - j0) / ab2));
        return j0 + t * (j1 - j0);
    }

    public List<BridgeJoint> _GetJointList(bool isBuildingUIElement)
    {
        return isBuildingUIElement ? this._brJoints_buildingUI : this._brJoints;
    }

    public void UnregisterJoint(BridgeJoint joint)
    {
        this._GetJointList(joint.IsBuildingUIElement).Remove(joint);
    }

    /// <summary>
    /// A link held by the joint mover is not counted. With a limit of 100, 100 links and the mover
    /// in control, 99 &gt;= 100 is false, so building is still allowed.
    /// </summary>
    public bool IsMaximumLinkCountReached()
    {
        return GetTotalLinkCount() - (jointMover.isInControl ? 1 : 0) >= this.MaximumAllowedLinks;
    }

    public List<BridgeLink> _GetLinkList(bool isBuildingUIElement)
    {
        return isBuildingUIElement ? this._brLinks_buildingUI : this._brLinks;
    }

    public void RegisterLink(BridgeLink link)
    {
        this._GetLinkList(link.IsBuildingUIElement).Add(link);
    }

    /// <summary>
    /// Besides removing the link from its list, this detaches it from its joints.
    /// </summary>
    public void UnregisterLink(BridgeLink link)
    {
        this._GetLinkList(link.IsBuildingUIElement).Remove(link);
        link.DetachJoints();
    }

    /// <summary>
    /// The force grows with the square root of the length change. Positive means the link is
    /// shorter than at build time. Example: Wood, initial 4, current 3.96: 5000 * 1 * sqrt(0.04) *
    /// 0.1 = 100. Changes below MinDeltaLength give 0.
    /// </summary>
    public float ComputeLinkForce(BridgeLinkType type, float lenInitial, float lenCurrent)
    {
        float deltaLen = lenInitial - lenCurrent;

        float deltaLenAbs = Mathf.Abs(deltaLen);
        if (deltaLenAbs < MinDeltaLength)
        {
            return 0;
        }
        float k = GetSpringForce(type);

        // Only compression is allowed for cables
        if (type == BridgeLinkType.Cable && deltaLen > 0)
        {
            return 0;
        }

        return k*Mathf.Sign(deltaLen)*Mathf.Sqrt(deltaLenAbs)*0.1f;
    }

    /// <summary>
    /// This and the following per-type getters fall back to the wood value for any type not listed.
    /// </summary>
    public float GetMass(BridgeLinkType type)
    {
        switch (type)
        {
            case BridgeLinkType.Wood:
                return this.Wood_Mass;
            case BridgeLinkType.Steel:
                return this.Steel_Mass;
            case BridgeLinkType.Cable:
                return this.Cable_Mass;
        }
        return this.Wood_Mass;
    }

    public float GetMaxLength(BridgeLinkType type)
    {
        switch (type)
        {
            case BridgeLinkType.Wood:
                return this.Wood_MaxLength;
            case BridgeLinkType.Steel:
                return this.Steel_MaxLength;
            case BridgeLinkType.Cable:
                return this.Cable_MaxLength;
        }
        return this.Wood_MaxLength;
    }

    public float GetSpringForce(BridgeLinkType type)
    {
        switch (type)
        {
            case BridgeLinkType.Wood:
                return this.Wood_SpringForce;
            case BridgeLinkType.Steel:
                return this.Steel_SpringForce;
            case BridgeLinkType.Cable:
                return this.Cable_SpringForce;
        }
        return this.Wood_SpringForce;
    }

    public float GetBreakForce(BridgeLinkType type)
    {
        switch (type)
        {
            case BridgeLinkType.Wood:
                return this.Wood_BreakForce;

            case BridgeLinkType.Steel:
                return this.Steel_BreakForce;

            case BridgeLinkType.Cable:
                return this.Cable_BreakForce;
        }

        return this.Wood_BreakForce;
    }

    public Vector2 GetGravityForAcceleration()
    {
        return new Vector2(0, -this.GravityForAcceleration);
    }

    /// <summary>
    /// Gravity used for bridge forces is divided by BridgeStabilityFactor. For example, a factor of
    /// 2 with gravity 1 gives (0, -0.5).
    /// </summary>
    public Vector2 GetGravityForBridgeForce()
    {
        return new Vector2(0, -this.GravityForAcceleration/this.BridgeStabilityFactor);
    }

    /// <summary>
    /// Instantiates at the world position of pos, marks the joint as preview or committed,
    /// initialises it and then activates it. The joint is expected to add itself to the matching
    /// list through RegisterJoint.
    /// </summary>
    public BridgeJoint AddJoint(Vector2 pos, bool isBuildingUI)
    {
        BridgeJoint brJnt = null;

        using (Initializer.Lock()) {
            var go = GlobalEntityInstantiator.InstantiateObject(this.BridgeJointPrefab,
                                                                "Joints",
                                                                PlaneToWorldCoord (pos),
                                                                Quaternion.identity);
            if (go == null) {
                Debug.LogError("Instantiate joint prefab failed");
            }

            brJnt = go.GetComponent<BridgeJoint> ();
            if (brJnt == null) {
                Debug.LogError("Joint prefab is missing component BridgeJoint");
            }

            brJnt.IsBuildingUIElement = isBuildingUI;

            brJnt.InitElement ();

            brJnt.gameObject.SetActive (true);
        }

        return brJnt;
    }

    /// <summary>
    /// Any joint move in progress is aborted before reading, so saved positions are not taken
    /// mid-drag. Only links are saved; joints are recreated later from link endpoints.
    /// </summary>
    public BridgeSaveData GetBridgeSaveData()
    {
        BridgeSaveData bridgeSaveData = new BridgeSaveData();

        if (jointMover.isInControl)
        {
            jointMover.AbortMove();
        }

        List<BridgeLink> links = this._GetLinkList(false);
        for (int i = 0; i < links.Count; i++)
        {
            bridgeSaveData.links.Add(links[i].GetSaveData());
        }
        return bridgeSaveData;
    }

    /// <summary>
    /// The snapshot is refreshed only while editing. During simulation or a reset it returns the
    /// snapshot taken earlier, because the live bridge is then moving or being emptied.
    /// </summary>
    public BridgeSaveData GetStoredBridgeForSerialization()
    {
        if (!isSimulationRunning && !bridgeResetting)
        {
            StoreBridge();
        }
        return storedBridge;
    }

    private void StoreBridge()
    {
        storedBridge = GetBridgeSaveData();
        _undoStackStored = _undoStack.Clone();
    }

    /// <summary>
    /// isBridgeIntact is set true even when there is nothing stored to restore.
    /// </summary>
    private void RestoreBridge()
    {
        if (storedBridge != null)
        {
            SetBridgeFromSaveData(storedBridge);

            if (_undoStackStored != null)
            {
                _undoStack = _undoStackStored.Clone();
            }
        }
        isBridgeIntact = true;
    }

    /// <summary>
    /// Costs are captured before physics starts, so GetBridgeValue returns this number for the
    /// whole run. Grounded joints stay static.
    /// </summary>
    private void EnableSimulation()
    {
        this._bridgeCostsAtSimulationStart = this.GetBridgeValue(false, new BridgeLinkCounter());
        this._SetPhysicsParametersForSimulationNow(true);
        isSimulationRunning = true;
        isBridgeIntact = true;
    }

    private void DisableSimulation()
    {
        this._SetPhysicsParametersForSimulationNow(false);
        isSimulationRunning = false;
    }

    /// <summary>
    /// Only the first break flips isBridgeIntact. The event fires for every broken link.
    /// </summary>
    internal void _NotifyBridgeLinkBroken(BridgeLink brokenBridgeLink)
    {
        if (isBridgeIntact)
        {
            isBridgeIntact = false;
        }

        if (BridgeLinkBroken != null)
        {
            BridgeLinkBroken(brokenBridgeLink);
        }
    }

    private void _SetPhysicsParametersForSimulationNow(bool on)
    {
        List<BridgeJoint> joints = this._GetJointList(false);
        for (int i = 0; i < joints.Count; i++)
        {
            var b = joints[i];
            if (!b.Grounded)
            {
                b.EnableRigidbody(on);
            }
        }
    }

    /// <summary>
    /// The bounds start as a zero-size box at the object's position, so that position is always
    /// inside the result even with no colliders.
    /// </summary>
    private static Bounds GetBoundsOfAllColliders(GameObject instance)
    {
        var colliders = instance.GetComponentsInChildren<FarseerCollider>();
        var bounds = new Bounds(instance.transform.position, Vector3.zero);
        for (int i = 0; i < colliders.Length; i++)
        {
            FarseerCollider c = colliders[i];
            bounds.Encapsulate(c.bounds);
        }
        return bounds;
    }


    /// <summary>
    /// Unlike DeleteBridge, this keeps the undo history and records every removal in one undo
    /// group, so one undo brings the whole bridge back.
    /// </summary>
    public void ClearBridge()
    {
        if (this.BuildCancelAction != null)
        {
            this.BuildCancelAction();
        }

        List<BridgeLink> links = this._GetLinkList(false);

        //make sure all joints are destroyed 
        StartUndoGroup(false);

        // The index stays at 0, so the loop ends only once the removals have emptied the committed
        // link list.
        int i = 0;
        // traverse in-order to delete from undo list
        while (i < links.Count)
        {
            RemoveLink(links[i], true);
        }

        EndUndoGroup();
        FireBridgeChangedEvent(false);
    }

    /// <summary>
    /// Clears undo history and removes every committed link without undo steps. Grounded joints
    /// stay. Any non-grounded joint still active afterwards is logged as an error.
    /// </summary>
    private void DeleteBridge()
    {
        if (this.BuildCancelAction != null)
        {
            this.BuildCancelAction();
        }

        _ClearUndoStack();

        List<BridgeLink> links = this._GetLinkList(false);

        int i = 0;
        // traverse in-order to delete from undo list
        while (i < links.Count)
        {
            RemoveElement(links[i]);
        }

        List<BridgeJoint> joints = this._GetJointList(false);

        for (int i2 = 0; i2 < joints.Count; i2++)
        {
            var b = joints[i2];
            if (!b.Grounded)
            {
                if (b.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Joint left after bridge reset");
                }
            }
        }
    }

    private void _ClearUndoStack()
    {
        _undoStack.Clear();
    }

    /// <summary>
    /// Logs a warning and returns false when no link joins the two positions.
    /// </summary>
    public bool RemoveLink(Vector2 posFrom, Vector2 posTo, bool addToUndoStack = false)
    {
        BridgeLink link = GetLinkAtPos(posFrom, posTo);
        if (link == null)
        {
            Debug.LogWarning("Link does not exist from " + posFrom + " to " + posTo);
            return false;
        }

        RemoveLink(link, addToUndoStack);
        return true;
    }

    /// <summary>
    /// Both positions must match committed joints. The start joint's own links are searched for one
    /// whose either end is the end joint.
    /// </summary>
    public BridgeLink GetLinkAtPos(Vector2 posFrom, Vector2 posTo)
    {
        BridgeJoint jStart = _GetJointAtPos(posFrom, false, false);
        if (jStart == null)
        {
            return null;
        }
        BridgeJoint jEnd = this._GetJointAtPos(posTo, false, false);
        if (jEnd == null)
        {
            return null;
        }
        // joint's link list is faster or equal to iterate
        List<BridgeLink> links = jStart.GetLinks();
        for (int i = 0; i < links.Count; i++)
        {
            var b = links[i];
            if (b.GetJoint(0) == jEnd || b.GetJoint(1) == jEnd)
            {
                return b;
            }
        }
        return null;
    }

    /// <summary>
    /// Null or already invalid links are ignored. The undo step stores the joints' original
    /// positions, not their simulated ones, so undo rebuilds the link as it was designed.
    /// </summary>
    public void RemoveLink(BridgeLink l, bool addToUndoStack = false)
    {
        if (!l || !l.valid)
        {
            return;
        }
        if (addToUndoStack)
        {
            var j0 = l.GetJoint(0);
            var j1 = l.GetJoint(1);
            if (j0 != null && j1 != null)
            {
                AddAddLinkUndoStep(j0.GetOriginalPos(), j1.GetOriginalPos(), l.LinkType, l.IsTrack);
            }
        }
        l.DestroyElement(false);
    }

    /// <summary>
    /// Undo step that adds a link back. It is pushed when a link is removed.
    /// </summary>
    public void AddAddLinkUndoStep(Vector2 from, Vector2 to, BridgeLinkType bridgeLinkType, bool isTrack)
    {
        var step = new BridgeConstructionStep(this);
        step.action = BridgeConstructionStep.Action.AddLink;
        step.posFrom = from;
        step.posTo = to;
        step.linkType = bridgeLinkType;
        step.isTrack = isTrack ? BuildTrackMode.yes : BuildTrackMode.no;
        _undoStack.Add(step);
    }

    /// <summary>
    /// Undo step that removes a link again. It is pushed when a link is added, and it keeps the tap
    /// position used to merge double-tap deletions.
    /// </summary>
    public void AddRemoveLinkUndoStep(Vector2 from, Vector2 to, bool isTrack, Vector2? triggeredByTap = null)
    {
        var step = new BridgeConstructionStep(this);
        step.action = BridgeConstructionStep.Action.RemoveLink;
        step.posFrom = from;
        step.posTo = to;
        step.isTrack = isTrack ? BuildTrackMode.yes : BuildTrackMode.no;
        step.triggeredByTap = triggeredByTap;
        _undoStack.Add(step);
    }

    public bool GetShowStress()
    {
        if (isSimulationRunning && ShowStress)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Orders save data by posFrom x, then by y.
    /// </summary>
    private int compare(BridgeLinkSaveData a, BridgeLinkSaveData b)
    {
        Vector2 ap = a.posFrom;
        Vector2 bp = b.posFrom;

        var cmp = ap.x.CompareTo(bp.x);
        if (cmp != 0) return cmp;
        return ap.y.CompareTo(bp.y);
    }

    /// <summary>
    /// The given data becomes storedBridge, the current bridge is deleted, and links are sorted
    /// stably by start position. Track links are added before all others, and BridgeChanged fires
    /// with true.
    /// </summary>
    public void SetBridgeFromSaveData(BridgeSaveData bridgeSaveData)
    {
        storedBridge = bridgeSaveData;

        DeleteBridge();

        // be sure to load track links first
        // otherwise crossing crossbeams with shared joints cannot be placed
        
        var bridgeLinks = bridgeSaveData.links;
        FarseerWorld.StableBubbleSort(bridgeLinks, compare);

        for (int i = 0; i < bridgeSaveData.links.Count; i++)
        {
            var linkSaveData = bridgeSaveData.links[i];
            if (linkSaveData.isTrack == BuildTrackMode.yes)
            {
                AddLink(linkSaveData);
            }
        }

        for (int i = 0; i < bridgeSaveData.links.Count; i++)
        {
            var linkSaveData = bridgeSaveData.links[i];
            if (linkSaveData.isTrack != BuildTrackMode.yes)
            {
                AddLink(linkSaveData);
            }
        }

        FireBridgeChangedEvent(true);
    }


    /// <summary>
    /// A joint is removable when it is not grounded. A link is removable when it is not a
    /// building-UI preview.
    /// </summary>
    public bool IsRemovableElement(BridgeConstructionElement element)
    {
        bool canBeDestroyed = false;
        BridgeJoint brJoint = element as BridgeJoint;
        if (brJoint != null)
        {
            canBeDestroyed = !brJoint.Grounded;
        }
        BridgeLink brLink = element as BridgeLink;
        canBeDestroyed = canBeDestroyed || brLink != null && !brLink.IsBuildingUIElement;
        return canBeDestroyed;
    }

    /// <summary>
    /// When the double-tap screen position equals the one the undo stack reports for its last step,
    /// this deletion joins that step's undo group. One undo then reverts both deletions.
    /// </summary>
    public void RemoveElementWithChangeNotification(BridgeConstructionElement element, Vector2? doubleTapScreenPosition)
    {
        bool mergeToPreviousUndoGroup = doubleTapScreenPosition.HasValue &&
            doubleTapScreenPosition == _undoStack.GetLastTriggeredByTap();

        RemoveElement(element, true, mergeToPreviousUndoGroup);
        FireBridgeChangedEvent(false);
    }

    /// <summary>
    /// Grounded joints are silently kept. Null input does nothing.
    /// </summary>
    public void RemoveElement(BridgeConstructionElement element, bool addToUndoStack = false, bool mergeWithPreviousUndoGroup = false)
    {
        if (element == null)
        {
            return;
        }

        switch (element.elementType)
        {
            case BridgeConstructionElement.ConstructionElementType.Link:
                RemoveLink(element as BridgeLink, addToUndoStack, mergeWithPreviousUndoGroup);
                break;
            case BridgeConstructionElement.ConstructionElementType.Joint:
                BridgeJoint brJoint = element as BridgeJoint;
                if (!brJoint.Grounded)
                {
                    RemoveJoint(brJoint, addToUndoStack, mergeWithPreviousUndoGroup);
                }
                break;
        }
    }

    /// <summary>
    /// This two-argument call resolves to the public RemoveLink(BridgeLink, bool), so the group
    /// wraps exactly that removal.
    /// </summary>
    void RemoveLink(BridgeLink bridgeLink, bool addToUndoStack = false, bool mergeWithPreviousUndoGroup = false)
    {
        if (addToUndoStack)
        {
            StartUndoGroup(mergeWithPreviousUndoGroup);
        }
        RemoveLink(bridgeLink, addToUndoStack);
        if (addToUndoStack && BridgeElementDeletedByUser != null)
        {
            BridgeElementDeletedByUser();
        }
        if (addToUndoStack)
        {
            EndUndoGroup();
        }
    }

    /// <summary>
    /// A joint with links is removed by removing its links inside one undo group. Only a joint
    /// without links is destroyed directly here. BridgeElementDeletedByUser fires once per call
    /// when undo is recorded.
    /// </summary>
    void RemoveJoint(BridgeJoint bridgeJoint, bool addToUndoStack = false, bool mergeWithPreviousUndoGroup = false)
    {
        var links = bridgeJoint.GetLinks();
        if (links.Count > 0)
        {
            if (addToUndoStack)
            {
                StartUndoGroup(mergeWithPreviousUndoGroup);
            }
            for (int i = 0; i < links.Count; i++)
            {
                RemoveLink(links[i], addToUndoStack);
            }
            if (addToUndoStack)
            {
                EndUndoGroup();
            }
        }
        else
        {
            bridgeJoint.DestroyElement(false);
        }

        if (addToUndoStack && BridgeElementDeletedByUser != null)
        {
            BridgeElementDeletedByUser();
        }
    }

    public void StartUndoGroup(bool addToLastGroup = false)
    {
        _undoStack.StartGroup(addToLastGroup);
    }

    public void EndUndoGroup()
    {
        _undoStack.EndGroup();
    }

    /// <summary>
    /// Auto mode resolves through AutoTrackBuildMode, using the current constraints and joints, and
    /// only for types that have a track variant. Cable is never a track.
    /// </summary>
    public bool IsTrackLink(BridgeLinkSaveData _linkSaveData)
    {
        if (_linkSaveData.isTrack == BuildTrackMode.auto)
        {
            if (!HasTrackVariant(_linkSaveData.linkType))
            {
                return false;
            }

            return AutoTrackBuildMode.IsTrack(
                _linkSaveData,
                autoTrackBuildConstraints.maxAngleToXAxis,
                autoTrackBuildConstraints.maxAngleToExistingTrack,
                GetJointAt,
                WorldToPlaneCoord);
        }

        return _linkSaveData.isTrack == BuildTrackMode.yes;
    }

    /// <summary>
    /// Uses exact equality, so both ends must have y exactly 0.
    /// </summary>
    internal static bool IsOnZeroLevel(BridgeLinkSaveData _linkSaveData)
    {
        return _linkSaveData.posFrom.y == 0 && _linkSaveData.posTo.y == 0;
    }

    internal BridgeJoint GetJointAt(Vector2 position)
    {
        return this._GetJointAtPos(position, false, false);
    }

    /// <summary>
    /// Walks backwards because each removal shrinks the list being iterated. Links go first, then
    /// joints; grounded preview joints are kept by RemoveElement.
    /// </summary>
    internal void DestroyAllBuildingUIElements()
    {
        var joints = this._GetJointList(true);
        var links = this._GetLinkList(true);

        for (int i = links.Count - 1; i >= 0; i--)
        {
            RemoveElement(links[i]);
        }

        for (int i = joints.Count - 1; i >= 0; i--)
        {
            RemoveElement(joints[i]);
        }
    }

    public int GetBridgeValue(BridgeLinkCounter bridgeLinkCounter)
    {
        return GetBridgeValue(false, bridgeLinkCounter);
    }

    public int GetBridgeValueWithBuildElements(BridgeLinkCounter bridgeLinkCounter)
    {
        return GetBridgeValue(true, bridgeLinkCounter);
    }

    /// <summary>
    /// Sums GetCosts of committed links and joints, and of previews when asked to, and counts links
    /// per type into the reset counter. During simulation the captured start value is returned and
    /// the counter is left untouched.
    /// </summary>
    private int GetBridgeValue(bool includeBuildingUIElements, BridgeLinkCounter bridgeLinkCounter)
    {
        int costs = 0;
        if (isSimulationRunning)
        {
            // we have to store bridge costs to prevent cheating after
            // leaving editor for driving the bridge
            return _bridgeCostsAtSimulationStart;
        }

        bridgeLinkCounter.SetZero();

        List<BridgeJoint> joints = this._GetJointList(false);
        List<BridgeLink> links = this._GetLinkList(false);
        for (int i = 0; i < links.Count; i++)
        {
            BridgeLink link = links[i];
            if (link)
            {
                costs += link.GetCosts();
            }

            bridgeLinkCounter[link.LinkType]++;
        }
        for (int i = 0; i < joints.Count; i++)
        {
            var b = joints[i];
            if (b)
            {
                costs += b.GetCosts();
            }
        }

        if (includeBuildingUIElements)
        {
            joints = this._GetJointList(true);
            links = this._GetLinkList(true);

            for (int i = 0; i < links.Count; i++)
            {
                var link = links[i];
                if (link)
                {
                    costs += link.GetCosts();
                }
                bridgeLinkCounter[link.LinkType]++;
            }
            for (int i = 0; i < joints.Count; i++)
            {
                var b = joints[i];
                if (b)
                {
                    costs += b.GetCosts();
                }
            }
        }


        return costs;
    }

    /// <summary>
    /// Clamps linear speed to twice MaxPhysicsVelocity and angular speed to
    /// MaxPhysicsVelocityAngular, keeping direction and sign. Example: velocity (12, 0) with limit
    /// 10 is scaled by 10/12 to (10, 0).
    /// </summary>
    public void LimitVelocity(FarseerRigidbody rigidbody)
    {
        if (rigidbody)
        {
            var maxVelocity = MaxPhysicsVelocity * 2;
            if (rigidbody.velocity.magnitude > maxVelocity)
            {
                rigidbody.velocity = rigidbody.velocity*(maxVelocity/rigidbody.velocity.magnitude);
            }
            float maxVelocityAngular = MaxPhysicsVelocityAngular;
            var absAngularVelocity = Mathf.Abs(rigidbody.angularVelocity);
            if (absAngularVelocity > maxVelocityAngular)
            {
                rigidbody.angularVelocity = rigidbody.angularVelocity*(maxVelocityAngular/absAngularVelocity);
            }
        }
    }

    /// <summary>
    /// Plays only when the object has a rigidbody moving faster than twice
    /// MinVelocityForCollisionSound.
    /// </summary>
    public void PlayCollisionSound(MonoBehaviour script, string audioID)
    {
        if (script.GetComponent<FarseerRigidbody>())
        {
            if (script.GetComponent<FarseerRigidbody>().velocity.magnitude > MinVelocityForCollisionSound*2)
            {
                AudioController.Play (audioID, script.transform);
            }
        }
    }

    /// <summary>
    /// Returns the shared buffer for this type and variant. It is reallocated only when the vertex
    /// count differs, and localPos then holds each vertex's negated x.
    /// </summary>
    public BridgeLinkVertexData GetLinkVertexData(BridgeLinkType linkType, bool isTrack, Vector3[] vertices)
    {
        int vertexCount = vertices.Length;

        BridgeLinkVertexData vertexData = _GetLinkVertexData(linkType, isTrack);
        if (vertexData.color == null || vertexData.color.Length != vertexCount)
        {
            vertexData.color = new Color[vertexCount];
            vertexData.localPos = new float[vertexCount];

            for (int i = 0; i < vertexCount; i++)
            {
                vertexData.localPos[i] = -vertices[i].x;
            }
        }

        return vertexData;
    }

    /// <summary>
    /// Cable ignores isTrack. Any other type gives null.
    /// </summary>
    private BridgeLinkVertexData _GetLinkVertexData(BridgeLinkType linkType, bool isTrack)
    {
        switch (linkType)
        {
            case BridgeLinkType.Wood:
                if (isTrack)
                {
                    return this.Wood_VertexData_Track;
                }
                return this.Wood_VertexData;
            case BridgeLinkType.Steel:
                if (isTrack)
                {
                    return this.Steel_VertexData_Track;
                }
                return this.Steel_VertexData;
            case BridgeLinkType.Cable:
                return this.Cable_VertexData;
        }
        return null;
    }

    /// <summary>
    /// Cancels any build in progress before undoing, then notifies listeners. The stack's result is
    /// passed back unchanged.
    /// </summary>
    public bool UndoLastConstructionStep()
    {
        if (this.BuildCancelAction != null)
        {
            this.BuildCancelAction();
        }
        var undoneAll = this._undoStack.PerformLastStep();
        FireBridgeChangedEvent(false);
        return undoneAll;
    }

    public bool CanUndoLastConstructionStep()
    {
        return this._undoStack.Count > 0;
    }

    /// <summary>
    /// Goes through GetBridgeSaveData, so it also aborts any joint move in progress.
    /// </summary>
    public bool IsEmptyBridge()
    {
        BridgeSaveData saveData = GetBridgeSaveData();
        if (saveData == null)
        {
            return true;
        }
        return saveData.links.Count == 0;
    }

    /// <summary>
    /// Works in two passes. First, every valid, non-grounded joint whose current plane position
    /// lies within the radius breaks all its valid links. Then every valid link with a rigidbody is
    /// pushed away from the centre, in world units, by explosionStrength divided by its distance,
    /// with the distance floored at 2. Example: at 6 units the force is 100/6 ≈ 16.7; at 1 unit it
    /// is 100/2 = 50.
    /// </summary>
    internal void DestroyAllJointsWithinRadius(Vector2 centerOfExplosion, float explosionRadius)
    {
        List<BridgeJoint> joints = this._GetJointList(false);
        for (int i = 0; i < joints.Count; i++)
        {
            var brJoint = joints[i];
            if (!brJoint)
            {
                continue;
            }
            if (!brJoint.IsValid())
            {
                continue;
            }
            if (Vector2.Distance(brJoint.GetCurrentPos(), centerOfExplosion) > explosionRadius)
            {
                continue;
            }
            if (!brJoint.Grounded)
            {
                List<BridgeLink> links = brJoint.GetLinks();
                for (int j = 0; j < links.Count; j++)
                {
                    var link = links[j];
                    if (link != null && link.valid)
                    {
                        link.Break();
                    }
                }
            }
        }

        List<BridgeLink> links2 = this._GetLinkList(false);
        for (int k = 0; k < links2.Count; k++)
        {
            var link = links2[k];
            if (link == null || !link.GetComponent<FarseerRigidbody>() || !link.valid)
            {
                continue;
            }

            Vector3 direction = link.GetComponent<FarseerCollider>().bounds.center - PlaneToWorldCoord(centerOfExplosion);

            var dist = Mathf.Max(direction.magnitude, 2);
            direction.Normalize();

            link.GetComponent<FarseerRigidbody>().ApplyForce((Vector2) (direction*explosionStrength / dist)); // weaker force for the farther links
        }
    }

    private bool AreEqual(BridgeLinkSaveData a, BridgeLinkSaveData b)
    {
        return BridgeConstructor.BridgeLinkSaveDataComparer.IsEqual(a, b);
    }

    /// <summary>
    /// Strictly closer than LINK_LENGTH_EPSILON; a distance of exactly 0.01 counts as different.
    /// </summary>
    public static bool AreJointPositionsTheSame(Vector2 pos1, Vector2 pos2)
    {
        return Vector2.Distance(pos1, pos2) < LINK_LENGTH_EPSILON;
    }

    public static bool HasTrackVariant(BridgeLinkType bridgeLinkType)
    {
        return bridgeLinkType == BridgeLinkType.Wood || bridgeLinkType == BridgeLinkType.Steel;
    }

    /// <summary>
    /// Drops z and divides by the scale factor. Example: world (6, 2, 5) becomes plane (3, 1).
    /// </summary>
    public static Vector2 WorldToPlaneCoord(Vector3 worldPosition)
    {
        return new Vector2(worldPosition.x/WorldScaleFactor, worldPosition.y/WorldScaleFactor);
    }

    public static Vector3 PlaneToWorldCoord(Vector2 planePosition)
    {
        return new Vector3(planePosition.x*WorldScaleFactor, planePosition.y*WorldScaleFactor, 0);
    }

    /// <summary>
    /// Intersects the camera ray with the construction plane's z. Example: an origin at z -10 with
    /// direction z 0.5 and the plane at z 0 gives distance 20. The hit point is then converted to
    /// plane coordinates.
    /// </summary>
    public Vector2 ScreenToPlane(Vector2 screenPosition)
    {
        var ray = cameraPerspectiveEditor.ScreenPointToRay(screenPosition);

        float distance = (constructionPlane.transform.position.z - ray.origin.z)/ray.direction.z;
        var worldSpacePositionOnConstructionPlane = ray.origin + distance*ray.direction;

        Vector2 positionOnConstructionPlanePS = BridgeController.WorldToPlaneCoord(worldSpacePositionOnConstructionPlane);

        return positionOnConstructionPlanePS;
    }
}
