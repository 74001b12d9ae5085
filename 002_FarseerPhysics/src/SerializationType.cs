// Field IDs of SerializeFieldWithLevelAttribute named for the kind of value they hold.
public enum SerializationType
{
    SerializeField = 0,
    Int = 1
}
