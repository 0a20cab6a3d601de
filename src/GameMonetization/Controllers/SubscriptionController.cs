/*
 * Rechecks a stored subscription receipt. Non-VIP players and players on the rate-us gift are
 * skipped; for everyone else, the PlayerStats Receipt is handed to
 * IapController.ValidateSubscription once a connection exists.
 */
using PanAssetManagement.References;
using Dranolio.Controllers;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanStats;
using Dranolio.Plugins.Utility;

namespace GameMonetization.Controllers
{
   public class SubscriptionController : Singleton<SubscriptionController>
   {
        protected PanLog Log = new PanLog(nameof(SubscriptionController), DebugLevels.Debug);
        
        public void ValidateSubscription()
        {
            if(Dranolio.Models.PanPlayerData.IsVip == false || Dranolio.Models.PanPlayerData.IsRateUsGiftActive) return;
            
            InternetConnectionController.DoAfterConnectionAvailable(() =>
            {
                IapController.Instance.ValidateSubscription(PlayerStats.Get<string>("Receipt"));
            });
        }
   }
}
