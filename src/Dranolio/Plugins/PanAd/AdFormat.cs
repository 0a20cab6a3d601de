/*
 * Names the three ad formats: banner, interstitial and offer wall.
 */
namespace Dranolio.Plugins.PanAd
{
    public enum AdFormat
    {
        Banner,
        Interstitial,
        OfferWall
    }
}
