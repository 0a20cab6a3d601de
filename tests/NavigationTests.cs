/*
 * Exercises the navigation plugin's panel, popup and overlay managers on the example game through
 * Nav. Each [Fact] runs one static body with Sandbox.Run. Run first waits for the first session's
 * loading overlay to close, so every body starts on MainMenuPanel with no overlay. Bodies add
 * panels and popups at run time, register popups by name or by params, step frames with
 * EngineHost, and read or write private fields through Scene.Get and Scene.Set. Popup order is
 * observed through Record, and CloseAll drains whatever keeps opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dranolio.Controllers;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanNavigation.Models;
using Example;
using Game.Scripts.Models;
using Game.Scripts.Models.NavParams;
using Game.Scripts.Views.Elements;
using Game.Scripts.Views.Overlays;
using Game.Scripts.Views.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// A panel that reports its close as the demo MyPanel does, and plays animations after opening until the test
        /// finishes them (no panel of the game does).
        /// </summary>
        public class AnimatedPanel : PanelView, IPanelAnimationsHandler
        {
            /// <summary>
            /// While true, IsAnimationsFinished reports false, and popups stay waiting. Popups
            /// shows that nothing opens until Finish.
            /// </summary>
            public bool Animating;

            public event Action<bool> AllAnimationsFinished;

            public bool IsAnimationsFinished() => !Animating;

            public void Finish()
            {
                // The flag is cleared before the event is raised, so a handler that calls
                // IsAnimationsFinished already gets true.
                Animating = false;
                AllAnimationsFinished?.Invoke(false);
            }

            protected override void Close()
            {
                base.Close();
                // Calling OnClosed right after the base close tells the panel manager the close is
                // done, so the next panel can open.
                OnClosed();
            }

            public static AnimatedPanel Add(bool animating, string name = "OtherPanel")
            {
                var panel = Scene.View<AnimatedPanel>(name);
                // Animating is set before AddDefinition, so the panel is never registered with the
                // default flag.
                panel.Animating = animating;
                Nav.Panel.AddDefinition(name, panel);
                return panel;
            }
        }

        /// <summary>An async popup whose check reads its params, as the subscription popup's does.</summary>
        public class CheckedAsyncPopup : AsyncPopupView
        {
            /// <summary>
            /// The popup opens only when ShowLoadingOverlay is true. AsyncPlainParams relies on the
            /// params the manager builds from plain PopupParams having it set.
            /// </summary>
            protected override bool CheckRequiredConditions(AsyncPopupParams asyncPopupParams) => asyncPopupParams.ShowLoadingOverlay;
        }

        /// <summary>The example's game, once the first session's loading overlay has closed.</summary>
        private static void Run(Action<TestGame> test) => TestGame.Run(game =>
        {
            // The result is not asserted, so a body starts even if the overlay has not closed
            // within the default wait.
            EngineHost.RunUntil(() => Nav.Overlay.ActiveOverlayView == null);
            test(game);
        });

        /// <summary>One back key press: down for a frame, then released.</summary>
        private static void PressBack()
        {
            // The key is held for exactly one frame so the game sees one press. Each PressBack is
            // a separate press.
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frame();
            Input.SetKey(KeyCode.Escape, false);
        }

        /// <summary>The content types of the popups as they finish opening.</summary>
        private static List<string> Record()
        {
            var opened = new List<string>();
            // The handler stays subscribed for the rest of the body, so the list keeps growing
            // across later registrations.
            Nav.Popup.Opened += opened.Add;
            return opened;
        }

        /// <summary>Closes the open popup and each next one as it opens, until none opens within two seconds.</summary>
        private static void CloseAll(List<string> opened)
        {
            // seen is updated only after each close, so every wait is for an opening beyond those
            // already handled. With three waiting popups it waits for a count above 0, then 1,
            // then 2, and it ends when a wait of 120 frames times out.
            for (var seen = 0; EngineHost.RunUntil(() => opened.Count > seen, 120); seen = opened.Count)
            {
                Nav.Popup.Close();
            }
        }

        [Fact]
        public void PanelsChangeWithNoneCrossfadeAndSlideWhilePopupsWait() => Sandbox.Run(typeof(NavigationTests), nameof(Panels));

        public static void Panels() => Run(game =>
        {
            var other = AnimatedPanel.Add(false);
            AnimatedPanel.Add(false, "ThirdPanel");
            var opened = new List<string>();
            // Each panel is recorded with "+popup" if a popup was active as it finished opening.
            // The final list has none.
            Nav.Panel.Opened += type => opened.Add(type + (Nav.Popup.ActivePopupView == null ? "" : "+popup"));
            // A panel is open, so only ChangePanel may replace it.
            Assert.Null(Nav.Panel.Open("OtherPanel"));

            // The popup registered during the slide is closed with CloseNow before the crossfade,
            // so the crossfade's panel opens with no popup.
            Nav.Panel.ChangePanel("OtherPanel", PanelTransitionType.Slide);
            Nav.Popup.Register("MyPopup");
            EngineHost.RunUntil(() => Nav.Popup.ActivePopupView != null);
            Nav.Popup.CloseNow();
            Nav.Panel.ChangePanel("MainMenuPanel", PanelTransitionType.Crossfade);
            EngineHost.RunUntil(() => opened.Count == 2);
            // The fade image used by the crossfade is turned off once the change completes.
            Assert.False(Nav.Panel.FadeInOutBackgroundImage.gameObject.activeSelf);
            // No transition type is given, so this change uses the default.
            Nav.Panel.ChangePanel("ThirdPanel");
            EngineHost.RunUntil(() => opened.Count == 3);

            Assert.Equal(new[] { "OtherPanel", "MainMenuPanel", "ThirdPanel" }, opened);
            // PreviousPanelView holds only the panel just left, and it is hidden. OtherPanel from
            // two changes back is hidden too, and only the active panel shows.
            Assert.Equal("MainMenuPanel", Nav.Panel.PreviousPanelView.ContentType);
            Assert.False(Nav.Panel.PreviousPanelView.gameObject.activeSelf);
            Assert.False(other.gameObject.activeSelf);
            Assert.True(Nav.Panel.ActivePanelView.gameObject.activeSelf);
        });

        [Fact]
        public void PopupsWaitForThePanelAnimationsAndOpenOneAfterAnother() => Sandbox.Run(typeof(NavigationTests), nameof(Popups));

        public static void Popups() => Run(game =>
        {
            var panel = AnimatedPanel.Add(true);
            Nav.Panel.ChangePanel("OtherPanel");
            // ShouldOpenPopup is true here, yet the 60 frames below open nothing while the panel
            // is still animating.
            EngineHost.RunUntil(() => Nav.Panel.ActivePanelView == panel && Nav.Popup.ShouldOpenPopup);
            var opened = Record();
            Nav.Popup.Register("MyPopup");
            Nav.Popup.Register(new AsyncPopupParams("MyAsyncPopup"));
            EngineHost.Frames(60);
            Assert.Empty(opened);

            // Finishing the animations lets the queue move: the plain popup opens first, with the
            // popup background shown.
            panel.Finish();
            EngineHost.RunUntil(() => opened.Count == 1);
            Assert.True(Nav.Popup.BackgroundImage.gameObject.activeSelf);
            Nav.Popup.ActivePopupView.CloseButton.onClick.Invoke();

            // The async popup loads behind the loading overlay and shows once its content is there.
            var async = Nav.Popup.GetPopupView("MyAsyncPopup");
            EngineHost.RunUntil(() => Nav.Overlay.ActiveOverlayView is LoadingOverlay);
            Assert.False(async.gameObject.activeSelf);
            // Setting the private _isInitialized marks the async popup's content as loaded. The
            // popup then replaces the loading overlay and opens second.
            Scene.Set(async, "_isInitialized", true);
            EngineHost.RunUntil(() => opened.Count == 2);
            Assert.Equal(new[] { "MyPopup", "MyAsyncPopup" }, opened);
            Assert.Null(Nav.Overlay.ActiveOverlayView);
            Assert.True(async.gameObject.activeSelf);

            Nav.Popup.Close();
            // The background stays while popups are open and hides only after the last one closes.
            EngineHost.RunUntil(() => !Nav.Popup.BackgroundImage.gameObject.activeSelf);
            Assert.Null(Nav.Popup.ActivePopupView);
        });

        [Fact]
        public void OverlaysShowOneAtATimeAndNoInternetClosesWhenTheServerAnswersAgain() => Sandbox.Run(typeof(NavigationTests), nameof(Overlays));

        public static void Overlays() => Run(game =>
        {
            var myOverlay = Nav.Overlay.Open("MyOverlay");
            Assert.NotNull(myOverlay);
            Assert.True(Nav.Overlay.BackgroundImage.gameObject.activeSelf);
            // Only one overlay at a time: Open returns null while MyOverlay is active.
            Assert.Null(Nav.Overlay.Open("LoadingOverlay"));

            // CloseAndDo runs its action only once MyOverlay has closed, so NoInternetOverlay can
            // open.
            Nav.Overlay.CloseAndDo(() => Nav.Overlay.Open("NoInternetOverlay"));
            EngineHost.RunUntil(() => Nav.Overlay.ActiveOverlayView is NoInternetOverlay);
            Assert.False(myOverlay.gameObject.activeSelf);

            // An address where nothing answers makes the connection check fail. HasConnection goes
            // false within 1200 frames while the overlay stays.
            Environment.SetEnvironmentVariable("PAN_SERVER_URL", "http://127.0.0.1:1");
            EngineHost.RunUntil(() => !InternetConnectionController.HasConnection, 1200);
            Assert.IsType<NoInternetOverlay>(Nav.Overlay.ActiveOverlayView);

            // With the server address restored, a later check succeeds and NoInternetOverlay
            // closes by itself.
            Environment.SetEnvironmentVariable("PAN_SERVER_URL", game.Server.Url);
            EngineHost.RunUntil(() => Nav.Overlay.ActiveOverlayView == null, 1200);
            Assert.Equal("NoInternetOverlay", Nav.Overlay.PreviousOverlayView.ContentType);
            Assert.False(Nav.Overlay.BackgroundImage.gameObject.activeSelf);
        });

        [Fact]
        public void BackKeyClosesOnlyThePopupThenLeavesThePanelThenQuitsOnASecondPress() => Sandbox.Run(typeof(NavigationTests), nameof(BackKey));

        public static void BackKey() => Run(game =>
        {
            var other = AnimatedPanel.Add(false);
            Nav.Panel.ChangePanel("OtherPanel");
            EngineHost.RunUntil(() => Nav.Panel.ActivePanelView == other);
            Nav.Popup.Register("MyPopup");
            // The popup is awaited until its close button is active, since back does not close a
            // popup without one (see GeneralInformation).
            EngineHost.RunUntil(() => Nav.Popup.ActivePopupView != null && Nav.Popup.ActivePopupView.CloseButton.gameObject.activeSelf);

            // The first press closes only the popup. OtherPanel stays active and shown.
            PressBack();
            EngineHost.Frames(60);
            Assert.Null(Nav.Popup.ActivePopupView);
            Assert.Same(other, Nav.Panel.ActivePanelView);
            Assert.True(other.gameObject.activeSelf);

            // The next press leaves OtherPanel for MainMenuPanel. There, one press does not
            // request quitting, and the following one does.
            PressBack();
            EngineHost.RunUntil(() => Nav.Panel.ActivePanelView != null && Nav.Panel.ActivePanelView.ContentType == "MainMenuPanel");
            PressBack();
            Assert.False(Application.QuitRequested);
            PressBack();
            Assert.True(Application.QuitRequested);
        });

        [Fact]
        public void GeneralInformationPopupShowsItsContentAndAClosableOneAfterANonClosableHasItsCloseButton() =>
            Sandbox.Run(typeof(NavigationTests), nameof(GeneralInformation));

        public static void GeneralInformation() => Run(game =>
        {
            var popup = (GeneralInformationPopup)Nav.Popup.GetPopupView("GeneralInfoPopup");
            var closeButton = popup.CloseButton;
            // _buttons is the popup's private pool of button elements. The params fill the first
            // ones and hide the rest, as buttons[2] shows.
            var buttons = Scene.Get<List<CustomizableButtonElement>>(popup, "_buttons");
            // Only the sprite's identity is compared later, so a one-pixel rectangle is enough.
            var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            var clicks = 0;
            var opened = Record();
            // The third argument false gives a popup whose close button is hidden.
            Nav.Popup.Register(new GeneralInformationPopupParams("Title", sprite, false,
                new CustomizableButtonParams("Yes", Color.green, () => clicks++),
                new CustomizableButtonParams("No", Color.red, () => Nav.Popup.Close())));
            EngineHost.RunUntil(() => opened.Count == 1);
            Assert.Equal("Title", Scene.Get<Text>(popup, "_title").text);
            Assert.Same(sprite, Scene.Get<Image>(popup, "_icon").sprite);
            Assert.Equal(new[] { "Yes", "No" }, buttons.Take(2).Select(b => b.Text));
            Assert.Equal(Color.red, buttons[1].Color);
            Assert.False(buttons[2].gameObject.activeSelf);
            Assert.False(closeButton.gameObject.activeSelf);

            // Without a close button the back key leaves it open.
            PressBack();
            EngineHost.Frames(30);
            Assert.Same(popup, Nav.Popup.ActivePopupView);
            // Yes counts a click and leaves the popup open, and No closes it through
            // Nav.Popup.Close.
            buttons[0].Button.onClick.Invoke();
            buttons[1].Button.onClick.Invoke();
            EngineHost.RunUntil(() => Nav.Popup.ActivePopupView == null);
            Assert.Equal(1, clicks);

            // The same view is reused, so this show must undo the previous one. The close button
            // returns, and the empty title, null icon and missing buttons are hidden.
            Nav.Popup.Register(new GeneralInformationPopupParams("", null, true));
            EngineHost.RunUntil(() => opened.Count == 2);
            Assert.True(closeButton.gameObject.activeSelf);
            Assert.False(Scene.Get<Text>(popup, "_title").gameObject.activeSelf);
            Assert.False(Scene.Get<Image>(popup, "_icon").gameObject.activeSelf);
            Assert.All(buttons, b => Assert.False(b.gameObject.activeSelf));
            // The hidden first button is still invoked, but its earlier callback was removed, so
            // clicks stays at 1.
            buttons[0].Button.onClick.Invoke();
            Assert.Equal(1, clicks);
            closeButton.onClick.Invoke();
            EngineHost.RunUntil(() => Nav.Popup.ActivePopupView == null);
            Assert.Null(Nav.Popup.ActivePopupView);
        });

        [Fact]
        public void QueuedPopupsKeepTheirOrderAndAStackedOneGoesFirst() => Sandbox.Run(typeof(NavigationTests), nameof(QueueAndStack));

        public static void QueueAndStack() => Run(game =>
        {
            var opened = Record();
            // All three are registered in the same frame before any opens. The stacked MyPopup
            // goes ahead even of the first-registered popup, and the queued one stays last.
            Nav.Popup.Register(new GeneralInformationPopupParams("", null, true));
            Nav.Popup.Register("UpdateRequiredPopup", NavigationType.Queue);
            Nav.Popup.Register("MyPopup", NavigationType.Stack);
            CloseAll(opened);
            Assert.Equal(new[] { "MyPopup", "GeneralInfoPopup", "UpdateRequiredPopup" }, opened);
        });

        [Fact]
        public void BlacklistedPopupWaitsWhileAnAllowedOneOpensUntilThePanelChanges() => Sandbox.Run(typeof(NavigationTests), nameof(Blacklist));

        public static void Blacklist() => Run(game =>
        {
            // With MainMenuPanel mapped to a list naming GeneralInfoPopup, only that popup opens
            // on this panel, while MyPopup is held back.
            Scene.Get<PopupManager.PanelBlackListDictionary>(Nav.Popup, "_panelBlackListDictionary")
                 .Add("MainMenuPanel", new PopupManager.ListContainer("GeneralInfoPopup"));
            var opened = Record();
            Nav.Popup.Register("MyPopup", NavigationType.Queue);
            EngineHost.Frames(60);
            Assert.Empty(opened);

            Nav.Popup.Register(new GeneralInformationPopupParams("", null, true));
            CloseAll(opened);
            Assert.Equal(new[] { "GeneralInfoPopup" }, opened);

            // OtherPanel has no entry in the dictionary, so changing to it releases the held
            // MyPopup.
            AnimatedPanel.Add(false);
            Nav.Panel.ChangePanel("OtherPanel");
            CloseAll(opened);
            Assert.Equal(new[] { "GeneralInfoPopup", "MyPopup" }, opened);
        });

        [Fact]
        public void NoDuplicateListRefusesAListedPopupThatIsWaitingOrOpen() => Sandbox.Run(typeof(NavigationTests), nameof(NoDuplicate));

        public static void NoDuplicate() => Run(game =>
        {
            // Only MyPopup is in the private _noDuplicateList, so both GeneralInfoPopup
            // registrations are accepted.
            Scene.Get<PopupManager.ListContainer>(Nav.Popup, "_noDuplicateList").List.Add("MyPopup");
            var opened = Record();
            Nav.Popup.Register(new GeneralInformationPopupParams("", null, true));
            Nav.Popup.Register("MyPopup", NavigationType.Queue);
            // Refused, because the first MyPopup is still waiting.
            Nav.Popup.Register("MyPopup", NavigationType.Queue);
            Nav.Popup.Register(new GeneralInformationPopupParams("", null, true));
            EngineHost.RunUntil(() => opened.Count == 1);
            Nav.Popup.Close();
            EngineHost.RunUntil(() => opened.Count == 2);
            // Refused, because MyPopup is open at this point. That leaves one MyPopup between the
            // two GeneralInfoPopups.
            Nav.Popup.Register("MyPopup", NavigationType.Queue);
            CloseAll(opened);
            Assert.Equal(new[] { "GeneralInfoPopup", "MyPopup", "GeneralInfoPopup" }, opened);
        });

        [Fact]
        public void AsyncPopupGivesUpAtItsTimeoutAndStaysShutWhenItsContentArrivesLate() => Sandbox.Run(typeof(NavigationTests), nameof(AsyncTimeout));

        public static void AsyncTimeout() => Run(game =>
        {
            var opened = Record();
            // Timeout 1, which the 1100 ms sleep below outlasts.
            Nav.Popup.Register(new AsyncPopupParams("MyAsyncPopup", 1));
            EngineHost.RunUntil(() => Nav.Overlay.ActiveOverlayView is LoadingOverlay);
            // The timeout counts real time.
            Thread.Sleep(1100);
            EngineHost.RunUntil(() => Nav.Popup.ActivePopupView == null);
            Assert.Null(Nav.Overlay.ActiveOverlayView);

            // Content that arrives after the timeout does not open the popup. It stays inactive
            // and Opened never fires.
            Scene.Set(Nav.Popup.GetPopupView("MyAsyncPopup"), "_isInitialized", true);
            EngineHost.Frames(60);
            Assert.Empty(opened);
            Assert.False(Nav.Popup.GetPopupView("MyAsyncPopup").gameObject.activeSelf);
        });

        [Fact]
        public void AsyncPopupOpenedWithPlainParamsHandsThemToItsCheckAndCallsBack() => Sandbox.Run(typeof(NavigationTests), nameof(AsyncPlainParams));

        public static void AsyncPlainParams() => Run(game =>
        {
            // AddDefinition makes the new view available under that content type before it is
            // registered.
            Nav.Popup.AddDefinition("CheckedAsyncPopup", Scene.View<CheckedAsyncPopup>("CheckedAsyncPopup"));
            var calls = new List<string>();
            // Plain PopupParams for an async popup: both callbacks must still run, open first and
            // close after Nav.Popup.Close.
            Nav.Popup.Register(new PopupParams("CheckedAsyncPopup") { OpenCallback = () => calls.Add("open"), CloseCallback = success => calls.Add("close") });
            EngineHost.RunUntil(() => calls.Count == 1);
            Nav.Popup.Close();
            EngineHost.RunUntil(() => calls.Count == 2);
            Assert.Equal(new[] { "open", "close" }, calls);
        });
    }
}
