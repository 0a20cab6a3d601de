/*
 * Adds this game's default player stats and a typed vibration setting on top of PanPlayerData. One
 * shared instance is read through Instance.
 */
using System;
using System.Collections.Generic;
using Dranolio.Plugins.PanStats;
using Dranolio.Models;
using Dranolio.Plugins.PanStats.Models;

namespace Game.Scripts.Models
{
    public class PlayerData : PanPlayerData
    {
        private static readonly PlayerData _instance = new PlayerData();

        /// <summary>
        /// The timestamp defaults read DateTime.UtcNow when the class's static fields are set up.
        /// They therefore hold that moment, not the time a value is later read, and LastActiveAt
        /// and InitialLaunchTime each read the clock separately.
        /// </summary>
        public static readonly Dictionary<string, BaseStat> DefaultPlayerStats =
            new Dictionary<string, BaseStat>
            {
                {StatKeys.AdjustIdKey, new StringStat("")},
                {StatKeys.IsVip, new BoolStat(false)},
                {StatKeys.IsFirstSession, new BoolStat(true)},
                {StatKeys.IsAdsActive, new BoolStat(true)},
                {StatKeys.LastActiveAt, new DateStat(DateTime.UtcNow.Ticks)},
                {StatKeys.InitialLaunchTime, new DateStat(DateTime.UtcNow.Ticks)},
                {StatKeys.RateUsGiftExpireKey, new DateStat()},
                {StatKeys.TotalPlayCount, new IntStat(0, Int32.MaxValue)},
                {StatKeys.SubscriptionEndDate, new DateStat()},
                {StatKeys.ReceiptPrefKey, new StringStat("")},
                {StatKeys.Vibration, new BoolStat(true)},
            };

        public static PlayerData Instance => _instance;

        /// <summary>
        /// Reads and writes the stored bool under the Vibration key, whose default in the table
        /// above is true.
        /// </summary>
        public bool Vibration
        {
            get => PlayerStats.Get<bool>(StatKeys.Vibration);
            set => PlayerStats.Set(StatKeys.Vibration, value);
        }

        public override void Load()
        {
            base.Load();
        }
    }
}
