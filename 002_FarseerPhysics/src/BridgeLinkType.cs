// The material of a bridge link; the numbers are stored in bridge saves.
public enum BridgeLinkType
{
    NONE = 0,
    Wood = 1,
    Steel = 2,
    Cable = 3,
    TerrainLink = 4
}
