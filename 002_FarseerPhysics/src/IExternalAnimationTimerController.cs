/// <summary>
/// Contract for objects that accept an AnimationTimer for registration.
/// </summary>
public interface IExternalAnimationTimerController {
	void RegisterAnimationTimer(AnimationTimer timer);
}
