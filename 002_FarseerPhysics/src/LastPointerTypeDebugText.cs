/*
 * Shows the PointerTypeManager's last pointer type as debug text, rebuilt each frame in a reused
 * string builder.
 */
using TordeRel;

public class LastPointerTypeDebugText : UIText<PointerTypeManager>
{
	GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(128);

	protected override string GetText(PointerTypeManager service)
	{
		sb.Length = 0;
		sb.Append("LastPointerType: ");
		sb.Append(service.lastPointerType.ToString());

		return sb.ToString();
	}

	void Update()
	{
		UpdateText();
	}
}
