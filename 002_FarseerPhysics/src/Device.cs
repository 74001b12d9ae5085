/*
 * Derives the physical screen size from Screen.dpi: pixels divided by dots per inch gives inches,
 * and multiplying by 2.54 gives centimeters. When dpi reports 0 the size properties throw, and
 * IsTablet returns false instead of calling them.
 */
using UnityEngine;

public static class Device
{
    private const float centimetersPerInch = 2.54f;

    public static bool supportsSizesInCentimeters
    {
        get
        {
            return Screen.dpi != 0;
        }
    }

    public static float widthInCentimeters
    {
        get
        {
            if (supportsSizesInCentimeters)
            {
                return (Screen.width / Screen.dpi) * centimetersPerInch;
            }
            else
            {
                throw new System.InvalidOperationException("Can not compute screen width in centimeters because Screen.dpi is zero on this device!");
            }
        }
    }

    public static float heightInCentimeters
    {
        get
        {
            if (supportsSizesInCentimeters)
            {
                return (Screen.height / Screen.dpi) * centimetersPerInch;
            }
            else
            {
                throw new System.InvalidOperationException("Can not compute screen height in centimeters because Screen.dpi is zero on this device!");
            }
        }
    }

    public static bool IsTablet()
    {
        if (!supportsSizesInCentimeters)
        {
            return false;
        }

        float width = widthInCentimeters;
        float height = heightInCentimeters;

        float screenDiagonal = Mathf.Sqrt((width * width) + (height * height));


        // A 20 by 15 cm screen has a 25 cm diagonal and counts as a tablet; 12 by 6 cm gives about
        // 13.4 cm and does not.
        return screenDiagonal > 14.0f;

    }
}
