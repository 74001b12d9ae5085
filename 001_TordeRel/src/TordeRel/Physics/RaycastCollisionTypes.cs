/*
 * A receiver answers each raycast collision with a result value.
 */
namespace TordeRel.Physics
{
	public interface IRaycastCollisionEventReceiver
	{
		RaycastCollisionResult OnRaycastCollision(RaycastCollisionInfo info);
	}

	public enum RaycastCollisionResult
	{
		Undefined,
		NoCollision,
		DoNotMoveFurther,
		PassThrough,
		Bounce
	}
}
