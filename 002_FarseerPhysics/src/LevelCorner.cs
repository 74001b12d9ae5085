/*
 * Declares no members, so it adds no behaviour of its own.
 */
using UnityEngine;
using TordeRel;

public class LevelCorner : MonoBehaviour
{
}
