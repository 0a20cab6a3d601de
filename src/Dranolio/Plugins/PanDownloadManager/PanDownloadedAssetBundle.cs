/*
 * Holds a downloaded AssetBundle and tags the base FileType as AssetBundle.
 */
using UnityEngine;

namespace Dranolio.Plugins.PanDownloadManager
{
    public class PanDownloadedAssetBundle : PanDownloadedFile
    {
        private AssetBundle _assetBundle;

        public PanDownloadedAssetBundle(AssetBundle assetBundle)
        {
            AssetBundle = assetBundle;
        }

        public AssetBundle AssetBundle
        {
            get => _assetBundle;
            set
            {
                // Every assignment, including from the constructor, resets the tag to AssetBundle.
                _assetBundle = value;
                FileType = FileTypes.AssetBundle;
            }
        }
    }
}
