// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest doing real HTTP through one shared HttpClient.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        public void Dispose()
        {
            data = null;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly string _method;
        private readonly string _url;
        private byte[] _body;
        private string _contentType;
        private Task _task;

        private UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        /// <summary>HTTP status of the response; 0 until one arrives or when none could be had.</summary>
        public long responseCode { get; private set; }

        public string error { get; private set; }

        /// <summary>
        /// This is internal here, unlike Unity, where UnityWebRequest.isDone is public.
        /// </summary>
        internal bool isDone => _task != null && _task.IsCompleted;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST");
            request._body = formData.data;
            formData.headers.TryGetValue("Content-Type", out request._contentType);
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _task = SendAsync();
            EngineHost.TrackAsync(_task);
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task SendAsync()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(_method), _url);
                if (_body != null)
                {
                    message.Content = new ByteArrayContent(_body);
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(_contentType ?? "application/x-www-form-urlencoded");
                }
                using var response = await _client.SendAsync(message).ConfigureAwait(false);
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (downloadHandler != null)
                {
                    downloadHandler.data = bytes;
                }
                // Unity reports an HTTP error status in error as well, e.g. "HTTP/1.1 404 Not Found".
                if ((int)response.StatusCode >= 400)
                {
                    error = $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}";
                }
                responseCode = (long)response.StatusCode;
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose)
            {
                downloadHandler?.Dispose();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }

        /// <summary>True once the HTTP exchange has finished (or failed).</summary>
        public override bool isDone => webRequest.isDone;

        /// <summary>
        /// Progress only jumps from 0 to 1 here, unlike Unity, which reports the request's progress
        /// in between.
        /// </summary>
        public override float progress => isDone ? 1f : 0f;
    }
}
