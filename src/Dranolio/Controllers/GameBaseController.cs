/*
 * Bootstraps app-wide services on a GameObject that survives scene loads. Awake sets the frame
 * rate, installs a process-wide HTTPS certificate check, starts connection monitoring and queues
 * the player-data load behind player-stats setup. Start connects SDK startup to the first
 * available connection and sets IsInitialized once remote settings are ready; anything queued
 * through DoAfterInitialized, such as the minimum-version check, runs at that point. Until the
 * first banner fill, each panel opening asks for a banner to be cached. Unity lifecycle callbacks
 * stamp the last-active time and rebroadcast pause, focus and quit through static events.
 */
using System;
using System.Net;
using System.Net.Security;
using Game.Scripts.Controllers;
using Dranolio.Models;
using Dranolio.Plugins.PanAd;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility;
using UnityEngine;

namespace Dranolio.Controllers
{
    [RequireComponent(typeof(I2.Loc.LocalizationParamsManager))]
    public class GameBaseController : MonoBehaviour
    {
        // Static

        public static event Action<bool> Initialized;
        public static event Action<bool> PauseStateChanged;
        public static event Action<bool> FocusStateChanged;
        public static event Action ApplicationQuit;

        /// <summary>
        /// Read by PanPlayerData, where it forces the first-session flag to true on every read.
        /// </summary>
        public static bool SimulateFirstSession = false;
        public static bool SimulateDeeplink = false;
    
        // Variables

        protected Plugins.PanLog.PanLog Log;
        private bool _isInitialized;

        [HideInInspector]
        public I2.Loc.LocalizationParamsManager LocalizationParamsManager;
    
        // Properties

        public bool IsInitialized
        {
            get { return _isInitialized;}
            // Initialized is raised only on a real change, so assigning the current value again
            // notifies nobody.
            set
            {
                if (_isInitialized == value) return;
            
                _isInitialized = value;
                if (Initialized != null)
                    Initialized(_isInitialized);
            }
        }
    
        // Events

        protected virtual void Awake()
        {
            Application.targetFrameRate = 60;
            // This callback is a process-wide setting, so it governs every later HTTPS request
            // made through ServicePointManager, not only those from this class.
            ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;

            // Keeps this object, its event subscriptions and the Log instance alive across scene
            // changes.
            DontDestroyOnLoad(gameObject);
            Log = new Plugins.PanLog.PanLog(GetType().Name, DebugLevels.Debug);
            LocalizationParamsManager = GetComponent<I2.Loc.LocalizationParamsManager>();

            InternetConnectionController.Initialize();
            
            PanGmPlayerStats.DoAfterInitialized(Game.Scripts.Models.PlayerData.Instance.Load);
            
            // No reference is kept; the object is created only for what its constructor does.
            new PanGm();
        }

        protected virtual void Start()
        {
            Initialize();
            
            DoAfterInitialized(() =>
            {
                // The local version is passed as the second argument. For example, app version
                // "1.2" with a remote value of 1.3 fails the check below and registers the update
                // popup.
                var minClientVersion = (float)new RemoteFloat("minClientVersion", PanGameConfig.ClientVersion);
                
                Log.Debug("MinClientVersion: " + minClientVersion, string.Empty);
                Log.Debug("Client version: " + PanGameConfig.ClientVersion, string.Empty);
                
                if (minClientVersion > PanGameConfig.ClientVersion)
                {
                    Log.Warning("Min Client Version requirement does NOT satisfied!", string.Empty);
                    Nav.Popup.Register(ContentTypes.UpdateRequiredPopup, NavigationType.Fade, null);
                }
            });

            Nav.Panel.Opened += PanelOnOpened;
            PanAd.AdRequestResult += OnAdRequestResult;
        }

