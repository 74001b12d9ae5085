/*
 * Specialises the generic RootBinding for TargetInfo and adds no members.
 */
using TordeRel;

public class TargetRootBinding : RootBinding<TargetInfo> {
}
