/*
 * Sets up advertising when the scene starts. It marks ads as removed if the player owns either
 * purchase item, builds the ad config URL from the player's A/B test value, and then starts the
 * banner. Along the way it may show an A/B test error dialog that grants hint items. On each
 * return from pause it may also show the top interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using OneLine.DataStore;
using UnityEngine;
using UniRx;

public class AdManager : MonoBehaviour
{
  private static readonly string ReviewModeConfigUrl = "https://config.example/ios-apply/1line/" + OneLine.Version.BundleVersion;
  public static readonly string SecondOrAfterTimeBoot = "SecondOrAfterTimeBoot";

  public static readonly StringReactiveProperty ConfigNameReactiveProperty
    = new StringReactiveProperty();

  private void Start()
  {
    var info = ItemPersistanceInfo.Instance;
    // Owning either item removes ads. AdSwitcher's flag is set before SetUpAdSwicther runs, so
    // that method takes its default branch.
    if (info.HasRemoveAdsItem || info.HasCompletePackItem)
    {
      AdSwitcher.HasRemoveAdsItem = true;
    }

    StartCoroutine(FetchReviewMode());

    SetUpAdSwicther();
    AdSwitcher.ShowAndLoadBanner();
  }

  private void SetUpAdSwicther()
  {
    if (AdSwitcher.HasRemoveAdsItem)
    {
      InitializeAdSwitcher(ABTestValue.Default);
      return;
    }

    // The A/B test state is restored before the error list and the test property are read.
    ABTest.Restore();
    ShowABTestErrorDialogIfExist();

    var value = ABTest.GetStringProperty(ABTestConfig.ABTestName);
    if (string.IsNullOrEmpty(value))
    {
      InitializeAdSwitcher(ABTestValue.Default);
      return;
    }

    var abTestValue = ABTestValue.FromString(value);
    // A value that FromString cannot parse yields null and falls back to the default, the same as
    // a missing value.
    if (abTestValue == null)
    {
      InitializeAdSwitcher(ABTestValue.Default);
      return;
    }

    InitializeAdSwitcher(abTestValue);
  }

  private static void InitializeAdSwitcher(ABTestValue abTestValue)
  {
    var configUrl = ConfigUrlBuilder.Build(abTestValue);
    AdSwitcher.Initialize(configUrl);
  }

  private void ShowABTestErrorDialogIfExist()
  {
    var testNameList = ABTest.GetErrorTestToNotify();
    if (testNameList == null)
    {
      return;
    }

    for (var i = 0; i < testNameList.Count; i++)
    {
      if (testNameList[i] != ABTestConfig.ABTestName)
      {
        continue;
      }

      // A user whose value already equals the test's default gets no dialog and no hints.
      if (ABTest.GetUserStringProperty(ABTestConfig.ABTestName) == ABTest.GetDefaultStringProperty(ABTestConfig.ABTestName))
      {
        continue;
      }

      ABTest.SetNotified(ABTestConfig.ABTestName);
      ABTest.Save();

      Main.Game.SceneData.DialogManager.ShowABTestErrorDialog();

      var itemInfo = ItemPersistanceInfo.Instance;
      itemInfo.AddHintItem(ABTestConfig.HintCount);
      itemInfo.Save();
    }
  }

  void OnApplicationPause(bool pauseStatus)
  {
    StartCoroutine(FetchReviewMode());

    if (!AdSwitcher.EnableResumeInterstitial)
    {
      return;
    }

    // The interstitial shows only on resume (pauseStatus false), never when pausing.
    if (!pauseStatus)
    {
      AdSwitcher.ShowInterstitialTop();
    }
  }

  private static IEnumerator FetchReviewMode()
  {
    yield return null;
  }
}
