/*
 * Binds BridgeLinkSaveData as a root binding and adds no members.
 */
using UnityEngine;
using TordeRel;

public class BridgeLinkSaveDataRootBinding : RootBinding<BridgeLinkSaveData>
{
}
