/*
 * Renders a VideoPlayer into a RawImage through a render texture that is created anew for each
 * play. The feed is hidden until PlayVideo and again on StopVideo. Prepare releases the previous
 * texture's memory before the player prepares.
 */
using Dranolio.Plugins.PanLog;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Dranolio.Plugins.PanGameMaster.CrossPromotion
{
    public class CrossPromotionVideoElement : MonoBehaviour
    {
        [SerializeField]
        private RawImage _feed;
        [SerializeField]
        private VideoPlayer _video;

        protected PanLog.PanLog Log = new PanLog.PanLog(typeof(CrossPromotionVideoElement).Name, DebugLevels.Debug);
        
        public VideoPlayer Video
        {
            get
            {
                // Falls back to a component on this object when no field was assigned, and keeps
                // it in the field; Feed does the same.
                return _video ? _video : (_video = GetComponent<VideoPlayer>());
            }
        }

        public RawImage Feed
        {
            get
            {
                return _feed ? _feed : (_feed = GetComponent<RawImage>());
            }
        }

        private void Awake()
        {
            Feed.enabled = false;
        }
        private RenderTexture CreateRenderTexture()
        {
            // A fixed 360x480 ARGB32 target with a 16-bit depth buffer, shared by the player and
            // the feed.
            var rTexture = new RenderTexture(360, 480, 16, RenderTextureFormat.ARGB32);
            Video.targetTexture = rTexture;
            Feed.texture = rTexture;
            return rTexture;
        }

        private RenderTexture _renderTexture;
        public void Prepare()
        {
            if (_renderTexture != null && _renderTexture.IsCreated())
            {
                ReleaseTexture();
            }
            Video.Prepare();
        }
        public void StopVideo()
        {
            Feed.enabled = false;
            Video.Stop();
        }
        public void PlayVideo()
        {
            // The previous play's texture is destroyed before a new one is made.
            if (_renderTexture != null)
            {
                Destroy(_renderTexture);
            }
            _renderTexture = CreateRenderTexture();
            Feed.enabled = true;
            Video.Play();
        }

        private void ReleaseTexture()
        {
            _renderTexture.Release();
            _renderTexture.DiscardContents();
        }
    }
}
