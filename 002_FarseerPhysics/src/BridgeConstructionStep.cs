/*
 * Holds the parameters of one link addition or removal and replays it on the BridgeController
 * passed to the constructor when Perform is called.
 */
using System;
using UnityEngine;

public class BridgeConstructionStep
{
    public enum Action
    {
        None,
        AddLink,
        RemoveLink
    }

    public Action action = Action.None;
    public Vector2 posFrom;
    public Vector2 posTo;
    public BridgeLinkType linkType;
    public BuildTrackMode isTrack;
    /// <summary>
    /// Tap position, if any, that BridgeConstructionStack.GetLastTriggeredByTap reports for the
    /// newest step.
    /// </summary>
    public Vector2? triggeredByTap;

    private BridgeController bridgeController = null;

    public BridgeConstructionStep(BridgeController bridgeController)
    {
        this.bridgeController = bridgeController;
    }

    public void Perform()
    {
        // Action.None matches no case, so such a step does nothing.
        switch (action)
        {
            case Action.AddLink:
                {
                    _AddLink();
                    break;
                }
            case Action.RemoveLink:
                {
                    _RemoveLink();
                    break;
                }
        }
    }

    private void _RemoveLink()
    {
        bridgeController.RemoveLink(posFrom, posTo, false);
    }

    private void _AddLink()
    {
        bridgeController.AddLink(linkType, posFrom, posTo, isTrack, false, false, false);
    }
}
