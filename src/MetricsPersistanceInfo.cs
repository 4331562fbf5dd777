/*
 * Saved metrics: the first boot time, AppsFlyer events already recorded, the conversion status,
 * and lists of stage starts, clears and hint uses. Each record is stamped with the day index from
 * GetDayCountFromFirstBoot, then counted per day and trimmed by DeletePreviousDayRecord. Nothing
 * here saves by itself; writing goes through the inherited Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OneLine.DataStore;

/// <summary>
/// Records for metrics: days are counted in 00:00 (UTC) crossings since the first boot.
/// </summary>
[Serializable]
public class MetricsPersistanceInfo : PersistanceInfo<MetricsPersistanceInfo>
{
    [Serializable]
    public class StageRecord
    {
        public int Day;
        public int World;
        public int Level;
        public int Stage;
    }

    // Unix seconds; 0 before the first boot is saved
    public double FirstBootTime;
    public List<string> AppsFlyerEventRecords = new List<string>();
    public List<StageRecord> StageStartRecords = new List<StageRecord>();
    public List<StageRecord> StageClearRecords = new List<StageRecord>();
    public List<StageRecord> UseHintRecords = new List<StageRecord>();
    public string AppsFlyerStatus = "";

    public void SaveFirstBootTimeIfNotExist(DateTime utcNow)
    {
        // Zero marks an unset time, so the first call stores it and later calls change nothing.
        if (FirstBootTime == 0)
        {
            FirstBootTime = utcNow.ToUnixTimeSec();
        }
    }

    public int GetDayCountFromFirstBoot(DateTime utcNow)
    {
        // Until the first boot is saved, every moment counts as day 0.
        if (FirstBootTime == 0)
        {
            return 0;
        }
        var firstBoot = utcNow.FromUnixTimeSec(FirstBootTime);
        // Only the calendar dates are compared: a first boot at 23:50 and a now of 00:10 the next
        // day give 1.
        return (int)(utcNow.Date - firstBoot.Date).TotalDays;
    }

    public bool ExistRecord(AppsFlyerEvent appsFlyerEvent)
    {
        // Events match by their Value string, so two events with the same Value count as one.
        return AppsFlyerEventRecords.Contains(appsFlyerEvent.Value);
    }

    public void AddRecord(AppsFlyerEvent appsFlyerEvent)
    {
        // It appends even when the value is already in the list.
        AppsFlyerEventRecords.Add(appsFlyerEvent.Value);
    }

    public void AddStageStartRecord(DateTime utcNow, int world, int level, int stage)
    {
        StageStartRecords.Add(CreateRecord(utcNow, world, level, stage));
    }

    public void AddStageClearRecord(DateTime utcNow, int world, int level, int stage)
    {
        StageClearRecords.Add(CreateRecord(utcNow, world, level, stage));
    }

    public void AddUseHintRecord(DateTime utcNow, int world, int level, int stage)
    {
        UseHintRecords.Add(CreateRecord(utcNow, world, level, stage));
    }

    public int StageStartCountOfDay(int day)
    {
        return StageStartRecords.Count(record => record.Day == day);
    }

    public int StageClearCountOfDay(int day)
    {
        return StageClearRecords.Count(record => record.Day == day);
    }

    public int UseHintCountOfDay(int day)
    {
        return UseHintRecords.Count(record => record.Day == day);
    }

    /// <summary>
    /// Drops the records of the days before yesterday.
    /// </summary>
    public void DeletePreviousDayRecord(int dayCount)
    {
        foreach (var records in new[] { StageStartRecords, StageClearRecords, UseHintRecords })
        {
            // With dayCount 5, records of days 0 to 3 are removed and days 4 and 5 stay.
            records.RemoveAll(record => record.Day < dayCount - 1);
        }
    }

    public string ConversionValue()
    {
        // A null status, which happens when af_status was not a string, comes back as an empty
        // string.
        return AppsFlyerStatus ?? "";
    }

    StageRecord CreateRecord(DateTime utcNow, int world, int level, int stage)
    {
        // The day is fixed when the record is made, from the utcNow given at that moment.
        return new StageRecord { Day = GetDayCountFromFirstBoot(utcNow), World = world, Level = level, Stage = stage };
    }
}
