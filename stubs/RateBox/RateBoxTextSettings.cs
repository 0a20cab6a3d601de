// Stand-in for Rate Box (PaperPlaneTools, Asset Store): the prompt's texts.
namespace PaperPlaneTools
{
    public class RateBoxTextSettings
    {
        public string Title;
        public string Message;
        public string RateButtonTitle;
        public string PostponeButtonTitle;
        public string RejectButtonTitle;
    }
}
