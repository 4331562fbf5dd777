/// <summary>
/// Constants for the ad A/B test: its name and the apology hint count.
/// </summary>
public static class ABTestConfig
{
    // 広告設定のA/Bテスト名
    public const string ABTestName = "adswitcher_config";

    // エラー通知のお詫びヒント数
    public const int HintCount = 3;
}
