using TordeRel;

/// <summary>
/// Always hidden, whatever the platform or service state.
/// </summary>
public class IsXBoxLiveGamersNetworkVisibility : Visibility
{
	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetVisible(false);
	}
}
