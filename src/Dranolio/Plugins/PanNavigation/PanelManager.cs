/*
 * Manages panels, one active at a time. Open initialises a panel through the base class, hands it
 * the shared fade image and calls OpenPanel. ChangePanel is the usual way to switch: it holds back
 * popups, closes the current panel with CloseAndDo and opens the new one from that callback. Each
 * closed panel is kept in PreviousPanelView.
 */
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine.UI;

namespace Dranolio.Plugins.PanNavigation
{
    public class PanelManager : ContentManagerBase
    {
        public PanelView PreviousPanelView;
        public Image FadeInOutBackgroundImage;
        public bool IsBlocked;

        protected readonly PanLog.PanLog Log = new PanLog.PanLog(typeof(PanelManager).Name, DebugLevels.Info);

        public PanelView ActivePanelView
        {
            get { return (PanelView)ActiveView; }
        }

        /// <summary>
        /// This overload and the next only fill in the transition type before calling
        /// Open(PanelParams).
        /// </summary>
        public ContentBase Open(string contentType, PanelTransitionType panelTransitionType = PanelTransitionType.None)
        {
            PanelParams panelParams = new PanelParams(contentType, panelTransitionType);
            return Open(panelParams);
        }

        public ContentBase Open(PanelParams panelParams, PanelTransitionType panelTransitionType)
        {
            panelParams.TransitionType = panelTransitionType;
            return Open(panelParams);
        }

        public virtual ContentBase Open(PanelParams panelParams)
        {
            // Opening over an active panel is only allowed with a transition; with
            // PanelTransitionType.None the caller must close first or use ChangePanel.
            if (ActiveView != null && panelParams.TransitionType == PanelTransitionType.None)
            {
                Log.Error(ActiveView.ContentType + " is ALREADY opened. Close it or use ChangePanel", string.Empty);
                return null;
            }

            Log.Debug("Opening Panel: " + panelParams.ContentType, string.Empty);

            // Every panel receives the same fade image for its transition.
            panelParams.TransitionImage = FadeInOutBackgroundImage;

            ContentBase view = base.Initialize(panelParams);

            if (view == null)
                return null;
            
            ActivePanelView.OpenPanel(panelParams);
            return ActivePanelView;
        }

        public void ChangePanel(string contentType, PanelTransitionType panelTransitionType = PanelTransitionType.None)
        {
            PanelParams panelParams = new PanelParams(contentType, panelTransitionType);
            ChangePanel(panelParams);
        }

        public void ChangePanel(PanelParams panelParams, PanelTransitionType panelTransitionType)
        {
            panelParams.TransitionType = panelTransitionType;
            ChangePanel(panelParams);
        }

        public void ChangePanel(PanelParams panelParams)
        {
            if (ActivePanelView != null)
            {
                // Changing to the panel already shown does nothing, not even a transition.
                if (ActivePanelView.ContentType == panelParams.ContentType)
                {
                    return;
                }

                // Stored on the outgoing panel before it is closed below.
                ActivePanelView.NextTransitionType = panelParams.TransitionType;
            }
            // Popups are held back during the switch; PopupManager.ShouldOpen returns false while
            // this flag is false.
            Nav.Popup.ShouldOpenPopup = false;

            Log.Debug("Changing Panel To: " + panelParams.ContentType, string.Empty);

            // The new panel is opened only from the callback passed to CloseAndDo.
            CloseAndDo(() => { Open(panelParams); });
        }

        public PanelView GetPanelView(string contentType)
        {
            return (PanelView)Definitions[contentType];
        }

        public override void Close()
        {
            // The base close runs before the view's ClosePanel; the popup and overlay managers use
            // the same order.
            base.Close();

            if (ActivePanelView != null)
            {
                Log.Debug("Closing Panel: " + ActiveView.ContentType, string.Empty);
                ActivePanelView.ClosePanel();
            }
        }

        protected override void ContentClosed(bool isSuccess)
        {
            if (ActivePanelView != null)
            {
                // Recorded before base.ContentClosed is called.
                PreviousPanelView = ActivePanelView;
                Log.Debug("Panel Closed: " + PreviousPanelView.ContentType, string.Empty);
            }

            base.ContentClosed(isSuccess);
        }
    }
}
