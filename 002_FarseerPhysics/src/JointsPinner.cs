/*
 * Reports visibility only while the level state is Build.
 */
using TordeRel;
using UnityEngine;

public class JointsPinner : InitializationBehaviour
{
    private bool isVisible { get { return SingletonInitializationBehaviour<LevelStateManager>.instance.state == LS.Build; } }
}
