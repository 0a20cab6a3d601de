/*
 * Data types for cross-promotion: a list wrapper that CrossPromoCacheManager stores as JSON, and
 * one promotion record built from a parsed dictionary.
 */
using System;
using System.Collections.Generic;

namespace Dranolio.Plugins.PanGameMaster.CrossPromotion.Models
{
    /// <summary>
    /// Starts with an empty list, so new records can be added to it right away.
    /// </summary>
    public class CrossPromotionCacheInfo
    {
        public List<CrossPromotionData> Promotions;
        public CrossPromotionCacheInfo()
        {
            Promotions = new List<CrossPromotionData>();
        }

    }

    /// <summary>
    /// Marked Serializable so JsonUtility writes its public fields, including CachedVideoLocalPath,
    /// into the stored record.
    /// </summary>
    [Serializable]
    public class CrossPromotionData
    {
        //Consts
        private static readonly string IdKey = "id";
        private static readonly string GameIdKey = "gameId";
        private static readonly string VideoUrlKey = "videoUrl";
        private static readonly string GameNameKey = "gameName";
        private static readonly string ImpressionUrlKey = "impressionUrl";
        private static readonly string AdjustUrlKey = "adjustUrl";
        private static readonly string StoreUrlKey = "storeUrl";
        private static readonly string UrlSchemeKey = "urlScheme";
        
        //Members
        public string Id;
        public string GameId;
        public string GameName;
        public string ImpressionUrl;
        public string StoreUrl;
        public string AdjustUrl;
        public string UrlScheme;
        /// <summary>
        /// Not set from the dictionary; it is filled in when the video is cached.
        /// </summary>
        public string CachedVideoLocalPath;
        public string VideoUrl;

        /// <summary>
        /// Throws unless id, gameId, videoUrl, gameName, impressionUrl, storeUrl and adjustUrl are
        /// all present. Each value is stored through ToString, so a number such as 42 becomes "42".
        /// UrlScheme is not set here.
        /// </summary>
        public CrossPromotionData(Dictionary<string, object> info)
        {
            if (info == null || !info.ContainsKey(IdKey) || !info.ContainsKey(GameIdKey)|| !info.ContainsKey(VideoUrlKey) || !info.ContainsKey(GameNameKey) || !info.ContainsKey(ImpressionUrlKey) || !info.ContainsKey(StoreUrlKey) || !info.ContainsKey(AdjustUrlKey))
            {
                throw new Exception("Downloaded Cross Promotion Info doesn't contain all necessary info...");
            }
            Id = info[IdKey].ToString();
            GameId = info[GameIdKey].ToString();
            VideoUrl = info[VideoUrlKey].ToString();
            GameName = info[GameNameKey].ToString();
            ImpressionUrl = info[ImpressionUrlKey].ToString();
            StoreUrl = info[StoreUrlKey].ToString();
            AdjustUrl = info[AdjustUrlKey].ToString();
        }
    }
}