        private void OnAdRequestResult(AdFormat adFormat, AdNetworkResult adNetworkResult)
        {
            // Any other ad format or result leaves both subscriptions in place, so a banner is
            // still cached on every panel opening.
            if (adFormat != AdFormat.Banner || adNetworkResult != AdNetworkResult.AdFilled) return;
            
            PanAd.AdRequestResult -= OnAdRequestResult;
            Nav.Panel.Opened -= PanelOnOpened;
            Log.Debug("Banner Filled Unregistering Events", nameof(OnAdRequestResult));
        }

        private void PanelOnOpened(string newPanel)
        {
            Log.Debug("PanelOnOpened: " + newPanel, string.Empty);
            AdController.Instance.CacheBanner(true);
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnApplicationPause(bool pauseStatus)
        {
            // Only going into pause records the time; resuming leaves it unchanged.
            if (pauseStatus)
                PanPlayerData.LastActiveAt = DateTime.UtcNow;
            
            // Pause and focus changes before initialization are dropped, whereas ApplicationQuit
            // is raised regardless.
            if (IsInitialized && PauseStateChanged != null)
                PauseStateChanged(pauseStatus);
        }
        
        protected virtual void OnApplicationFocus(bool hasFocus)
        {
            if (IsInitialized && FocusStateChanged != null)
                FocusStateChanged(hasFocus);
        }
        
        protected virtual void OnApplicationQuit()
        {
            PanPlayerData.LastActiveAt = DateTime.UtcNow;
            
            if (ApplicationQuit != null)
                ApplicationQuit();
        }
    
        // Methods

        private void Initialize()
        {
            Log.Debug("Initializing", string.Empty);
            
            // Adjust, analytics and Facebook setup waits for connectivity, while readiness below
            // depends only on remote settings, so IsInitialized can become true before these SDKs
            // start. Only the Facebook call is guarded, so its failure is logged without
            // interrupting the rest.
            InternetConnectionController.DoAfterConnectionAvailable(() =>
            {
                AdjustController.Instance.Initialize();
                AnalyticsController.Instance.Initialize();
                
                try
                {
                    FacebookController.Instance.Initialize();
                }
                catch (Exception e)
                {
                    Log.Error("Facebook Initialization Failed! Reason: " + e.Message, string.Empty);
                }
            });
            
            PanGmRemoteSettings.DoAfterInitialized(() =>
            {
                IsInitialized = true;
            });
        }
        
        public void DoAfterInitialized(Action action)
        {
            // When already initialized, the action runs synchronously and no handler is added.
            if (IsInitialized)
            {
                action();
                return;
            }
            
            // The variable is declared first and assigned afterwards so the lambda can refer to
            // itself and unsubscribe after its single run.
            Action<bool> eventHandler = null;
            eventHandler = runtimeInitialized =>
            {
                // A false transition is ignored, and the handler stays subscribed for the next
                // true one.
                if (!IsInitialized)
                    return;
                    
                action();
                Initialized -= eventHandler;
            };

            Initialized += eventHandler;
        }
        
        private bool RemoteCertificateValidationCallback (System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var isOk = true;

            //https://stackoverflow.com/questions/33208553/ssl-cannot-connect-sec-sslhandshake-alert-unknown-ca-error/33397301#33397301

            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            // A missing certificate or a host-name mismatch is rejected outright; only chain
            // problems fall through to the rebuild below.
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
                return false;

            for (var i = 0; i < chain.ChainStatus.Length; i++)
            {
                // Statuses that only report unknown revocation are skipped; if every status is of
                // that kind, isOk stays true and the certificate is accepted.
                if (chain.ChainStatus[i].Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    continue;
                }
                
                // For each other status, the chain is rebuilt with online revocation checks over
                // the whole chain and a one-minute retrieval timeout.
                chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
                chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;
                
                var chainIsValid = chain.Build((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate);
                
                // A single failed rebuild makes the result false; later iterations cannot reset
                // it.
                if (!chainIsValid)
                {
                    isOk = false;
                }
            }
            
            return isOk;
        }
    }
}
