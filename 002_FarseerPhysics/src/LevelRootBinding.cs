/*
 * Specialises the generic RootBinding for LevelTargetInfo data, adding no members of its own.
 */
using UnityEngine;
using TordeRel;

public class LevelRootBinding : RootBinding<LevelTargetInfo>
{
}
