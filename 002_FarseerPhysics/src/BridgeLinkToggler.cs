/*
 * Switches a wood or steel link between track and plain beam, either on a primary touch click or
 * through a direct Toggle call, but only in Build state with tutorial toggling enabled. The link
 * is taken from the cursor snapper's current element, not from the position passed in. It is
 * removed and re-added with the opposite track mode inside one undo group. Then a bridge-changed
 * event and TrackToggled are raised.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class BridgeLinkToggler : InitializationBehaviour
{
    private BridgeController bridgeController;

    private IngameInputActions inputActions;

    private TutorialActionNotificator tutActionNotificator;

    public event System.Action TrackToggled;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
                base.AwakeEx(),
                GetService(out bridgeController), 
                GetService(out inputActions),
                GetService(out tutActionNotificator));
    }

    protected override void OnEnableEx()
    {

        inputActions.OnClick += InputActions_OnClick1;
    }

    protected override void OnDisableEx()
    {
        inputActions.OnClick -= InputActions_OnClick1;
    }

    private void InputActions_OnClick1(Vector2 downPosition, Vector2 upPosition, int index)
    {
        // Only index 0 is handled, and only when the last pointer was a touch, so mouse clicks are
        // ignored here.
        if (index != 0 || SingletonInitializationBehaviour<PointerTypeManager>.instance.lastPointerType != PointerTypeManager.PointerType.TOUCH)
            return;

        // Refreshes the snapper so currentElement reflects the tap before Toggle reads it.
        SingletonInitializationBehaviour<CursorPositionSnapper>.instance.UpdateElementNow(1, true);
        var elem = SingletonInitializationBehaviour<CursorPositionSnapper>.instance.currentElement;

        Toggle(downPosition);
    }

    public void Toggle(Vector2 position)
    {
        if (SingletonInitializationBehaviour<LevelStateManager>.instance.state != LS.Build
            || !tutActionNotificator.trackToggleEnabled)
            return;

        BridgeConstructionElement elem = SingletonInitializationBehaviour<CursorPositionSnapper>.instance.currentElement;

        if (elem == null || elem.elementType != BridgeConstructionElement.ConstructionElementType.Link)
            return;

        // The elementType check above guarantees that this cast gives a BridgeLink.
        BridgeLink link = elem as BridgeLink;

        // Only wood and steel beams can switch between road and plain beam.
        if (link.LinkType != BridgeLinkType.Wood && link.LinkType != BridgeLinkType.Steel)
            return;

        // Type, endpoints and the flipped track mode are copied before RemoveLink, because the new
        // link is rebuilt from these values.
        BridgeLinkType tmp_bridgeLinkType = link.LinkType;
        Vector2 tmp_posA = link.GetJointPosition(BF.A);
        Vector2 tmp_posB = link.GetJointPosition(BF.B);
        BuildTrackMode tmp_trackMode = BuildTrackMode.no;
        string sound = "TrackToggleOff";

        if (!link.IsTrack)
        {
            tmp_trackMode = BuildTrackMode.yes;
            sound = "TrackToggleOn";
        }

        AudioController.Play(sound);

        // set this here because otherwise it will be overwritten
        Vector2 pos = position;

        // Grouping the removal and the re-add lets a single undo restore the original link.
        bridgeController.StartUndoGroup(false);
        bridgeController.RemoveLink(link, true);
        bridgeController.AddLinkWithChangeNotification(
            tmp_bridgeLinkType, 
            tmp_posA, 
            tmp_posB, 
            tmp_trackMode,
            false,
            true,
            true,
            false,
            pos
        );

        bridgeController.EndUndoGroup();
        bridgeController.FireBridgeChangedEvent(false);

        if (TrackToggled != null)
            TrackToggled();
    }
}
