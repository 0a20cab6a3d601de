/*
 * Shows the VIP button only while subscription mode is active. OnEnable applies that visibility to
 * the button and its "or" text. In subscription mode the object also listens for player stat
 * changes and reruns OnEnable when the "IsVip" stat changes, so the check is repeated without the
 * object being re-enabled.
 */
using Dranolio.Models;
using Dranolio.Plugins.PanStats;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Scripts.Views.Elements
{
    public class VipButtonElement : MonoBehaviour
    {
        [SerializeField] private Image Border;
        [SerializeField] private Image MainImage;
        [SerializeField] private Text _orText;

        private void Awake()
        {
            if (PanGameConfig.IsSubscriptionModeActive)
            {
                // The handler is subscribed only in subscription mode, and unsubscribed at destroy.
                PlayerStats.Changed += OnPlayerStatsChanged;
            }
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this runs in every mode.
            PlayerStats.Changed -= OnPlayerStatsChanged;
        }

        private void OnPlayerStatsChanged(string statKey)
        {
            if (statKey == "IsVip")
            {
                // OnEnable is called directly to reapply visibility, since the object may already
                // be enabled.
                OnEnable();
            }
        }

        private void OnEnable()
        {
            _orText.gameObject.SetActive(PanGameConfig.IsSubscriptionModeActive);
            gameObject.SetActive(PanGameConfig.IsSubscriptionModeActive);
            var bColor = Border.color;
            var iColor = MainImage.color;
            Border.color = bColor;
            MainImage.color = iColor;
        }
    }
}
