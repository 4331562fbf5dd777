/*
 * Serializable app-wide saved settings: which tutorials and update notices have been shown,
 * whether the store review is done, and whether sound is on, which it is by default.
 * AddTutorialHistory adds a type only when it is absent.
 */
using System;
using System.Collections.Generic;
using Main.Data;
using OneLine.DataStore;

[Serializable]
public class ApplicationPersistanceInfo : PersistanceInfo<ApplicationPersistanceInfo>
{
    public List<TutorialType> TutorialHistory = new List<TutorialType>();
    public bool StoreReviewDone;
    public bool SoundEnable = true;
    public List<string> UpdateInfoHistory = new List<string>();

    public bool HasTutorialHistory(TutorialType type)
    {
        return TutorialHistory.Contains(type);
    }

    public void AddTutorialHistory(TutorialType type)
    {
        if (!HasTutorialHistory(type))
        {
            TutorialHistory.Add(type);
        }
    }

    public bool HasUpdateHistory(string version)
    {
        return UpdateInfoHistory.Contains(version);
    }

    public void AddUpdateHitory(string version)
    {
        UpdateInfoHistory.Add(version);
    }
}
