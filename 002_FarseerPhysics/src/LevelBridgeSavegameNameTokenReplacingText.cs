/*
 * Fills the localized text's token with the one-based slot number and, when the slot holds a save,
 * appends " - " and its timestamp, reusing one builder for that suffix.
 */
using TordeRel;

public class LevelBridgeSavegameNameTokenReplacingText : TokenReplacingLocalizedText<LevelBridgeSavegame>
{
	GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(64);

	protected override void GetValueString(LevelBridgeSavegame tService, out string serviceString)
	{
		serviceString = tService.SavegameSlotToken;
	}

	protected override string PostProcess(string localizedText)
	{
		if (tService.HasSavegame())
		{
			this.sb.Length = 0;

			this.sb.Append(" - ");
			this.sb.Append(tService.GetSavegameTimestampString());

			return base.PostProcess(localizedText) + this.sb.ToString();
		}

		return base.PostProcess(localizedText);
	}
}
