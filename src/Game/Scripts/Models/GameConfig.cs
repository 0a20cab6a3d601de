/*
 * Supplies this game's settings on top of PanGameConfig: the Adjust app token and event tokens,
 * deep link values, three subscription products and the store page link. A shared instance is
 * created when the class is first used and is read through Instance.
 */
using System.Collections.Generic;
using GameMonetization.Controllers;
using Dranolio.Models;
using UnityEngine;

namespace Game.Scripts.Models
{
    public class GameConfig : PanGameConfig
    {
        private static readonly GameConfig _instance = new GameConfig();
        public const string AppToken = "YOUR_ADJUST_APP_TOKEN";
        /// <summary>
        /// Maps an analytics event name to its Adjust event token. A lookup needs the exact name
        /// text, including the space in "Payment Initialized".
        /// </summary>
        public readonly Dictionary<string, string> AdjustEventDictionary = new Dictionary<string, string>
        {
            { "Payment Initialized", "YOUR_EVENT_TOKEN_1" },
            { "FirstSession", "YOUR_EVENT_TOKEN_2" },
            { "RateUsGift", "YOUR_EVENT_TOKEN_3" },
        };

        public const string AssociatedDomain = "applinks:app.example";
        public const string BundleUrlScheme = "snakebooom";

        /// <summary>
        /// Each key is the same product id string stored in that product's Id. Looking up an
        /// IapProductTypes constant therefore returns the matching subscription definition.
        /// </summary>
        public Dictionary<string, IapController.IapProduct> IapProducts = new Dictionary<string, IapController.IapProduct>
        {
            {
                IapProductTypes.Group1Weekly,
                new IapController.IapProduct
                {
                    Id = IapProductTypes.Group1Weekly,
                    Type = UnityEngine.Purchasing.ProductType.Subscription,
                }
            },
            {
                IapProductTypes.Group1Monthly,
                new IapController.IapProduct
                {
                    Id = IapProductTypes.Group1Monthly,
                    Type = UnityEngine.Purchasing.ProductType.Subscription,
                }
            },
            {
                IapProductTypes.Group1Yearly,
                new IapController.IapProduct
                {
                    Id = IapProductTypes.Group1Yearly,
                    Type = UnityEngine.Purchasing.ProductType.Subscription,
                }
            }
        };

        public override int GameId => 12;

        public override string StoreUrl
        {
            get
            {
                // Any platform other than Android, including the editor, falls into the default
                // branch and gets the same App Store link as iPhone.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return "https://play.google.com/store/apps/details?id=com.example.snake";
                    case RuntimePlatform.IPhonePlayer:
                        return "https://itunes.apple.com/us/app/idYOUR_APP_ID";
                    default:
                        return "https://itunes.apple.com/us/app/idYOUR_APP_ID";
                }
            }
        }

        public static GameConfig Instance => _instance;
    }
}
