// Stand-in for the Google Analytics plugin: each hit that would leave the device is printed as one line.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    private void Awake()
    {
        instance = this;
    }

    public void LogEvent(EventHitBuilder builder)
    {
        // Only writes to the log, unlike the plugin, which sends the hit.
        Debug.Log("GA event" + builder);
    }

    public void LogException(ExceptionHitBuilder builder)
    {
        Debug.Log("GA exception" + builder);
    }

    public void LogScreen(string title)
    {
        Debug.Log("GA screen " + title);
    }
}

public class HitBuilder<T> where T : HitBuilder<T>
{
    private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

    protected T Set(string field, object value)
    {
        fields[field] = value;
        return (T)this;
    }

    public override string ToString()
    {
        return string.Concat(fields.Select(f => " " + f.Key + "=" + f.Value));
    }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    public EventHitBuilder SetEventCategory(string category)
    {
        return Set("category", category);
    }

    public EventHitBuilder SetEventAction(string action)
    {
        return Set("action", action);
    }

    public EventHitBuilder SetEventLabel(string label)
    {
        return Set("label", label);
    }

    public EventHitBuilder SetEventValue(long value)
    {
        return Set("value", value);
    }

    public EventHitBuilder SetCustomDimension(int index, string value)
    {
        return Set("cd" + index, value);
    }
}

public class ExceptionHitBuilder : HitBuilder<ExceptionHitBuilder>
{
    public ExceptionHitBuilder SetExceptionDescription(string description)
    {
        return Set("description", description);
    }

    public ExceptionHitBuilder SetFatal(bool fatal)
    {
        return Set("fatal", fatal);
    }
}
