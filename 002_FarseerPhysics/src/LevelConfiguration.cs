using System;
using System.Linq;
using CsvHelper;

// A row of the level table: a level or a story stage of a level package. Its Type column picks the
// subclass (see Configuration). PreLevels lists, separated by ';', the targets that must be done
// before this one unlocks.
public abstract class LevelConfiguration
{
    public readonly string name = string.Empty;
    public readonly string levelPackage = string.Empty;
    public readonly string title = string.Empty;
    public readonly string[] preLevels = new string[0];

    protected LevelConfiguration(CsvReader csvReader)
    {
        string text;
        if (csvReader.SafeTryGetField("Name", out text))
        {
            name = text.Trim();
        }
        if (csvReader.SafeTryGetField("Package", out text))
        {
            levelPackage = text.Trim();
        }
        if (csvReader.SafeTryGetField("Title", out text))
        {
            title = text;
        }
        if (csvReader.SafeTryGetField("PreLevels", out text))
        {
            preLevels = text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
        }
    }

    public abstract TargetInfo.TargetType GetTargetType();
}
