/*
 * Shows one cross-promotion as a looping video panel, visible only while PanPlayerData.IsAdsActive
 * is true. Awake registers with PanGm.CrossPromotion and hides the panel. Once the system is
 * initialised, it prepares the current data and subscribes to the new-data and redirect events.
 * Preparing hides the panel and points the video at the promotion's cached local file. When
 * preparation finishes, the element waits until it is active in the hierarchy, then shows and
 * plays the video and reports an impression.
 */
using Game.Scripts.Models;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster.CrossPromotion.Models;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanStats;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Dranolio.Plugins.PanGameMaster.CrossPromotion
{
    public class CrossPromotionElement : MonoBehaviour
    {
        //###########################################
        //########## Internal References ############
        //###########################################
        [SerializeField]
        private CrossPromotionVideoElement _crossPromotionVideoElement;
        [SerializeField]
        private Image _maskImage;
        [SerializeField]
        private Button _maskButton;
        [SerializeField]
        private Image _panelBackground;
        [SerializeField]
        private GameObject _container;

        [SerializeField]
        private Button[] _playButtons;

        [SerializeField]
        private Text _gameNameText;

        protected PanLog.PanLog Log = new PanLog.PanLog(typeof(CrossPromotionElement).Name, DebugLevels.Info);

        //###########################################
        //################# UTILS ###################
        //###########################################
        private CrossPromotionData _currentPromotion;

        /// <summary>
        /// True between a redirect starting and its adjust result arriving; RedirectToAppStorePage
        /// does nothing while it is set.
        /// </summary>
        private bool _redirecting;
        private bool _videoReady;

        //###########################################
        //############## UNITY FLOW #################
        //###########################################
        void Awake()
        {
            PanGm.CrossPromotion.InitializeCrossPromotionElement(this);            
            
            ContainerState(false);

            PanGmCrossPromotion.DoAfterInitialized(() =>
            {
                if (PanGm.CrossPromotion.CrossPromotionInfoReady)
                {
                    PreparePromo(PanGm.CrossPromotion.CrossPromotionData);
                }
                PanGmCrossPromotion.CrossPromotionIsReady += OnCrossPromotionInfoReady;
                PanGmCrossPromotion.AppRedirectEvent += OnAppRedirected;
            });
            
            PlayerStats.Changed += OnPlayerStatsChanged;
        }

        void OnDestroy()
        {
            PanGmCrossPromotion.CrossPromotionIsReady -= OnCrossPromotionInfoReady;
            PanGmCrossPromotion.AppRedirectEvent -= OnAppRedirected;
            
            PlayerStats.Changed -= OnPlayerStatsChanged;
        }
        /// <summary>
        /// Only the "IsVip" and "Ads" stats are checked, and only ads being off leads to any
        /// action; turning ads back on does not show the panel here.
        /// </summary>
        private void OnPlayerStatsChanged(string statKey)
        {
            if (statKey != "IsVip" && statKey != "Ads")
            {
                return;
            }

            if (!PanPlayerData.IsAdsActive)
            {
                DisableCrossPromotion();
            }
        }

        /// <summary>
        /// Drops the data and redirect subscriptions, hides the panel and stops the video; the
        /// PlayerStats subscription stays until OnDestroy.
        /// </summary>
        private void DisableCrossPromotion()
        {
            PanGmCrossPromotion.CrossPromotionIsReady -= OnCrossPromotionInfoReady;
            PanGmCrossPromotion.AppRedirectEvent -= OnAppRedirected;
            ContainerState(false);
            _crossPromotionVideoElement.StopVideo();
        }

        /// <summary>
        /// Every show or hide goes through here, so ads being off always forces the panel hidden,
        /// and IsCrossPromotionVisible reports the state that was applied.
        /// </summary>
        private void ContainerState(bool active)
        {
            if (!PanPlayerData.IsAdsActive)
            {
                active = false;
            }
            
            Log.Info("Change container state to active: " + active, nameof(CrossPromotionElement));
            _maskImage.enabled = active;
            _maskButton.interactable = active;
            _panelBackground.enabled = active;
            _container.SetActive(active);
            
            PanGmCrossPromotion.IsCrossPromotionVisible = active;
        }

        private bool PanelActive
        {
            get
            {
                return _container.activeInHierarchy;
            }
        }

        private void PreparePromo(CrossPromotionData data)
        {
            if (!PanPlayerData.IsAdsActive)
            {
                return;
            }
            
            ContainerState(false);
            _currentPromotion = data;
            
            _gameNameText.text = data.GameName;
            
            // Removing before adding keeps only one OnVideoPrepared subscription when a promotion
            // is prepared again before the previous preparation finished.
            _crossPromotionVideoElement.Video.prepareCompleted -= OnVideoPrepared;
            _crossPromotionVideoElement.Video.prepareCompleted += OnVideoPrepared;
            // Playback uses the locally cached file, not VideoUrl.
            _crossPromotionVideoElement.Video.url = data.CachedVideoLocalPath;
            _crossPromotionVideoElement.Video.aspectRatio = VideoAspectRatio.Stretch;
            _crossPromotionVideoElement.Video.isLooping = true;
            _crossPromotionVideoElement.Prepare();
            _videoReady = false;
            
            Log.Info("Started preparing promotion video: " + data.CachedVideoLocalPath, nameof(CrossPromotionElement));
        }

        private void DisplayPromo()
        {
            if (!PanPlayerData.IsAdsActive)
            {
                return;
            }
            
            Log.Info("Display cross promotion", nameof(CrossPromotionElement));
            ContainerState(true);
            _crossPromotionVideoElement.PlayVideo();
            PanGm.CrossPromotion.TrackImpression(_currentPromotion);
            PanGm.CrossPromotion.NotifyPromotionShown(_currentPromotion);
        }

        public void RedirectToAppStorePage()
        {
            if(!_redirecting)
            {
                PanGm.CrossPromotion.RedirectToAppPage(_currentPromotion);
            }
        }
        
        //###########################################
        //############### CALLBACKS #################
        //###########################################
        private void OnCrossPromotionInfoReady(CrossPromotionData data)
        {
            // Waits until the panel is no longer showing, so a visible promotion is not swapped
            // mid-display. The Unity null checks skip the work if this object was destroyed
            // meanwhile.
            CoroutineController.DoAfterCondition(()=>!PanelActive,()=>
            {
                if (gameObject && _crossPromotionVideoElement)
                {
                    Log.Info("Cross Promotion data is ready, begin prepare", nameof(CrossPromotionElement));
                    PreparePromo(data);
                }
            });
        }

        private void OnAppRedirected(bool adjustResultArrived)
        {
            // A redirect event with false disables the play buttons and blocks redirects until an
            // event with true arrives.
            _redirecting = !adjustResultArrived;
            foreach (var playButton in _playButtons)
            {
                playButton.interactable = adjustResultArrived;
                playButton.enabled = adjustResultArrived;
            }
        }

        private void OnVideoPrepared(VideoPlayer player)
        {
            Log.Info("Video prepared, waiting for cross promotion element to be active in the scene...", nameof(CrossPromotionElement));
            // The handler removes itself, and the prepared player is stopped so that playback
            // starts only in DisplayPromo.
            player.prepareCompleted -= OnVideoPrepared;
            _videoReady = true;
            _crossPromotionVideoElement.StopVideo();

            // DisplayPromo checks ads again, since they may have been turned off while this
            // waited.
            CoroutineController.DoAfterCondition(()=>gameObject.activeInHierarchy,DisplayPromo);
        }
    }
}
