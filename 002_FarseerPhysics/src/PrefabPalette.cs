/*
 * Empty component that runs in edit mode and carries the SerializeWithLevel attribute.
 */
using UnityEngine;
using TordeRel;

[ExecuteInEditMode]
[SerializeWithLevelAttribute]
public class PrefabPalette : MonoBehaviour
{
}
