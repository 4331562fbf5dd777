/*
 * Builds the URL of the ad-switcher JSON config from the app id, the platform and a config name
 * chosen by language and A/B test value. A null test value counts as the default value.
 */
using OneLine;

public static class ConfigUrlBuilder
{
    private const string PlatformIOS = "ios";
    private const string PlatformAndroid = "android";

    /// <summary>
    /// The {0} slot takes the platform name and the {1} slot takes the config name from ConfigName.
    /// </summary>
    private static readonly string ConfigUrlBase =
        @"https://s3-ap-northeast-1.amazonaws.com/belravio/adswitcher/" +
        Main.Game.Constants.AppId + "/{0}/{1}/adswitcher.json";

    public static string Build(ABTestValue abTestValue = null)
    {
        if (abTestValue == null)
        {
            abTestValue = ABTestValue.Default;
        }
        var platformName = RuntimeHelper.IsIOS ? PlatformIOS : PlatformAndroid;
        var configName = ConfigName(abTestValue);
        return string.Format(ConfigUrlBase, platformName, configName);
    }

    public static string ConfigName(ABTestValue abTestValue = null)
    {
        if (abTestValue == null)
        {
            abTestValue = ABTestValue.Default;
        }
        var region = RuntimeHelper.IsJpLanguage ? "default" : "overseas";

        // Example: a Japanese-language device with the default value gives "default_v1.3"; a
        // non-Japanese device with any other value gives "overseas_v1.6".
        var abTestName = abTestValue == ABTestValue.Default ? "v1.3" : "v1.6";

        return string.Format("{0}_{1}", region, abTestName);
    }
}
