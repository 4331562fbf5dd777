/*
 * Decides when the daily bonus can be claimed by comparing a server time with the last claim time
 * saved on the device. The server time comes from the Date header of an HTTP response. A coroutine
 * fetches it and retries every three seconds until it succeeds. FixedUpdate then advances that
 * time along with a countdown to the next bonus, and changes are pushed to OnUpdateState and
 * OnUpdateTime. Claiming saves the server time; if none is known yet, a PlayerPrefs flag marks the
 * claim as pending so a resume can sync again and save it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// ログボを取得できるタイミングを管理する
/// GooglePlayGameServiceを使うと1回取得する毎にリクエストが発行されるので、アプリ起動中に1度時刻を取得しStopWatchで刻む
/// ただしTime.time系はアプリ停止中の時間を算出出来ない場合があるので、DateTimeで経過時間を算出する
/// </summary>
public class DailyBonusManager : MonoBehaviour
{
  private static readonly string HttpNPTServerUrl = "https://time.example/1line/servertime";
  private static readonly string SaveKeyLastDailyBonusTime = "1line.dailybonus.lastDailyBonusTime";
  private static readonly string SaveKeyIsSyncing = "1line.dailybonus.isSyncing";
  private static readonly int DefaultIntervalSecTimeToEnableBonus = 24 * 60 * 60; // 1日
  private static readonly string RemoteSettingKeytIntervalTime = "SecTimeToEnableBonus";

  // RemoteSettingで取得したログボを有効完了とする秒数を保存するキー
  public static readonly string SaveKeytIntervalTime = "1line.dailybonus.SecTimeToEnableBonus";

  public static DailyBonusManager Instance { get; private set; }

  private State currentState;

  public State CurrentState
  {
    get { return currentState; }
    set
    {
      currentState = value;
      // Subscribers hear only of a change from the last state reported, and lastFrameState moves
      // only when the event is raised.
      if (OnUpdateState != null && lastFrameState != currentState)
      {
        OnUpdateState(value);
        lastFrameState = currentState;
      }
    }
  }

  private State lastFrameState;
  private int intervalSecTimeToEnableBonus = DefaultIntervalSecTimeToEnableBonus;
  private double? secTimeUntilNextLoginBonus = null;

  public double? SecTimeUntilNextLoginBonus
  {
    get { return secTimeUntilNextLoginBonus; }
    set
    {
      secTimeUntilNextLoginBonus = value;
      if (OnUpdateTime != null)
      {
        OnUpdateTime(secTimeUntilNextLoginBonus);
      }
    }
  }

  private double? serverTimeSec = null;

  private double persistenceClientTimeSec = 0;

  public Action<double?> OnUpdateTime;
  public Action<State> OnUpdateState;
  private readonly WaitForSeconds WaitForRetrySeconds = new WaitForSeconds(3);
  private Coroutine syncCoroutine;

  void Awake()
  {
    Instance = this;
    // A stored claim time of 0 counts as first boot, which enables the bonus without waiting for
    // the server.
    persistenceClientTimeSec = PlayerPrefHelper.GetDouble(SaveKeyLastDailyBonusTime);
    if (IsFirstBoot())
    {
      CurrentState = State.EnableBonus;
    }
    else
    {
      StartSyncTime();
    }
  }

  void Start()
  {
    RemoteSettings.Updated += InitOrRemoteSettingsUpdated;
    InitOrRemoteSettingsUpdated();
  }

  void OnDestroy()
  {
    RemoteSettings.Updated -= InitOrRemoteSettingsUpdated;
  }

  private void InitOrRemoteSettingsUpdated()
  {
    var settingValue = RemoteSettings.GetInt(RemoteSettingKeytIntervalTime, DefaultIntervalSecTimeToEnableBonus);
    // A remote value of 0 is not saved, so the last saved interval, or one day if none was saved,
    // stays in effect.
    if (settingValue != 0)
    {
      PlayerPrefs.SetInt(SaveKeytIntervalTime, settingValue);
    }

    intervalSecTimeToEnableBonus = PlayerPrefs.GetInt(SaveKeytIntervalTime, DefaultIntervalSecTimeToEnableBonus);
  }

  void FixedUpdate()
  {
    if (serverTimeSec != null)
    {
      serverTimeSec += Time.fixedDeltaTime;
    }

    if (SecTimeUntilNextLoginBonus != null)
    {
      // Counts down by the fixed step; at 0 or below the bonus becomes available and the countdown
      // stops.
      SecTimeUntilNextLoginBonus = SecTimeUntilNextLoginBonus - Time.fixedDeltaTime;

      if (SecTimeUntilNextLoginBonus != null && SecTimeUntilNextLoginBonus <= 0)
      {
        CurrentState = State.EnableBonus;
        SecTimeUntilNextLoginBonus = null;
      }
    }
  }

  void OnApplicationPause(bool pause)
  {
    if (pause)
    {
      StopSyncTime();
    }
    else
    {
      // Time spent paused is not counted by FixedUpdate, so the countdown and server time are
      // dropped and fetched again.
      SecTimeUntilNextLoginBonus = null;
      serverTimeSec = null;
      StartSyncTime();

      // A claim made before any server time arrived is still pending; the state goes to None until
      // the sync records its time.
      if (PlayerPrefHelper.GetBool(SaveKeyIsSyncing))
      {
        CurrentState = State.None;
        StartCoroutine(SyncServerTimeSec(SyncAtChekcout, () => { }));
      }
    }
  }

  private void StartSyncTime()
  {
    syncCoroutine = StartCoroutine(SyncServerTimeSec(OnSyncSuccess, OnSyncFail));
  }

  private void StopSyncTime()
  {
    if (syncCoroutine != null)
    {
      StopCoroutine(syncCoroutine);
      syncCoroutine = null;
    }
  }

  private void OnSyncSuccess(double timeSec)
  {
    serverTimeSec = timeSec;
    // Example: with an interval of 86400 and a last claim 80000 seconds before the server time,
    // 6400 seconds remain and the state is Wait.
    var deltaTime = timeSec - persistenceClientTimeSec;
    SecTimeUntilNextLoginBonus = intervalSecTimeToEnableBonus - deltaTime;
    if (SecTimeUntilNextLoginBonus > 0)
    {
      CurrentState = State.Wait;
    }
    else
    {
      CurrentState = State.EnableBonus;
    }
  }

  /// <summary>
  /// 初回起動以外で時刻の同期に失敗した場合はログボ不可とする
  /// </summary>
  private void OnSyncFail()
  {
    // On first boot the state stays EnableBonus, so a failed sync does not take away the first
    // bonus.
    if (!IsFirstBoot())
    {
      CurrentState = State.None;
    }
  }

  private IEnumerator SyncServerTimeSec(Action<double> onSuccess, Action onFail)
  {
    while (true)
    {
      if (Application.internetReachability == NetworkReachability.NotReachable)
      {
        // Every failure path calls onFail and retries after three seconds; the loop ends only on
        // success or when the coroutine is stopped.
        onFail();
        yield return WaitForRetrySeconds;
        continue;
      }
      var dateHeader = string.Empty;
      Exception exception = null;
      var request = UnityWebRequest.Get(HttpNPTServerUrl);
      yield return request.Send();

      if (!request.isError && request.responseCode == 200)
      {
        dateHeader = request.GetResponseHeader("DATE");
      }
      else
      {
        exception = new Exception("Error = " + request.error + ", ResponseCode = " + request.responseCode);
      }
      request.Dispose();

      if (exception != null)
      {
        onFail();
        yield return WaitForRetrySeconds;
        continue;
      }

      if (string.IsNullOrEmpty(dateHeader))
      {
        onFail();
        yield return WaitForRetrySeconds;
        continue;
      }

      DateTime parseDatetime;
      // The Date header is parsed with the invariant culture and converted to UTC before it
      // becomes Unix seconds.
      var parseSuccess = DateTime.TryParse(dateHeader, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out parseDatetime);
      if (!parseSuccess)
      {
        onFail();
        yield return WaitForRetrySeconds;
        continue;
      }

      serverTimeSec = parseDatetime.ToUnixTimeSec();
      onSuccess(serverTimeSec.Value);
      yield break;
    }
  }

  public void CheckOutBonus()
  {
    if (serverTimeSec != null)
    {
      PersistenceCheckoutTimeSec(serverTimeSec.Value);
      SecTimeUntilNextLoginBonus = intervalSecTimeToEnableBonus;
      CurrentState = State.Wait;
      return;
    }

    // Without a known server time, the claim is flagged as pending and the countdown starts now.
    // SyncAtChekcout later saves the real time and clears the flag.
    PlayerPrefHelper.SetBool(SaveKeyIsSyncing, true);
    StartCoroutine(SyncServerTimeSec(SyncAtChekcout, () => { }));
    SecTimeUntilNextLoginBonus = intervalSecTimeToEnableBonus;
    CurrentState = State.Wait;
  }

  private void SyncAtChekcout(double timeSec)
  {
    serverTimeSec = timeSec;
    PersistenceCheckoutTimeSec(serverTimeSec.Value);
    PlayerPrefHelper.SetBool(SaveKeyIsSyncing, false);
    SecTimeUntilNextLoginBonus = intervalSecTimeToEnableBonus;
    CurrentState = State.Wait;
  }

  private void PersistenceCheckoutTimeSec(double timeSec)
  {
    PlayerPrefHelper.SetDouble(SaveKeyLastDailyBonusTime, timeSec);
    // Saved at once, so the claim time survives the app being closed.
    PlayerPrefs.Save();
    persistenceClientTimeSec = timeSec;
  }

  private bool IsFirstBoot()
  {
    return persistenceClientTimeSec == 0;
  }

  public enum State
  {
    None,
    EnableBonus,
    Wait
  }
}
