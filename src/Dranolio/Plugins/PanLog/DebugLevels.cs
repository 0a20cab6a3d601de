namespace Dranolio.Plugins.PanLog
{
    /// <summary>
    /// Ordered from most to least verbose; PanLog compares levels by this order, except Special.
    /// </summary>
    public enum DebugLevels
    {
        Debug,
        Info,
        Warning,
        Exception,
        Error,
        Special
    }
}
