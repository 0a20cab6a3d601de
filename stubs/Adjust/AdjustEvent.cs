// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): see Adjust.cs.

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public readonly string EventToken;

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }
    }
}
