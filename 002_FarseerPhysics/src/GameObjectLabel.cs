/*
 * Exposes an Inspector color for a label, red unless changed.
 */
using UnityEngine;

public class GameObjectLabel : MonoBehaviour
{
	[SerializeField]
	Color color = Color.red;
	
    
	void OnEnable()
	{
	}
}
