/*
 * Builds AppsFlyer event names through factory methods that check their numbers first and return
 * null when a value is out of range, so callers must test for null before tracking. A day is
 * accepted when it is 7 or less. A stage count must be a multiple of 5 from 5 to 50. Equals
 * compares only the built name.
 */
using System;

[Serializable]
public class AppsFlyerEvent
{
    // ReSharper disable once InconsistentNaming
    public string Value { get; private set; }

    private AppsFlyerEvent(string value)
    {
        Value = value;
    }

    public bool Equals(AppsFlyerEvent appsFlyerEvent)
    {
        return appsFlyerEvent.Value == Value;
    }

    public static AppsFlyerEvent CreateDay(int day)
    {
        if (!ValidateDayValue(day)) return null;
        return new AppsFlyerEvent(string.Format("day{0}", day));
    }

    /// <summary>
    ///  upper limit is 50
    /// </summary>
    public static AppsFlyerEvent CreateTotalClear(int clearCount)
    {
        if(!ValidateStageValue(clearCount)) return null;
        return new AppsFlyerEvent(string.Format("total_clear{0}", clearCount));
    }

    public static AppsFlyerEvent CreateDayClearStage(int day, int clearCount)
    {
        if (!ValidateDayValue(day)) return null;
        if(!ValidateStageValue(clearCount)) return null;

        // Example: day 3 with count 10 passes both checks and gives "day3_clear_stage10"; count 12
        // makes the method return null.
        return new AppsFlyerEvent(string.Format("day{0}_clear_stage{1}", day, clearCount));
    }

    private static bool ValidateDayValue(int day)
    {
        if(7 < day) return false;
        return true;
    }

    private static bool ValidateStageValue(int clearCount)
    {
        // Example: 25 passes both tests; 12 fails the multiple-of-5 test; 55 passes it but fails
        // the range test.
        if(clearCount % 5 != 0) return false;
        if(clearCount < 5 || 50 < clearCount) return false;
        return true;
    }
}
