using Dranolio.Plugins.PanGameMaster.CrossPromotion;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public partial class Scene
    {
        public CrossPromotionElement CrossPromotion;

        /// <summary>
        /// The cross promotion panel under the canvas: its mask, background, container, game name, play button and
        /// the video element that draws the promotion's video.
        /// </summary>
        static partial void BuildServices(Scene scene)
        {
            var promotion = new GameObject("CrossPromotion", typeof(RectTransform));
            promotion.transform.SetParent(scene.Canvas.transform, false);
            promotion.SetActive(false);
            scene.CrossPromotion = promotion.AddComponent<CrossPromotionElement>();
            Fill(scene.CrossPromotion);
            Set(scene.CrossPromotion, "_crossPromotionVideoElement", Add<CrossPromotionVideoElement>(promotion.transform, "Video"));
            Set(scene.CrossPromotion, "_playButtons", new[] {Add<Button>(promotion.transform, "PlayButton")});
            promotion.SetActive(true);
        }
    }
}
