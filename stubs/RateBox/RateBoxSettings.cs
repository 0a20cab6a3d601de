// Stand-in for Rate Box (PaperPlaneTools, Asset Store): prompt options.
namespace PaperPlaneTools
{
    public class RateBoxSettings
    {
        public bool UseIOSReview;
    }
}
