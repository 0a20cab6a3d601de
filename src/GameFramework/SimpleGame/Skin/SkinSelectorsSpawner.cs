using System.Collections.Generic;
using UniSkin;
using UnityEngine;

namespace GameFramework.SimpleGame.Skin
{
    /// <summary>
    /// Spawns one copy of skinSelectorPrefab under this transform per skin, with that skin in
    /// slot skinSlot of the copy (slot 2 is the challenge slot).
    /// </summary>
    [AddComponentMenu("GameFramework/SimpleGame/Skin/SkinSelectorsSpawner")]
    public class SkinSelectorsSpawner : MonoBehaviour
    {
        public SkinSelector skinSelectorPrefab;
        public List<UniSkin.Skin> skins = new List<UniSkin.Skin>();
        public int skinSlot = 2;

        readonly List<SkinSelector> skinSelectors = new List<SkinSelector>();

        public List<SkinSelector> SkinSelectors
        {
            get { return skinSelectors; }
        }

        void Awake()
        {
            foreach (var skin in skins)
            {
                SkinSelector skinSelector = Instantiate(skinSelectorPrefab, transform);
                skinSelector.skins[skinSlot] = skin;
                // The copy wakes only now when the prefab is kept inactive, so it starts with its skin.
                skinSelector.gameObject.SetActive(true);
                skinSelectors.Add(skinSelector);
            }
        }
    }
}
