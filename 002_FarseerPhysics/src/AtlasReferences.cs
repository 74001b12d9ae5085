using UnityEngine;


/// <summary>
/// Holds an inspector-assigned material array; nothing in this class reads it.
/// </summary>
public class AtlasReferences : MonoBehaviour
{

    public Material[] materials;

	// Use this for initialization
	void Start () {
	
	}	
	
	// Update is called once per frame
	void Update () {
	
	}
}
