// Stand-in for the maker's A/B test service (not here): the service's answer is assigned by tests and tries; the state is kept in PlayerPrefs.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class ABTest
{
    public enum ABTestState
    {
        None,
        Active,
        Error
    }

    private class Entry
    {
        public string Default { get; set; }
        public string User { get; set; }
        public ABTestState State { get; set; }
        public bool Notified { get; set; }
    }

    private const string SaveKey = "ABTest";
    private static Dictionary<string, Entry> tests = new Dictionary<string, Entry>();

    public static void Restore()
    {
        var json = PlayerPrefs.GetString(SaveKey, "");
        tests = json == "" ? new Dictionary<string, Entry>() : JsonSerializer.Deserialize<Dictionary<string, Entry>>(json);
    }

    public static void Save()
    {
        PlayerPrefs.SetString(SaveKey, JsonSerializer.Serialize(tests));
        PlayerPrefs.Save();
    }

    /// <summary>Active: the user's value; Error: the default; otherwise null.</summary>
    public static string GetStringProperty(string name)
    {
        var test = Find(name);
        return test == null ? null : test.State == ABTestState.Active ? test.User : test.State == ABTestState.Error ? test.Default : null;
    }

    public static string GetUserStringProperty(string name)
    {
        return Find(name)?.User;
    }

    public static string GetDefaultStringProperty(string name)
    {
        return Find(name)?.Default;
    }

    public static ABTestState GetTestState(string name)
    {
        return Find(name)?.State ?? ABTestState.None;
    }

    /// <summary>The tests in Error not yet notified; null when there are none.</summary>
    public static List<string> GetErrorTestToNotify()
    {
        var names = tests.Where(t => t.Value.State == ABTestState.Error && !t.Value.Notified).Select(t => t.Key).ToList();
        return names.Count == 0 ? null : names;
    }

    public static void SetNotified(string name)
    {
        var test = Find(name);
        if (test != null)
        {
            test.Notified = true;
        }
    }

    /// <summary>For tests and tries only: stands for the service's answer for one test, saved as the service would.</summary>
    public static void Assign(string name, string defaultValue, string userValue, ABTestState state)
    {
        Restore();
        tests[name] = new Entry { Default = defaultValue, User = userValue, State = state };
        Save();
    }

    private static Entry Find(string name)
    {
        return tests.TryGetValue(name, out var test) ? test : null;
    }
}
