/*
 * Animates child objects flying into place, grouped into numbered layers. During awake it walks
 * every descendant and records those whose name splits on '-' or ':' into at least three
 * fragments, taking a direction from the second fragment and a layer number from the third.
 * DisassembleAtCurrentPosition stores each object's current world position as its target and
 * pushes it out along its direction. AssembleCoroutine then either snaps every object home at once
 * or starts one coroutine per layer, staggered by layerToLayerDelay. After a final wait it snaps
 * everything home and sets allLayersDone, which lets the layer coroutines finish.
 */
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultiObjectOfficeAssembler : OfficeAssembler
{
    public float layerToLayerDelay;
    public float withinLayerDelay;

    #region private members
    /// <summary>
    /// Per-object record: aniScenePosition is the world-space target and displacedPosition the
    /// start point that MoveIn interpolates from.
    /// </summary>
    private class AssemblyObject
    {
        public int layer;
        public Vector3 axis;
        public Transform transform;

        public Vector3 originalLocalPosition;
        public Quaternion originalLocalRotation;
        public Vector3 originalLocalScale;
        public Vector3 aniScenePosition;
        public Vector3 displacedPosition;

        public int hierarchyDepth;
    }
    /// <summary>
    /// Keyed by layer number; layers may be sparse, so the loops run from 0 to highestLayer and
    /// skip missing keys.
    /// </summary>
    Dictionary<int, List<AssemblyObject>> assemblyDict;

    /// <summary>
    /// Holds each layer's running coroutine, or null when idle; every key added here is also added
    /// to assemblyDict.
    /// </summary>
    Dictionary<int, CoroutineEx> layerCoroutines;

    /// <summary>
    /// Starts at 0 and only grows, so the assembly loops, which run from 0, animate only
    /// non-negative layer numbers.
    /// </summary>
    int highestLayer;

    /// <summary>
    /// Layer coroutines keep pinning their objects to the targets until AssembleCoroutine sets this
    /// to true.
    /// </summary>
    bool allLayersDone;

    Vector3 localUp;
    Vector3 localRight;
    Vector3 localForward;
    #endregion

    #region Init methods
    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx());

        // rotation times the inverse of localRotation equals the parent's rotation, so these are
        // the parent's axes in world space, or the world axes when there is no parent.
        localUp = transform.TransformDirection(Quaternion.Inverse(transform.localRotation) * Vector3.up);
        localRight = transform.TransformDirection(Quaternion.Inverse(transform.localRotation) * Vector3.right);
        localForward = transform.TransformDirection(Quaternion.Inverse(transform.localRotation) * Vector3.forward);

        assemblyDict = new Dictionary<int, List<AssemblyObject>>();

        layerCoroutines = new Dictionary<int, CoroutineEx>();

        highestLayer = 0;

        // The root itself is never recorded; its direct children start at depth 1.
        Init(transform, 0);
    }

    private void Init(Transform transform, int depth)
    {
        foreach (Transform child in transform)
        {
            // Recursing first means a child's descendants are recorded before the child itself.
            Init(child, depth + 1);
            InitTransform(child, depth + 1);
        }
    }

    private void InitTransform(Transform transform, int depth)
    {
        // Example: "Desk-Up:2" splits into "Desk", "Up" and "2", giving axis localUp and layer 2;
        // names with fewer than three fragments are ignored, and a non-numeric third fragment
        // makes int.Parse throw.
        var fragments = transform.name.Split(new char[] { '-', ':' });
        if (fragments.Length < 3)
        {
            return;
        }

        AssemblyObject assemblyObject = new AssemblyObject();

        assemblyObject.transform = transform;

        var assemblyLayer = int.Parse(fragments[2]);
        assemblyObject.layer = assemblyLayer;

        // A direction word outside these six leaves axis at zero, so Displace moves that object by
        // zero and it never visibly travels.
        switch (fragments[1])
        {
            case "Up":
                assemblyObject.axis = localUp;
                break;
            case "Down":
                assemblyObject.axis = -localUp;
                break;
            case "Left":
                assemblyObject.axis = -localRight;
                break;
            case "Right":
                assemblyObject.axis = localRight;
                break;
            case "Forward":
                assemblyObject.axis = localForward;
                break;
            case "Back":
                assemblyObject.axis = -localForward;
                break;
        }

        // This world position is the target until DisassembleAtCurrentPosition replaces it.
        assemblyObject.aniScenePosition = transform.position;

        assemblyObject.originalLocalPosition = transform.localPosition;
        assemblyObject.originalLocalRotation = transform.localRotation;
        assemblyObject.originalLocalScale = transform.localScale;

        // Depth lets the pose and reset methods place parents before children; moving a parent
        // afterwards would carry its already-placed children away from their targets.
        assemblyObject.hierarchyDepth = depth;

        // The first object of a new layer creates the entries in both dictionaries and may raise
        // highestLayer.
        if (!assemblyDict.ContainsKey(assemblyLayer))
        {
            if (assemblyLayer > highestLayer)
            {
                highestLayer = assemblyLayer;
            }
            assemblyDict.Add(assemblyLayer, new List<AssemblyObject>());
            layerCoroutines.Add(assemblyLayer, null);
        }

        assemblyDict[assemblyLayer].Add(assemblyObject);
    }
    #endregion

    protected override IEnumerable AssembleCoroutine(int aniSceneId)
    {
        bool assembleInstantly = DoesAssembleInstantly(aniSceneId);

        allLayersDone = false;

        // Visibility is applied only after the start delay; an invisible scene has zero delay and
        // always assembles instantly.
        yield return new WaitForSeconds(GetStartDelay(aniSceneId));
        SetVisibility(IsVisible(aniSceneId));
        if (assembleInstantly)
        {
            // Instant mode sets every object to its target with no animation.
            for (int i = 0; i <= highestLayer; i++)
            {
                if (assemblyDict.ContainsKey(i))
                {
                    List<AssemblyObject> layer = assemblyDict[i];
                    for (int j = 0; j < layer.Count; j++)
                    {
                        MoveIn(layer[j], 1.0f);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i <= highestLayer; i++)
            {
                if (assemblyDict.ContainsKey(i))
                {
                    List<AssemblyObject> layer = assemblyDict[i];
                    // The handle is stored so StopAllCoroutines can stop this layer's run.
                    layerCoroutines[i] = StartCoroutine(AssembleLayer(i, layer));

                    // No delay follows the last layer, so the wait below counts from the moment
                    // the last layer starts.
                    if (i < highestLayer)
                    {
                        yield return new WaitForSeconds(layerToLayerDelay);
                    }
                }
            }

            // Waits for the longest layer's full run, including its within-layer spread, plus a
            // margin, then snaps everything home. With assemblySpeed 2 and no within-layer delay
            // that is 0.6 seconds after the last layer starts.
            int maxSpread = assemblyDict.Count > 0 ? assemblyDict.Values.Max(parts => parts.Count) : 0;
            yield return new WaitForSeconds((1.0f + maxSpread * withinLayerDelay) / assemblySpeed + 0.1f);

            // This snap puts every object exactly on its target, whatever values the curves ended
            // on.
            for (int i = 0; i <= highestLayer; i++)
            {
                if (assemblyDict.ContainsKey(i))
                {
                    List<AssemblyObject> layer = assemblyDict[i];
                    for (int j = 0; j < layer.Count; j++)
                    {
                        MoveIn(layer[j], 1.0f);
                    }
                }
            }
        }
        // Ends the holding loop in every layer coroutine that is still running.
        allLayersDone = true;

        isAssembled = true;
        assembleCoroutine = null;
    }

    /// <summary>
    /// animationTime advances by deltaTime times assemblySpeed, and object i samples its curve at
    /// animationTime - i * withinLayerDelay, so each object lags the previous one. Example: three
    /// objects with withinLayerDelay 0.2 run until animationTime passes 1.6, and the third object's
    /// curve time is 0.4 behind the first's.
    /// </summary>
    IEnumerable AssembleLayer(int index, List<AssemblyObject> layer)
    {
        float animationTime = 0.0f;
        int spread = layer.Count;
        while (animationTime <= 1.0f + spread * withinLayerDelay)
        {
            for (int i = 0; i < layer.Count; ++i)
            {
                var curveResult = verticalAssemblyCurve.Evaluate(animationTime - i * withinLayerDelay);
                // Objects whose world axis has no y component use the horizontal curve; all others
                // use the vertical one.
                if (layer[i].axis.y == 0)
                {
                    curveResult = horizontalAssemblyCurve.Evaluate(animationTime - i * withinLayerDelay);
                }
                // Curve values above 1 are capped; Vector3.Lerp clamps t to the range 0 to 1, so
                // negative values leave the object at its displaced position.
                MoveIn(layer[i], Mathf.Min(1f, curveResult));
            }
            animationTime += Time.deltaTime * assemblySpeed;
            yield return null;
        }
        while (!allLayersDone)
        {
            for (int j = 0; j < layer.Count; j++)
            {
                MoveIn(layer[j], 1.0f);
            }
            yield return null;
        }
        // Clearing the entry tells StopAllCoroutines that this layer is no longer running.
        layerCoroutines[index] = null;
    }

    /// <summary>
    /// MoveIn starts from displacedPosition, which only Displace sets, so this must run before
    /// Assemble for the objects to travel.
    /// </summary>
    public override void DisassembleAtCurrentPosition(int aniSceneId)
    {
        isAssembled = false;

        foreach (List<AssemblyObject> layer in assemblyDict.Values)
        {
            for (int i = 0; i < layer.Count; ++i)
            {
                layer[i].aniScenePosition = layer[i].transform.position;
                Displace(layer[i], aniSceneId);
            }
        }
    }

    private void Displace(AssemblyObject assemblyObject, int aniSceneId)
    {
        // The per-scene Euler rotation turns the object's axis. Unity's approximate Vector3
        // equality picks the vertical distance only for axes that end up along ±localUp. Example:
        // axis localUp, no rotation, verticalDisplacementDistance 5 and lossyScale.x 2 put the
        // object 10 units above its target.
        Vector3 currentWorldAxis = Quaternion.Euler(GetDisplacementEulerRotation(aniSceneId)) * assemblyObject.axis;

        if (currentWorldAxis == localUp || currentWorldAxis == -localUp)
        {
            assemblyObject.displacedPosition = assemblyObject.aniScenePosition + currentWorldAxis * verticalDisplacementDistance * transform.lossyScale.x;
        }
        else
        {
            assemblyObject.displacedPosition = assemblyObject.aniScenePosition + currentWorldAxis * horizontalDisplacementDistance * transform.lossyScale.x;
        }

        assemblyObject.transform.position = assemblyObject.displacedPosition;
    }

    void MoveIn(AssemblyObject assemblyObject, float normalizedTime)
    {
        // normalizedTime 0 gives the displaced position and 1 the target.
        assemblyObject.transform.position = Vector3.Lerp(assemblyObject.displacedPosition, assemblyObject.aniScenePosition, normalizedTime);
    }

    /// <summary>
    /// The id is not used; when the animator controls the pose, nothing is moved.
    /// </summary>
    public override void SetAssemblyPose(int id)
    {
        if (!controlledByAnimator)
        {
            List<AssemblyObject> assemblyObjectList = new List<AssemblyObject>();
            
            foreach (List<AssemblyObject> layer in assemblyDict.Values)
            {
                for (int i = 0; i < layer.Count; ++i)
                {
                    assemblyObjectList.Add(layer[i]);
                }
            }

            // Ascending depth places parents first, so children set afterwards keep their recorded
            // world positions.
            assemblyObjectList = assemblyObjectList.OrderBy(o => o.hierarchyDepth).ToList();

            for (int i = 0; i < assemblyObjectList.Count; ++i)
            {
                assemblyObjectList[i].transform.position = assemblyObjectList[i].aniScenePosition;
            }
        }
    }

    /// <summary>
    /// Restores the local values recorded at awake, parents first, without touching the stored
    /// targets.
    /// </summary>
    public override void ResetToNeutral()
    {
        List<AssemblyObject> assemblyObjectList = new List<AssemblyObject>();

        foreach (List<AssemblyObject> layer in assemblyDict.Values)
        {
            for (int i = 0; i < layer.Count; ++i)
            {
                assemblyObjectList.Add(layer[i]);
            }
        }

        assemblyObjectList = assemblyObjectList.OrderBy(o => o.hierarchyDepth).ToList();

        for (int i = 0; i < assemblyObjectList.Count; ++i)
        {
            assemblyObjectList[i].transform.localPosition = assemblyObjectList[i].originalLocalPosition;
            assemblyObjectList[i].transform.localRotation = assemblyObjectList[i].originalLocalRotation;
            assemblyObjectList[i].transform.localScale = assemblyObjectList[i].originalLocalScale;
        }
    }

    protected override void StopAllCoroutines()
    {
        base.StopAllCoroutines();
        // Also stops any layer coroutine still running, which the base method does not know about.
        foreach (var layer in layerCoroutines.Values)
        {
            if (layer != null)
            {
                layer.Stop();
            }
        }
    }
}
