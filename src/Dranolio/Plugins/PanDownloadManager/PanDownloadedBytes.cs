/*
 * Holds a downloaded byte array and tags the base FileType as Bytes.
 */
namespace Dranolio.Plugins.PanDownloadManager
{
    public class PanDownloadedBytes : PanDownloadedFile
    {
        private byte[] _bytes;

        public PanDownloadedBytes(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes
        {
            get => _bytes;
            set
            {
                // Assigning null still sets the tag to Bytes.
                _bytes = value;
                FileType = FileTypes.Bytes;
            }
        }
    }
}
