/*
 * Panel content that opens and closes through a chosen transition: a crossfade that tweens the
 * alpha of a shared TransitionImage, a vertical slide of the panel's local position, or none.
 * OpenPanel and ClosePanel each build a delegate from the stored params and invoke it; ClosePanel
 * also consults NextTransitionType. The delegate ends by calling OnOpened or Close, then a cleanup
 * that nulls the delegate. Because the delegates are built with +=, each must be cleared by its
 * cleanup before the next open or close. All tweens use LeanTween with time scale ignored, so they
 * also run while the game is paused.
 */
using System;
using Dranolio.Plugins.PanLog;
using UnityEngine;
using UnityEngine.UI;

namespace Dranolio.Plugins.PanNavigation.Models
{
    public class PanelParams : ContentParams
    {
        /// <summary>
        /// Read by ClosePanel as well as by OpenPanel, and it can be changed in between through
        /// ChangeTransition.
        /// </summary>
        public PanelTransitionType TransitionType;
        /// <summary>
        /// Must be set for Crossfade, because both fade methods dereference it.
        /// </summary>
        public Image TransitionImage;

        public PanelParams(string contentType, PanelTransitionType panelTransitionType = PanelTransitionType.None)
        {
            ContentType = contentType;
            TransitionType = panelTransitionType;
        }
    }

    public class PanelView : ContentBase
    {
        /// <summary>
        /// Transition of the panel that opens next. ClosePanel uses it to decide whether to leave
        /// the crossfade image opaque for that panel.
        /// </summary>
        [HideInInspector]
        public PanelTransitionType NextTransitionType;
        private PanelParams _panelParams;
        private Action _openingTransition;
        private Action _closingTransition;
        protected readonly PanLog.PanLog Log = new PanLog.PanLog(nameof(PanelView), DebugLevels.Info);


        /// <summary>
        /// Open runs before the transition starts, so the panel is set up before it animates in.
        /// OnOpened is called only when the transition reaches its completion point.
        /// </summary>
        public void OpenPanel(PanelParams panelParams)
        {
            _panelParams = panelParams;

            Open(_panelParams);
            SetOpeningTransitions(_panelParams.TransitionType, OnOpened);

            _openingTransition();
        }

        protected virtual void Open(PanelParams panelParams)
        {
            base.Open(panelParams);
        }

        public void ClosePanel()
        {
            // Requires an earlier OpenPanel, since it reads the stored params.
            SetClosingTransitions(_panelParams.TransitionType, Close);

            _closingTransition();
        }

        public void ChangeTransition(PanelTransitionType transitionType)
        {
            _panelParams.TransitionType = transitionType;
        }

        private void SetOpeningTransitions(PanelTransitionType transitionType, Action onOpened)
        {
            switch (transitionType)
            {
                case PanelTransitionType.Crossfade:
                    // If a previous closing left the image active and opaque, only the alpha drop
                    // is needed. Otherwise the image is first raised to opaque and then lowered to
                    // reveal the panel.
                    _openingTransition += () =>
                    {
                        if (!_panelParams.TransitionImage.gameObject.activeSelf)
                        {
                            FadeOutTransition(() => { FadeInTransition(onOpened); });
                        }
                        else
                        {
                            FadeInTransition(onOpened);
                        }
                    };

                    break;
                case PanelTransitionType.Slide:
                    // onOpened fires when the slide starts, not when it ends.
                    _openingTransition += () => { SlideInTranstiton(onOpened); };
                    break;
                default:
                    _openingTransition += () =>
                    {
                        Log.Debug("None Transition");

                        Nav.Popup.ShouldOpenPopup = true;
                        onOpened();
                    };
                    break;
            }

            // Appended after the lambdas above are built, yet they still run it. They capture the
            // onOpened variable and invoke it later, when it already holds OnOpened plus this
            // cleanup. Without the cleanup, _openingTransition keeps its handlers and the next
            // OpenPanel's += would replay this transition as well.
            onOpened += () =>
            {
                Nav.Popup.ShouldOpenPopup = true;
                _openingTransition = null;
                Log.Debug("Cleanup OpeningTransition");
            };
        }

