// Stand-in for Rate Box (PaperPlaneTools, Asset Store): when the prompt may be shown.
namespace PaperPlaneTools
{
    public class RateBoxConditions
    {
        public int MinSessionCount;
        public int MinCustomEventsCount;
        public int DelayAfterInstallInSeconds;
        public int DelayAfterLaunchInSeconds;
        public int PostponeCooldownInSeconds;
        public bool RequireInternetConnection;
    }
}
