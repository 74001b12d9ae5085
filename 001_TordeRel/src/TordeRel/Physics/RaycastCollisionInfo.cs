namespace TordeRel.Physics
{
	// What a raycast collision receiver is told about the hit; no receiver reads anything yet.
	public class RaycastCollisionInfo
	{
	}
}
