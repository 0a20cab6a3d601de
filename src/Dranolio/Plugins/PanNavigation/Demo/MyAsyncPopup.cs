/*
 * Demo async popup that accepts every request, holds content initialization in a polling loop and
 * clears its success flag when opened.
 */
using System.Collections;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine;

namespace Dranolio.Plugins.PanNavigation.Demo
{
    public class MyAsyncPopup : AsyncPopupView
    {
        private bool _isInitialized;
        
        protected override bool CheckRequiredConditions(AsyncPopupParams asyncPopupParams)
        {
            return true;
        }

        protected override IEnumerator InitializeContent()
        {
            _isInitialized = false;

            // Polls every 0.1 s of real time, unaffected by Time.timeScale. While the loop runs,
            // AsyncPopupView keeps the popup hidden and its wait timer may close it.
            while (!_isInitialized)
            {
                yield return new WaitForSecondsRealtime(.1f);
            }
        }

        protected override void Open(PopupParams popupParams)
        {
            base.Open(PopupParams);

            IsSuccess = false;
        }

        protected override void Close()
        {
            base.Close();
        }
    }
}
