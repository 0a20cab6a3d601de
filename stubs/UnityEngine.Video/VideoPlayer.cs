// Stand-in for the Unity engine (UnityEngine.Video): a video player that decodes nothing; Prepare finishes on a later
// frame (unless url names a local file that does not exist) and Play/Pause/Stop keep the playing state.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoAspectRatio
    {
        NoScaling,
        FitVertically,
        FitHorizontally,
        FitInside,
        FitOutside,
        Stretch,
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private string _url;
        private int _prepareId;

        public event EventHandler prepareCompleted;

        /// <summary>A new source drops what was prepared before.</summary>
        public string url
        {
            get => _url;
            set
            {
                _url = value;
                Stop();
            }
        }

        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitVertically;

        public bool isLooping { get; set; }

        public RenderTexture targetTexture { get; set; }

        public bool isPrepared { get; private set; }

        public bool isPlaying { get; private set; }

        public void Prepare()
        {
            var id = ++_prepareId;
            var missing = !string.IsNullOrEmpty(_url) && !_url.Contains("://") && !File.Exists(_url);
            EngineHost.NextFrame.Add(() =>
            {
                // A missing file never prepares (Unity reports it through errorReceived, not stood in here).
                if (this == null || id != _prepareId || missing)
                {
                    return;
                }
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            });
        }

        public void Play()
        {
            if (!isPrepared)
            {
                Prepare();
            }
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            _prepareId++;
            isPrepared = false;
            isPlaying = false;
        }
    }
}
