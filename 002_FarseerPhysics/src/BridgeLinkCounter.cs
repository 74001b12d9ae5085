/*
 * Maps each BridgeLinkType value to a count and starts every defined enum value at zero, so
 * indexing any type finds a key.
 */
using System;
using System.Collections.Generic;


public class BridgeLinkCounter : Dictionary<BridgeLinkType, int>
{
    public BridgeLinkCounter()
    {
        SetZero();
    }

    public void SetZero()
    {
        Array arr = Enum.GetValues(typeof(BridgeLinkType));

        foreach (BridgeLinkType type in arr)
        {
            this[type] = 0;
        }
    }
}
