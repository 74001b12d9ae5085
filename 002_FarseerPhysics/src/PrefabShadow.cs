using UnityEngine;

// Kept on an instantiated copy and points back at the prefab it was made from.
public class PrefabShadow : MonoBehaviour
{
    public GameObject prefab;
}
