/*
 * InitializationBehaviour subclass that declares no members of its own.
 */
using TordeRel;
using TordeRel.GamersNetwork;
using UnityEngine;
public class PelvevioLeaderboardsManager : InitializationBehaviour
{
}
