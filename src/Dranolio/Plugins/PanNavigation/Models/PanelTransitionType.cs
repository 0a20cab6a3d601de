/*
 * Panel transition kinds; None comes first, so it is the default value.
 */
namespace Dranolio.Plugins.PanNavigation.Models
{
    public enum PanelTransitionType
    {
        None,
        Crossfade,
        Slide
    }
}
