/*
 * Lists the subscription product ids that GameConfig uses both as dictionary keys and as product
 * Id values.
 */
using System;

namespace Game.Scripts.Models
{
    [Serializable]
    public class IapProductTypes
    {
        public const string Group1Weekly = "boom_group1_weekly";
        public const string Group1Monthly = "boom_group1_monthly";
        public const string Group1Yearly = "boom_group1_yearly";
    }
}
