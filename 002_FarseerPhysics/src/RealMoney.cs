/*
 * Pairs a numeric amount with its display string and currency code. ToString returns the display
 * string, while equality compares only the numeric value.
 */
using System;
using TordeRel;
using UnityEngine;

/// <summary>
/// Represents a real money amount, with its formatted value string and currency.
/// </summary>
public struct RealMoney : IEquatable<RealMoney>
{
    public double Value;
    public string formattedPrice;
    public string currencyCode;

    public RealMoney(double value, string formattedPrice, string currencyCode)
    {
        this.currencyCode = currencyCode;
        this.formattedPrice = formattedPrice;
        this.Value = value;
    }
    
    public override string ToString()
    {
        return formattedPrice;
    }
    
    public bool Equals(RealMoney other)
    {
        // Currency code and formatted string are ignored, so 1.99 in two different currencies
        // compares equal.
        return Value == other.Value;
    }

    public static bool Equals(RealMoney a, RealMoney b)
    {
        return a.Equals(b);
    }

    public static bool Equals(RealMoney? a, RealMoney? b)
    {
        // Two nulls are equal and a null never equals a value; two values compare by their numeric
        // amount.
        return a.HasValue == b.HasValue && (!a.HasValue || a.Value.Equals(b.Value));
    }
}
