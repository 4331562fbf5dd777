/*
 * Sends an AppsFlyerEvent's name to AppsFlyer as a rich event, attaching the same shared parameter
 * map with the version key on every call.
 */
using System.Collections.Generic;

public static class AppsFlyerWrapper
{
    private static readonly Dictionary<string, string> CommonEventValue = new Dictionary<string, string>
    {
        // 現時点では V1
        {"v", "1"}
    };

    public static void TrackEvent(AppsFlyerEvent appsFlyerEvent)
    {
        AppsFlyer.trackRichEvent(appsFlyerEvent.Value, CommonEventValue);
    }
}
