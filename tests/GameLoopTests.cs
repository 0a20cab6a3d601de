/*
 * Exercises the example scene's game loop (menu, play, game over and reload) along with the start
 * screen's shop and options, skin values, ball pooling and best scores. Each [Fact] hands static
 * scenarios to Sandbox.Run, and Run starts the game offline and passes on its scene. Play drives
 * one full round. Screen state is read through the children of GameStateMenus and through
 * MenuControls. BestFirstRun and BestSecondRun share one Sandbox.Run call, and the second reads
 * the best score the first saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using GameFramework;
using GameFramework.SimpleGame;
using SnakeBalls;
using UniSkin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game loop, the start screen and the skins, on the example's scene.</summary>
    public class GameLoopTests
    {
        static void Run(Action<Scene> test) => TestGame.Run(game => test(game.Scene), online: false);

        /// <summary>
        /// True when the child of GameStateMenus at the index is active. Loop pairs index 0 with
        /// the main menu, 1 with play and 2 with game over.
        /// </summary>
        static bool Shows(Scene scene, int index) => scene.GameStateMenus.transform.GetChild(index).gameObject.activeSelf;

        /// <summary>Whether the start, shop, challenges and game mode buttons are all on screen (true) or none is (false).</summary>
        static bool MenuControls(Scene scene, bool shown) =>
            new[] { scene.StartButton, scene.ShopButton, scene.ChallengesButton }.Concat(scene.GameModeButtons).All(b => b.gameObject.activeInHierarchy == shown);

        /// <summary>Start, score, lose every ball, and wait for the confirmed game over to reload the game.</summary>
        static void Play(Scene scene, int score)
        {
            scene.StartButton.onClick.Invoke();
            EngineHost.Frame();
            // Hitting the main ball until none are left leads to a game over. Play then waits at
            // most 120 frames for the main menu, ample for the 50 to 70 frames Loop measures, plus
            // one frame for the reload.
            scene.PlayerSnake.AddScore(score);
            while (scene.PlayerSnake.BallCount > 0) scene.PlayerSnake.Hit(scene.PlayerSnake.MainBall, null);
            EngineHost.RunUntil(() => scene.Game.State == GameState.MainMenu, 120);
            EngineHost.Frame();
        }

        /// <summary>
        /// Records the order of the GameBehaviour hooks in a static list. Loop adds it once the
        /// game is running and compares the whole list at the end.
        /// </summary>
        public class Hooks : GameBehaviour
        {
            public static readonly List<string> Calls = new List<string>();
            protected override void OnAwake() => Calls.Add("Awake");
            protected override void OnLoadGame() => Calls.Add("LoadGame");
            protected override void OnLoadGameEnd() => Calls.Add("LoadGameEnd");
            protected override void OnGameStart() => Calls.Add("GameStart");
            protected override void OnAwakeEnd() => Calls.Add("AwakeEnd");
        }

        [Fact]
        public void MenuStartGameOverRestartKeepsTheBestScore() => Sandbox.Run(typeof(GameLoopTests), nameof(Loop));

        public static void Loop() => Run(scene =>
        {
            var game = scene.Game;
            var hooks = new GameObject("Hooks").AddComponent<Hooks>();
            Assert.Equal(GameState.MainMenu, game.State);
            Assert.True(Shows(scene, 0) && MenuControls(scene, true));

            // A second tap before the menu hides does not start again (one GameStart below).
            scene.StartButton.onClick.Invoke();
            scene.StartButton.onClick.Invoke();
            EngineHost.Frame();
            Assert.Equal(GameState.Playing, game.State);
            Assert.True(Shows(scene, 1) && !Shows(scene, 0) && MenuControls(scene, false));

            // 30 points and then every ball lost put the game in its game-over state on the next
            // frame.
            scene.PlayerSnake.AddScore(30);
            while (scene.PlayerSnake.BallCount > 0) scene.PlayerSnake.Hit(scene.PlayerSnake.MainBall, null);
            EngineHost.Frame();
            Assert.Equal(GameState.GameOver, game.State);
            Assert.True(Shows(scene, 2) && MenuControls(scene, false));
            // No start control shows during the game over; it is confirmed after a second.
            EngineHost.Frames(50);
            Assert.Equal(GameState.GameOver, game.State);
            Assert.Equal("30", ScoreManager.Instance.ScoreDisplay);

            // 20 more frames, 70 in all, bring the menu back: the score resets to 0, 30 is kept as
            // best and the snake has 4 balls again.
            EngineHost.Frames(20);
            Assert.Equal(GameState.MainMenu, game.State);
            Assert.True(Shows(scene, 0) && MenuControls(scene, true));
            Assert.Equal(0, ScoreManager.Instance.Score);
            Assert.Equal("30", ScoreManager.Instance.BestScoreDisplay);
            Assert.Equal(4, scene.PlayerSnake.BallCount);

            // The hook object is destroyed and a frame runs before the recorded calls are read.
            // The list holds a single GameStart even though start was tapped twice.
            UnityEngine.Object.Destroy(hooks);
            EngineHost.Frame();
            Assert.Equal("Awake GameStart LoadGame LoadGameEnd AwakeEnd", string.Join(" ", Hooks.Calls));
        });

        [Fact]
        public void StartScreenOpensAndClosesTheShopAndResetsTheOptions() => Sandbox.Run(typeof(GameLoopTests), nameof(StartScreen));

        public static void StartScreen() => Run(scene =>
        {
            // The shop panel is shown and hidden through its CanvasGroup's alpha and
            // blocksRaycasts rather than by activation. The opened counter counts
            // BackgroundShopOpened events.
            var shop = scene.StartScreen.BackgroundShop.GetComponent<CanvasGroup>();
            var vibration = Scene.Get<Button>(scene.Options, "_vibrationButton").gameObject;
            var opened = 0;
            Views.PanelViews.StartScreenPanelView.BackgroundShopOpened += () => opened++;
            // Taps the options button and gives the panel 30 frames, after which the vibration
            // button must be showing. The checks below then see whether closing the shop or
            // pressing start hides it again.
            Action openOptions = () =>
            {
                Scene.Get<Button>(scene.Options, "_optionsButton").onClick.Invoke();
                EngineHost.Frames(30);
                Assert.True(vibration.activeSelf);
            };

            openOptions();
            // A visible win screen is hidden when the shop opens.
            scene.YouWonScreen.gameObject.SetActive(true);
            scene.ShopButton.onClick.Invoke();
            Assert.Equal(1, shop.alpha);
            Assert.True(shop.blocksRaycasts);
            Assert.Equal(1, opened);
            Assert.False(scene.YouWonScreen.gameObject.activeSelf);

            scene.ShopCloseButton.onClick.Invoke();
            Assert.Equal(0, shop.alpha);
            Assert.False(shop.blocksRaycasts);
            Assert.False(vibration.activeSelf);

            openOptions();
            scene.StartButton.onClick.Invoke();
            Assert.False(vibration.activeSelf);
            Assert.Equal(GameState.Playing, scene.Game.State);
        });

        [Fact]
        public void SkinValuesReachTheSnakeAndTheBlocksAndTheDebugPickerChangesAColour() => Sandbox.Run(typeof(GameLoopTests), nameof(Skins));

        public static void Skins() => Run(scene =>
        {
            // The default skin is changed in place, then selected and the game restarted, so the
            // new values reach the snake and the block colours.
            var skin = scene.DefaultSkin;
            Assert.Equal(Color.yellow, BlockColorManager.Instance.begin);
            skin.GetSkinItem<SkinItem_Float>("BallSpacingScale").value = 1.5f;
            skin.GetSkinItem<SkinItem_Color>("BlockEnd").color = Color.blue;
            skin.GetSkinItem<SkinItem_EBallSpeedMode>("BallSpeedMode").mode = EBallSpeedMode.Accelerate;
            skin.GetSkinItem<SkinItem_ESnakeOrientationMode>("SnakeOrientationMode").mode = ESnakeOrientationMode.Upright;
            // As a challenge start does: select the skin, then reload the game.
            scene.SkinSelector.SelectSkin();
            scene.Game.Restart();
            Assert.Equal(1.5f, scene.PlayerSnake.spacingScale);
            Assert.Equal(Color.blue, BlockColorManager.Instance.end);

            scene.StartButton.onClick.Invoke();
            // A touch begins at x 500, moves to x 920 and is held through 60 frames of play.
            Input.SetTouch(new Vector2(500, 800), TouchPhase.Began);
            EngineHost.Frame();
            Input.SetTouch(new Vector2(920, 800), TouchPhase.Moved);
            EngineHost.Frames(60);
            var balls = scene.PlayerSnake.Balls;
            // Neighbouring balls sit 1.5 apart to two decimal places. The Upright mode keeps every
            // ball image pointing to world up, and the Accelerate mode lifts the speed above the
            // base vertical speed.
            Assert.Equal(1.5f, (balls[1].transform.position - balls[0].transform.position).magnitude, 2);
            Assert.All(balls, ball => Assert.Equal(Vector3.up, ball.ballImage.transform.up));
            Assert.True(scene.PlayerSnake.BaseVerticalSpeedWithModifiers > BallMovementManager.Instance.verticalSpeed);

            // The debug colour picker opens on the live begin colour. Picking green changes
            // BlockColorManager's colour by the next frame but leaves the skin's BlockBegin item
            // yellow.
            scene.DebugSkin.SetActive(true);
            scene.ColorPicker.Open();
            Assert.Equal(Color.yellow, scene.ColorPicker.SelectedColor);
            scene.ColorPicker.Pick(Color.green);
            EngineHost.Frame();
            Assert.Equal(Color.green, BlockColorManager.Instance.begin);
            Assert.Equal(Color.yellow, skin.GetSkinItem<SkinItem_Color>("BlockBegin").color);
        });

        [Fact]
        public void ARestartReusesThePooledBalls() => Sandbox.Run(typeof(GameLoopTests), nameof(Pool));

        public static void Pool() => Run(scene =>
        {
            // Ordering by hash code compares the balls as sets of instances, so the round and its
            // reload must give back the same objects. The track, inactive children included, holds
            // only those 4 balls.
            var balls = scene.PlayerSnake.Balls.ToList();
            Play(scene, 0);
            Assert.Equal(balls.OrderBy(b => b.GetHashCode()), scene.PlayerSnake.Balls.OrderBy(b => b.GetHashCode()));
            Assert.Equal(4, scene.Track.GetComponentsInChildren<Ball>(true).Length);
        });

        [Fact]
        public void BallItemsReadTheBallColourThroughTheirParentSkins() => Sandbox.Run(typeof(GameLoopTests), nameof(Parent));

        public static void Parent() => Run(scene =>
        {
            scene.StartButton.onClick.Invoke();
            EngineHost.Frame();
            // Cutting the snake at its third ball gives ball items. Their images take the skin's
            // Ball colour, white at first, and follow it when the skin is changed and selected
            // again.
            scene.PlayerSnake.Cut(scene.PlayerSnake.Balls[2]);
            var items = BallItemManager.Instance.BallItems;
            Assert.NotEmpty(items);
            Assert.All(items, item => Assert.Equal(Color.white, item.BallImage.color));
            scene.DefaultSkin.GetSkinItem<SkinItem_Color>("Ball").color = Color.blue;
            scene.SkinSelector.SelectSkin();
            Assert.All(items, item => Assert.Equal(Color.blue, item.BallImage.color));
        });

        [Fact]
        public void TheBestScoreIsSavedOnlyWhenHigherAndPerGameMode() =>
            Sandbox.Run(typeof(GameLoopTests), nameof(BestFirstRun), nameof(BestSecondRun));

        /// <summary>
        /// A round scoring 30 and then one scoring 20: the lower score leaves the best at 30.
        /// </summary>
        public static void BestFirstRun() => Run(scene =>
        {
            Play(scene, 30);
            Play(scene, 20);
            Assert.Equal(30, ScoreManager.Instance.BestScore);
        });

        public static void BestSecondRun() => Run(scene =>
        {
            // The second run starts with the 30 saved by the first, and 40 replaces it. The second
            // game mode keeps its own best, which is 0.
            Assert.Equal(30, ScoreManager.Instance.BestScore);
            Play(scene, 40);
            Assert.Equal(40, ScoreManager.Instance.BestScore);
            scene.GameModeButtons[1].onClick.Invoke();
            Assert.Equal(0, ScoreManager.Instance.BestScore);
        });
    }
}
