using TordeRel;

// Root binding holding a bridge savegame, with the name of the savegame it stands for.
public class BridgeSaveDataRootBinding : RootBinding<BridgeSaveData>
{
    public string bridgeName;
}
