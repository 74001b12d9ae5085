/*
 * Specialises the generic RootBinding for PackageInfo data, adding no members of its own.
 */
using UnityEngine;
using TordeRel;

public class LevelPackageRootBinding : RootBinding<PackageInfo>
{
}
