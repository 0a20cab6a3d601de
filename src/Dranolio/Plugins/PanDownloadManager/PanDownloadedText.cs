/*
 * Holds downloaded text and tags the base FileType as Text.
 */
namespace Dranolio.Plugins.PanDownloadManager
{
    public class PanDownloadedText : PanDownloadedFile
    {
        private string _text;

        public PanDownloadedText(string text)
        {
            Text = text;
        }

        public string Text
        {
            get => _text;
            set
            {
                // Setting Text always marks the object as Text, even for null.
                _text = value;
                FileType = FileTypes.Text;
            }
        }
    }
}
