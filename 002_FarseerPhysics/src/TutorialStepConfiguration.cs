using CsvHelper;

// A row of the tutorial table: one step of a tutorial. A row with a Label starts a tutorial
// (its id in the profile) or is a jump target; "End" closes the tutorial. Missing cells read as
// empty strings.
public class TutorialStepConfiguration
{
    public readonly string label;
    public readonly string action;
    public readonly string parameters;
    public readonly string triggerEvent;
    public readonly string finishEvents;
    public readonly string highlight;
    public readonly string localizationKey;
    public readonly string message;

    public TutorialStepConfiguration(CsvReader csvReader)
    {
        label = Read(csvReader, "Label").Trim();
        action = Read(csvReader, "Action").Trim();
        parameters = Read(csvReader, "Parameters").Trim();
        triggerEvent = Read(csvReader, "TriggerEvent").Trim();
        finishEvents = Read(csvReader, "FinishEvents");
        highlight = Read(csvReader, "Highlight").Trim();
        localizationKey = Read(csvReader, "LocalizationKey").Trim();
        message = Read(csvReader, "Message");
    }

    private static string Read(CsvReader csvReader, string name)
    {
        string text;
        return csvReader.SafeTryGetField(name, out text) ? text : string.Empty;
    }
}
