/// <summary>
/// Data record pairing a finish event name and a goto label with a float wait duration; it has no
/// behaviour of its own.
/// </summary>
public class TutorialFork
{
	public string finishEvent;
	public string gotoLabel;
	public float waitForSeconds;
}
