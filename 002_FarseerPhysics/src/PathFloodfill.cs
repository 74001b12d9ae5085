/*
 * Component with no members that runs in edit mode and carries SerializeWithLevel.
 */
using UnityEngine;
using System.Diagnostics;
using DebugOut = UnityEngine.Debug;

[ExecuteInEditMode]
[SerializeWithLevel]
public class PathFloodFill : MonoBehaviour
{

}
