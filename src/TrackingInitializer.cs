/*
 * Starts AppsFlyer tracking and reports day-count events and the previous day's play count from
 * persisted metrics. Start runs as a coroutine that configures the SDK inside a try block and logs
 * any exception's stack trace through GAWrapper. It then marks setup done and tracks the day
 * event. On each resume after that, it tracks the day event again, logs yesterday's stage clears,
 * prunes old records and saves MetricsPersistanceInfo.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Main.Game;

public class TrackingInitializer : MonoBehaviour {
    static readonly string AppsFlayerDevKey  = "YOUR_APPSFLYER_DEV_KEY";
    static readonly string AppleAppID        = "YOUR_APPLE_APP_ID";
    static readonly string AndroidPackageName = "com.example.oneline";
    static readonly string AndoridGCMSenderId = "YOUR_GCM_SENDER_ID";

    bool tokenSent;
    /// <summary>
    /// Set after the try block even when init throws, so the resume handlers run anyway.
    /// </summary>
    bool appsFlyerInitialize;

    IEnumerator Start() {
        AppsFlyer.setIsDebug(Debug.isDebugBuild);

        try {
            AppsFlyer.init(AppsFlayerDevKey);
            AppsFlyer.setAppID(AndroidPackageName);

            AppsFlyer.loadConversionData("StartUp");
            AppsFlyer.setAppID(IDHelperAndroid.AndroidId());
            AppsFlyer.trackAppLaunch();

            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
            AppsFlyer.setGCMProjectNumber (AndoridGCMSenderId);
        } catch(Exception ex) {
            GAWrapper.LogException(ex.StackTrace);
        }

        appsFlyerInitialize = true;
        TrackMetricsDayEvent(DateTime.UtcNow);

        yield return null;
    }

    void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus == false && appsFlyerInitialize) {
            var utcNow = DateTime.UtcNow;

            TrackMetricsDayEvent(utcNow);
            TrackYesterdayPlayCount(utcNow);
            CleanPersistanceData(utcNow);

            MetricsPersistanceInfo.Instance.Save();
        }
    }

    static void TrackMetricsDayEvent(DateTime utcNow) {
        var mpi = MetricsPersistanceInfo.Instance;
        mpi.SaveFirstBootTimeIfNotExist(utcNow);

        int dayCount = mpi.GetDayCountFromFirstBoot(utcNow);
        var evt = AppsFlyerEvent.CreateDay(dayCount);
        // CreateDay can return null for a day count with no event, and nothing is sent then.
        if(evt == null) {
            return;
        }

        // Already-recorded days are skipped, so resuming again on the same day does not resend the
        // event.
        if(mpi.ExistRecord(evt)) {
            return;
        }

        AppsFlyerWrapper.TrackEvent(evt);
        mpi.AddRecord(evt);
    }

    static void TrackYesterdayPlayCount(DateTime utcNow) {
        var mpi = MetricsPersistanceInfo.Instance;
        int dayCount = mpi.GetDayCountFromFirstBoot(utcNow);
        // Day 0 is the first-boot day, which has no previous day to report.
        if(dayCount == 0) {

            return;
        }

        int yesterday = dayCount - 1;
        GAWrapper.LogYesterdayPlayCount(mpi.StageClearCountOfDay(yesterday));
    }

    static void CleanPersistanceData(DateTime utcNow) {
        var mpi = MetricsPersistanceInfo.Instance;
        int dayCount = mpi.GetDayCountFromFirstBoot(utcNow);
        int yesterday = dayCount - 1;
        // Runs only when dayCount is 2 or more, e.g. dayCount 3 gives yesterday 2 and calls
        // DeletePreviousDayRecord(3).
        if(yesterday > 0) {
            mpi.DeletePreviousDayRecord(dayCount);
        }
    }
}
