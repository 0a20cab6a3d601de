/*
 * Lists the results an ad can report back to the user; only Success exists.
 */
namespace Dranolio.Plugins.PanAd
{
    public enum AdUserResult
    {
        Success
    }
}
