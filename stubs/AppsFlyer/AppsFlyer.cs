// Stand-in for the AppsFlyer SDK: each call that would leave the device is printed; conversion data comes from APPSFLYER_CONVERSION.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void setIsDebug(bool isDebug)
    {
        Debug.Log("AppsFlyer setIsDebug " + isDebug);
    }

    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer init " + devKey);
    }

    public static void setAppID(string appID)
    {
        Debug.Log("AppsFlyer setAppID " + appID);
    }

    public static void trackAppLaunch()
    {
        Debug.Log("AppsFlyer trackAppLaunch");
    }

    public static void setGCMProjectNumber(string projectNumber)
    {
        Debug.Log("AppsFlyer setGCMProjectNumber " + projectNumber);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer event " + eventName + string.Concat(eventValues.Select(v => " " + v.Key + "=" + v.Value)));
    }

    /// <summary>Sends the conversion JSON, when one is given, to the named object's didReceiveConversionData.</summary>
    public static void loadConversionData(string callbackObject)
    {
        var conversion = Environment.GetEnvironmentVariable("APPSFLYER_CONVERSION");
        var target = GameObject.Find(callbackObject);
        if (!string.IsNullOrEmpty(conversion) && target != null)
        {
            target.SendMessage("didReceiveConversionData", conversion);
        }
    }
}
