/*
 * Keeps the cleared stages as "world-area-stage" strings and answers checks and counts over them.
 * Adding skips a key that is already present, so each stage counts once, both in one area and
 * overall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OneLine.DataStore;

[Serializable]
public class StageClearPersistanceInfo : PersistanceInfo<StageClearPersistanceInfo>
{
    // "world-area-stage" of every cleared stage
    public List<string> ClearStages = new List<string>();

    public bool IsClearStage(int world, int area, int stage)
    {
        return ClearStages.Contains(Key(world, area, stage));
    }

    public void AddClearStage(int world, int area, int stage)
    {
        if (!IsClearStage(world, area, stage))
        {
            ClearStages.Add(Key(world, area, stage));
        }
    }

    public int ClearCountOfLevel(int world, int area)
    {
        // The prefix keeps its trailing dash, so counting world 1, area 1 skips the keys of area
        // 10, such as "1-10-0".
        return ClearStages.Count(key => key.StartsWith(string.Format("{0}-{1}-", world, area)));
    }

    public int ClearCountOfAll()
    {
        return ClearStages.Count;
    }

    static string Key(int world, int area, int stage)
    {
        return string.Format("{0}-{1}-{2}", world, area, stage);
    }
}
