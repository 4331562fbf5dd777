/// <summary>
/// String constants naming the organic and non-organic install statuses.
/// </summary>
public static class AppsFlyerStatusConst
{
    public static readonly string Organic = "Organic";
    public static readonly string NonOrganic = "Non-organic";
}
