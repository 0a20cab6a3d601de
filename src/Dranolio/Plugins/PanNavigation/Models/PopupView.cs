/*
 * Base for popup content that scales itself in and out with LeanTween and keeps its close button
 * hidden and unwired while an animation runs. OpenPopup calls Open, then plays either the caller's
 * CustomOpeningAnimation or a default tween. OnOpened runs and the button appears only once that
 * animation finishes. ClosePopup runs the animated Close and ClosePopupNow closes at once; both
 * end with base.Close followed by OnClosed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dranolio.Plugins.PanNavigation.Models
{
    public abstract class PopupView : ContentBase
    {
        public Button CloseButton;

        protected PopupView() { }

        public void CleanCloseCallback()
        {
            CloseCallback = null;
        }

        /// <summary>
        /// Always returns true, which PopupManager checks before showing its backdrop. A custom
        /// animation must invoke the callback it is given, or OnOpened never runs and the close
        /// button stays hidden.
        /// </summary>
        public virtual bool OpenPopup(PopupParams popupParams)
        {
            Open(popupParams);
            SetCloseButtonVisibility(false);

            if (popupParams.CustomOpeningAnimation != null)
            {
                popupParams.CustomOpeningAnimation(gameObject, () =>
                {
                    OnOpened();
                    SetCloseButtonVisibility(true);
                });
            }
            else
            {
                // Default entrance goes from 30% to full scale over 0.3 s with an overshooting
                // ease, ignoring the time scale so it also plays while the game is paused.
                transform.localScale = Vector3.one * 0.3f;
                LeanTween.scale(gameObject, Vector3.one, 0.3f)
                         .setEase(LeanTweenType.easeOutBack)
                         .setIgnoreTimeScale(true)
                         .setOnComplete(() =>
                         {
                             OnOpened();
                             SetCloseButtonVisibility(true);
                         });
            }

            return true;
        }


        protected virtual void Open(PopupParams popupParams)
        {
            base.Open(popupParams);
        }

        public virtual void ClosePopup()
        {
            Close();
        }

        public virtual void ClosePopupNow()
        {
            SetCloseButtonVisibility(false);
            base.Close();
            OnClosed();
        }

        protected override void Close()
        {
            SetCloseButtonVisibility(false);
            // Shrinks from scale 1 to 0.3 over 0.2 s, and the view is only closed once that tween
            // completes.
            LeanTween.value(1, 0.3f, 0.2f)
                .setEase(LeanTweenType.easeInBack)
                .setIgnoreTimeScale(true)
                .setOnUpdate(value => transform.localScale = value * Vector3.one)
                .setOnComplete(() =>
                {
                    base.Close();
                    OnClosed();
                });
        }

        public virtual void CloseButtonClicked()
        {
            // Clicks are ignored while the button is missing or hidden, as during the open and
            // close animations. Closing goes through PopupManager.Close rather than closing this
            // view directly.
            if (CloseButton == null || !CloseButton.gameObject.activeSelf)
                return;

            Nav.Popup.Close();
        }

        /// <summary>
        /// Showing adds the click listener and hiding removes it, so paired calls keep a single
        /// registration per open cycle.
        /// </summary>
        protected void SetCloseButtonVisibility(bool willBeOpened)
        {
            if (CloseButton != null)
            {
                if (willBeOpened)
                {
                    CloseButton.gameObject.SetActive(true);
                    CloseButton.onClick.AddListener(CloseButtonClicked);
                }
                else
                {
                    CloseButton.gameObject.SetActive(false);
                    CloseButton.onClick.RemoveListener(CloseButtonClicked);
                }
            }
        }
    }
}
