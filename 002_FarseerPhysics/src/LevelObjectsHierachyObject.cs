/*
 * An empty component that runs in edit mode and carries no data or behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelObjectsHierachyObject : MonoBehaviour {

}
