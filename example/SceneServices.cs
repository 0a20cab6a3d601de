// The host's part: the cross promotion panel under the canvas - its mask, background, container, game name, play button
// (in the container, which hides with no promotion; it and the mask button open the store page) and the video element
// that draws the promotion's video.
using Dranolio.Plugins.PanGameMaster.CrossPromotion;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public partial class Scene
    {
        public CrossPromotionElement CrossPromotion;

        static partial void BuildServices(Scene scene)
        {
            scene.CrossPromotion = Add<CrossPromotionElement>(scene.Canvas.transform, "CrossPromotion", false);
            var promotion = scene.CrossPromotion.gameObject;
            Set(scene.CrossPromotion, "_crossPromotionVideoElement", Add<CrossPromotionVideoElement>(promotion.transform, "Video"));
            Set(scene.CrossPromotion, "_playButtons", new[] {NewButton(Get<GameObject>(scene.CrossPromotion, "_container").transform, "PlayButton", scene.CrossPromotion.RedirectToAppStorePage)});
            UnityEventTools.AddPersistentListener(Get<Button>(scene.CrossPromotion, "_maskButton").onClick, scene.CrossPromotion.RedirectToAppStorePage);
            promotion.SetActive(true);
        }
    }
}
