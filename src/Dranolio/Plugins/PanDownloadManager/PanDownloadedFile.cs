/*
 * Base for downloaded payloads, holding only a FileType tag that each subclass sets in its payload
 * setter so callers can tell which subclass they hold.
 */
using UnityEngine;

namespace Dranolio.Plugins.PanDownloadManager
{
    public class PanDownloadedFile
    {
        private FileTypes _fileType;

        /// <summary>
        /// FileType keeps its enum default until a subclass sets it.
        /// </summary>
        public PanDownloadedFile()
        {
        }

        public FileTypes FileType
        {
            get => _fileType;
            set => _fileType = value;
        }
    }
}
