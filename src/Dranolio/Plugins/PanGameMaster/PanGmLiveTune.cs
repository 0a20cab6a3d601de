/*
 * Adapts rendering resolution to the device's measured frame rate by stepping a quality setting
 * from 1 to 10, where 10 keeps the screen resolution seen at construction and 1 halves it. On
 * start it applies a setting saved in PlayerPrefs, else one from the server once PanGm is
 * initialized, else runs QuickTune from a single FPS sample. After that, callers alternate
 * TakeSnapshot and ApplyResult: each snapshot measures FPS at the current setting, and ApplyResult
 * compares it with the previous one to move the setting up, move it down or finish. Every measured
 * setting is kept in _previousSamples so that returning to one ends the search at the fastest
 * sample, and finishing saves the setting, reports it to the tracker and raises TuningCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Game.Scripts.Models;
using Dranolio.Controllers;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility;
using UnityEngine;
using UnityEngine.Networking;

namespace Dranolio.Plugins.PanGameMaster
{
    public class PanGmLiveTune
    {
        /// <summary>
        /// Set once a final setting is chosen or a saved local setting is applied; CanBeTuned and
        /// ApplyResult then refuse further work.
        /// </summary>
        public bool IsTuningCompleted;

        /// <summary>
        /// Doubles as the highest quality setting (the clamp upper bound and the starting value)
        /// and as the multiplier for the sampler arguments in TakeSnapshot.
        /// </summary>
        private const int SampleRate = 10;
        /// <summary>
        /// Screen resolution captured at construction, which quality 10 reproduces; it stays zero
        /// when live tuning is disabled.
        /// </summary>
        private readonly int _initialWidth;
        private readonly int _initialHeight;
        
        /// <summary>
        /// True between a finished snapshot and the ApplyResult that consumes it; while set, no new
        /// snapshot or QuickTune starts.
        /// </summary>
        private bool _waitingForApplyResult;
        private const string QualitySettingKey = "qualitySetting";
        /// <summary>
        /// -1 means PlayerPrefs has not been read yet; otherwise 1 means enabled and any other
        /// value means disabled.
        /// </summary>
        private int _isLiveTuneEnabled = -1;
        /// <summary>
        /// Frame rate the tuning aims for; ApplyResult lowers it to 30 for slow devices and it
        /// stays there, and ApplyQualitySetting pushes it to Application.targetFrameRate.
        /// </summary>
        private int _targetFps = 60;

        /// <summary>
        /// Maps a quality setting to the first average FPS measured at it; SetQualitySetting treats
        /// a target that is already a key as a loop.
        /// </summary>
        private Dictionary<int, float> _previousSamples = new Dictionary<int, float>();
        private readonly PanGmFpsSampler _fpsSampler = new PanGmFpsSampler();
        /// <summary>
        /// True when a local or remote setting was applied; ApplyResult then needs two snapshots
        /// before it compares anything.
        /// </summary>
        private bool _isConfigApplied;
        
        /// <summary>
        /// -1 until set by a QuickTune that actually retunes or by the first snapshot; sent in the
        /// performance report.
        /// </summary>
        private int _initialFps = -1;
        /// <summary>
        /// -1 means no snapshot yet; ApplyResult treats a negative previous value as missing.
        /// </summary>
        private float _fpsOnPreviousSnapshot = -1;
        private float _fpsOnLastSnapshot = -1;
        /// <summary>
        /// Both start at the highest setting, which is the full initial resolution.
        /// </summary>
        private int _previousQualitySetting = SampleRate;
        private int _currentQualitySetting = SampleRate;
        private readonly int _minInitialFpsLimit = 20;
        
        protected readonly PanLog.PanLog Log = new PanLog.PanLog(nameof(PanGmLiveTune), DebugLevels.Debug);

        /// <summary>
        /// Does nothing when live tuning is disabled; otherwise records the baseline resolution and
        /// defers LoadConfig through CoroutineController.DoAfterFixedUpdate.
        /// </summary>
        public PanGmLiveTune()
        {
            if (!IsLiveTuneEnabled)
            {
                return;
            }

            _initialWidth = Screen.currentResolution.width;
            _initialHeight = Screen.currentResolution.height;
            
            CoroutineController.DoAfterFixedUpdate(LoadConfig);
        }

        /// <summary>
        /// Read lazily from PlayerPrefs and cached, with a missing key meaning enabled. The setter
        /// persists the choice; disabling blocks later snapshots through CanBeTuned, but enabling
        /// does not rerun LoadConfig.
        /// </summary>
        public bool IsLiveTuneEnabled
        {
            get
            {
                if (_isLiveTuneEnabled == -1)
                {
                    if (PlayerPrefs.HasKey("LiveTuneEnabled"))
                    {
                        _isLiveTuneEnabled = PlayerPrefs.GetInt("LiveTuneEnabled");
                    }
                    else
                    {
                        _isLiveTuneEnabled = 1;
                    }
                }

                return _isLiveTuneEnabled == 1;
            }
            set
            {
                _isLiveTuneEnabled = value ? 1 : 0;
                PlayerPrefs.SetInt("LiveTuneEnabled", _isLiveTuneEnabled);
            }
        }

        /// <summary>
        /// Raised by SetFinalQualitySetting with the chosen setting widened to double and the last
        /// measured FPS truncated to int.
        /// </summary>
        public event Action<double, int> TuningCompleted;

        /// <summary>
        /// Tries sources in order: the saved local setting, then the server setting after PanGm
        /// initialization when online, and QuickTune when neither yields a setting.
        /// </summary>
        private void LoadConfig()
        {
            _isConfigApplied = ApplyLocalConfig();
            if (_isConfigApplied)
            {
                return;
            }
            
            if (InternetConnectionController.HasConnection)
            {
                PanGm.DoAfterInitialized(parameters =>
                {
                    _isConfigApplied = ApplyRemoteConfig(parameters);
                    if (!_isConfigApplied)
                    {
                        QuickTune();
                    }
                });
            }
            else
            {
                QuickTune();
            }
        }

        /// <summary>
        /// The value is parsed from its ToString text, so a number and a numeric string both work.
        /// Unlike the local path, tuning stays open here, so later snapshots still refine this
        /// setting.
        /// </summary>
        private bool ApplyRemoteConfig(Dictionary<string, object> parameters)
        {
            if (!parameters.ContainsKey(QualitySettingKey))
            {
                Log.Debug("Server did NOT return any QualitySetting", string.Empty);
                return false;
            }

            if (!int.TryParse(parameters[QualitySettingKey].ToString(), out int qualitySetting))
            {
                Log.Error("Server returned MALFORMED QualitySetting", string.Empty);
                return false;
            }
            Log.Debug("Received QualitySetting from Server. QualitySetting: " + qualitySetting, string.Empty);
            ApplyConfig(qualitySetting);
            
            return true;
        }

        private bool ApplyLocalConfig()
        {
            // The default of -1 marks an absent key; any stored non-negative value is reused, e.g.
            // a saved 7 applies quality 7 and skips all tuning.
            if (PlayerPrefs.GetInt(QualitySettingKey, -1) < 0)
            {
                return false;
            }
            int qualitySetting = PlayerPrefs.GetInt(QualitySettingKey);
            IsTuningCompleted = true;
            Log.Debug("Local Config will be applied. QualitySetting: " + qualitySetting, string.Empty);
            return ApplyConfig(qualitySetting);
        }

        /// <summary>
        /// Always returns true, so a caller's result only reflects whether a setting was found.
        /// </summary>
        private bool ApplyConfig(int qualitySetting)
        {
            Log.Info("Config will be applied. QualitySetting: " + qualitySetting, string.Empty);
            SetQualitySetting(qualitySetting);
            return true;
        }
        
        /// <summary>
        /// Shared guard for QuickTune and TakeSnapshot: live tuning is on, tuning is not finished,
        /// and no snapshot is waiting for ApplyResult.
        /// </summary>
        private bool CanBeTuned()
        {
            if (!IsLiveTuneEnabled)
            {
                Log.Debug("LiveTune is DISABLED", string.Empty);
                return false;
            }

            if (IsTuningCompleted)
            {
                Log.Debug("Tuning is already completed", string.Empty);
                return false;
            }

            if (_waitingForApplyResult)
            {
                Log.Warning("There is unapplied results. Snapshot will NOT be taken", string.Empty);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Takes one sample and, if FPS is at or below 75% of target, jumps straight to a setting
        /// estimated from it; it neither sets the waiting flag nor finishes tuning.
        /// </summary>
        public void QuickTune()
        {
            if (!CanBeTuned())
            {
                return;
            }

            Log.Debug("QuickTune is started. Taking sample", string.Empty);
            _fpsSampler.TakeSample(30, 15, averageFps =>
            {
                RecordSample(_currentQualitySetting, averageFps);
                // Example at target 60: 46 FPS gives 0.767 and stops here, while 40 FPS gives
                // 0.667, so the setting becomes CalculateQualitySetting(40, 60) = 7.
                if (averageFps / _targetFps > 0.75f)
                {
                    Log.Debug("Average FPS: " + averageFps + ", No need to QuickTune!", string.Empty);
                    return;
                }

                _initialFps = (int) averageFps;
                int qualitySetting = CalculateQualitySetting(averageFps, _targetFps);
                Log.Debug("QuickTune is finished. Average FPS: " + averageFps + ", QualitySetting: " + qualitySetting, string.Empty);
                SetQualitySetting(qualitySetting);
            });
        }

        /// <summary>
        /// Samples with duration times SampleRate and, when done, stores the result as the latest
        /// snapshot for ApplyResult.
        /// </summary>
        public void TakeSnapshot(int duration)
        {
            if (!CanBeTuned())
            {
                return;
            }
            Log.Debug("Taking Snapshot", string.Empty);
            _fpsSampler.TakeSample(duration * SampleRate, SampleRate, averageFps =>
            {
                Log.Debug("## Average FPS: " + averageFps, string.Empty);
                RecordSample(_currentQualitySetting, averageFps);
                // Only the very first snapshot sets the initial FPS, and only if QuickTune has not
                // set it already.
                if (_fpsOnLastSnapshot < float.Epsilon && _initialFps == -1)
                {
                    _initialFps = (int) averageFps;
                    Log.Debug("Initial FPS: " + _initialFps, string.Empty);
                }
                _fpsOnPreviousSnapshot = _fpsOnLastSnapshot;
                _fpsOnLastSnapshot = averageFps;
                // Blocks further snapshots until ApplyResult consumes this one.
                _waitingForApplyResult = true;

            });
        }

        /// <summary>
        /// increaseInLastTry is the FPS change between the last two snapshots as a fraction of
        /// target, and fpsToTarget is the last FPS as a fraction of target. On the first snapshot
        /// without an applied config the previous FPS is -1, so the change comes out large and
        /// positive.
        /// </summary>
        public void ApplyResult()
        {
            if (IsTuningCompleted)
            {
                Log.Debug("Tuning is already completed", string.Empty);
                return;
            }
            if (!_waitingForApplyResult)
            {
                Log.Debug("No Snapshot to Apply", string.Empty);
                return;
            }
            // The first snapshot after a loaded setting has nothing to compare with, so it is only
            // consumed.
            if (_isConfigApplied && _fpsOnPreviousSnapshot < 0f)
            {
                Log.Debug("Config applied but previous snapshot is NOT available. Wait for next capture.", string.Empty);
                _waitingForApplyResult = false;
                return;
            }
            _waitingForApplyResult = false;
            
            // Slow devices get a lower goal: at most 20 FPS, or at most 40 FPS at quality 5 or
            // lower.
            if (_fpsOnLastSnapshot <= _minInitialFpsLimit || (_currentQualitySetting <= 5 && _fpsOnLastSnapshot <= _minInitialFpsLimit * 2))
            {
                _targetFps = 30;
            }

            float increaseInLastTry = (_fpsOnLastSnapshot - _fpsOnPreviousSnapshot) / _targetFps;
            float fpsToTarget = _fpsOnLastSnapshot / _targetFps;
            Log.Debug(
                $"FpsToTarget: {fpsToTarget},\nIncreaseInLastTry: {increaseInLastTry},\nFpsOnPreviousSnapshot: {_fpsOnPreviousSnapshot},\nCurrentQualitySetting: {_currentQualitySetting}",
                string.Empty);
            if (fpsToTarget > 0.9f)
            {
                // Reaching the target after a big jump suggests headroom: e.g. previous quality
                // 10, current 6, FPS 38 then 58 at target 60 gives 0.97 and 0.33, so the midpoint
                // 8 is tried.
                if (fpsToTarget > 0.95 && increaseInLastTry > 0.3 && _fpsOnPreviousSnapshot >= 0)
                {
                    Log.Debug("Target FPS is reached. But There was too big difference try higher value", string.Empty);
                    int qualitySetting = Mathf.RoundToInt((_currentQualitySetting + _previousQualitySetting) / 2f);
                    // Forces an upward step when rounding lands on the current setting, so the
                    // setting always changes.
                    if (qualitySetting == _currentQualitySetting)
                    {
                        qualitySetting = _currentQualitySetting + 1;
                    }

                    SetQualitySetting(qualitySetting);
                }
                else
                {
                    Log.Debug("Target FPS is reached", string.Empty);
                    SetFinalQualitySetting(_currentQualitySetting);
                }
            }
            else if (Math.Abs(increaseInLastTry) < 0.05)
            {
                // A change under 5% of target counts as a plateau, so the current setting becomes
                // final.
                Log.Debug("Nothing changed on last try, stay! targetFrameRate:" + _fpsOnLastSnapshot, string.Empty);
                SetFinalQualitySetting(_currentQualitySetting);
            }
            else if (increaseInLastTry < -0.2)
            {
                // A drop of more than 20% of target takes the rounded midpoint of the current and
                // previous settings, or one below current when rounding lands on current.
                Log.Debug("Gone too bad, try lower value", string.Empty);
                int qualitySetting = Mathf.RoundToInt((_currentQualitySetting + _previousQualitySetting) / 2f);
                if (qualitySetting == _currentQualitySetting)
                {
                    qualitySetting = _currentQualitySetting - 1;
                }
                SetQualitySetting(qualitySetting);
            }
            else if (increaseInLastTry < -0.05)
            {
                // A drop between 5% and 20% of target counts as a small loss.
                Log.Debug("Gone a little bad, go back and stay", string.Empty);
                // Reverting changes _currentQualitySetting, so the final call stores the previous
                // setting. A revert to a sampled setting has finished the tuning already.
                SetQualitySetting(_previousQualitySetting);
                if (!IsTuningCompleted)
                {
                    SetFinalQualitySetting(_currentQualitySetting);
                }
            }
            else
            {
                // An improvement still under 90% of target re-estimates from the last FPS but
                // always moves at least one step down; e.g. a first snapshot of 40 FPS at quality
                // 10 and target 60 gives 7.
                Log.Debug("Got better", string.Empty);
                int qualitySetting = CalculateQualitySetting(_fpsOnLastSnapshot, _targetFps);
                if (qualitySetting >= _currentQualitySetting)
                {
                    qualitySetting = _currentQualitySetting - 1;
                }
                SetQualitySetting(qualitySetting);
            }
        }

        /// <summary>
        /// Maps FPS linearly onto 1..10: FPS equal to target gives 10 and 0 FPS gives 1; e.g. 40 of
        /// 60 gives 40*9/60+1 = 7.
        /// </summary>
        private int CalculateQualitySetting(float averageFps, float targetFps)
        {
            return Mathf.Clamp(Mathf.RoundToInt(averageFps * 9 / targetFps + 1), 1, SampleRate);
        }

        /// <summary>
        /// Clamps to 1..SampleRate and ignores a setting equal to the current one, which leaves
        /// tuning open until the next snapshot. A setting that was already sampled means the search
        /// is circling, so it switches to the fastest recorded sample and finalizes that.
        /// </summary>
        private void SetQualitySetting(int qualitySetting)
        {
            qualitySetting = Mathf.Clamp(qualitySetting, 1, SampleRate);
            if (_currentQualitySetting == qualitySetting)
            {
                return;
            }

            Action callback = null;
            if (_previousSamples.ContainsKey(qualitySetting))
            {
                Log.Debug("We are in a loop, choose best sample and continue", string.Empty);
                // Starts from FPS 0 and compares strictly, so among equal best values the first
                // sample met keeps its place.
                KeyValuePair<int, float> bestSample = new KeyValuePair<int, float>(0, 0f);
                foreach (KeyValuePair<int,float> sample in _previousSamples)
                {
                    if (sample.Value > bestSample.Value)
                    {
                        bestSample = sample;
                    }
                }

                Log.Debug("## BEST SAMPLE: QualitySetting: " + bestSample.Key + ", FPS: " + bestSample.Value, string.Empty);
                qualitySetting = bestSample.Key;
                // The final report and targetFrameRate then use the best sample's FPS instead of
                // the latest snapshot.
                _fpsOnLastSnapshot = bestSample.Value;
                // Deferred until after the setting is applied, so the current and previous
                // settings are already updated.
                callback = () => SetFinalQualitySetting(qualitySetting);
            }

            Log.Debug("Set QualitySetting: " + qualitySetting, string.Empty);
            // The old setting becomes the midpoint anchor and revert target for the next
            // ApplyResult.
            _previousQualitySetting = _currentQualitySetting;
            _currentQualitySetting = qualitySetting;
            ApplyQualitySetting(_currentQualitySetting);
            callback?.Invoke();
        }

        private void ApplyQualitySetting(int qualitySetting)
        {
            // Resolution scale runs from 0.5 at quality 1 to 1.0 at quality 10; e.g. quality 5
            // gives 13/18 ≈ 0.72, so a 1920-wide screen becomes 1387.
            float multiplier = ((float) qualitySetting + 8) / 18;
            Log.Debug("QualitySetting: " + qualitySetting + "Multiplier: " + multiplier, "ApplyQualitySettings");
            Application.targetFrameRate = _targetFps;
            // vSync is turned off so the frame cap comes from targetFrameRate alone.
            QualitySettings.vSyncCount = 0;
            int width = Mathf.RoundToInt(_initialWidth * multiplier);
            int height = Mathf.RoundToInt(_initialHeight * multiplier);
            Screen.SetResolution(width, height, true);
            Log.Debug("Resolution is set. W: " + width + ", H: " + height, string.Empty);
        }
        
        /// <summary>
        /// Finishes tuning: persists the setting for ApplyLocalConfig on later runs, caps the frame
        /// rate at the measured FPS, then reports and notifies.
        /// </summary>
        private void SetFinalQualitySetting(int qualitySetting)
        {
            IsTuningCompleted = true;
            Log.Info("Best value for Quality Setting is: " + qualitySetting + ", best FPS available: " + _fpsOnLastSnapshot, string.Empty);
            PlayerPrefs.SetInt(QualitySettingKey, qualitySetting);
            Application.targetFrameRate = (int)_fpsOnLastSnapshot;
            ReportPerformance(qualitySetting, _initialFps, (int)_fpsOnLastSnapshot);
            TuningCompleted?.Invoke(qualitySetting, (int)_fpsOnLastSnapshot);
        }
        
        public void ReportPerformance(int qualitySetting, int initialFps, int finalFps)
        {
            // Reads the player and game ids at call time and starts the upload as a coroutine
            // without waiting for it.
            ReportPerformanceRoutine(PanGm.PlayerId, GameConfig.Instance.GameId, qualitySetting, initialFps, finalFps).StartCoroutine();
        }
        
        private IEnumerator ReportPerformanceRoutine(long playerId, int gameId, int qualitySetting, int initialFps, int finalFps)
        {
            Log.Debug($"PerformanceReport:\nplayerId:{playerId}\ngameId: {gameId}\nqualitySetting: {qualitySetting}\ninitialFps: {initialFps}\nfinalFps: {finalFps}", string.Empty);
            WWWForm request = new WWWForm();
            request.AddField("playerId", playerId.ToString());
            request.AddField("gameId", gameId);
            request.AddField("deviceModel", DeviceUtility.GetDeviceModel());
            request.AddField("deviceOs", DeviceUtility.GetDeviceOs());
            request.AddField(QualitySettingKey, qualitySetting.ToString(CultureInfo.InvariantCulture));
            request.AddField("initialFps", initialFps.ToString());
            request.AddField("finalFps", finalFps.ToString());
            
            using UnityWebRequest www = UnityWebRequest.Post($"{PanGm.PanGmTrackerUrl}/performance", request);
            // The using declaration disposes the request when the coroutine ends, whichever yield
            // break exits it.
            yield return www.SendWebRequest();

            // Only HTTP 200 counts; the server's own result is then checked by
            // PanGmHelper.GetServerResult.
            if (www.responseCode != 200)
            {
                Log.Error($"Performance report REJECTED! responseCode: {www.responseCode} errorCode: {www.downloadHandler.text}", string.Empty);
                yield break;
            }

            if (!PanGmHelper.GetServerResult(www.downloadHandler.text, out Dictionary<string, object> result))
            {
                yield break;
            }
            
            Log.Info("Performance report is sent!", string.Empty);
        }

        /// <summary>
        /// Keeps only the first FPS for each setting; a second measurement at the same setting is
        /// logged and dropped.
        /// </summary>
        private void RecordSample(int qualitySetting, float averageFps)
        {
            if (_previousSamples.ContainsKey(qualitySetting))
            {
                Log.Warning("Sample is ALREADY recorded", string.Empty);
                return;
            }
            
            _previousSamples.Add(qualitySetting, averageFps);
        }
    }
}
