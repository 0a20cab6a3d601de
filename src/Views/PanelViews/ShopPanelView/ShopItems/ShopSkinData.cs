/*
 * An asset that describes one snake skin: its id, the Skin list it carries and its preview
 * sprites. IsUnlocked is hidden from the Inspector and set at runtime.
 */
using System.Collections.Generic;
using UniSkin;
using UnityEngine;
using UnityEngine.UI;

namespace Views.PanelViews.ShopPanelView.ShopItems
{
    [CreateAssetMenu(menuName = "Customization/ShopSkinData")]
    public class ShopSkinData : ScriptableObject
    {      
        public SkinId SkinId => _skinId;

        public List<Skin> SkinList => _skinList;

        [HideInInspector]
        public bool IsUnlocked;
        
        [SerializeField] private SkinId _skinId;
        [SerializeField] private List<Skin> _skinList;

        public List<Sprite> SkinSprites => _skinSprites;

        /// <summary>
        /// ShopSkinItem reads the first three sprites, so each asset needs at least three.
        /// </summary>
        [SerializeField] private List<Sprite> _skinSprites = new List<Sprite>();


    }
}
