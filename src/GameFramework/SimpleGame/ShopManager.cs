/*
 * Shows or hides shop GameObjects from the shops list by matching their name; OpenShop and
 * CloseShop differ only in the flag they pass to SetShopActive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework.SimpleGame
{
    /// <summary>
    /// Opens and closes shop screens by their GameObject name.
    /// </summary>
    [AddComponentMenu("GameFramework/SimpleGame/ShopManager")]
    public class ShopManager : MonoBehaviour
    {
        public List<GameObject> shops = new List<GameObject>();

        static ShopManager instance;
        public static ShopManager Instance
        {
            get
            {
                return instance;
            }
        }

        void Awake()
        {
            // The last ShopManager to wake becomes Instance; OnDestroy clears it only if no other
            // one has replaced it.
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void OpenShop(string shopName)
        {
            SetShopActive(shopName, true);
        }

        public void CloseShop(string shopName)
        {
            SetShopActive(shopName, false);
        }

        void SetShopActive(string shopName, bool active)
        {
            // Every shop with that exact name is switched, and a name matching none changes
            // nothing, without warning.
            foreach (var shop in shops)
            {
                if (shop.name == shopName)
                {
                    shop.SetActive(active);
                }
            }
        }
    }
}
