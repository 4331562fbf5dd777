/*
 * Stores doubles and bools in PlayerPrefs: doubles as culture-independent text and bools as the
 * ints 1 and 0.
 */
using System.Globalization;
using UnityEngine;

public static class PlayerPrefHelper
{
    /// <summary>
    /// A double kept as round-trip text; 0 when absent.
    /// </summary>
    public static double GetDouble(string key)
    {
        double value;
        return double.TryParse(PlayerPrefs.GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    public static void SetDouble(string key, double value)
    {
        // The "R" format round-trips, so GetDouble reads back exactly the double that was stored.
        PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static bool GetBool(string key)
    {
        // A missing key, or any stored int other than 1, reads as false.
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
