/*
 * Checks game start-up against a test server. An online start initializes the controller, takes
 * the player id given by the server after a "/handshake" request and lands on the main menu panel.
 * Settings fetched online carry into a later offline start. The update-required popup opens only
 * when the server's minimum client version is above the client's own.
 */
using System.Linq;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanNavigation;
using Game.Scripts.Models;
using Game.Scripts.Views.Popups;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReachesInitializedWithThePlayerIdOfTheServer() => Sandbox.Run(typeof(StartTests), nameof(Online));

        public static void Online() => TestGame.Run(game =>
        {
            Assert.True(game.Scene.GameController.IsInitialized);
            Assert.Equal(1001, PanGm.PlayerId);
            Assert.Contains(game.Server.Requests, r => r.Path == "/handshake");
            Assert.Equal("MainMenuPanel", Nav.Panel.ActivePanelView.ContentType);
        });

        [Fact]
        public void OfflineStartReadsTheCachedSettings() =>
            Sandbox.Run(typeof(StartTests), nameof(OnlineWithHigherMinimum), nameof(OfflineSeesCachedMinimum));

        public static void OnlineWithHigherMinimum() => TestGame.Run(game => Assert.True(game.Scene.GameController.IsInitialized),
            configure: server => server.Settings["minClientVersion"] = 2.5);

        public static void OfflineSeesCachedMinimum() => TestGame.Run(game =>
        {
            Assert.True(game.Scene.GameController.IsInitialized);
            // The RemoteFloat default is 0f. Reading 2.5 instead shows the value came from what
            // the online run cached, since an offline start reaches no server.
            Assert.Equal(2.5f, (float)new RemoteFloat("minClientVersion", 0f));
        }, online: false);

        [Fact]
        public void UpdateRequiredPopupOpensOnlyWhenTheRemoteMinimumIsHigher()
        {
            // A minimum of 2.0 must open the popup and 0.5 must not, which places the client's own
            // version at or above 0.5 and below 2.0.
            Sandbox.Run(typeof(StartTests), nameof(UpdateRequired));
            Sandbox.Run(typeof(StartTests), nameof(NoUpdateRequired));
        }

        public static void UpdateRequired() => TestGame.Run(game =>
        {
            // The popup can open some frames after start, so frames are stepped until it is
            // active, up to 300.
            EngineHost.RunUntil(() => Nav.Popup.ActivePopupView is UpdateRequiredPopup, 300);
            var popup = Assert.IsType<UpdateRequiredPopup>(Nav.Popup.ActivePopupView);
            popup.transform.Find("OkButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(GameConfig.Instance.StoreUrl, Application.OpenedUrls.Last());
        }, configure: server => server.Settings["minClientVersion"] = 2.0);

        public static void NoUpdateRequired() => TestGame.Run(game =>
        {
            // Steps the same 300 frames the positive case allows, so a missing popup cannot just
            // be a late one.
            EngineHost.Frames(300);
            Assert.False(Nav.Popup.ActivePopupView is UpdateRequiredPopup);
        }, configure: server => server.Settings["minClientVersion"] = 0.5);
    }
}
