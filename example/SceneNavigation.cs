// The host's part: the navigation plugin's own demo views, defined in the scene's managers as their prefabs would be.
using Dranolio.Plugins.PanNavigation.Demo;

namespace Example
{
    public partial class Scene
    {
        static partial void BuildNavigation(Scene scene)
        {
            scene.Nav.PopupManager.AddDefinition("MyPopup", View<MyPopup>("MyPopup"));
            scene.Nav.PopupManager.AddDefinition("MyAsyncPopup", View<MyAsyncPopup>("MyAsyncPopup"));
            scene.Nav.OverlayManager.AddDefinition("MyOverlay", View<MyOverlay>("MyOverlay"));
        }
    }
}
