namespace Dranolio.Plugins.PanAd
{
    /// <summary>
    /// What the ad network answered to a request. NoFill is raised when the SDK has no ad to give.
    /// </summary>
    public enum AdNetworkResult
    {
        AdFilled,
        NoFill
    }
}
