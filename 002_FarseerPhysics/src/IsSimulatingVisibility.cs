/*
 * Adds no members; all its behaviour comes from the Visibility base class.
 */
using TordeRel;

public class IsSimulatingVisibility : Visibility
{
}
