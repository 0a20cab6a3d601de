namespace Dranolio.Plugins.PanNavigation.Models
{
    /// <summary>
    /// How a registered popup waits: Queue at the back, Stack at the front, Fade at the back like
    /// Queue.
    /// </summary>
    public enum NavigationType
    {
        Queue,
        Stack,
        Fade
    }
}
