/*
 * Stores level-serialized bridges as named byte blobs. It deserializes one into BridgeSaveData on
 * request, optionally mirrored horizontally by negating each link endpoint's x.
 */
using System;
using BridgeConstructorModel;
using System.Collections.Generic;
using TordeRel;
using System.Linq;
using UnityEngine;

[SerializeWithLevel]
public class Bridges : TordeRel.InitializationBehaviour
{
    [Serializable]
    public class Bridge
    {
        [SerializeField]
        public String name = String.Empty;
        [HideInInspector]
        public byte[] bytes;

        public Bridge()
        {

        }

        public Bridge(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }
    }

    [SerializeFieldWithLevel(0)]
    public List<Bridge> bridges;

    public Bridge defaultBridge
    {
        get
        {
            // Case-sensitive match on the exact name "Default"; returns null when there is no such
            // entry.
            return bridges.FirstOrDefault(x => x.name.Equals("Default"));
        }
    }

    public BridgeSaveData LoadBridge(Bridge bridge, bool invertX = false)
    {
        BridgeSaveData res;
        if (BridgeSerializer.DeserializeBridge(bridge.bytes, out res))
        {
            if (invertX)
            {
                // Each endpoint is reassigned with x negated: a posFrom of (2,1) becomes (-2,1),
                // and y is kept.
                for (int i = 0; i < res.links.Count; i++)
                {
                    var link = res.links[i];
                    link.posFrom = new Vector2(link.posFrom.x * -1, link.posFrom.y);
                    link.posTo = new Vector2(link.posTo.x * -1, link.posTo.y);
                }
            }
            return res;
        }

        // Null means deserialization failed, so callers must check the result.
        return null;
    }
}
