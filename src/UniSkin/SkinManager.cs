/*
 * Skin items are looked up in the equipped shop skin's SkinList first, from its last entry to its
 * first, and then in the selected SkinSelector, which is the Parent. Awake builds the id-to-data
 * lookup, reads the saved equipped id and unlock flags, and subscribes to player stat changes so
 * that a VIP change recomputes every unlock state. EquipSnakeSkin and SelectSkinSelector each
 * store their choice and raise onSkinChange, so applicators read their items again. Instance is
 * set in Awake, so SkinItemApplicatorBase's Awake reads a null manager unless this Awake has
 * already run.
 */
using System.Collections.Generic;
using Dranolio.Models;
using Dranolio.Plugins.PanStats;
using UnityEngine;
using Views.PanelViews.ShopPanelView.ShopItems;

namespace UniSkin
{
    /// <summary>
    /// The game's skin: the equipped snake skin from the shop wins, then the selected
    /// SkinSelector. It also keeps the shop's snake skins, their unlock states (saved unlock flag
    /// under the skin id's name, or VIP) and the equipped one (saved as its number).
    /// </summary>
    [AddComponentMenu("UniSkin/SkinManager")]
    public class SkinManager : SkinUserBase
    {
        /// <summary>
        /// Raises onSkinChange every frame, so skin items edited at run time apply at once.
        /// </summary>
        public bool debug_updateSkinInRuntime;

        public List<ShopSkinData> snakeSkins = new List<ShopSkinData>();
        public SkinId defaultSkin = SkinId.Default;

        static SkinManager instance;
        public static SkinManager Instance
        {
            get
            {
                return instance;
            }
        }

        readonly Dictionary<SkinId, ShopSkinData> snakeSkinDictionary = new Dictionary<SkinId, ShopSkinData>();
        SkinId currentSkinId;
        SkinSelector skinSelector;

        public Dictionary<SkinId, ShopSkinData> SnakeSkinDictionary
        {
            get { return snakeSkinDictionary; }
        }

        public SkinId CurrentSkinId
        {
            get { return currentSkinId; }
        }

        void Awake()
        {
            instance = this;

            foreach (var shopSkinData in snakeSkins)
            {
                // If two entries share a SkinId, the later one overwrites the earlier.
                snakeSkinDictionary[shopSkinData.SkinId] = shopSkinData;
            }

            // The default skin always counts as owned.
            PlayerPrefs.SetInt(defaultSkin.ToString(), 1);
            // If the saved number matches no skin in the dictionary, OwnSkins yields nothing and
            // lookups fall through to the selector.
            currentSkinId = (SkinId)PlayerPrefs.GetInt("SnakeSkinEnum", (int)defaultSkin);
            SetUnlockStates();
            PlayerStats.Changed += OnPlayerStatChanged;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            PlayerStats.Changed -= OnPlayerStatChanged;
        }

        void Update()
        {
            if (debug_updateSkinInRuntime)
            {
                NotifySkinChange();
            }
        }

        public void EquipSnakeSkin(ShopSkinData shopSkinData)
        {
            currentSkinId = shopSkinData.SkinId;
            // The saved number is what the next Awake restores as the equipped skin.
            PlayerPrefs.SetInt("SnakeSkinEnum", (int)currentSkinId);
            NotifySkinChange();
        }

        internal void SelectSkinSelector(SkinSelector selector)
        {
            skinSelector = selector;
            NotifySkinChange();
        }

        protected override IEnumerable<Skin> OwnSkins
        {
            get
            {
                ShopSkinData shopSkinData;

                if (!snakeSkinDictionary.TryGetValue(currentSkinId, out shopSkinData))
                {
                    yield break;
                }

                // Walking backwards lets a later SkinList entry win over an earlier one, the same
                // layering as SkinSelector.
                for (int i = shopSkinData.SkinList.Count - 1; i >= 0; i--)
                {
                    yield return shopSkinData.SkinList[i];
                }
            }
        }

        protected override SkinUserBase Parent
        {
            get { return skinSelector; }
        }

        void SetUnlockStates()
        {
            foreach (var shopSkinData in snakeSkinDictionary.Values)
            {
                // VIP unlocks every skin, and losing VIP brings back just the saved flags because
                // each state is recomputed from scratch.
                shopSkinData.IsUnlocked = PlayerPrefs.GetInt(shopSkinData.SkinId.ToString(), 0) != 0 || PanPlayerData.IsVip;
            }
        }

        void OnPlayerStatChanged(string statKey)
        {
            // Other stat keys are ignored. Only an IsVip change can alter unlock states.
            if (statKey == nameof(PanPlayerData.IsVip))
            {
                SetUnlockStates();
            }
        }
    }
}
