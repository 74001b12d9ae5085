/*
 * Declares the PhysicsChecksum singleton component; it has no members of its own.
 */
using UnityEngine;
using TordeRel;

public class PhysicsChecksum : SingletonInitializationBehaviour<PhysicsChecksum>
{
}
