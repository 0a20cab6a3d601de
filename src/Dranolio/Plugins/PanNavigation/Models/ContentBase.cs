using System;
using UnityEngine;

namespace Dranolio.Plugins.PanNavigation.Models
{
    [Serializable]
    public abstract class ContentBase : MonoBehaviour
    {
        /// <summary>
        /// 	It determines the kind of content.
        /// </summary>
        [HideInInspector] public string ContentType;

        /// <summary>
        /// 	"Opened" event occurs when the content is opened. 
        /// </summary>
        public event Action Opened;
        /// <summary>
        /// 	"Closed" event occurs when the content is closed.
        /// </summary>
        public event Action<bool> Closed;
        /// <summary>
        /// 	"Opening" event occurs when the content is opening.
        /// </summary>
        public event Action Opening;

        /// <summary>
        /// Audio clip that allows you to make the opening of content more effective.
        /// </summary>
        [Header("Content Settings")]
        public AudioClip OpeningAudioClip;
        /// <summary>
        /// Audio clip that allows you to make the closing of content more effective
        /// </summary>
        public AudioClip ClosingAudioClip;

        /// <summary>
        /// The function to be called after the content closed.
        /// </summary>
        [HideInInspector] public Action<bool> CloseCallback;

        /// <summary>
        /// The function to be called after the content opened.
        /// </summary>
        [HideInInspector] public Action OpenCallback;

        protected bool IsSuccess;
        /// <summary>
        /// Replaces callbacks and type on every open, so callbacks from an earlier open are
        /// dropped.
        /// </summary>
        protected void Initialize(ContentParams contentParams)
        {
            OpenCallback = contentParams.OpenCallback;
            CloseCallback = contentParams.CloseCallback;
            ContentType = contentParams.ContentType;
        }

        protected virtual void Open(ContentParams contentParams)
        {
            // Initialize runs before activation so OnEnable handlers and Opening listeners already
            // see this open's callbacks and type.
            Initialize(contentParams);
            gameObject.SetActive(true);
            OnOpening();
        }
        /// <summary>
        /// Only deactivates; Closed and CloseCallback fire solely when a subclass calls OnClosed.
        /// </summary>
        protected virtual void Close()
        {
            gameObject.SetActive(false);
        }

        protected void OnOpening()
        {
            Opening?.Invoke();
        }

        /// <summary>
        /// Opened listeners run before OpenCallback; Open never calls this, so subclasses must.
        /// </summary>
        protected virtual void OnOpened()
        {
            if (Opened != null)
            {
                Opened();
            }

            if (OpenCallback != null)
            {
                OpenCallback();
            }
        }

        /// <summary>
        /// Both receive the same IsSuccess, so set it before calling this.
        /// </summary>
        protected virtual void OnClosed()
        {
            if (Closed != null)
            {
                Closed(IsSuccess);
            }

            if (CloseCallback != null)
            {
                CloseCallback(IsSuccess);
            }
        }
    }
}
