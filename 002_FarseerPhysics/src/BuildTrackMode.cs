// Whether a link is built as road (track): yes, no, or auto, which BridgeController.IsTrackLink
// resolves from the link's angle and the tracks around it. The numbers are stored in bridge saves.
public enum BuildTrackMode
{
    no = 0,
    yes = 1,
    auto = 2
}
