/*
 * Makes the object visible on every service change, regardless of any state.
 */
using TordeRel;

public class OnEnableVisibility : Visibility
{
	protected override void OnServiceChanged()
	{
		SetVisible(true);
	}
}
