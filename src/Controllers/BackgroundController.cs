/*
 * Shows the chosen background sprite on three Image components (main, shop and challenges) and
 * keeps each listed background's unlocked state in step with PlayerPrefs and VIP status. Awake
 * marks the default background owned, restores the saved choice, computes unlock states, then
 * subscribes to player stat changes. A change to IsVip recomputes every unlock state.
 * ChangeBackground swaps all three sprites and saves the choice for the next Awake.
 */
using System;
using UnityEngine;
using Views.PanelViews.ShopPanelView.ShopItems;
using UnityEngine.UI;
using Dranolio.Plugins.Utility.SerializableDictionary;


namespace Controllers
{
    public class BackgroundController : MonoBehaviour
    {
        [HideInInspector] public BackgroundId CurrentBackgroundId;
        public Image BackgroundImage;
        public Image ShopBackgroundImage;
        public Image ChallengesBackgroundImage;
        static BackgroundController _instance;

        [Serializable]
        public class BackgroundListDictionary : SerializableDictionary<BackgroundId, ShopBackgroundData>
        {
        }

        [SerializeField] public BackgroundListDictionary BackgroundList = new BackgroundListDictionary();
        public BackgroundId DefaultBackground = BackgroundId.Wall;

        void Awake()
        {
            // Runs before SetUnlockStates so the default background's flag is nonzero and it comes
            // out unlocked.
            PlayerPrefs.SetInt(DefaultBackground.ToString(), 1);
            // If no choice is saved this falls back to Wall, not to DefaultBackground.
            CurrentBackgroundId =
                (BackgroundId) PlayerPrefs.GetInt("BackgroundSpriteEnum", (int) BackgroundId.Wall);
            // BackgroundList must hold the saved id, or Wall when none is saved,
            // because the indexer throws on a missing key.
            BackgroundImage.sprite = BackgroundList[CurrentBackgroundId].BackgroundSprite;
            ShopBackgroundImage.sprite = BackgroundList[CurrentBackgroundId].BackgroundSprite;
            ChallengesBackgroundImage.sprite = BackgroundList[CurrentBackgroundId].BackgroundSprite;
            SetUnlockStates();
            Dranolio.Plugins.PanStats.PlayerStats.Changed += OnPlayerStatChanged;
        }

        void OnDestroy()
        {
            // Pairs with the subscription in Awake so the handler is not left registered after
            // this object is destroyed.
            Dranolio.Plugins.PanStats.PlayerStats.Changed -= OnPlayerStatChanged;
        }

        void SetUnlockStates()
        {
            string[] ids = Enum.GetNames(typeof(BackgroundId));
            for (int i = 0; i < ids.Length; i++)
            {
                // Each enum name doubles as the PlayerPrefs key of that background's owned flag,
                // where 0 means not owned.
                int  unlocked = PlayerPrefs.GetInt(ids[i].ToString(), 0);
                BackgroundId id = (BackgroundId) Enum.Parse(typeof(BackgroundId), ids[i]);
                ShopBackgroundData backgroundData = null;
                if (BackgroundList.TryGetValue(id, out backgroundData))
                {
                    // VIP unlocks every listed background; a non-VIP player with flag 0 gets
                    // false.
                    backgroundData.IsUnlocked = unlocked != 0 || Dranolio.Models.PanPlayerData.IsVip;
                }
                else if (id != BackgroundId.None)
                {
                    // None may be absent from BackgroundList, but any other missing id is logged.
                    Debug.LogError("Background not found.");
                }
            }
        }

        void OnPlayerStatChanged(string statKey)
        {
            switch (statKey)
            {
                // Only the IsVip stat triggers a recompute; other keys are ignored.
                case nameof(Dranolio.Models.PanPlayerData.IsVip):
                    SetUnlockStates();
                    break;
                default:
                    break;
            }
        }

        public void ChangeBackground(BackgroundId backgroundType)
        {
            ShopBackgroundData backgroundData = null;
            // An id missing from BackgroundList leaves the sprites and the saved choice unchanged.
            if (BackgroundList.TryGetValue(backgroundType, out backgroundData))
            {
                BackgroundImage.sprite = backgroundData.BackgroundSprite;
                ShopBackgroundImage.sprite = backgroundData.BackgroundSprite;
                ChallengesBackgroundImage.sprite = backgroundData.BackgroundSprite;
                PlayerPrefs.SetInt("BackgroundSpriteEnum", (int) backgroundType);
            }
        }

        public static BackgroundController Instance
        {
            get
            {
                // If the scene has no controller this stays null, and the search runs again on the
                // next call.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<BackgroundController>();
                }

                return _instance;
            }
        }
    }
}
