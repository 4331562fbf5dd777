/*
 * Parses a conversion JSON string into a string-keyed dictionary, giving null when the top-level
 * value is not a JSON object.
 */
using System.Collections.Generic;
using MiniJSON;

/// <summary>
///  AppsFlyerUtil から移植
/// </summary>
public static class AppsFlyerHelper
{
    public static Dictionary<string, object> ParseConversion(string jsonString)
    {
        return Json.Deserialize(jsonString) as Dictionary<string, object>;
    }
}
