/*
 * Opens the store's review page for an app id, using the App Store scheme on iOS and the Play
 * Store market scheme elsewhere.
 */
using UnityEngine;

public static class ReviewUtility
{
    /// <summary>
    /// ストアのレビューページを開く
    /// </summary>
    public static void ShowReviewPage(string appId)
    {
        Application.OpenURL(RuntimeHelper.IsIOS
            ? "itms-apps://itunes.apple.com/app/" + appId + "?action=write-review"
            : "market://details?id=" + appId);
    }
}
