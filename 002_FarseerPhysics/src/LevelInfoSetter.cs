/*
 * Fills a UI text from the bound target, choosing the shown field with toSet. Titles are
 * translated through the Localizer service.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;

public class LevelInfoSetter : UIText<IBinding<TargetInfo>>
{
	private Localizer localizer;
	public enum TargetInfoToSet
	{
		ID,
		TARGETINFO,
		NAME,
		TARGETINFOANDTITLE
	}
	public TargetInfoToSet toSet = TargetInfoToSet.TARGETINFO;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
                    base.AwakeEx(),
                    GetService(out localizer)
        );
    }

	/// <summary>
	/// ID, TARGETINFO and TARGETINFOANDTITLE read Data without a null check; only NAME tolerates
	/// an unbound target.
	/// </summary>
	protected override string GetText(IBinding<TargetInfo> service)
	{
		switch (toSet) {
		case TargetInfoToSet.ID:
				// The sequential consecutiveNumber is written as plain digits, without padding.
				return service.Data.consecutiveNumber.ToString();
		case TargetInfoToSet.NAME:
				return (service.Data != null) ? localizer.Text(service.Data.title) : string.Empty;
		case TargetInfoToSet.TARGETINFOANDTITLE:
				// The id is padded to two digits, so id 7 with the title "Cave" gives "07 - "
				// followed by the localized title.
				return service.Data.id.ToString("00") + " - " + localizer.Text(service.Data.title);
		case TargetInfoToSet.TARGETINFO:
				// Returns the raw targetInfo string, which is not passed through the localizer.
				return service.Data.targetInfo;
			default:
			return string.Empty;
		}
	}
}
