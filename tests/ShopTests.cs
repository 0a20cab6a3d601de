/*
 * Drives the shop, its two roulettes, the skin and background rosters and the options panel
 * through the test game. It presses buttons by invoking their onClick handlers, feeds simulated
 * touches and steps frames by hand. Each [Fact] passes its class and the name of a public static
 * method to Sandbox.Run, and that method runs its body inside TestGame.Run. PlayerPrefs and the
 * singleton managers are read and written directly on either side of the game to set up state and
 * check results. The helpers PayAndSwipe, Drag and Tap are the gestures the tests share.
 */
using System.Linq;
using Controllers;
using Example;
using Game.Scripts.Models;
using GameMonetization.Controllers;
using Helpers.SwipeDetector;
using I2.Loc;
using UniMoney;
using UniSkin;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Views.PanelViews.ShopPanelView;
using Views.PanelViews.ShopPanelView.ShopItems;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>Pays at the roulette's lock and swipes it into a spin.</summary>
        static void PayAndSwipe(MonoBehaviour roulette)
        {
            // The lock button is clicked before the swipe because paying is what opens the
            // roulette. TooFewCoins shows that with too little money the same swipe starts
            // nothing.
            Scene.Get<Transform>(roulette, "_lockObject").GetComponent<Button>().onClick.Invoke();
            // A touch that begins at x 100 and ends at x 400 on the same y is a rightward swipe of
            // 300 pixels. A frame after each phase lets the swipe detector see the Began and the
            // Ended separately.
            Input.SetTouch(new Vector2(100, 300), TouchPhase.Began);
            EngineHost.Frame();
            Input.SetTouch(new Vector2(400, 300), TouchPhase.Ended);
            EngineHost.Frame();
        }

        /// <summary>A finger drags the roster by dx and lets go; the roster snaps to a cell once the fling has slowed.</summary>
        static void Drag(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, float dx)
        {
            EngineHost.Drag(scroller.gameObject, new Vector2(dx, 0));
            // The 180 frames give the fling time to settle on a cell, which the assertion after
            // each Drag depends on.
            EngineHost.Frames(180);
        }

        /// <summary>
        /// Looks up the cell view for the given data index, so that cell must currently be laid out
        /// in the scroller.
        /// </summary>
        static void Tap(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int index) => scroller.GetCellViewAtDataIndex(index).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void SkinRouletteSpendsTheCostAndAwardsASkinTheRosterEquipsInTheMenu() => Sandbox.Run(typeof(ShopTests), nameof(SkinRoulette));

        public static void SkinRoulette() => TestGame.Run(game =>
        {
            var scene = game.Scene;
            // The player starts with 12 coins and the check below finds 2 left, so a spin costs
            // 10. TooFewCoins shows that 9 is not enough.
            MoneyManager.Instance.AddMoney("Ball", 12);
            scene.ShopButton.onClick.Invoke();
            PayAndSwipe(scene.SnakeRoulette);
            // The close button is hidden while the spin runs and must be back once the prize is
            // shown.
            Assert.False(scene.ShopCloseButton.gameObject.activeSelf);
            // RunUntil steps frames until the condition holds, and a false result fails the test
            // if the won screen never appears.
            Assert.True(EngineHost.RunUntil(() => scene.YouWonScreen.gameObject.activeSelf));

            var won = SkinManager.Instance.CurrentSkinId;
            Assert.NotEqual(SkinId.Default, won);
            // Winning also equips the prize, so the ball colour is no longer white.
            Assert.NotEqual(Color.white, SkinManager.Instance.GetSkinItem<SkinItem_Color>("Ball").color);
            // An unlocked skin is saved as the int 1 under the skin id's name.
            Assert.Equal(1, PlayerPrefs.GetInt(won.ToString()));
            Assert.Equal(2, MoneyManager.Instance.GetMoney("Ball"));
            Assert.Contains(AnalyticsEvent.Sent, e => e.Key == "Snake Skin Unlocked" && (string)e.Value["SkinId"] == won.ToString());
            Assert.True(scene.ShopCloseButton.gameObject.activeSelf);

            // The roster holds the default and the prize; a tap equips its cell, a drag the cell it snaps to, in the menu only.
            Assert.Equal(2, scene.SnakeRoster.GetNumberOfCells(scene.SnakeRoster.scroller));
            // The roster is left to settle for 150 frames first, so the drag starts from a resting
            // list.
            EngineHost.Frames(150);
            // The default skin is cell 0 and the prize is cell 1. Dragging right by 200 snaps back
            // to cell 0, so the default stays equipped.
            Drag(scene.SnakeRoster.scroller, 200);
            Assert.Equal(SkinId.Default, SkinManager.Instance.CurrentSkinId);
            Tap(scene.SnakeRoster.scroller, 1);
            Assert.Equal(won, SkinManager.Instance.CurrentSkinId);
            // This drag, still in the menu, equips the default again. The drag left after
            // GameStart would snap to the prize but is ignored, so the check still finds the
            // default.
            Drag(scene.SnakeRoster.scroller, 200);
            scene.Game.GameStart();
            Drag(scene.SnakeRoster.scroller, -200);
            Assert.Equal(SkinId.Default, SkinManager.Instance.CurrentSkinId);
        });

        [Fact]
        public void BackgroundShowsTheSavedOneAndItsRouletteSpendsTheCost() => Sandbox.Run(typeof(ShopTests), nameof(BackgroundRoulette));

        public static void BackgroundRoulette()
        {
            // These prefs are written before the game is built, so it loads with Background3
            // unlocked and selected.
            PlayerPrefs.SetInt("Background3", 1);
            PlayerPrefs.SetInt("BackgroundSpriteEnum", (int)BackgroundId.Background3);
            TestGame.Run(game =>
            {
                var scene = game.Scene;
                var backgrounds = scene.Backgrounds;
                Assert.Equal("Background3", backgrounds.BackgroundImage.sprite.name);
                Assert.True(backgrounds.BackgroundList[BackgroundId.Background3].IsUnlocked);
                Assert.False(backgrounds.BackgroundList[BackgroundId.Background2].IsUnlocked);
                // Two cells before the spin: Wall is cell 0 and the saved Background3 is cell 1,
                // as the drag and the tap below show.
                Assert.Equal(2, scene.BackgroundRoster.GetNumberOfCells(scene.BackgroundRoster.scroller));

                MoneyManager.Instance.AddMoney("Ball", 10);
                scene.ShopButton.onClick.Invoke();
                PayAndSwipe(scene.BackgroundRoulette);
                Assert.True(EngineHost.RunUntil(() => scene.YouWonScreen.gameObject.activeSelf));

                var won = (BackgroundId)PlayerPrefs.GetInt("BackgroundSpriteEnum");
                // The prize can only be one of the two backgrounds still locked.
                Assert.Contains(won, new[] { BackgroundId.Background2, BackgroundId.Background4 });
                Assert.Equal(1, PlayerPrefs.GetInt(won.ToString()));
                Assert.Equal(won.ToString(), backgrounds.ShopBackgroundImage.sprite.name);
                // The 10 coins added before the spin are spent down to 0.
                Assert.Equal(0, MoneyManager.Instance.GetMoney("Ball"));
                Assert.Equal(3, scene.BackgroundRoster.GetNumberOfCells(scene.BackgroundRoster.scroller));

                EngineHost.Frames(150);
                // Dragging right by 400 snaps to cell 0, and equipping it also saves the Wall id
                // under BackgroundSpriteEnum.
                Drag(scene.BackgroundRoster.scroller, 400);
                Assert.Equal("Wall", backgrounds.BackgroundImage.sprite.name);
                Assert.Equal((int)BackgroundId.Wall, PlayerPrefs.GetInt("BackgroundSpriteEnum"));
                // A claimed background joins the roster at its end, after the saved Background3.
                Tap(scene.BackgroundRoster.scroller, 1);
                Assert.Equal("Background3", backgrounds.BackgroundImage.sprite.name);
            });
        }

        [Fact]
        public void OptionsSwitchLanguageToggleVibrationAndRestore() => Sandbox.Run(typeof(ShopTests), nameof(Options));

        public static void Options() => TestGame.Run(game =>
        {
            var options = game.Scene.Options;
            PurchaseFailureReason? failed = null;
            // Records the reason from the static purchase failure event, so the Restore result can
            // be checked.
            IapController.PurchaseItemFailed += (product, reason, user) => failed = reason;
            Scene.Get<Button>(options, "_optionsButton").onClick.Invoke();
            // Thirty frames let the options panel open before its buttons are pressed.
            EngineHost.Frames(30);

            Scene.Get<Button>(options, "_vibrationButton").onClick.Invoke();
            Assert.False(PlayerData.Instance.Vibration);
            Assert.Equal("VibrationOff", Scene.Get<Image>(options, "_vibImage").sprite.name);
            Scene.Get<Button>(options, "_restoreButton").onClick.Invoke();
            // Restore reports ExistingPurchasePending through the failure event.
            Assert.Equal(PurchaseFailureReason.ExistingPurchasePending, failed);

            Scene.Get<Button>(options, "_languageButton").onClick.Invoke();
            Assert.True(Scene.Get<RectTransform>(options, "_languagesParent").gameObject.activeSelf);
            var languages = Scene.Get<RectTransform>(options, "_languagesContent").GetComponentsInChildren<Button>();
            // The language buttons are identified by their flag sprite names, in the order en then
            // fr.
            Assert.Equal(new[] { "en", "fr" }, languages.Select(b => b.GetComponent<Image>().sprite.name));
            languages[1].onClick.Invoke();
            Assert.Equal("fr", LocalizationManager.CurrentLanguageCode);
            // Picking a language also closes the language list.
            Assert.False(Scene.Get<RectTransform>(options, "_languagesParent").gameObject.activeSelf);
        });

        [Fact]
        public void TooFewCoinsKeepTheSkinRouletteLocked() => Sandbox.Run(typeof(ShopTests), nameof(TooFewCoins));

        public static void TooFewCoins() => TestGame.Run(game =>
        {
            var scene = game.Scene;
            // Nine coins is one short of the cost of 10.
            MoneyManager.Instance.AddMoney("Ball", 9);
            scene.ShopButton.onClick.Invoke();
            PayAndSwipe(scene.SnakeRoulette);
            // 300 frames is long enough for a spin to have ended if one had started.
            EngineHost.Frames(300);
            Assert.False(SnakeRouletteController.IsUnlocked);
            Assert.False(scene.SnakeRoulette.scroller.gameObject.activeSelf);
            Assert.False(scene.YouWonScreen.gameObject.activeSelf);
            Assert.Equal(9, MoneyManager.Instance.GetMoney("Ball"));
            Assert.Equal(SkinId.Default, SkinManager.Instance.CurrentSkinId);
        });

        [Fact]
        public void VipUnlocksEverySkinAndBackground() => Sandbox.Run(typeof(ShopTests), nameof(Vip));

        public static void Vip() => TestGame.Run(game =>
        {
            var scene = game.Scene;
            // Turning VIP on unlocks every skin and background at once. Both roulettes then show
            // their all-unlocked text.
            PlayerData.Instance.SetVipState(true);
            Assert.All(SkinManager.Instance.SnakeSkinDictionary.Values, skin => Assert.True(skin.IsUnlocked));
            Assert.All(scene.Backgrounds.BackgroundList.Values, background => Assert.True(background.IsUnlocked));
            Assert.True(Scene.Get<Text>(scene.SnakeRoulette, "_youHaveUnlockedAllSkinsText").gameObject.activeSelf);
            Assert.True(Scene.Get<Text>(scene.BackgroundRoulette, "_youHaveUnlockedAllSkinsText").gameObject.activeSelf);

            scene.ShopButton.onClick.Invoke();
            // Once the shop is open, the rosters list all 5 skins and all 4 backgrounds.
            Assert.Equal(5, scene.SnakeRoster.GetNumberOfCells(scene.SnakeRoster.scroller));
            Assert.Equal(4, scene.BackgroundRoster.GetNumberOfCells(scene.BackgroundRoster.scroller));
        });

        [Fact]
        public void RoulettesHearASwipeOnceAfterVipChangesAndNotOnceDestroyed() => Sandbox.Run(typeof(ShopTests), nameof(RouletteSwipes));

        public static void RouletteSwipes() => TestGame.Run(game =>
        {
            var scene = game.Scene;
            // Turning VIP on and then off must leave exactly one handler per roulette on each
            // static swipe event, not a doubled subscription.
            PlayerData.Instance.SetVipState(true);
            PlayerData.Instance.SetVipState(false);
            Assert.Single(SwipeDetection.SkinRouletteSwiped.GetInvocationList());
            Assert.Single(SwipeDetection.BackgroundRouletteSwiped.GetInvocationList());

            Object.Destroy(scene.SnakeRoulette.gameObject);
            Object.Destroy(scene.BackgroundRoulette.gameObject);
            // Object.Destroy takes effect at the end of the frame, so one frame is stepped before
            // checking that both roulettes have unsubscribed.
            EngineHost.Frame();
            Assert.Null(SwipeDetection.SkinRouletteSwiped);
            Assert.Null(SwipeDetection.BackgroundRouletteSwiped);
        });
    }
}
