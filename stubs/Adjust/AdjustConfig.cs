// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): see Adjust.cs.
using System;

namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        internal Action<AdjustAttribution> AttributionChangedDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
        }

        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName = "Adjust")
        {
            AttributionChangedDelegate = attributionChangedDelegate;
        }
    }
}
