/*
 * Exposes the inspector-chosen bridge link material as a binding's data.
 */
using TordeRel;

public class MaterialBinding : Binding<BridgeLinkType>
{
    public BridgeLinkType material;

    protected override BridgeLinkType GetData()
    {
        return material;
    }
}
