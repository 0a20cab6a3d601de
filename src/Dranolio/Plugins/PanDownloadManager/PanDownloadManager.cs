/*
 * Downloads a queue of requests one at a time through Unity's WWW inside a coroutine, retries
 * stalled or failed attempts, and reports each result through events. DownloadFiles resets the
 * queue and the results, enqueues each request through DownloadFile and starts ControlLoop.
 * ControlLoop checks every frame until the queue is empty, then raises AllDownloadsAreCompleted
 * with the collected files. DownloadAndCache works on the queue head, which stays queued until it
 * succeeds or its tries run out. _isLocked lets only one copy of that coroutine past its first
 * wait, and each finished attempt starts the next copy by name. The size and progress getters read
 * the queue, the stored results and CurrentProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dranolio.Plugins.PanLog;

namespace Dranolio.Plugins.PanDownloadManager
{
    public class PanDownloadManager : MonoBehaviour
    {
        #region Properties
        private readonly PanLog.PanLog Log = new PanLog.PanLog(typeof(PanDownloadManager).Name, DebugLevels.Error);
        #region Events
        /// <summary>
        /// Raised once an attempt ends the current request. It carries the built file on success,
        /// or null when the request was silenced, its content type was not recognised, or it was
        /// dropped after its last try.
        /// </summary>
        public event Action<PanDownloadRequest, PanDownloadedFile> DownloadCompleted;
        /// <summary>
        /// Passes the same dictionary instance the manager keeps, and the next DownloadFiles call
        /// clears that instance.
        /// </summary>
        public event Action<Dictionary<PanDownloadRequest, PanDownloadedFile>> AllDownloadsAreCompleted;
        /// <summary>
        /// Raised when a request is dropped after its last retry, just before DownloadCompleted
        /// fires for it with null.
        /// </summary>
        public event Action ConnectionLost;
        #endregion

        #region Variables
        /// <summary>
        /// The head is the request in flight. It is removed only after a successful download or
        /// after its last try fails, so the size getters count it as queued until then.
        /// </summary>
        private Queue<PanDownloadRequest> _downloadQueue;
        /// <summary>
        /// Filled by HandleDownloadCompletion; requests that produced no file are never added.
        /// </summary>
        private Dictionary<PanDownloadRequest, PanDownloadedFile> _downloadedFiles;

        /// <summary>
        /// Set by the DownloadAndCache copy that owns the current download and cleared when that
        /// attempt ends or the batch is answered. While it is set, DownloadFiles refuses a new
        /// batch and other copies of the coroutine wait.
        /// </summary>
        private bool _isLocked;
        #endregion
        #endregion

        #region Behaviours

        /// <summary>
        /// Both collections are created here, so DownloadFiles and DownloadFile throw
        /// NullReferenceException if they are called before Awake; the size getters check for this
        /// and return -1 instead.
        /// </summary>
        protected void Awake()
        {
            _downloadQueue = new Queue<PanDownloadRequest>();
            _downloadedFiles = new Dictionary<PanDownloadRequest, PanDownloadedFile>();
            Log.Debug(string.Empty, "Awake");
        }

        protected void Start()
        {
        }

        protected void OnDestroy()
        {
            StopCoroutine("DownloadAndCache");
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Set to the queue head when a fresh attempt starts and kept across retries, so progress
        /// and retries apply to the same request.
        /// </summary>
        public PanDownloadRequest CurrentDownloadRequest;

        [HideInInspector]
        public float CurrentProgress;

        /// <summary>
        /// InternetReachability isNotReachable opens a timer. If there is no connection for "Timeout Duration", 
        /// MaxTryCount custom duration is opened. If connection is open in between timeout and maximum try counts
        /// downloader works regularly. Otherwise it invokes ConnectionLost event.
        /// </summary>
        public float TimeoutDuration;

        /// <summary>
        /// Maximum try count for retrying to download when connection lost occurs
        /// </summary>
        public int MaxTryCount;
        /// <summary>
        /// Start of the current timeout window, reset one frame after the WWW is created and again
        /// each time a window of TimeoutDuration seconds closes.
        /// </summary>
        private DateTime _downloadStartedOn;
        /// <summary>
        /// To control the recent progress **after** Timeout has been passed
        /// </summary>
        private float _lastProgress;
        /// <summary>
        /// Set when the poll loop breaks for lack of progress; the attempt then skips waiting on
        /// the response and goes to the failure path.
        /// </summary>
        private bool _isTimeOut;
        /// <summary>
        /// True while the next DownloadAndCache run continues the current request instead of taking
        /// the queue head, so CurrentDownloadRequest and _tryCount carry over.
        /// </summary>
        private bool _willRetry;
        /// <summary>
        /// Counts failed attempts of the current request. With MaxTryCount 2 the request is tried
        /// at counts 0, 1 and 2, three attempts in all, and it is dropped when the third fails.
        /// </summary>
        private int _tryCount;
        /// <summary>
        /// Memo of the last AlreadyDownloaded answer, valid for the URI string held in
        /// _previousUrl.
        /// </summary>
        private bool _previousCachingState;
        private string _previousUrl = string.Empty;

        /// <summary>
        /// Sums the requests still in the queue and the files downloaded. Returns -1 before Awake, or
        /// when any of them has an unknown size (-1), so one unknown size makes the whole total unknown.
        /// </summary>
        public int GetTotalDownloadSize()
        {
            if (_downloadQueue == null)
            {
                return -1;
            }

            var total = 0;
            foreach (var request in _downloadQueue.Concat(_downloadedFiles.Keys))
            {
                if (request.FileSize == -1) return -1;
                total += request.FileSize;
            }
            return total;
        }

        /// <summary>
        /// Sums FileSize over the stored results and returns -1 before Awake or when any stored
        /// request has an unknown size. Requests that ended with no file are not counted.
        /// </summary>
        public int GetDownloadedFileSize()
        {
            if (_downloadedFiles == null)
            {
                return -1;
            }

            var total = 0;
            foreach (var downloadedFile in _downloadedFiles)
            {
                if (downloadedFile.Key.FileSize == -1) return -1;
                total += downloadedFile.Key.FileSize;
            }


            // The file in flight counts in part while it is queued. For example, a 1000-byte request
            // at progress 0.25 adds 250.
            if (CurrentDownloadRequest != null && _downloadQueue.Contains(CurrentDownloadRequest))
            {
                total += Mathf.RoundToInt(CurrentDownloadRequest.FileSize * CurrentProgress);
            }

            return total;
        }

        /// <summary>
        /// Divides the downloaded size by the total size, so 1000 of 4000 bytes gives 0.25. Returns
        /// -1 when the total is zero or unknown.
        /// </summary>
        public float GetTotalDownloadProgress()
        {
            var totalDownloadSize = (float)GetTotalDownloadSize();
            var totalDownloadedSize = (float)GetDownloadedFileSize();

            if (totalDownloadSize > 0 && totalDownloadedSize >= -1)
            {
                return totalDownloadedSize / totalDownloadSize;
            }

            return -1;
        }

        public void ControlCachedFiles()
        {
        }

        /// <summary>
        /// Returns false without changes while a download holds the lock. Otherwise it clears the
        /// queue and the previous results first, so an earlier batch's files are dropped. An empty
        /// list is answered at once with an empty dictionary.
        /// </summary>
        public bool DownloadFiles(List<PanDownloadRequest> requestedFiles)
        {
            Log.Debug(string.Format("{0} files will be downloaded", requestedFiles.Count), string.Empty);

            if (_isLocked)
            {
                Log.Warning("Download system is LOCKED!", "DownloadFiles");
                return false;
            }

            _downloadQueue.Clear();
            _downloadQueue.TrimExcess();
            _downloadedFiles.Clear();

            // StartCoroutine runs this copy up to its first wait at once, so it takes the lock if
            // Caching is ready. Copies started by DownloadFile then wait for that lock.
            StartCoroutine("DownloadAndCache");

            // Stays true only for an empty list, since the loop clears it for any request, cached
            // or not.
            var allFilesDownloaded = true;
            foreach (var file in requestedFiles)
            {
                DownloadFile(file);
                allFilesDownloaded = false;
            }

            if (allFilesDownloaded)
            {
                Log.Debug("All files are already downloaded. No need to download anything.", string.Empty);
                RespondDownloadRequest();
                return true;
            }

            // Subscribed per batch and removed in RespondDownloadRequest, so results are collected
            // only while a batch is open.
            DownloadCompleted += HandleDownloadCompletion;
            StartCoroutine("ControlLoop");

            return true;
        }

        /// <summary>
        /// Checks the queue once per frame by starting a new copy of itself after a yield, and
        /// answers the batch once the queue is empty.
        /// </summary>
        private IEnumerator ControlLoop()
        {
            if (_downloadQueue.Count > 0)
            {
                yield return null;
                StartCoroutine("ControlLoop");
            }
            else
            {
                RespondDownloadRequest();
            }
        }

        /// <summary>
        /// Unsubscribes the collector, releases the lock and stops every copy of both coroutines
        /// started by name, then hands the results to AllDownloadsAreCompleted.
        /// </summary>
        private void RespondDownloadRequest()
        {
            DownloadCompleted -= HandleDownloadCompletion;

            _isLocked = false;
            StopCoroutine("ControlLoop");
            StopCoroutine("DownloadAndCache");

            Log.Debug("Response is sent. Downloaded File Count: " + _downloadedFiles.Count, string.Empty);

            if (AllDownloadsAreCompleted != null)
            {
                AllDownloadsAreCompleted.Invoke(_downloadedFiles);
            }
        }

        /// <summary>
        /// A request is skipped only when the same object is already queued, so two request objects
        /// for one URI become two entries.
        /// </summary>
        public void DownloadFile(PanDownloadRequest downloadRequest)
        {
            if (_downloadQueue.Contains(downloadRequest))
            {
                Log.Debug(string.Format("File is already in queue: {0}", downloadRequest.Uri.LocalPath), "DownloadFile");
                return;
            }

            StartCoroutine("DownloadAndCache");
            _downloadQueue.Enqueue(downloadRequest);

            Log.Debug(string.Format("File is added to queue: {0}", downloadRequest.Uri.LocalPath), "DownloadFile");
        }

        private IEnumerator DownloadAndCache()
        {
            // Copies that cannot take the lock wait here one frame at a time until the current
            // attempt releases it.
            while (!Caching.ready || _isLocked)
            {
                yield return null;
            }

            _isLocked = true;

            // The lock stays held while this copy waits here for the first request.
            while (_downloadQueue.Count == 0)
            {
                yield return new WaitForSecondsRealtime(.1f);
            }

            // WaitForSeconds uses scaled time, so this reachability poll slows or stops with
            // Time.timeScale.
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Log.Debug("Internet is NOT reachable!", "DownloadAndCache");
                yield return new WaitForSeconds(1);
            }

            if (_downloadQueue.Count > 0)
            {
                // check if there is a retry
                if (!_willRetry)
                {
                    // A fresh attempt takes the head without removing it and resets progress, the
                    // try count and the timeout clock. A retry skips this and keeps all of them.
                    CurrentDownloadRequest = null;
                    CurrentDownloadRequest = _downloadQueue.Peek();
                    CurrentProgress = 0;
                    _tryCount = 0;
                    _downloadStartedOn = DateTime.Now;
                }
                // Every attempt, a retry too, judges the timeout on its own progress.
                _lastProgress = 0;
                _isTimeOut = false;

                Log.Debug(string.Format("Downloading File: {0} - {1}", CurrentDownloadRequest, CurrentDownloadRequest.Uri.OriginalString), "DownloadAndCache");
                var www = new WWW(CurrentDownloadRequest.Uri.OriginalString);

                yield return null;
                // The timeout window starts one frame after the WWW is created.
                _downloadStartedOn = DateTime.Now;

                while (!www.isDone)
                {
                    var timePassed = DateTime.Now.Subtract(_downloadStartedOn);

                    if (www.progress < 1.0f)
                    {
                        CurrentProgress = www.progress;
                        CurrentDownloadRequest.CurrentProgress = CurrentProgress;
                        Log.Debug("Last Progress > " + _lastProgress + " Current Progress > " + CurrentProgress, string.Empty);
                        Log.Debug("Time Passed > Total Seconds > " + timePassed.TotalSeconds, string.Empty);
                    }

                    // Example with TimeoutDuration 5: after 5 s a progress of, say, 0.30 is stored
                    // and the window restarts. If progress is still under 0.32 after the next 5 s,
                    // the attempt times out. _lastProgress is set only while it is below 0.001, so
                    // every later window compares against that first stored value.
                    if (timePassed.TotalSeconds > TimeoutDuration)
                    {
                        // first time value
                        if (_lastProgress < 0.001)
                        {
                            _lastProgress = CurrentProgress;
                        }
                        else
                        {
                            // if progress difference is less than .02 assume timeout
                            if ((CurrentProgress - _lastProgress) < 0.02f)
                            {
                                Log.Warning("TimeOut", string.Empty);
                                _isTimeOut = true;
                                break;
                            }
                            Log.Debug("Check for timeout ->  + Current: " + CurrentProgress + " --- Last: " + _lastProgress + " --- Diff: " + (CurrentProgress - _lastProgress), string.Empty);
                        }
                        _downloadStartedOn = DateTime.Now;
                    }

                    yield return new WaitForSecondsRealtime(0.1f);
                }

                if (www.isDone)
                {
                    CurrentProgress = 1;
                    CurrentDownloadRequest.CurrentProgress = 1f;
                }

                // A timed-out attempt skips this wait and is disposed in the failure branch below.
                if (!_isTimeOut)
                {
                    yield return www;
                }

                // An error counts as a failure only when this URI's version is not in Unity's
                // cache. With a cached version the attempt takes the success path, where
                // GetDownloadedFile still returns null because of the error.
                if (_isTimeOut || (!AlreadyDownloaded(CurrentDownloadRequest) && !string.IsNullOrEmpty(www.error)))
                {
                    www.Dispose();
                    _isLocked = false;
                    _willRetry = false;

                    // On the last try the request is removed from the queue and reported with a
                    // null file. Unlike the retry and success paths, this branch starts no further
                    // copy of the coroutine.
                    if (_tryCount == MaxTryCount)
                    {
                        Log.Error("Error while downloading: " + _downloadQueue.Dequeue().Uri, string.Empty);

                        if (ConnectionLost != null)
                        {
                            ConnectionLost.Invoke();
                        }

                        if (DownloadCompleted != null)
                        {
                            DownloadCompleted.Invoke(CurrentDownloadRequest, null);
                        }

                        yield break;
                    }
                    // Otherwise the count rises and a new copy retries the same request; the lock
                    // was released above, so that copy can take it.
                    _tryCount++;
                    _willRetry = true;
                    StartCoroutine("DownloadAndCache");
                    yield break;
                }
                _willRetry = false;
                PanDownloadedFile downloadedFile = null;
                // Silenced requests are downloaded but no file is built, so they reach
                // DownloadCompleted with null and stay out of the results.
                if (!CurrentDownloadRequest.IsSilenced)
                {
                    downloadedFile = GetDownloadedFile(www);
                }

                Log.Debug(string.Format("Download Completed. File: {0}", CurrentDownloadRequest.Uri), "DownloadAndCache");
                // Removing the head here is what lets ControlLoop see an empty queue after the
                // last request.
                _downloadQueue.Dequeue();
                _isLocked = false;

                if (DownloadCompleted != null)
                {
                    DownloadCompleted.Invoke(CurrentDownloadRequest, downloadedFile);
                }

                StartCoroutine("DownloadAndCache");

                www.Dispose();
            }

            yield return new WaitForFixedUpdate();
        }

        /// <summary>
        /// Resumes as a retry: the next copy keeps CurrentDownloadRequest and _tryCount instead of
        /// taking the queue head, and the lock is released so that copy can proceed.
        /// </summary>
        public void ContinueDownloadAndCache()
        {
            _willRetry = true;
            _isLocked = false;
            StartCoroutine("DownloadAndCache");
        }

        /// <summary>
        /// Asks Unity's Caching whether this URI and version are cached and remembers the answer
        /// for the last URI string only. A repeated call with that URI returns the stored answer
        /// whatever version it passes.
        /// </summary>
        public bool AlreadyDownloaded(PanDownloadRequest downloadRequest)
        {
            var uri = downloadRequest.Uri.ToString();
            if (_previousUrl == uri)
            {
                return _previousCachingState;
            }
            _previousUrl = uri;
            _previousCachingState = Caching.IsVersionCached(uri, downloadRequest.Version);
            return _previousCachingState;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Collector for one batch. Null results are logged and skipped, and a request already
        /// present keeps its first file.
        /// </summary>
        private void HandleDownloadCompletion(PanDownloadRequest downloadRequest, PanDownloadedFile downloadedFile)
        {
            Log.Debug(string.Format("[PanDownloadManager] File downloaded: {0}", downloadRequest.Uri.LocalPath), "HandleDownloadCompletion");

            if (downloadedFile == null)
            {
                Log.Warning("Downloaded file is NULL. File: " + downloadRequest.Uri.LocalPath, string.Empty);
                return;
            }

            if (!_downloadedFiles.ContainsKey(downloadRequest))
            {
                _downloadedFiles.Add(downloadRequest, downloadedFile);
            }
        }

        /// <summary>
        /// Picks the file type by exact Content-Type: application/json becomes text, image/png
        /// becomes a texture, and anything else becomes an asset bundle if the response loads as
        /// one. Returns null on an error, a missing header or an unknown type. A header such as
        /// application/json with a charset suffix falls to the asset bundle branch.
        /// </summary>
        private PanDownloadedFile GetDownloadedFile(WWW www)
        {
            PanDownloadedFile file = null;

            if (!string.IsNullOrEmpty(www.error))
            {
                Log.Error("----->" + www.error, string.Empty);
                return null;
            }

            if (www.responseHeaders.ContainsKey("Content-Type"))
            {
                var responseContentType = www.responseHeaders["Content-Type"];
                switch (responseContentType)
                {
                    case "application/json":
                        file = new PanDownloadedText(www.text);
                        break;
                    case "image/png":
                        // The 2x2 size is a placeholder; LoadImageIntoTexture resizes the texture
                        // to the image.
                        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                        www.LoadImageIntoTexture(texture);
                        file = new PanDownloadedTexture2D(texture);
                        break;
                    default:
                        if (www.assetBundle != null)
                        {
                            file = new PanDownloadedAssetBundle(www.assetBundle);
                        }
                        else
                        {
                            Log.Error("UNKNOWN_FILE_TYPE", string.Empty);
                        }
                        break;
                }
            }
            else
            {
                Log.Error("UNKNOWN_FILE_TYPE", string.Empty);
            }

            return file;
        }
        #endregion
    }

    /// <summary>
    /// The manager uses each instance itself as queue entry and result key.
    /// </summary>
    public class PanDownloadRequest
    {
        /// <summary>
        /// Called on each progress update: every 0.1 s of real time while progress is under 1, then
        /// once with 1 at the end.
        /// </summary>
        public Action<float> DownloadProgressCallback;
        private float _currentProgress;

        /// <summary>
        /// The default fileSize of -1 means unknown and makes the manager's size totals return -1.
        /// </summary>
        public PanDownloadRequest(Uri uri, int version, int fileSize = -1, bool isSilenced = false, Action<float> downloadProgressCallback = null)
        {
            Uri = uri;
            Version = version;
            FileSize = fileSize;
            IsSilenced = isSilenced;
            DownloadProgressCallback = downloadProgressCallback;
        }

        public Uri Uri { get; set; }
        public int Version { get; set; }
        public int FileSize { get; set; }
        public bool IsSilenced { get; set; }

        /// <summary>
        /// Setting the value fires DownloadProgressCallback when one is set.
        /// </summary>
        public float CurrentProgress
        {
            get
            {
                return _currentProgress;
            }
            set
            {
                _currentProgress = value;
                if (DownloadProgressCallback != null)
                {
                    DownloadProgressCallback.Invoke(_currentProgress);
                }
            }
        }
    }
}
