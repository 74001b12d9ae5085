/// <summary>
/// Contract for level objects that are destroyed through one call.
/// </summary>
public interface IDestroyableLevelObject {
	void Destroy();
}
