/*
 * Checks the game's service layer against the test server held by TestGame: stored player data and
 * stats, remote settings, tracking reports, live quality tuning, cross promotion, the file cache,
 * the download manager, timers and logging. A fact may pass several body names to Sandbox.Run.
 * Later bodies read what earlier ones left behind, such as saved stats, a saved quality or the
 * promotion already shown. Bodies that need a game use TestGame.Run, whose configure callback sets
 * up the server and whose online flag can leave it unreachable. Server traffic is checked through
 * the recorded requests, filtered by path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Dranolio.Models;
using Dranolio.Plugins.PanAd;
using Dranolio.Plugins.PanCache;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanDownloadManager;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanGameMaster.CrossPromotion;
using Dranolio.Plugins.PanGameMaster.CrossPromotion.Models;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanStats;
using Dranolio.Plugins.PanStats.Models;
using Dranolio.Plugins.Utility;
using Example;
using Game.Scripts.Models;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Player data, remote settings, reporting, live tune, cross promotion, cache, downloads, timers and logging.</summary>
    public class ServicesTests
    {
        /// <summary>
        /// A fixed UTC instant in whole seconds, so the value written as a Unix timestamp in one
        /// run compares exactly with the DateTime read back in the next.
        /// </summary>
        private static readonly DateTime SubscriptionEnd = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        /// <summary>
        /// Passes the body names, together with this type, to Sandbox.Run.
        /// </summary>
        private static void Run(params string[] bodies) => Sandbox.Run(typeof(ServicesTests), bodies);

        /// <summary>
        /// Returns an array, so counts and indexes stay fixed at the moment of the call even if
        /// more requests arrive later.
        /// </summary>
        private static ServerRequest[] Sent(TestGame game, string path) => game.Server.Requests.Where(r => r.Path == path).ToArray();

        /// <summary>
        /// Runs frames until at least count requests to the path are recorded, with 300 passed to
        /// RunUntil as its limit. Callers still assert the exact count afterwards, because this
        /// only ensures a lower bound.
        /// </summary>
        private static void WaitFor(TestGame game, string path, int count = 1) => EngineHost.RunUntil(() => Sent(game, path).Length >= count, 300);

        [Fact]
        public void PlayerDataSetInOneRunIsReadInTheNext() => Run(nameof(SetPlayerData), nameof(ReadPlayerData));

        public static void SetPlayerData() => TestGame.Run(game =>
        {
            // A fresh profile is a first session with ads on. The changes below are what
            // ReadPlayerData must find in the next run.
            Assert.True(PanPlayerData.IsFirstSession && PanPlayerData.IsAdsActive);
            PlayerData.Instance.TotalPlayCount += 2;
            PlayerData.Instance.Vibration = false;
            PlayerData.Instance.SetVipState(true, "receipt-1", SubscriptionEnd.ToUnixTimestamp());
        });

        // Offline, so no subscription re-check changes what the first run stored.
        public static void ReadPlayerData() => TestGame.Run(game =>
        {
            // In the second run the first-session flag has cleared, the play count holds the 2
            // that were added, and vibration stays off.
            Assert.Equal((false, 2, false), (PanPlayerData.IsFirstSession, PlayerData.Instance.TotalPlayCount, PlayerData.Instance.Vibration));
            // Turning VIP on marked the player as VIP, turned ads off and stored the receipt.
            Assert.Equal((true, false, "receipt-1"), (PanPlayerData.IsVip, PanPlayerData.IsAdsActive, PlayerData.Instance.Receipt));
            Assert.Equal(SubscriptionEnd, PlayerStats.Get<DateTime>(StatKeys.SubscriptionEndDate));
        }, online: false);

        [Fact]
        public void StatsClampAndRaiseChangedOnlyOnAChange() => Run(nameof(StatRules));

        public static void StatRules()
        {
            // Starts PlayerStats from the default table, so stats hold known values without a
            // running game.
            PlayerStats.Initialize(PlayerData.DefaultPlayerStats);
            var changed = new List<string>();
            PlayerStats.Changed += changed.Add;
            Assert.False(PlayerStats.Set(StatKeys.TotalPlayCount, -3)); // clamped to the minimum it already holds
            Assert.True(PlayerStats.Set(StatKeys.TotalPlayCount, 5));
            // Setting the value it already holds returns false and raises no Changed event.
            Assert.False(PlayerStats.Set(StatKeys.TotalPlayCount, 5));
            Assert.True(PlayerStats.Set(StatKeys.ReceiptPrefKey, "receipt-1"));
            // Changed fired once for each real change, in order, so the clamped -3 and the
            // repeated 5 left no entry.
            Assert.Equal(new[] {StatKeys.TotalPlayCount, StatKeys.ReceiptPrefKey}, changed);
            Assert.Equal(5, PlayerStats.Get<int>(StatKeys.TotalPlayCount));
            // Leaving VIP deletes the receipt's key behind PlayerStats' back: it reads as the default again.
            PlayerData.Instance.SetVipState(false);
            Assert.Equal(string.Empty, PlayerData.Instance.Receipt);
        }

        [Fact]
        public void RemoteVariablesReadTheHandshakeSettings() => Run(nameof(RemoteVariables));

        public static void RemoteVariables()
        {
            // These are declared outside the lambdas so the configure callback can create them
            // before the game starts, and the body can read them after the handshake.
            RemoteInt lives = null;
            RemoteFloat speed = null;
            RemoteString title = null;
            RemoteBool deeplink = null, missing = null;
            TestGame.Run(game =>
            {
                // The received values replace the defaults. The false that was sent overrides the
                // true default, while notSent keeps its default true because the server never
                // sends it.
                Assert.Equal((3, 1.5f, "Hello", false, true), ((int) lives, (float) speed, (string) title, (bool) deeplink, (bool) missing));
                // The received settings are also written to ObscuredPrefs under "settings" as JSON
                // text.
                Assert.Contains("\"lives\":3", ObscuredPrefs.GetString("settings"));
            }, configure: server =>
            {
                server.Settings["lives"] = 3;
                server.Settings["speed"] = 1.5;
                server.Settings["title"] = "Hello";
                server.Settings["isDeeplinkModeEnabled"] = false;
                // Made before the settings arrive: RemoteSettingsReceived refreshes them.
                (lives, speed, title) = (new RemoteInt("lives", 1), new RemoteFloat("speed", 1f), new RemoteString("title", "Default"));
                (deeplink, missing) = (new RemoteBool("isDeeplinkModeEnabled", true), new RemoteBool("notSent", true));
                // Until the handshake arrives, the variable reads its default of 1.
                Assert.Equal(1, (int) lives);
            });
        }

        [Fact]
        public void AHandshakeReplyWithoutSettingsFallsBackToTheCachedCopy() => Run(nameof(HandshakeWithoutSettings));

        // The reply is handed to the settings as PanGm hands it on: the copy cached from the start's handshake is used.
        public static void HandshakeWithoutSettings() => TestGame.Run(game =>
        {
            (PanGmRemoteSettings.IsInitialized, PanGmRemoteSettings.IsRemoteSettingsReceived) = (false, false);
            // Both flags are cleared first, so the callback and the received flag can only become
            // true through the reply handled below.
            var initialized = false;
            PanGmRemoteSettings.DoAfterInitialized(() => initialized = true);
            // The private handler is called by reflection with a reply that holds only "success"
            // and no settings. After five frames the callback has run, the settings count as
            // received, and lives reads 3 from the cached copy.
            typeof(PanGmRemoteSettings).GetMethod("PanGmOnInitialized", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new PanGmRemoteSettings(), new object[] {new Dictionary<string, object> {{"success", true}}});
            EngineHost.Frames(5);
            Assert.Equal((true, true, 3), (initialized, PanGmRemoteSettings.IsRemoteSettingsReceived, PanGmRemoteSettings.GetInt("lives")));
        }, configure: server => server.Settings["lives"] = 3);

        [Fact]
        public void ReportingSendsAdsSessionsAndPayments() => Run(nameof(Reporting));

        public static void Reporting() => TestGame.Run(game =>
        {
            // The ad SDK stand-in never fills, so the ad controller's answers are raised on PanAd; the second ad
            // finishes while the first report is in flight.
            Raise(nameof(PanAd.AdRequestResult), AdFormat.Interstitial, AdNetworkResult.AdFilled, "TestNetwork");
            Raise(nameof(PanAd.AdFinished), AdFormat.Interstitial, AdUserResult.Success);
            Raise(nameof(PanAd.AdFinished), AdFormat.Interstitial, AdUserResult.Success);
            // Both finish events produce a watchAd report. Each carries adType "1" for the
            // interstitial and the network named when the ad loaded.
            WaitFor(game, "/tracker/watchAd", 2);
            Assert.Equal(2, Sent(game, "/tracker/watchAd").Length);
            Assert.All(Sent(game, "/tracker/watchAd"), r => Assert.Equal(("1", "TestNetwork"), (r.Field("adType"), r.Field("adNetwork"))));
            Raise(nameof(PanAd.AdRequestResult), AdFormat.Banner, AdNetworkResult.AdFilled, "TestNetwork"); // reported on load
            WaitFor(game, "/tracker/watchAd", 3);
            // The banner's report is the third and carries adType "3".
            Assert.Equal("3", Sent(game, "/tracker/watchAd")[2].Field("adType"));

            // Sleeping one real second before the pause makes the session long enough to report a
            // duration of at least 1.
            System.Threading.Thread.Sleep(1000);
            EngineHost.SendApplicationPause(true);
            WaitFor(game, "/tracker/sessionEnd");
            Assert.True(int.Parse(Assert.Single(Sent(game, "/tracker/sessionEnd")).Field("duration")) >= 1);
            EngineHost.SendApplicationPause(false);
            EngineHost.SendApplicationPause(true); // under a second after the resume: not reported
            // Thirty frames give any second sessionEnd report time to arrive, yet exactly one was
            // sent.
            EngineHost.Frames(30);
            Assert.Single(Sent(game, "/tracker/sessionEnd"));

            // With AcceptPayments on, the answer succeeds with an expire date in the future. The
            // payment report carries the receipt, "1" for the subscription flag and the price as
            // "1.99".
            var (ok, result) = Pay("receipt-1");
            Assert.True(ok);
            Assert.True(Convert.ToInt64(result["ExpireDate"]).FromUnixTimestamp() > DateTime.UtcNow);
            var payment = Assert.Single(Sent(game, "/tracker/payment"));
            Assert.Equal(("receipt-1", "1", "1.99"), (payment.Field("receipt"), payment.Field("isSubscription"), payment.Field("price")));
        }, configure: server => server.AcceptPayments = true);

        [Fact]
        public void PaymentsAreRefusedByDefaultAndAnEmptyReceiptIsNotSent() => Run(nameof(RefusedPayment));

        public static void RefusedPayment() => TestGame.Run(game =>
        {
            // Without AcceptPayments the server refuses, and the refusal comes back in the
            // result's "message".
            var (ok, result) = Pay("receipt-1");
            Assert.Equal((false, "Payment refused"), (ok, result["message"]));
            // An empty receipt gets false and a null result without any request, so the single
            // payment report is the refused one.
            Assert.Equal((false, null), Pay(string.Empty));
            Assert.Single(Sent(game, "/tracker/payment"));
        });

        /// <summary>
        /// Invokes PanAd's private static Raise method for the named event, passing the arguments
        /// in the order that method takes them.
        /// </summary>
        private static void Raise(string name, params object[] arguments) =>
            typeof(PanAd).GetMethod("Raise" + name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, arguments);

        /// <summary>
        /// Turns the callback-based Payment call into a return value. The nullable stays null until
        /// the callback stores the answer, frames run until then, and .Value throws if no answer
        /// came within the limit.
        /// </summary>
        private static (bool, Dictionary<string, object>) Pay(string receipt)
        {
            (bool, Dictionary<string, object>)? answer = null;
            PanGm.Reporting.Payment(GameConfig.Instance.GameId, true, receipt, true, 1.99m, "USD", (ok, result) => answer = (ok, result));
            EngineHost.RunUntil(() => answer.HasValue, 300);
            return answer.Value;
        }

        [Fact]
        public void LiveTuneAppliesTheRemoteQuality() => Run(nameof(RemoteQuality));

        public static void RemoteQuality() => TestGame.Run(game =>
        {
            EngineHost.Frames(5);
            // The arithmetic: 1080 × 13/18 is exactly 780, and 1920 × 13/18 is 1386.67, which
            // shows as 1387.
            Assert.Equal((780, 1387), (Screen.width, Screen.height)); // quality 5 of 10: 13/18 of 1080x1920
            // When the server gives a quality, no performance report is sent.
            Assert.Empty(Sent(game, "/tracker/performance"));
        }, configure: server => server.QualitySetting = 5);

        [Fact]
        public void LiveTuneGoingBackAndStayingFinishesOnceAndIsKeptForTheNextRun() => Run(nameof(QuickTuneAndSnapshots), nameof(SavedQuality));

        public static void QuickTuneAndSnapshots() => TestGame.Run(game =>
        {
            var completed = new List<double>();
            PanGm.LiveTune.TuningCompleted += (quality, fps) => completed.Add(quality);
            // With no quality from the server, tuning runs. Frames last 1/30 s until the width
            // leaves 1080, and the quick tune lands on quality 6, which is 840 wide, or 14/18 of
            // 1080.
            EngineHost.RunUntil(() => Screen.width != 1080, 300, 1f / 30); // quick tune at 30 FPS: quality 6
            Assert.Equal(840, Screen.width);
            Snapshot(50); // better: one step lower, quality 5
            Assert.Equal(780, Screen.width);
            Snapshot(45); // a little worse: go back to 6 and stay
            // Going back to 6 finishes tuning, and the one performance report arrives.
            WaitFor(game, "/tracker/performance");
            EngineHost.Frames(30);
            // Quality 6 is saved under "qualitySetting", and TuningCompleted fired exactly once,
            // with 6.
            Assert.Equal((840, 6), (Screen.width, PlayerPrefs.GetInt("qualitySetting")));
            Assert.Equal(new double[] {6}, completed);
            var report = Assert.Single(Sent(game, "/tracker/performance"));
            // The report names the final quality 6 together with a finalFps of 50.
            Assert.Equal(("6", "50"), (report.Field("qualitySetting"), report.Field("finalFps")));
        }, configure: server => server.QualitySetting = null);

        public static void SavedQuality() => TestGame.Run(game =>
        {
            EngineHost.Frames(5);
            Assert.Equal((840, true), (Screen.width, PanGm.LiveTune.IsTuningCompleted)); // the saved 6 wins over the server's 10
        });

        /// <summary>
        /// Takes a snapshot, runs two seconds of frames of length 1/fps so the measured rate equals
        /// fps, then has LiveTune judge the result. For example, Snapshot(50) runs 100 frames of
        /// 0.02 s.
        /// </summary>
        private static void Snapshot(int fps)
        {
            PanGm.LiveTune.TakeSnapshot(1);
            EngineHost.Frames(fps * 2, 1f / fps);
            PanGm.LiveTune.ApplyResult();
        }

        [Fact]
        public void CrossPromotionIsShownClickedAndNotOfferedAgain() => Run(nameof(FirstPromotion), nameof(NextPromotion));

        public static void FirstPromotion() => TestGame.Run(game =>
        {
            var element = game.Scene.CrossPromotion;
            // The first play button is read from the element's private field through Scene.Get.
            var play = Scene.Get<Button[]>(element, "_playButtons")[0];
            // Once the promotion is visible, its container is active, it shows the server's first
            // game, and its video is cached as PanCrossPromo/1.mp4 under the temporary cache path.
            EngineHost.RunUntil(() => PanGmCrossPromotion.IsCrossPromotionVisible, 300);
            Assert.True(Scene.Get<GameObject>(element, "_container").activeSelf);
            Assert.Equal("Other Game", Scene.Get<Text>(element, "_gameNameText").text);
            Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "PanCrossPromo", "1.mp4")));
            WaitFor(game, "/crossPromotion/impression");

            // The click disables the button until the store URL has been opened, then enables it
            // again. The click is reported once to each click path.
            play.onClick.Invoke();
            Assert.False(play.interactable);
            EngineHost.RunUntil(() => Application.OpenedUrls.Contains(game.Server.Promotions[0].StoreUrl), 300);
            Assert.True(play.interactable);
            Assert.Equal((1, 1), (Sent(game, "/crossPromotion/click").Length, Sent(game, "/adjust/click").Length));
        });

        public static void NextPromotion() => TestGame.Run(game =>
        {
            var element = game.Scene.CrossPromotion;
            EngineHost.RunUntil(() => PanGmCrossPromotion.IsCrossPromotionVisible, 300);
            // The single promotion request tells the server what was already shown, with "1" for
            // both fields, and the answer is the added second promotion.
            var request = Assert.Single(Sent(game, "/crossPromotion/getPromotion"));
            Assert.Equal(("1", "1"), (request.Field("shownPromotions"), request.Field("lastPromotionId")));
            Assert.Equal("Second Game", Scene.Get<Text>(element, "_gameNameText").text);

            PanPlayerData.IsAdsActive = false; // as VIP does
            // Turning ads off hides the container and clears the visible flag.
            Assert.False(Scene.Get<GameObject>(element, "_container").activeSelf || PanGmCrossPromotion.IsCrossPromotionVisible);
        }, configure: server => server.Promotions.Add(new Promotion {Id = "2", GameId = "8", GameName = "Second Game", StoreUrl = "https://example.com/2"}));

        [Fact]
        public void WithNoPromotionNoPlayButtonIsOnScreen() => Run(nameof(NoPromotion));

        public static void NoPromotion() => TestGame.Run(game =>
        {
            var element = game.Scene.CrossPromotion;
            // After the request, 60 frames let the empty answer take effect: no play button is in
            // the hierarchy and the mask button is not interactable.
            WaitFor(game, "/crossPromotion/getPromotion");
            EngineHost.Frames(60);
            Assert.False(Scene.Get<Button[]>(element, "_playButtons")[0].gameObject.activeInHierarchy);
            Assert.False(Scene.Get<Button>(element, "_maskButton").interactable);
        }, configure: server => server.Promotions.Clear());

        [Fact]
        public void APromotionWhoseVideoFailedIsDownloadedWhenCachedAgain() => Run(nameof(FailedPromotionVideo));

        public static void FailedPromotionVideo() => TestGame.Run(game =>
        {
            WaitFor(game, "/crossPromotion/getPromotion");
            // The data describes promotion 1, with its video URL on the test server, which serves
            // no promotions yet.
            var info = new Dictionary<string, object> {{"id", "1"}, {"gameId", "7"}, {"gameName", "Other Game"}, {"videoUrl", game.Server.Url + "/videos/1.mp4"},
                {"impressionUrl", game.Server.Url + "/crossPromotion/impression"}, {"adjustUrl", game.Server.Url + "/adjust/click"}, {"storeUrl", "https://example.com/1"}};
            var paths = new List<string>();
            // The first caching runs while the video cannot be fetched, so the callback receives a
            // null local path.
            CrossPromoCacheManager.CacheCrossPromotion(new CrossPromotionData(info), data => paths.Add(data.CachedVideoLocalPath)).StartCoroutine();
            EngineHost.RunUntil(() => paths.Count == 1, 300);
            game.Server.Promotions.Add(new Promotion {Id = "1", GameId = "7", GameName = "Other Game", StoreUrl = "https://example.com/1"}); // its video is served from now on
            // Caching the same data again after the server has the promotion downloads the video
            // instead of repeating the failure.
            CrossPromoCacheManager.CacheCrossPromotion(new CrossPromotionData(info), data => paths.Add(data.CachedVideoLocalPath)).StartCoroutine();
            EngineHost.RunUntil(() => paths.Count == 2, 300);
            Assert.Null(paths[0]);
            Assert.True(File.Exists(paths[1]));
        }, configure: server => server.Promotions.Clear());

        [Fact]
        public void CacheWritesMovesAndDeletesUnderTheTemporaryCachePath() => Run(nameof(Cache));

        public static void Cache()
        {
            var cache = Singleton<PanCache>.Instance;
            // The slash in the file name becomes a subfolder under the named folder. GetFullPath
            // normalises the separators before the comparison.
            var path = cache.WriteFile("Ads", "v/1.mp4", new byte[] {1, 2, 3});
            Assert.Equal(Path.Combine(Application.temporaryCachePath, "Ads", "v", "1.mp4"), Path.GetFullPath(path));
            Assert.Equal(path, Assert.Single(cache.GetAllFilesFromCache(cache.GetFolderPath("Ads"))));
            // Moving renames v/1.mp4 in Ads to "old" in Recycle, so only the target exists
            // afterwards.
            cache.MoveFile("Ads", "v/1.mp4", "Recycle", "old");
            Assert.Equal((false, true), (cache.DoesFileExist("Ads", "v/1.mp4"), cache.DoesFileExist("Recycle", "old")));
            // DeleteDirectory removes the whole folder along with its contents.
            cache.DeleteDirectory("Recycle");
            Assert.False(Directory.Exists(cache.GetFolderPath("Recycle")));
        }

        // A text, a PNG (4x2) and bytes (an asset bundle) served with their Content-Type.
        private static void ServeFiles(GameServer server)
        {
            server.Files["/a.json"] = ("application/json", Encoding.UTF8.GetBytes("{\"a\":1}"));
            server.Files["/b.png"] = ("image/png", new byte[] {0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 4, 0, 0, 0, 2, 8, 6, 0, 0, 0});
            server.Files["/c.bundle"] = ("application/octet-stream", Encoding.ASCII.GetBytes("UnityFS-bundle"));
        }

        private static PanDownloadRequest Request(TestGame game, string path) => new PanDownloadRequest(new Uri(game.Server.Url + path), 1, 100);

        [Fact]
        public void DownloadsAreTypedByContentTypeWithProgressUpToOne() => Run(nameof(Downloads));

        public static void Downloads() => TestGame.Run(game =>
        {
            var manager = new GameObject("Downloads").AddComponent<PanDownloadManager>();
            var requests = new[] {Request(game, "/a.json"), Request(game, "/b.png"), Request(game, "/c.bundle")};
            var progress = new List<(float File, float Total)>();
            // Each callback records that file's own progress alongside the manager's total at the
            // same moment.
            foreach (var request in requests) request.DownloadProgressCallback = p => progress.Add((p, manager.GetTotalDownloadProgress()));
            var completed = new List<PanDownloadRequest>();
            manager.DownloadCompleted += (request, file) => completed.Add(request);
            Dictionary<PanDownloadRequest, PanDownloadedFile> files = null;
            manager.AllDownloadsAreCompleted += all => files = all;

            // DownloadFiles returns true for the accepted batch. Frames then run until
            // AllDownloadsAreCompleted hands over the map from request to file.
            Assert.True(manager.DownloadFiles(requests.ToList()));
            EngineHost.RunUntil(() => files != null, 300);
            // DownloadCompleted fired once per file, in the order the requests were given.
            Assert.Equal(requests, completed);
            Assert.Equal("{\"a\":1}", Assert.IsType<PanDownloadedText>(files[requests[0]]).Text);
            var texture = Assert.IsType<PanDownloadedTexture2D>(files[requests[1]]).Texture2D;
            Assert.Equal((4, 2), (texture.width, texture.height));
            Assert.Equal(FileTypes.AssetBundle, files[requests[2]].FileType);
            // A file in flight reports its progress too: the total never falls, stays within 0..1 and ends each file at its share.
            Assert.Equal(new[] {1 / 3f, 2 / 3f, 1f}, progress.Where(p => p.File == 1f).Select(p => p.Total));
            // Sorting the totals must leave their order unchanged, so the total never falls. With
            // three equal shares, the finished files bring it to 1/3, 2/3 and then 1.
            Assert.Equal(progress.Select(p => p.Total).OrderBy(t => t), progress.Select(p => p.Total));
            Assert.All(progress, p => Assert.InRange(p.Total, 0f, 1f));
            Assert.Equal(1f, manager.GetTotalDownloadProgress());
        }, configure: ServeFiles);

        [Fact]
        public void AMissingFileIsRetriedThenDroppedWithConnectionLost() => Run(nameof(MissingDownload));

        public static void MissingDownload() => TestGame.Run(game =>
        {
            var manager = new GameObject("Downloads").AddComponent<PanDownloadManager>();
            // With MaxTryCount at 1 the server sees two requests for the missing file.
            // ConnectionLost is raised once, and completion arrives with a null file.
            manager.MaxTryCount = 1;
            var (lost, completed) = (0, new List<PanDownloadedFile>());
            manager.ConnectionLost += () => lost++;
            manager.DownloadCompleted += (request, file) => completed.Add(file);
            manager.DownloadFile(Request(game, "/missing.png"));
            EngineHost.RunUntil(() => completed.Count == 1, 300);
            Assert.Equal((2, 1, null), (Sent(game, "/missing.png").Length, lost, completed[0]));
        });

        [Fact]
        public void AStalledDownloadTimesOutAndItsRetryDownloadsTheFile() => Run(nameof(StalledDownload));

        // A server that sends the first connection the headers and half of a 10-byte body, then nothing more, and
        // the next ones the whole body.
        public static void StalledDownload()
        {
            // Port 0 lets the system pick a free loopback port, which is read back from
            // LocalEndpoint for the URL.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var connections = new List<TcpClient>();
            // The accept loop runs on a background task. Stopping the listener makes
            // AcceptTcpClient throw a SocketException, which ends the loop.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        lock (connections) connections.Add(client);
                        var stream = client.GetStream();
                        // The request is read once and discarded; only the answer matters.
                        _ = stream.Read(new byte[4096], 0, 4096);
                        var answer = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: 10\r\n\r\n{\"a\":\"12\"}";
                        // The first connection gets the answer without its last five characters:
                        // the headers and 5 of the 10 body bytes declared by Content-Length, so
                        // that download stalls.
                        var bytes = Encoding.ASCII.GetBytes(connections.Count == 1 ? answer.Substring(0, answer.Length - 5) : answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (SocketException)
                {
                }
            });
            try
            {
                var manager = new GameObject("Downloads").AddComponent<PanDownloadManager>();
                (manager.TimeoutDuration, manager.MaxTryCount) = (0.2f, 1);
                var (lost, completed) = (0, new List<PanDownloadedFile>());
                manager.ConnectionLost += () => lost++;
                manager.DownloadCompleted += (request, file) => completed.Add(file);
                manager.DownloadFile(new PanDownloadRequest(new Uri($"http://127.0.0.1:{((IPEndPoint) listener.LocalEndpoint).Port}/a.json"), 1, 10));
                EngineHost.RunUntil(() => completed.Count == 1, 600);
                lock (connections) Assert.Equal((2, 0, 1), (connections.Count, lost, completed.Count));
                Assert.Equal("{\"a\":\"12\"}", Assert.IsType<PanDownloadedText>(completed[0]).Text);
            }
            finally
            {
                // Stopping the listener ends the accept loop, and every accepted connection is
                // disposed even when an assertion fails.
                listener.Stop();
                lock (connections) connections.ForEach(c => c.Dispose());
            }
        }

        [Fact]
        public void TimersRunOncePerKeyAndReportWhetherTheyWereStopped() => Run(nameof(Timers));

        public static void Timers()
        {
            var log = new List<string>();
            // open gates the condition action until it is set after the first frames.
            var open = false;
            ((Action) (() => log.Add("time"))).DoAfterGivenTime(1f, "timer");
            ((Action) (() => log.Add("same key"))).DoAfterGivenTime(0.1f, "timer");
            ((Action) (() => log.Add("condition"))).DoAfterCondition(() => open);
            ((Action) (() => log.Add("fixed"))).DoAfterFixedUpdate();
            // Records each "wait" or "stop" coroutine's label with the stopped flag it reports
            // when it finishes.
            var finished = new List<(string, bool)>();
            Frames(100).StartCoroutine("wait", false, stopped => finished.Add(("first", stopped)));
            Frames(3).StartCoroutine("wait", true, stopped => finished.Add(("override", stopped)));
            Frames(100).StartCoroutine("stop", false, stopped => finished.Add(("stop", stopped)));

            // After two frames only the fixed-update action has run. The 0.1 s "same key" timer
            // never runs at all, because the "timer" key was already taken.
            EngineHost.Frames(2);
            Assert.Equal(new[] {"fixed"}, log);
            // Stopping by key works from any coroutine; Frames(0) is only the receiver for the
            // extension call.
            Frames(0).StopCoroutine("stop");
            open = true;
            EngineHost.Frames(70);
            Assert.Equal(new[] {"fixed", "condition", "time"}, log);
            // The first "wait" was replaced by the overriding one and reports stopped, as does
            // "stop". The override runs its three frames and ends unstopped.
            Assert.Equal(new[] {("first", true), ("stop", true), ("override", false)}, finished);
        }

        private static IEnumerator Frames(int count)
        {
            // Yields null once per frame. A count of 0 ends at once.
            for (var i = 0; i < count; i++) yield return null;
        }

        [Fact]
        public void LogLevelsFilterWhatIsLoggedAndBreadcrumbed() => Run(nameof(Logging));

        public static void Logging()
        {
            // Debug mode is switched on before the game starts, so its loggers write debug lines.
            PanLog.IsDebugModeOn = true;
            TestGame.Run(game =>
            {
                EngineHost.RunUntil(() => PanGmCrossPromotion.IsCrossPromotionVisible, 300);
                // Loggers at Debug (PanGm: no breadcrumbs), Info (cross promotion), Warning (its cache: Info dropped).
                Assert.Contains("[Warning] [DEBUG] [PanGm] : Sending HANDSHAKE request", Debug.Logs);
                Assert.Contains("[PanGmCrossPromotion] : Cross promotion is ready: 1", Fabric.Crashlytics.Crashlytics.Logs);
                Assert.DoesNotContain(Fabric.Crashlytics.Crashlytics.Logs, line => line.Contains("HANDSHAKE"));
                Assert.DoesNotContain(Debug.Logs, line => line.Contains("Cache Manager initialized"));
            });
        }
    }
}
