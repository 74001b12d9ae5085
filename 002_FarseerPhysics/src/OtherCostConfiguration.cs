using CsvHelper;

// A row of the other-costs table; the game reads none of its columns.
public class OtherCostConfiguration
{
    public OtherCostConfiguration(CsvReader csvReader)
    {
    }
}
