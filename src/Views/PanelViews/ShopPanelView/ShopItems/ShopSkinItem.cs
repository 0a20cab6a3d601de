/*
 * A cell view for one snake skin. It shows three preview sprites and raises the static
 * SnakeSkinClicked event with the skin's id when clicked.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

namespace Views.PanelViews.ShopPanelView.ShopItems
{
    public class ShopSkinItem : EnhancedScrollerCellView
    {
        public static event Action<SkinId> SnakeSkinClicked;

        public Image FirstImage;
        public Image SecondImage;
        public Image ThirdImage;

        private SkinId _skinItemId;

        public void SetData(ShopSkinData shopSkinData)
        {
            // Indices 0 to 2 throw ArgumentOutOfRangeException when the asset has fewer than three
            // sprites; any extra sprites are ignored.
            FirstImage.sprite = shopSkinData.SkinSprites[0];
            SecondImage.sprite = shopSkinData.SkinSprites[1];
            ThirdImage.sprite = shopSkinData.SkinSprites[2];
            _skinItemId = shopSkinData.SkinId;
        }

        public void OnSkinItemClicked()
        {
            if (SnakeSkinClicked != null)
            {
                SnakeSkinClicked(_skinItemId);
            }
        }
    }
}
