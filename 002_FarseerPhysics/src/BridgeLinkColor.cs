/*
 * Writes a stress colour into the vertex colours of one link mesh. A change event on the link, or
 * a level state reset, only sets a dirty flag, and LateUpdate recomputes at most once per frame.
 * The displayed stress eases toward the link's lastBreakForce using the controller's smoothing
 * factor. It is then mapped through the controller's curves between its min and max colours.
 * Cables also pack parabola strength and scale into the green and blue channels. When stress
 * display is off or the link is broken, transparent black is written instead.
 */
using UnityEngine;
using TordeRel;
using System.Collections.Generic;

public class BridgeLinkColor : LevelStateListeningInitializationBehaviour
{
    [System.NonSerialized]
    public float lastBreakFactorColor;

    private Mesh mesh;
    private BridgeLink bridgeLink;
    private List<Vector3> vertices = new List<Vector3>(4);
    private BridgeController bridgeController;
    private Color color;
    private List<Color> vertexColors;
    private bool updateStressColor;

    public string meshMapping = "main";

    public bool isBatchable { get { return bridgeLink.isBatchable; } }

    public bool isTrack { get { return bridgeLink.IsTrack; } }

    public BridgeLinkType bridgeLinkType { get { return bridgeLink.LinkType; } }

    private bool isInitialized { get; set; }

    private void Initialize()
    {
        bridgeLink = GetComponentInParent<BridgeLink>();
        // The mesh is fetched and its vertices are copied only once, and that vertex count sizes
        // the colour list in SetVertexAttributeColor.
        mesh = GetComponent<Portal2DEntityMeshPropertyManager>().GetMesh(meshMapping);
        mesh.GetVertices(vertices);

        isInitialized = true;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        vertices.Clear();

        mesh = null;
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        bridgeController = SingletonInitializationBehaviour<BridgeController>.instance;

        // Initialize runs only on the first enable, but the controller reference is fetched again
        // on every enable.
        if (!isInitialized)
        {
            Initialize();
        }

        if (bridgeLink != null)
        {
            bridgeLink.elementChanged += BridgeLink_ElementChanged;
            // Marks the link dirty right away, so the mesh is coloured on the first LateUpdate
            // after enabling.
            BridgeLink_ElementChanged();
        }
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();

        if (bridgeLink != null)
        {
            bridgeLink.elementChanged -= BridgeLink_ElementChanged;
        }
    }

    private void BridgeLink_ElementChanged()
    {
        updateStressColor = true;
    }

    /// <summary>
    /// Several change events in one frame collapse into a single mesh colour upload here.
    /// </summary>
    private void LateUpdate()
    {
        if (updateStressColor)
        {
            updateStressColor = false;

            UpdateStressColor();
        }
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);

        updateStressColor = true;
    }

    private void UpdateStressColor()
    {
        if (!bridgeLink.valid)
            return;

        if (!bridgeController.GetShowStress() || bridgeLink.isBroken)
        {
            lastBreakFactorColor = 0;   // reset so that the next time starts again at 0
            color = new Color(0, 0, 0, 0);
            SetVertexAttributeColor(color);
            return;
        }

        // The next line is a moving average. With breakTime 3, a previous value of 0 and a target
        // of 1, it gives (0*3+1)/4 = 0.25, and on the next update (0.25*3+1)/4 = 0.4375. A larger
        // breakTime makes the colour follow the force more slowly.
        float targetBreakFactor = bridgeLink.lastBreakForce;
        float breakTime = bridgeController.LinkForceSmoothFactorColor;

        // move from last color to target color over that breaktime

        lastBreakFactorColor = (lastBreakFactorColor * breakTime + targetBreakFactor) / (breakTime + 1f);
        color = GetStressColor();
        if (bridgeLinkType == BridgeLinkType.Cable)
        {
            // For cables, green and blue hold shader parameters rather than stress colour: green
            // is parabola strength divided by 5.
            color.g = bridgeLink.ComputeParabolaStrength() * 2f / 10f;
            color.b = bridgeLink.geometryScaleX / 50f;
        }
        else
        {
            color.b = bridgeLink.textureScaleU / 100f;
        }

        SetVertexAttributeColor(color);
    }

    private void SetVertexAttributeColor(Color color)
    {
        // The list is rebuilt only when it is missing or its size differs from the vertex count;
        // otherwise it is reused.
        if (vertexColors == null || vertexColors.Count != vertices.Count)
        {
            vertexColors = new List<Color>(vertices.Count);

            for (int i = 0; i < vertices.Count; i++)
            {
                vertexColors.Add(color);
            }
        }

        for (int i = 0; i < vertices.Count; i++)
        {
            if (bridgeLinkType == BridgeLinkType.Cable)
            {
                // For cables, each vertex's blue becomes its negated local x, which replaces the
                // geometryScaleX value set in UpdateStressColor.
                color.b = -vertices[i].x;

            }

            vertexColors[i] = color;
        }

        mesh.SetColors(vertexColors);
    }

    private Color GetStressColor()
    {
        // Capping at 1 keeps the blend and alpha curves at or below t = 1. Alpha is further
        // clamped to 0–1.
        float t = Mathf.Min(lastBreakFactorColor, 1);

        float t2 = bridgeController.stressColorBlendMinMax.Evaluate(t);

        var col = Color.Lerp(bridgeController.stressColorMin, bridgeController.stressColorMax, t2);
        col.a = Mathf.Clamp01(bridgeController.stressColorAlpha.Evaluate(t));

        return col;
    }
}
