/*
 * A cell view for one background in the shop scrollers. SetData shows the icon and stores the id.
 * A click raises the static BackgroundSkinClicked event with that id, and the roster then jumps to
 * that background and applies it.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

namespace Views.PanelViews.ShopPanelView.ShopItems
{
    public class ShopBackgroundItem : EnhancedScrollerCellView
    {
        public static event Action<BackgroundId> BackgroundSkinClicked;
        public Image BackgroundImage;

        private BackgroundId _backgroundId;

        public void SetData(ShopBackgroundData shopBackgroundData)
        {
            // The cell shows the shop icon, not the full background sprite.
            BackgroundImage.sprite = shopBackgroundData.ShopIconSprite;
            _backgroundId = shopBackgroundData.BackgroundId;
        }

        public void OnBackgroundItemClicked()
        {
            if (BackgroundSkinClicked != null)
            {
                BackgroundSkinClicked(_backgroundId);
            }
        }

    }
}
