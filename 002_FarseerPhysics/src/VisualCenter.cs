using UnityEngine;

// Marks the child whose position is the visual centre of an entity, e.g. where turrets aim.
public class VisualCenter : MonoBehaviour
{
}
