/*
 * Formats a color as an uppercase "#RRGGBBff" string, truncating each channel and always writing
 * alpha as ff. For example, red 0.5 gives 127, which is 7F.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static string ToHexString(this Color color)
    {
        var red = (int)(color.r * 255);
        var green = (int)(color.g * 255);
        var blue = (int)(color.b * 255);
        return string.Format("#{0:X2}{1:X2}{2:X2}ff", red, green, blue);
    }
}
