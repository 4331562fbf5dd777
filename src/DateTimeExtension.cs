/*
 * Converts between DateTime and Unix time in seconds, measured from a UTC epoch.
 */
using System;

public static class DateTimeExtension
{
    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // NOTE: 空文字やnullはnullを返す
    public static DateTime? ParseUnixTime(
        this DateTime dateTime, string unixTimeSecDoubleString)
    {
        double unixTimeSec;
        // A failed parse leaves 0, so null, empty or non-numeric text returns null, and so does a
        // literal 0.
        double.TryParse(unixTimeSecDoubleString, out unixTimeSec);
        if (unixTimeSec == 0)
        {
            return null;
        }
        return dateTime.FromUnixTimeSec(unixTimeSec);
    }

    public static DateTime FromUnixTimeSec(
        this DateTime dateTime, double unixTimeSec)
    {
        // Fractional seconds are dropped, so 1.9 becomes one second after the epoch, and the
        // result is in UTC.
        return UnixEpoch.AddSeconds((long)unixTimeSec);
    }

    public static double ToUnixTimeSec(
        this DateTime dateTime)
    {
        // The value is converted to UTC first, and ToUniversalTime treats an Unspecified kind as
        // local time.
        return (dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }
}
