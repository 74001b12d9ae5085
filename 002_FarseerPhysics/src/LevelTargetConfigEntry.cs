using CsvHelper;

// A level row: whether it is active, the materials and budget, and the vehicle settings per
// difficulty (CarCount, StartSpeed, TimeBetweenSpawns for NORMAL; the same names ending in "Hard"
// for HARD). A row without HARD settings uses its NORMAL ones for HARD as well.
public class LevelTargetConfigEntry : LevelConfiguration
{
    public class LevelTargetDifficultyConfiguration
    {
        public int carCount;
        public float startSpeed;
        public float timeBetweenSpawns;

        public LevelTargetDifficultyConfiguration(int carCount, float startSpeed, float timeBetweenSpawns)
        {
            this.carCount = carCount;
            this.startSpeed = startSpeed;
            this.timeBetweenSpawns = timeBetweenSpawns;
        }
    }

    public readonly bool isActive;
    public readonly bool hasWood;
    public readonly bool hasSteel;
    public readonly bool hasCable;
    public readonly int budget;
    public readonly bool onlyDriving;
    public readonly LevelTargetDifficultyConfiguration[] difficultyConfigurations;

    public LevelTargetConfigEntry(CsvReader csvReader) : base(csvReader)
    {
        // A row without an Active cell counts as active.
        isActive = !csvReader.SafeTryGetField("Active", out isActive) || isActive;
        csvReader.SafeTryGetField("Wood", out hasWood);
        csvReader.SafeTryGetField("Steel", out hasSteel);
        csvReader.SafeTryGetField("Cable", out hasCable);
        csvReader.SafeTryGetField("Budget", out budget);
        csvReader.SafeTryGetField("OnlyDriving", out onlyDriving);

        LevelTargetDifficultyConfiguration normal = ReadDifficulty(csvReader, string.Empty) ?? new LevelTargetDifficultyConfiguration(1, 0, 0);
        LevelTargetDifficultyConfiguration hard = ReadDifficulty(csvReader, "Hard");
        difficultyConfigurations = hard == null
            ? new[] { normal }
            : new[] { normal, hard };
    }

    public override TargetInfo.TargetType GetTargetType()
    {
        return TargetInfo.TargetType.LEVEL;
    }

    private static LevelTargetDifficultyConfiguration ReadDifficulty(CsvReader csvReader, string suffix)
    {
        int carCount;
        if (!csvReader.SafeTryGetField("CarCount" + suffix, out carCount))
        {
            return null;
        }
        float startSpeed;
        float timeBetweenSpawns;
        csvReader.SafeTryGetField("StartSpeed" + suffix, out startSpeed);
        csvReader.SafeTryGetField("TimeBetweenSpawns" + suffix, out timeBetweenSpawns);
        return new LevelTargetDifficultyConfiguration(carCount, startSpeed, timeBetweenSpawns);
    }
}
