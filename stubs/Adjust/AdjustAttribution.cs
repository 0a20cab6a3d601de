// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): see Adjust.cs.

namespace com.adjust.sdk
{
    public class AdjustAttribution
    {
        public string adid;
    }
}
