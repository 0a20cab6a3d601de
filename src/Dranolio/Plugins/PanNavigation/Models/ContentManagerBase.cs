/*
 * Base for a navigation layer that holds one active piece of content at a time, looked up in a
 * serialized map from content-type keys to views. Initialize selects a view and subscribes to its
 * Opened and Closed events. The view's own notifications then drive ContentOpened and
 * ContentClosed, which unsubscribe and re-raise them as manager events; closing also clears the
 * active state. CloseAndDo chains an action after the next Closed event, delayed past a fixed
 * update.
 */
using System;
using System.Collections.Generic;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility.SerializableDictionary;
using UnityEngine;

namespace Dranolio.Plugins.PanNavigation.Models
{
    public abstract class ContentManagerBase : MonoBehaviour
    {
        [Serializable]
        public class ContentDefinitionDictionary : SerializableDictionary<string, ContentBase>
        {
        }


        [HideInInspector]
        public ContentParams ActiveParams;

        [HideInInspector]
        public ContentBase ActiveView;

        [SerializeField]
        public ContentDefinitionDictionary Definitions = new ContentDefinitionDictionary();

        /// <summary>
        /// Reverse map from a view's runtime type to its key, filled once in Start. Two definitions
        /// of the same type make Add throw, and definitions added later through AddDefinition never
        /// enter it.
        /// </summary>
        private readonly Dictionary<Type, string> _typeDictionary = new Dictionary<Type, string>();
        /// <summary>
        /// Holds one pending action; a later CloseAndDo with a non-null action replaces an earlier
        /// one that is still waiting.
        /// </summary>
        private Action _doAfterCloseAction;
        protected readonly PanLog.PanLog BaseLog = new PanLog.PanLog(nameof(ContentManagerBase), DebugLevels.Info);

        public event Action<string> Opening;
        public event Action<string> Opened;

        public event Action<string> Closing;
        public event Action<string> Closed;

        public event Action<string> ActiveViewChanged;

        public T GetDefinition<T>() where T : ContentBase
        {
            // Example: Definitions {"Shop": a ShopPanel} produce {typeof(ShopPanel): "Shop"}, so
            // GetDefinition<ShopPanel>() returns that panel. The match is on the exact runtime
            // type, and an unregistered type throws KeyNotFoundException.
            return (T) Definitions[_typeDictionary[typeof(T)]];
        }

        protected virtual void Start()
        {
            foreach (var pair in Definitions)
            {
                _typeDictionary.Add(pair.Value.GetType(), pair.Key);
            }
        }

        public void AddDefinition(string contentType, ContentBase content)
        {
            Definitions.Add(contentType, content);
        }

        protected virtual ContentBase Initialize(ContentParams contentParams)
        {
            // Invalid requests return null without raising any event or changing the active view.
            if (contentParams == null)
            {
                BaseLog.Error("Content Params could NOT be found!");
                return null;
            }

            if (!Definitions.ContainsKey(contentParams.ContentType))
            {
                BaseLog.Error("Content Definition could NOT be found!");
                return null;
            }

            // Raised before ActiveParams and ActiveView change, so handlers still see the previous
            // content.
            Opening?.Invoke(contentParams.ContentType);

            ActiveParams = contentParams;
            ActiveView = Definitions[contentParams.ContentType];
            ActiveViewChanged?.Invoke(contentParams.ContentType);

            // Both handlers unsubscribe themselves when they fire, so each Initialize adds one
            // pair.
            ActiveView.Opened += ContentOpened;
            ActiveView.Closed += ContentClosed;

            return ActiveView;
        }

        public virtual void Close()
        {
            // The base only announces the close; ActiveView stays set until the view raises Closed
            // and ContentClosed clears it.
            if (Closing != null && ActiveView!= null)
                Closing(ActiveView.ContentType);
        }

        public void CloseAndDo(Action onClosed)
        {
            if (ActiveView == null)
            {
                // With nothing active the action runs at once, without waiting for any close.
                onClosed?.Invoke();
                return;
            }

            if (onClosed != null)
                _doAfterCloseAction = onClosed;

            // Subscribed before Close so that a view closing synchronously still triggers the
            // action.
            Closed += OnPreviousContentClosed;
            Close();
        }

        private void OnPreviousContentClosed(string closedContentType)
        {
            Closed -= OnPreviousContentClosed;

            // Runs after a fixed update, by which time ContentClosed has already cleared the
            // active view. The action is cleared after it runs, so it runs once.
            CoroutineController.DoAfterFixedUpdate(() =>
            {
                if (_doAfterCloseAction != null)
                {
                    _doAfterCloseAction();
                    _doAfterCloseAction = null;
                }
            });
        }

        protected virtual void ContentOpened()
        {
            if (ActiveView == null)
            {
                BaseLog.Error("ActiveView is NULL!");
                return;
            }

            ActiveView.Opened -= ContentOpened;

            if (Opened != null)
                Opened(ActiveParams.ContentType);

            BaseLog.Info("Content Opened: " + ActiveParams.ContentType);
        }

        protected virtual void ContentClosed(bool isSuccess)
        {
            if (ActiveView == null)
            {
                BaseLog.Error("ActiveView is NULL!");
                return;
            }

            // Captured before ActiveParams is cleared so that the Closed event still receives the
            // content type.
            var closedContent = ActiveParams.ContentType;

            ActiveView.Closed -= ContentClosed;
            ActiveView = null;
            ActiveParams = null;

            if (Closed != null)
                Closed(closedContent);
        }
    }
}
