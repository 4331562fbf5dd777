/*
 * Receives AppsFlyer's conversion JSON, parses it, and stores af_status in the metrics data,
 * saving at once. If parsing gives null or af_status is absent, nothing changes.
 */
using UnityEngine;

namespace OneLine.Analytics
{
    /// <summary>
    /// Called by AppsFlyer: saves the conversion status (af_status).
    /// </summary>
    public class AppsFlyerTrackerCallbacks : MonoBehaviour
    {
        public void didReceiveConversionData(string conversionData)
        {
            var conversion = AppsFlyerHelper.ParseConversion(conversionData);
            object status;
            if (conversion == null || !conversion.TryGetValue("af_status", out status))
            {
                return;
            }
            var metricsInfo = MetricsPersistanceInfo.Instance;
            // A status that is not a string is stored as null.
            metricsInfo.AppsFlyerStatus = status as string;
            metricsInfo.Save();
        }
    }
}
