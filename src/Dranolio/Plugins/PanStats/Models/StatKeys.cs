/*
 * Holds the string keys under which player stats are stored, and PlayerData registers a default
 * stat for each one. Several values differ from their constant names; for example, IsAdsActive is
 * "Ads".
 */
namespace Dranolio.Plugins.PanStats.Models
{
	public class StatKeys
	{
		public const string IsVip = "IsVip";
		public const string IsFirstSession = "FirstSession";
		public const string IsAdsActive = "Ads";
		public const string InitialLaunchTime = "InitialLaunchTime";
		public const string SubscriptionEndDate = "SubsEndDate";
		public const string LastActiveAt = "LastActiveAt";
		public const string TotalPlayCount = "TotalPlayCount";
		public const string ReceiptPrefKey = "Receipt";
		public const string AdjustIdKey = "AdjustId";
		public const string RateUsGiftExpireKey = "RateUsGift";
		public const string Vibration = "Vibration";
	}
}
