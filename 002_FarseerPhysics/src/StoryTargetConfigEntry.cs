using CsvHelper;

// A story stage row of the level table.
public class StoryTargetConfigEntry : LevelConfiguration
{
    public StoryTargetConfigEntry(CsvReader csvReader) : base(csvReader)
    {
    }

    public override TargetInfo.TargetType GetTargetType()
    {
        return TargetInfo.TargetType.STORY;
    }
}
