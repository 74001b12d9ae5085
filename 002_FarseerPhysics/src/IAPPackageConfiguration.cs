/*
 * One in-app package read from a CSV row. The id, cost, amount and type come from named columns,
 * and the caller's running counter gives each package its index.
 */
using TordeRel;
using CsvHelper;
using UnityEngine;

public class IAPPackageConfiguration
{
    public readonly IAPPackageType iapPackageType;
    public readonly string id;
    public readonly int index;
    public RealMoney cost;
    public int amount;

    public IAPPackageConfiguration(CsvReader csvReader, ref int currentIndex)
    {
        csvReader.SafeTryGetField("Id", out id);
        double realCost;
        csvReader.SafeTryGetField("Cost", out realCost);
        string currencyCode = "D";
        string formattedPrice = currencyCode + " " + realCost;
        // The cost starts with the fixed currency code "D" and a price string built from it, so
        // 1.99 gives "D 1.99" under a culture that writes a dot. Purchaser overwrites these fields
        // when the store reports prices.
        cost = new RealMoney(realCost, formattedPrice, currencyCode);
        csvReader.SafeTryGetField("Amount", out amount);
        csvReader.SafeTryGetEnum("Type", out iapPackageType);
        // Post-increment gives this package the counter's current value and advances the caller's
        // counter, so rows read in order with one counter get consecutive indices.
        index = currentIndex++;
    }

    public override string ToString()
    {
        return "ID: " + id + " Cost: " + cost + " Amount: " + amount;
    }

    public enum IAPPackageType
    {
        COINS,
        MENERGYBOOST,
        UNLIMITED_CHECKPOINTS
    }
}
