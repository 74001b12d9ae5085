/// <summary>
/// Callbacks for a deserialized level and for a deserialized object.
/// </summary>
public interface ILevelDeserializationListener {

    void OnLevelDeserialized();

    void OnObjectDeserialized();
}
