namespace Dranolio.Plugins.PanDownloadManager
{
    /// <summary>
    /// Kind of a downloaded file; each PanDownloaded* wrapper stamps its own.
    /// </summary>
    public enum FileTypes
    {
        Text,
        Bytes,
        Texture2D,
        AudioClip,
        AssetBundle
    }
}
