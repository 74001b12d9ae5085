using UnityEngine;

// The app-rating prompt service; the level tutorial waits until it exists.
public class Rating : MonoBehaviour
{
}
