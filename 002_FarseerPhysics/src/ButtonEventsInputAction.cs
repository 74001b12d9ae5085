/*
 * An empty subclass of PortalInputActions that adds no members.
 */
using UnityEngine;

public class ButtonEventsInputAction : PortalInputActions
{
}
