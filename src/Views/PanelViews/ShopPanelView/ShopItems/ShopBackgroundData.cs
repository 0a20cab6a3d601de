/*
 * An asset that describes one shop background: its full sprite, its shop icon and its id, and it
 * is created from the Customization menu. IsUnlocked is hidden from the Inspector and set at
 * runtime, and both background scrollers filter on it.
 */
using UnityEngine;

namespace Views.PanelViews.ShopPanelView.ShopItems
{
    [CreateAssetMenu(menuName = "Customization/ShopBackgroundData")]
    public class ShopBackgroundData : ScriptableObject
    {      
        public Sprite BackgroundSprite => _backgroundSprite;
        public Sprite ShopIconSprite => _shopIconSprite;
        public BackgroundId BackgroundId => _backgroundId;

        [HideInInspector]
        public bool IsUnlocked;
        
        [SerializeField] private Sprite _shopIconSprite;
        [SerializeField] private Sprite _backgroundSprite;
        [SerializeField] private BackgroundId _backgroundId;
    }
}
