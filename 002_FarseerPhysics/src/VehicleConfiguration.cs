using CsvHelper;

// A row of the vehicle table; the game reads none of its columns.
public class VehicleConfiguration
{
    public VehicleConfiguration(CsvReader csvReader)
    {
    }
}
