/*
 * Queues popups and shows them one at a time above the panels. Register rejects listed duplicates,
 * chooses queue or stack order and starts OpenFromQueue. That coroutine waits until popups are
 * allowed, no popup is shown and the panel's animations are done, then pops the next entry and
 * opens it. ContentClosed restarts the coroutine, so the pending list drains one popup per close.
 * A per-panel blacklist holds popups back until another panel opens. The backdrop and raycast
 * blocker stay up while popups are shown or waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility.SerializableDictionary;
using UnityEngine;
using UnityEngine.UI;
using DebugLevels = Dranolio.Plugins.PanLog.DebugLevels;
using Rect = UnityEngine.Rect;

namespace Dranolio.Plugins.PanNavigation
{
    public class PopupManager : ContentManagerBase
    {
        /// <summary>
        /// Wraps a string list so it can be serialised as a dictionary value and edited in the
        /// inspector.
        /// </summary>
        [Serializable]
        public class ListContainer
        {
            public List<string> List = new List<string>();

            public ListContainer(params string[] values)
            {
                List.AddRange(values);
            }
        }

        /// <summary>
        /// Maps a panel content type to the popups still allowed while that panel is active.
        /// </summary>
        [Serializable]
        public class PanelBlackListDictionary : SerializableDictionary<string, ListContainer> {}

        [Header("References")]
        public RawImage BackgroundImage;

        protected Camera MainCamera;
        protected Camera UiCamera;
        public Material BlurMaterial;

        public GameObject PopupRaycastBlocker;

        /// <summary>
        /// Pending popups: Fade and Queue entries are added with Enqueue, Stack entries with Push,
        /// and entries are taken with Pop.
        /// </summary>
        private StackQueue<PopupParams> _waitStackQueue;
        private RenderTexture _tempTexture;
        /// <summary>
        /// The last started OpenFromQueue, kept so ShouldOpen can stop it.
        /// </summary>
        private IEnumerator _openFromQueueCoroutine;
        private int _parentOrder;

        public event Action IncomingPopupScreen;
        public event Action AllPopupsClosed;

        [Header("Blacklist- [Panel] [List<ExceptionPopup>]")]
        [SerializeField]
        private PanelBlackListDictionary _panelBlackListDictionary = new PanelBlackListDictionary();

        /// <summary>
        /// While this is false, or BlockedByTutorial is true, OpenFromQueue keeps waiting frame by
        /// frame.
        /// </summary>
        public bool ShouldOpenPopup = true;
        public bool BlockedByTutorial = false;

        protected readonly PanLog.PanLog Log = new PanLog.PanLog(typeof(PopupManager).Name, DebugLevels.Debug);

        [Header("No Duplicate List")]
        [SerializeField]
        private ListContainer _noDuplicateList = new ListContainer();

        public PopupView ActivePopupView { get { return ActiveView as PopupView; } }

        /// <summary>
        /// Popups sort above their parent canvas: a canvas sorting order of 10 gives 15.
        /// </summary>
        public int CurrentOrder { get { return _parentOrder + 5; } }

        public bool IsQueueStackEmpty
        {
            get { return _waitStackQueue.Count == 0; }
        }

        protected void Awake()
        {
            _waitStackQueue = new StackQueue<PopupParams>();
        }

        protected override void Start()
        {
            base.Start();
            // Needs a Canvas on this object; CurrentOrder uses the value read here.
            _parentOrder = GetComponent<Canvas>().sortingOrder;
        }

        public void Register(string contentType, NavigationType navigationType = NavigationType.Stack, Action<GameObject, Action> customOpenningAnimation = null)
        {
            Register(new PopupParams(contentType, navigationType, customOpenningAnimation));
        }

        public void Register(PopupParams popupToBeOpened)
        {
            Log.Debug("REGISTER POPUP: " + popupToBeOpened, string.Empty);

            // Duplicates are rejected only for types in the no-duplicate list, when they match
            // either the shown popup or a pending entry.
            if (_noDuplicateList.List.Contains(popupToBeOpened.ContentType))
            {
                if ((ActivePopupView != null && ActivePopupView.ContentType == popupToBeOpened.ContentType) ||
                    _waitStackQueue.CheckIfExists(popupToBeOpened))
                {
                    Log.Error("Same content with type " + popupToBeOpened.ContentType + " exists in queue. Discarding...", string.Empty);
                    return;
                }
            }



            // Raised for every registration that passes the duplicate check, before the popup is
            // stored.
            if (IncomingPopupScreen != null)
            {
                IncomingPopupScreen();
            }

            // Blacklisted popups, and any popup registered while ShouldOpen is false, are switched
            // to Stack, so they are pushed instead of enqueued.
            if (IsBlacklisted(popupToBeOpened) || ( !ShouldOpen() && (!IsBlacklisted(popupToBeOpened) || popupToBeOpened.ForceShow) ))
                popupToBeOpened.NavigationType = NavigationType.Stack;


            switch (popupToBeOpened.NavigationType)
            {
                case NavigationType.Fade:
                case NavigationType.Queue:
                    _waitStackQueue.Enqueue(popupToBeOpened);
                    break;
                case NavigationType.Stack:
                    _waitStackQueue.Push(popupToBeOpened);
                    break;
            }

            // A new OpenFromQueue starts on each registration; it exits early if a popup is
            // already shown.
            CoroutineController.StartCoroutine(_openFromQueueCoroutine = OpenFromQueue(), true, null);
        }

        public void SetRaycastBlockerActive(bool active)
        {
            PopupRaycastBlocker.SetActive(active);
        }


        private bool IsBlacklisted(PopupParams popupParams)
        {
            if (popupParams == null)
            {
                return false;
            }
            // True when the active panel has an entry and the popup is not among its exceptions.
            // With "Game" mapped to ["Pause"], "Shop" is blacklisted on Game and "Pause" is not.
            // Panels without an entry blacklist nothing.
            return Nav.Panel.ActivePanelView != null && _panelBlackListDictionary.ContainsKey(Nav.Panel.ActivePanelView.ContentType) &&
                   !_panelBlackListDictionary[Nav.Panel.ActivePanelView.ContentType].List.Contains(popupParams.ContentType);
        }

        public bool ShouldOpen(bool shouldRegisterForPanelOpen = false)
        {
            bool should = !BlockedByTutorial && ShouldOpenPopup;

            // A ForceShow popup on top of the stack bypasses the blacklist, but not
            // BlockedByTutorial or ShouldOpenPopup.
            if (should && _waitStackQueue.Count > 0 && _waitStackQueue.PeekStack().ForceShow)
            {
                return true;
            }
            

            // Blocks when the shown popup or the top pending entry is blacklisted on the current
            // panel.
            if ((ActivePopupView != null && IsBlacklisted(new PopupParams(ActivePopupView.ContentType, NavigationType.Queue))) || IsBlacklisted(_waitStackQueue.PeekStack()))
            {
                // Called from OpenFromQueue, this stops the running coroutine and lets
                // PanelOnOpened restart it when a panel opens, instead of polling each frame.
                if (shouldRegisterForPanelOpen)
                {
                    PopupRaycastBlocker.SetActive(false);
                    Nav.Panel.Opened += PanelOnOpened;
                    CoroutineController.StopCoroutine(_openFromQueueCoroutine);
                }
                should = false;
            }

            return should;
        }

        private IEnumerator OpenFromQueue(bool skipAnimations = false)
        {
            // Without a blacklist hit, this polls once per frame until the tutorial and
            // panel-change blocks are lifted.
            while (!ShouldOpen(true))
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
            
            // Only one popup is shown at a time; ContentClosed restarts this coroutine when the
            // shown popup closes.
            if (ActiveView != null)
            {
                yield break;
            }              

            if (!skipAnimations)
            {               
                var panelWithAnimation =  Nav.Panel.ActivePanelView as IPanelAnimationsHandler;
                // Waits for the panel's animations to finish; OnAllPanelAnimationsFinished
                // restarts this coroutine with skipAnimations true.
                if (panelWithAnimation != null && !panelWithAnimation.IsAnimationsFinished())
                {                    
                    panelWithAnimation.AllAnimationsFinished += OnAllPanelAnimationsFinished;
                    yield break;
                }              
            }              


            // AllPopupsClosed is raised every time the coroutine finds nothing pending.
            if (_waitStackQueue.Count == 0)
            {
                PopupRaycastBlocker.SetActive(false);
                if (AllPopupsClosed != null)
                {
                    AllPopupsClosed();
                }
                yield break;
            }

            SetRaycastBlockerActive(true);
            Open(_waitStackQueue.Pop());
        }

        public ContentBase Open(string contentType, NavigationType navigationType = NavigationType.Stack)
        {
            PopupParams popupParams = new PopupParams(contentType, navigationType);
            return Open(popupParams);
        }

        private ContentBase Open(PopupParams popupParams)
        {
            ContentBase view = base.Initialize(popupParams);

            if (view == null)
                return null;

            // Set after Initialize so the popup sorts at CurrentOrder.
            popupParams.SortingOrder = CurrentOrder;

            bool success = ActivePopupView.OpenPopup(popupParams);

            if (!success)
            {
                return null;
            }

            // The backdrop is updated only after a successful OpenPopup.
            UpdateBackground(popupParams.ShowBackgroundImage);
            return ActivePopupView;
        }

        public void Close(string contentType)
        {
            // Only a different active popup stops the close; with none active the call still goes
            // through to Close.
            if (ActiveView != null && ActiveView.ContentType != contentType)
            {
                Log.Warning("Popup is NOT active: " + contentType, string.Empty);
                return;
            }

            Close();
        }

        public override void Close()
        {
            Log.Debug("Closing...", string.Empty);

            base.Close();

            if (ActivePopupView != null)
            {
                Log.Warning("Closing active view...", "Close");
                ActivePopupView.ClosePopup();
            }
        }

        public void CloseNow(string contentType)
        {
            if (ActiveView != null && ActiveView.ContentType != contentType)
            {
                Log.Warning("Popup is NOT active: " + contentType, string.Empty);
                return;
            }

            CloseNow();
        }

        public void CloseNow()
        {
            Log.Debug("Closing Now!", string.Empty);

            // Same order as Close, but the view's ClosePopupNow skips the shrink animation.
            base.Close();

            if (ActivePopupView != null)
            {
                Log.Warning("Closing active view Now!", "Close");
                ActivePopupView.ClosePopupNow();
            }
        }
        
        public void CloseButtonClicked()
        {
            if (ActivePopupView == null)
            {
                Log.Error("ActivePopupView is NULL!", string.Empty);
                return;
            }

            ActivePopupView.CloseButtonClicked();
        }

        protected override void ContentClosed(bool isSuccess)
        {
            base.ContentClosed(isSuccess);
            // Deferred until after FixedUpdate, then the backdrop is updated and the next pending
            // popup is opened.
            CoroutineController.DoAfterFixedUpdate(() =>
                {
                    UpdateBackground();
                    CoroutineController.StartCoroutine(_openFromQueueCoroutine = OpenFromQueue(), true, null);
                }, null, true);
        }

        protected void UpdateBackground(bool showBackgroundImage = true)
        {
            // The backdrop and blocker stay up between popups while entries are pending and popups
            // are allowed; otherwise both are hidden once nothing is shown.
            if (ActiveView == null && (_waitStackQueue.Count == 0 || !ShouldOpen()))
            {
                PopupRaycastBlocker.gameObject.SetActive(false);
                BackgroundImage.gameObject.SetActive(false);
            }
            else if (!BackgroundImage.gameObject.activeSelf)
            {
                Color color = Color.black;
                color.a = showBackgroundImage ? 0.8f : 0;
                BackgroundImage.color = color;

                BackgroundImage.gameObject.SetActive(true);
            }
        }

        public PopupView GetPopupView(string contentType)
        {
            return (PopupView)Definitions[contentType];
        }

        public void EmptyQueue()
        {
            _waitStackQueue.Clear();
        }

        public bool ExistsInQueue(string contentType)
        {
            // Builds a probe PopupParams with Queue navigation for the lookup.
            return _waitStackQueue.CheckIfExists(new PopupParams(contentType, NavigationType.Queue));
        }
        private void PanelOnOpened(string contentType)
        {
            // One-shot handler: it unsubscribes before restarting the queue.
            Nav.Panel.Opened -= PanelOnOpened;
            CoroutineController.StartCoroutine(_openFromQueueCoroutine = OpenFromQueue(), true, null);
        }
        
        private void OnAllPanelAnimationsFinished(bool isSkipped)
        {
            ((IPanelAnimationsHandler)Nav.Panel.ActivePanelView).AllAnimationsFinished -= OnAllPanelAnimationsFinished;
            // Restarted with skipAnimations true so the animation check is not repeated; the
            // handler was already removed through the active panel.
            CoroutineController.StartCoroutine(_openFromQueueCoroutine = OpenFromQueue(true), true, null);
        }
    }
}
