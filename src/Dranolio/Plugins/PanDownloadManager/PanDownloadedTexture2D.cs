/*
 * Holds a downloaded Texture2D and tags the base FileType as Texture2D.
 */
using UnityEngine;

namespace Dranolio.Plugins.PanDownloadManager
{
    public class PanDownloadedTexture2D : PanDownloadedFile
    {
        private Texture2D _texture2D;

        public PanDownloadedTexture2D(Texture2D texture2D)
        {
            Texture2D = texture2D;
        }

        public Texture2D Texture2D
        {
            get => _texture2D;
            set
            {
                // The tag is set together with the texture so the two never disagree.
                _texture2D = value;
                FileType = FileTypes.Texture2D;
            }
        }
    }
}