        private void SetClosingTransitions(PanelTransitionType transitionType, Action onClosed)
        {
            switch (transitionType)
            {
                case PanelTransitionType.Crossfade:
                    // When the next panel uses None or Slide, the image is raised to opaque, the
                    // panel closes, and the image is made transparent again. For any other next
                    // type, including Crossfade, the image stays opaque, so that panel's opening
                    // only lowers it.
                    switch (NextTransitionType)
                    {
                        case PanelTransitionType.None:
                            _closingTransition += () =>
                            {
                                FadeOutTransition(() =>
                                {
                                    onClosed();
                                    FadeInTransition(null);
                                });
                            };
                            break;
                        case PanelTransitionType.Slide:
                            _closingTransition += () =>
                            {
                                FadeOutTransition(() =>
                                {
                                    onClosed();
                                    FadeInTransition(null);
                                });
                            };
                            break;
                        default:
                            _closingTransition += () => { FadeOutTransition(onClosed); };
                            break;
                    }

                    break;
                case PanelTransitionType.Slide:
                    switch (NextTransitionType)
                    {
                        // Moving from a sliding panel to a crossfading one raises the image to
                        // opaque instead of sliding, and leaves it for the next panel's opening.
                        case PanelTransitionType.Crossfade:
                            _closingTransition += () => { FadeOutTransition(onClosed); };
                            break;
                        default:
                            _closingTransition += () => { SlideOutTransition(onClosed); };
                            break;
                    }

                    break;
                default:
                    switch (NextTransitionType)
                    {
                        // Even with no transition of its own, the panel is covered by the image
                        // when the next one crossfades.
                        case PanelTransitionType.Crossfade:
                            _closingTransition += () => { FadeOutTransition(onClosed); };
                            break;
                        default:
                            _closingTransition += () =>
                            {
                                Log.Debug("None Transition");
                                onClosed();
                            };
                            break;
                    }

                    break;
            }

            // Captured the same way as onOpened, so every closing path ends by clearing
            // _closingTransition.
            onClosed += () =>
            {
                Log.Debug("Cleanup ClosingTransition");
                _closingTransition = null;
            };
        }

        /// <summary>
        /// Lowers the image's alpha from 1 to 0 over 0.3 s, revealing what is behind it, then
        /// deactivates the image before calling onComplete.
        /// </summary>
        private void FadeInTransition(Action onComplete)
        {
            Log.Debug("Fade In Transition");

            var crossfadeBackgroundImage = _panelParams.TransitionImage;

            LeanTween.value(crossfadeBackgroundImage.gameObject, 1f, 0f, .3f)
                     .setEase(LeanTweenType.easeInBack)
                     .setOnUpdate(alpha =>
                     {
                         crossfadeBackgroundImage.color = new Color(crossfadeBackgroundImage.color.r, crossfadeBackgroundImage.color.g, crossfadeBackgroundImage.color.b, alpha);
                     })
                     .setIgnoreTimeScale(true)
                     .setOnComplete(() =>
                     {
                         crossfadeBackgroundImage.gameObject.SetActive(false);

                         if (onComplete != null)
                             onComplete();
                     });
        }

        /// <summary>
        /// Starts the image fully transparent and active, then raises its alpha to 1 over 0.3 s to
        /// cover the screen. The image stays active so a following alpha drop can reveal the screen
        /// again.
        /// </summary>
        private void FadeOutTransition(Action onComplete)
        {
            Log.Debug("Fade Out Transition");

            var crossfadeBackgroundImage = _panelParams.TransitionImage;

            var color = crossfadeBackgroundImage.color;
            color.a = 0;
            crossfadeBackgroundImage.color = color;
            crossfadeBackgroundImage.gameObject.SetActive(true);

            LeanTween.value(crossfadeBackgroundImage.gameObject, 0f, 1f, .3f)
                     .setEase(LeanTweenType.easeInBack)
                     .setOnUpdate(alpha =>
                     {
                         crossfadeBackgroundImage.color = new Color(crossfadeBackgroundImage.color.r, crossfadeBackgroundImage.color.g, crossfadeBackgroundImage.color.b, alpha);
                     })
                     .setIgnoreTimeScale(true)
                     .setOnComplete(() =>
                     {
                         if (onComplete != null)
                             onComplete();
                     });
        }

        private void SlideInTranstiton(Action onStart)
        {
            Log.Debug("Slide In Transition");

            // Starts 1200 units above and moves to local Y 0 over 0.7 s.
            transform.localPosition = new Vector3(0, 1200, 0);
            LeanTween.moveLocalY(gameObject, 0, .7f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo).setOnStart(onStart);
        }

        private void SlideOutTransition(Action onComplete)
        {
            Log.Debug("Slide Out Transition");

            // Moves up to local Y 1200 over 0.5 s. The position is reset to zero only after
            // onComplete has closed the panel, ready for the next open.
            LeanTween.moveLocalY(gameObject, 1200, .5f)
                     .setEase(LeanTweenType.easeOutExpo)
                     .setIgnoreTimeScale(true)
                     .setOnComplete(() =>
                     {
                         onComplete();
                         transform.localPosition = Vector3.zero;
                     });
        }
    }
}
