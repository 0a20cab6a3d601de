namespace Dranolio.Plugins.PanAd
{
    /// <summary>
    /// Network and eCPM of the last ad filled for a format, as reported to the game server.
    /// </summary>
    public class AdInfo
    {
        public string NetworkName;
        public double eCpm;
    }
}
