using Dranolio.Plugins.Utility;
using UnityEngine;
using UnityEngine.Video;

namespace Dranolio.Controllers
{
    /// <summary>
    /// Holds the one background video player that popups borrow: Open moves it under the popup and
    /// plays it, Close stops it and takes it back.
    /// </summary>
    [RequireComponent(typeof(VideoPlayer))]
    public class VideoHandler : SingletonBehaviour<VideoHandler>
    {
        private Transform _home;

        public VideoPlayer Video { get; private set; }

        private void Awake()
        {
            Video = GetComponent<VideoPlayer>();
            _home = transform.parent;
        }

        public void Prepare()
        {
            Video.Prepare();
        }

        public void Open(Transform parent)
        {
            transform.SetParent(parent, false);
            Video.Play();
        }

        public void Close()
        {
            Video.Stop();
            transform.SetParent(_home, false);
        }
    }
}
