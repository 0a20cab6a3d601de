// Stand-in for the game's backend ("Pan game master" reporting server, plus the store/Adjust links of its promotions):
// a small HTTP server on 127.0.0.1 answering what the game asks of it, computed from the request and its own data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace GameServerStandIn
{
    public class GameServer
    {
        private readonly object _lock = new object();
        private readonly List<ServerRequest> _requests = new List<ServerRequest>();
        private readonly Dictionary<string, long> _playerIds = new Dictionary<string, long>();
        private HttpListener _listener;

        /// <summary>Base URL, e.g. http://127.0.0.1:5123 (no trailing slash). Set by Start.</summary>
        public string Url { get; private set; }

        /// <summary>Remote settings sent (as a JSON string) in every handshake reply; host/test may change them.</summary>
        public Dictionary<string, object> Settings { get; } = new Dictionary<string, object>
        {
            {"minClientVersion", 1.0},
            {"activeLanding", "SubscriptionLanding1"},
            {"deepActiveLanding", "SubscriptionLanding1"},
            {"forceSubscription", false},
            {"isDeeplinkModeEnabled", true},
        };

        /// <summary>Quality setting (1-10) sent in the handshake reply; null leaves it out.</summary>
        public int? QualitySetting { get; set; } = 10;

        /// <summary>Payments are refused unless a test sets this.</summary>
        public bool AcceptPayments { get; set; }

        /// <summary>Days a validated subscription runs from now.</summary>
        private const int SubscriptionDays = 7;

        /// <summary>Promotions offered in order; each is served until it was shown.</summary>
        public List<Promotion> Promotions { get; } = new List<Promotion>
        {
            new Promotion {Id = "1", GameId = "7", GameName = "Other Game", StoreUrl = "https://play.google.com/store/apps/details?id=com.example.other"},
        };

        /// <summary>Files served as they are at their path (e.g. "/files/a.png"): content type and body; host/test may add them.</summary>
        public Dictionary<string, (string ContentType, byte[] Body)> Files { get; } = new Dictionary<string, (string, byte[])>();

        /// <summary>Every request received, oldest first (a copy).</summary>
        public List<ServerRequest> Requests
        {
            get { lock (_lock) return _requests.ToList(); }
        }

        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();

            Url = $"http://127.0.0.1:{port}";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, _listener);
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        private void OnContext(IAsyncResult asyncResult)
        {
            var listener = (HttpListener) asyncResult.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(asyncResult);
                listener.BeginGetContext(OnContext, listener);
            }
            catch (Exception)
            {
                return; // stopped
            }

            var request = new ServerRequest
            {
                Path = context.Request.Url.AbsolutePath,
                Fields = ReadFields(context.Request),
            };
            lock (_lock)
            {
                _requests.Add(request);
            }

            int status;
            byte[] body;
            string contentType;
            lock (_lock)
            {
                (status, body, contentType) = Answer(request);
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private (int, byte[], string) Answer(ServerRequest request)
        {
            var path = request.Path.TrimEnd('/');
            switch (path)
            {
                case "":
                    return Json(new {success = true});
                case "/handshake":
                    return Handshake(request);
                case "/tracker/watchAd":
                    return Known(request, "adType", "ecpm", "adNetwork");
                case "/tracker/sessionEnd":
                    return Known(request, "duration");
                case "/tracker/performance":
                    return Known(request, "gameId", "qualitySetting", "initialFps", "finalFps");
                case "/tracker/payment":
                    return Payment(request);
                case "/crossPromotion/getPromotion":
                    return GetPromotion(request);
                case "/crossPromotion/click":
                case "/crossPromotion/impression":
                    return Known(request, "promotionId");
                case "/adjust/click":
                    return Json(new {success = Promotions.Any(p => p.Id == request.Field("promotionId"))});
            }

            if (path.StartsWith("/videos/"))
            {
                var id = Path.GetFileNameWithoutExtension(path);
                if (Promotions.Any(p => p.Id == id))
                {
                    return (200, Encoding.UTF8.GetBytes("stand-in video of promotion " + id), "video/mp4");
                }
            }

            if (Files.TryGetValue(path, out var file))
            {
                return (200, file.Body, file.ContentType);
            }

            return (404, Encoding.UTF8.GetBytes("{\"success\":false,\"message\":\"Not found\"}"), "application/json");
        }

        /// <summary>One player id per device id, made on its first handshake.</summary>
        private (int, byte[], string) Handshake(ServerRequest request)
        {
            var deviceId = request.Field("deviceId");
            if (string.IsNullOrEmpty(deviceId) || request.Field("gameId") == null)
            {
                return Json(new {success = false, message = "deviceId and gameId are required"});
            }

            if (!_playerIds.TryGetValue(deviceId, out var playerId))
            {
                playerId = 1000 + _playerIds.Count + 1;
                _playerIds[deviceId] = playerId;
            }

            var reply = new Dictionary<string, object>
            {
                {"success", true},
                {"playerId", playerId},
                {"trackerUrl", Url + "/tracker"},
                {"settings", JsonConvert.SerializeObject(Settings)},
            };
            if (QualitySetting.HasValue)
            {
                reply["qualitySetting"] = QualitySetting.Value;
            }

            return Json(reply);
        }

        /// <summary>Accepts a report from a player that shook hands and sent the named fields.</summary>
        private (int, byte[], string) Known(ServerRequest request, params string[] fields)
        {
            if (!IsKnownPlayer(request))
            {
                return Json(new {success = false, message = "Unknown player"});
            }

            var missing = fields.Where(f => request.Field(f) == null).ToArray();
            return missing.Length == 0
                ? Json(new {success = true})
                : Json(new {success = false, message = "Missing: " + string.Join(", ", missing)});
        }

        private (int, byte[], string) Payment(ServerRequest request)
        {
            if (!IsKnownPlayer(request) || string.IsNullOrEmpty(request.Field("receipt")))
            {
                return Json(new {success = false, message = "Unknown player or empty receipt"});
            }

            if (!AcceptPayments)
            {
                return Json(new {success = false, message = "Payment refused"});
            }

            var reply = new Dictionary<string, object> {{"success", true}};
            if (request.Field("isSubscription") == "1")
            {
                reply["ExpireDate"] = DateTimeOffset.UtcNow.AddDays(SubscriptionDays).ToUnixTimeSeconds();
            }

            return Json(reply);
        }

        /// <summary>The first promotion not yet shown (shownPromotions is a comma list), flat with success.</summary>
        private (int, byte[], string) GetPromotion(ServerRequest request)
        {
            if (!IsKnownPlayer(request))
            {
                return Json(new {success = false, message = "Unknown player"});
            }

            var shown = (request.Field("shownPromotions") ?? string.Empty).Split(',');
            var promotion = Promotions.FirstOrDefault(p => !shown.Contains(p.Id));
            if (promotion == null)
            {
                return Json(new {success = false, message = "No promotion"});
            }

            var playerId = request.Field("playerId");
            return Json(new Dictionary<string, object>
            {
                {"success", true},
                {"id", promotion.Id},
                {"gameId", promotion.GameId},
                {"gameName", promotion.GameName},
                {"videoUrl", $"{Url}/videos/{promotion.Id}.mp4"},
                {"impressionUrl", $"{Url}/crossPromotion/impression?playerId={playerId}&promotionId={promotion.Id}"},
                {"adjustUrl", $"{Url}/adjust/click?promotionId={promotion.Id}"},
                {"storeUrl", promotion.StoreUrl},
            });
        }

        private bool IsKnownPlayer(ServerRequest request)
        {
            return long.TryParse(request.Field("playerId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) &&
                   _playerIds.ContainsValue(id);
        }

        private static (int, byte[], string) Json(object value)
        {
            return (200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), "application/json");
        }

        /// <summary>Query string fields plus the url-encoded form body (what WWWForm sends).</summary>
        private static Dictionary<string, string> ReadFields(HttpListenerRequest request)
        {
            var fields = new Dictionary<string, string>();
            var query = request.QueryString;
            foreach (var key in query.AllKeys.Where(k => k != null))
            {
                fields[key] = query[key];
            }

            if (!request.HasEntityBody)
            {
                return fields;
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var form = HttpUtility.ParseQueryString(body);
            foreach (var key in form.AllKeys.Where(k => k != null))
            {
                fields[key] = form[key];
            }

            return fields;
        }
    }
}
