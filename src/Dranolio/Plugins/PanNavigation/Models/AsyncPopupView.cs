/*
 * Shows a popup only after its content has finished loading asynchronously, with an optional
 * loading overlay and a timeout. OpenPopup wraps the params, checks preconditions, opens the
 * loading overlay, sets a deadline and starts two coroutines: WaitTimer and the subclass's
 * InitializeContent. If loading finishes first, the timer is stopped and the loading overlay is
 * closed, and the popup itself opens from the overlay's Closed event. If the deadline passes
 * first, ClosePopup stops loading and closes the overlay. The close button does nothing until the
 * popup has actually opened.
 */
using System;
using System.Collections;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using UnityEngine;

namespace Dranolio.Plugins.PanNavigation.Models
{
    public class AsyncPopupParams : PopupParams
    {
        /// <summary>
        /// -1 means no deadline; any other value is a number of seconds counted from the OpenPopup
        /// call.
        /// </summary>
        public int WaitTimeInSeconds;
        public bool ShowLoadingOverlay;
        public string LoadingOverlayContentType = ContentTypes.LoadingOverlay;

        public AsyncPopupParams(string contentType, int waitTimeInSeconds = -1, bool showLoadingOverlay = true, string loadingOverlayContentType = null, NavigationType navigationType = NavigationType.Queue,
            Action<GameObject, Action> customOpeningAnimation = null, bool forceShow = false) : base(contentType, navigationType, customOpeningAnimation, forceShow)
        {
            // Null or empty keeps the ContentTypes.LoadingOverlay default from the field
            // initializer.
            if (!string.IsNullOrEmpty(loadingOverlayContentType)) LoadingOverlayContentType = loadingOverlayContentType;
            ShowLoadingOverlay = showLoadingOverlay;
            WaitTimeInSeconds = waitTimeInSeconds;
        }

        /// <summary>
        /// Wraps plain params, with their callbacks, with the loading overlay on and the default overlay type.
        /// </summary>
        public AsyncPopupParams(PopupParams popupParams, int waitTimeInSeconds = -1) : base(popupParams.ContentType, popupParams.NavigationType, popupParams.CustomOpeningAnimation, popupParams.ForceShow)
        {
            LoadingOverlayContentType = ContentTypes.LoadingOverlay;
            ShowLoadingOverlay = true;
            WaitTimeInSeconds = waitTimeInSeconds;
            OpenCallback = popupParams.OpenCallback;
            CloseCallback = popupParams.CloseCallback;
        }
    }

    public abstract class AsyncPopupView : PopupView
    {
        /// <summary>
        /// Handles kept so that ClosePopup can stop both coroutines and the loading callback can
        /// stop the timer.
        /// </summary>
        private IEnumerator _contentInitializationCoroutine;
        private IEnumerator _waitTimerCoroutine;

        protected AsyncPopupParams PopupParams;
        private bool _contentInitialized;
        private bool _popupOpened;
        /// <summary>
        /// DateTime.MaxValue when there is no deadline, which keeps WaitTimer's loop running until
        /// the coroutine is stopped.
        /// </summary>
        private DateTime _toBeClosedAt;
        private readonly PanLog.PanLog _log = new PanLog.PanLog(nameof(AsyncPopupView), DebugLevels.Debug);

        public override bool OpenPopup(PopupParams popupParams)
        {
            _contentInitialized = false;
            _popupOpened = false;

            var asyncPopupParams = popupParams as AsyncPopupParams;

            PopupParams = asyncPopupParams ?? new AsyncPopupParams(popupParams);

            Initialize(PopupParams);

            // Gets the wrapped params, so plain PopupParams arrive as AsyncPopupParams too.
            if (!CheckRequiredConditions(PopupParams))
            {
                Close();
                return false;
            }

            // The loading overlay opens with close button handling left on and no background
            // image.
            if (PopupParams.ShowLoadingOverlay) Nav.Overlay.Open(new OverlayParams(PopupParams.LoadingOverlayContentType, false, false));

            // Example: 5 sets the deadline five seconds from now. A negative value other than -1
            // sets it in the past, so WaitTimer closes the popup on its first check.
            _toBeClosedAt = PopupParams.WaitTimeInSeconds == -1 ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(PopupParams.WaitTimeInSeconds);

            InitiateAsyncOperations();

            return true;
        }

        public override void ClosePopup()
        {
            // Once content has loaded, both coroutines are already finished and the loading
            // callback has dealt with the overlay, so only an unfinished load needs stopping here.
            if (!_contentInitialized)
            {
                CoroutineController.StopCoroutine(_contentInitializationCoroutine);
                CoroutineController.StopCoroutine(_waitTimerCoroutine);

                Nav.Overlay.Close();
            }

            base.ClosePopup();
            _contentInitialized = false;
        }

        private void InitiateAsyncOperations()
        {
            CoroutineController.StartCoroutine(_waitTimerCoroutine = WaitTimer());
            CoroutineController.StartCoroutine(_contentInitializationCoroutine = InitializeContent(), false, isStopped =>
            {
                // A run stopped by ClosePopup must not go on to show the popup.
                if (isStopped)
                    return;

                CoroutineController.StopCoroutine(_waitTimerCoroutine);
                _contentInitialized = true;

                // Without a loading overlay, or with no overlay active, the popup is shown
                // directly. Passing the expected content type lets the guard in
                // OnLoadingOverlayClosed pass.
                if (!PopupParams.ShowLoadingOverlay)
                {
                    OnLoadingOverlayClosed(PopupParams.LoadingOverlayContentType);
                    return;
                }

                if (Nav.Overlay.ActiveOverlayView == null)
                {
                    OnLoadingOverlayClosed(PopupParams.LoadingOverlayContentType);
                    return;
                }

                // Subscribed before Close so the Closed event raised by this close is not missed.
                Nav.Overlay.Closed += OnLoadingOverlayClosed;
                Nav.Overlay.Close();
            });
        }

        private void OnLoadingOverlayClosed(string contentType)
        {
            // Closes of other overlays are ignored and leave the handler subscribed.
            if (contentType != PopupParams.LoadingOverlayContentType)
                return;

            Nav.Overlay.Closed -= OnLoadingOverlayClosed;
            // Skips opening if ClosePopup has reset the flag in the meantime.
            if (_contentInitialized) base.OpenPopup(PopupParams);
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            _popupOpened = true;
        }

        public override void CloseButtonClicked()
        {
            // Ignores clicks until OnOpened has run, so a click before the popup is shown cannot
            // close it.
            if (_popupOpened)
                base.CloseButtonClicked();
        }

        protected virtual bool CheckRequiredConditions(AsyncPopupParams asyncPopupParams)
        {
            return true;
        }

        protected virtual IEnumerator InitializeContent()
        {
            yield return null;
        }

        /// <summary>
        /// Checks the deadline every 0.1 s of real time, so closing can lag the deadline by about
        /// that much.
        /// </summary>
        private IEnumerator WaitTimer()
        {
            while (_toBeClosedAt >= DateTime.UtcNow) yield return new WaitForSecondsRealtime(.1f);

            _log.Info("Waiting timer has finished. Closing popup!");
            ClosePopup();
        }
    }
}
