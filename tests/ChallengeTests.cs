/*
 * Drives challenge mode end to end through the scene's UI. Each [Fact] hands a static scenario to
 * Sandbox.Run by type and method name, and most scenarios go through Play, which starts the game
 * offline, opens the challenge list, taps the goal's cell and then start. The outcome is read from
 * scene.ChallengeResult.SelectedIndex: 0 while running, 1 on success, 2 on failure. The tests also
 * check the completion store and, through AssertBackOnTheChallengeMenu, that the run ends on the
 * plain game with the list open. Timed goals are stepped in frames of 1f, so frame counts read as
 * seconds.
 */
using System.Linq;
using Example;
using GameFramework.SimpleGame;
using I2.Loc;
using SnakeBalls;
using UniSkin;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Views.PanelViews.ChallengePanelView.ChallengeItems;
using Xunit;

namespace Game.Tests
{
    /// <summary>Challenges and the challenge screen, started from the list of the "Challenges" shop.</summary>
    public class ChallengeTests
    {
        /// <summary>
        /// Takes a goal's position among the keys of scene.ChallengeSkins as the scroller's data
        /// index. The Screen test expects "Score" at index 0 (shown as number 1) and
        /// "TravelXInYTime" at index 7 (number 8). A goal that is not a key gives index -1.
        /// </summary>
        static ChallengeItem Cell(Scene scene, string goal) =>
            (ChallengeItem)scene.ChallengeScreen.Scroller.GetCellViewAtDataIndex(scene.ChallengeSkins.Keys.ToList().IndexOf(goal));

        /// <summary>
        /// The name of the challenge skin in use, read from the current skin's "ChallengeName"
        /// string item. The null-conditional gives null when the skin has no such item, which the
        /// tests take to mean no challenge is selected.
        /// </summary>
        static string ChallengeName => SkinManager.Instance.GetSkinItem<SkinItem_StringBase>("ChallengeName")?.GetString();

        /// <summary>Opens the challenge list, starts the goal's challenge from its cell and taps start.</summary>
        static void Play(string goal, System.Action<Scene> test) => TestGame.Run(game =>
        {
            var scene = game.Scene;
            scene.ChallengesButton.onClick.Invoke();
            // A frame runs on the opened list before the cell is read and tapped. The tap selects
            // the challenge, as the Screen test sees from its name and analytics event right
            // after, and start then begins the run.
            EngineHost.Frame();
            Cell(scene, goal).GetComponent<Button>().onClick.Invoke();
            scene.StartButton.onClick.Invoke();
            // Two frames run after start before the scenario's checks; by then Score already sees
            // the mission text and the in-progress state.
            EngineHost.Frames(2);
            test(scene);
        }, online: false);

        /// <summary>After the completion delay the run is back on the plain game with the challenge list open.</summary>
        static void AssertBackOnTheChallengeMenu(Scene scene)
        {
            // Four frames of 1f let the completion delay pass. Then the list must be open again,
            // no challenge in progress or selected, the game not started and game over at death
            // switched back on.
            EngineHost.Frames(4, 1f);
            Assert.True(scene.ChallengesShop.activeSelf);
            Assert.False(scene.ChallengeManager.CustomChallengeInProgress);
            Assert.Null(ChallengeName);
            Assert.False(scene.Game.IsGameStarted);
            Assert.False(BallMovementManager.Instance.disableGameOverAtDeath);
        }

        [Fact]
        public void AScoreChallengeCompletesIsSavedAndReturnsToTheChallengeMenu() => Sandbox.Run(typeof(ChallengeTests), nameof(Score));

        public static void Score() => Play("Score", scene =>
        {
            Assert.False(scene.ChallengesShop.activeSelf);
            Assert.True(scene.ChallengeManager.CustomChallengeInProgress);
            Assert.Equal("Challenge_Score", ChallengeName);
            Assert.Equal(1, scene.ChallengeInProgress.SelectedIndex);
            Assert.Equal("Score 50 points", scene.ChallengeMissionText.text);

            // 49 points stay one short of the 50 in the mission, so the result is still 0. The
            // 50th point turns it to success, marks the challenge completed, stops the spawner and
            // clears the blocks within that frame.
            ScoreManager.Instance.AddScore(49);
            EngineHost.Frame();
            Assert.Equal(0, scene.ChallengeResult.SelectedIndex);
            ScoreManager.Instance.AddScore(1);
            EngineHost.Frame();
            Assert.Equal(1, scene.ChallengeResult.SelectedIndex);
            Assert.True(ChallengeCompletionSave.GetChallengeCompleted("Challenge_Score"));
            Assert.False(scene.Spawner.enabled);
            Assert.Empty(BlockManager.Instance.Blocks);

            AssertBackOnTheChallengeMenu(scene);
            // The completion is stored under the PlayerPrefs key "ChallengeCompleted_" plus the
            // challenge name, and only the finished challenge's icon shows as completed.
            Assert.Equal(1, PlayerPrefs.GetInt("ChallengeCompleted_Challenge_Score", 0));
            Assert.True(Cell(scene, "Score").GetComponent<ChallengeIconCompletion>().ChallengeCompleted);
            Assert.False(Cell(scene, "ScoreXInYTime").GetComponent<ChallengeIconCompletion>().ChallengeCompleted);
        });

        [Fact]
        public void AScoreInTimeChallengeFailsWhenTheTimeRunsOut() => Sandbox.Run(typeof(ChallengeTests), nameof(ScoreInTime));

        public static void ScoreInTime() => Play("ScoreXInYTime", scene =>
        {
            // 99 points do not meet this goal. With frames of 1f, 58 seconds leave it running and
            // 60 make it fail (2), with no completion saved.
            ScoreManager.Instance.AddScore(99);
            EngineHost.Frames(58, 1f);
            Assert.Equal(0, scene.ChallengeResult.SelectedIndex);
            EngineHost.Frames(2, 1f);
            Assert.Equal(2, scene.ChallengeResult.SelectedIndex);
            Assert.False(ChallengeCompletionSave.GetChallengeCompleted("Challenge_ScoreXInYTime"));
            AssertBackOnTheChallengeMenu(scene);
        });

        [Fact]
        public void ABreakBlockChallengeCountsOnlyBlocksWorthEnough() => Sandbox.Run(typeof(ChallengeTests), nameof(BreakBlock));

        public static void BreakBlock() => Play("BreakBlock", scene =>
        {
            var snake = scene.PlayerSnake;
            // The 100 extra balls keep the snake alive through the hits. The goal is three blocks
            // of 20 or more, per the French mission text in the Screen test. 19 does not count and
            // 20 and 25 make two, so the result stays 0 until the next block of 20 makes three.
            snake.Give(100);
            TestGame.Hit(snake, 19);
            TestGame.Hit(snake, 20);
            TestGame.Hit(snake, 25);
            EngineHost.Frame();
            Assert.Equal(0, scene.ChallengeResult.SelectedIndex);
            TestGame.Hit(snake, 20);
            EngineHost.Frame();
            Assert.Equal(1, scene.ChallengeResult.SelectedIndex);
        });

        [Fact]
        public void ADieQuickChallengeSucceedsOnLosingEveryBallWithoutAGameOverAndFailsOnTime()
        {
            Sandbox.Run(typeof(ChallengeTests), nameof(DieQuick));
            Sandbox.Run(typeof(ChallengeTests), nameof(DieTooSlow));
        }

        public static void DieQuick() => Play("DieQuick", scene =>
        {
            // A hit of 10 takes every ball, yet here losing them is the goal: no game over follows
            // and the result is success, unlike the same hit in GameOver below.
            TestGame.Hit(scene.PlayerSnake, 10);
            EngineHost.Frame();
            Assert.Equal(0, scene.PlayerSnake.BallCount);
            Assert.False(scene.Game.IsGameOver);
            Assert.Equal(1, scene.ChallengeResult.SelectedIndex);
            Assert.True(ChallengeCompletionSave.GetChallengeCompleted("Challenge_DieQuick"));
            AssertBackOnTheChallengeMenu(scene);
        });

        public static void DieTooSlow() => Play("DieQuick", scene =>
        {
            // With no hit, 21 frames of 1f run out this challenge's time and it fails (2).
            EngineHost.Frames(21, 1f);
            Assert.Equal(2, scene.ChallengeResult.SelectedIndex);
            AssertBackOnTheChallengeMenu(scene);
        });

        [Fact]
        public void DistanceLengthAndSurvivalChallengesSucceedOnReachingTheirMark()
        {
            Sandbox.Run(typeof(ChallengeTests), nameof(GoTheDistance));
            Sandbox.Run(typeof(ChallengeTests), nameof(SnakeLength));
            Sandbox.Run(typeof(ChallengeTests), nameof(Survive));
        }

        public static void GoTheDistance() => Play("GoTheDistance", scene =>
        {
            // Runs up to 3000 frames until the result leaves 0, then checks that it was a success
            // reached at a distance of at least 200.
            Assert.True(EngineHost.RunUntil(() => scene.ChallengeResult.SelectedIndex != 0, 3000));
            Assert.Equal(1, scene.ChallengeResult.SelectedIndex);
            Assert.True(scene.PlayerSnake.DistanceTraveled >= 200);
        });

        public static void SnakeLength() => Play("SnakeLength", scene =>
        {
            // Adding 25 balls leaves the length short of the goal; one more ball reaches it.
            scene.PlayerSnake.Give(25);
            EngineHost.Frame();
            Assert.Equal(0, scene.ChallengeResult.SelectedIndex);
            scene.PlayerSnake.Give(1);
            EngineHost.Frame();
            Assert.Equal(1, scene.ChallengeResult.SelectedIndex);
        });

        public static void Survive() => Play("SurviveDuringXTime", scene =>
        {
            // 59 seconds are not enough and 61 are, so the survival time lies between them.
            EngineHost.Frames(59, 1f);
            Assert.Equal(0, scene.ChallengeResult.SelectedIndex);
            EngineHost.Frames(2, 1f);
            Assert.Equal(1, scene.ChallengeResult.SelectedIndex);
        });

        [Fact]
        public void ATravelInTimeChallengeSpeedsTheSnakeUpAndSucceedsBeforeTheTimer() => Sandbox.Run(typeof(ChallengeTests), nameof(TravelInTime));

        public static void TravelInTime() => Play("TravelXInYTime", scene =>
        {
            // After 600 frames the challenge has raised the snake's vertical speed above the base
            // speed, as its info line "speeds up to x2" says. The run then succeeds once a
            // distance of 150 is covered, matching "Travel 150m in 00:45".
            EngineHost.Frames(600);
            Assert.True(scene.PlayerSnake.BaseVerticalSpeedWithModifiers > BallMovementManager.Instance.verticalSpeed);
            Assert.True(EngineHost.RunUntil(() => scene.ChallengeResult.SelectedIndex != 0, 3000));
            Assert.Equal(1, scene.ChallengeResult.SelectedIndex);
            Assert.True(scene.PlayerSnake.DistanceTraveled >= 150);
            AssertBackOnTheChallengeMenu(scene);
        });

        [Fact]
        public void AGameOverDuringAChallengeReturnsToTheChallengeMenuUnsaved() => Sandbox.Run(typeof(ChallengeTests), nameof(GameOver));

        public static void GameOver() => Play("Score", scene =>
        {
            // The same hit of 10 that completes DieQuick ends a Score challenge in a game over.
            // That returns to the list with the result left at 0 and nothing saved.
            TestGame.Hit(scene.PlayerSnake, 10);
            Assert.True(scene.Game.IsGameOver);
            AssertBackOnTheChallengeMenu(scene);
            Assert.Equal(0, scene.ChallengeResult.SelectedIndex);
            Assert.False(ChallengeCompletionSave.GetChallengeCompleted("Challenge_Score"));
        });

        [Fact]
        public void TheChallengeScreenListsTheMissionsScrollsToTheFirstUncompletedClosesAndStartsOrLeaves() => Sandbox.Run(typeof(ChallengeTests), nameof(Screen));

        public static void Screen() => TestGame.Run(game =>
        {
            var scene = game.Scene;
            // Two completions are saved before the list opens, so the first uncompleted challenge
            // is the third, which the icon scroll check below relies on.
            ChallengeCompletionSave.SetChallengeCompleted("Challenge_Score");
            ChallengeCompletionSave.SetChallengeCompleted("Challenge_ScoreXInYTime");
            scene.ChallengesButton.onClick.Invoke();
            EngineHost.Frame();

            // Eight challenges are listed. Each cell shows its one-based number and mission
            // header. The info line is hidden for Score and shown for TravelXInYTime, whose number
            // also has the green inner image.
            Assert.Equal(8, scene.ChallengeScreen.Scroller.NumberOfCells);
            var score = Cell(scene, "Score");
            Assert.Equal("1", Scene.Get<Text>(score, "_challengeNumber").text);
            Assert.Equal("Score 50 points", Scene.Get<Text>(score, "_challengeHeaderText").text);
            Assert.False(Scene.Get<Text>(score, "_challengeInfoText").gameObject.activeSelf);
            var travel = Cell(scene, "TravelXInYTime");
            Assert.Equal("8", Scene.Get<Text>(travel, "_challengeNumber").text);
            Assert.Equal((Color)new Color32(0, 200, 60, 255), Scene.Get<Image>(travel, "_challengeNumberInnerImage").color);
            Assert.Equal("Travel 150m in 00:45\n", Scene.Get<Text>(travel, "_challengeHeaderText").text);
            Assert.True(Scene.Get<Text>(travel, "_challengeInfoText").gameObject.activeSelf);
            Assert.Equal("- The snake speeds up to x2", Scene.Get<Text>(travel, "_challengeInfoText").text);
            Assert.True(score.GetComponent<ChallengeIconCompletion>().ChallengeCompleted);

            // The icon grid puts the third icon, the first not completed, at the top of its view.
            Assert.Equal(300f, scene.ChallengeIconsScroll.scrollRect.content.localPosition.y);

            // Closed from its own button and opened again, the list shows the new language.
            LocalizationManager.CurrentLanguage = "French";
            scene.ChallengesCloseButton.onClick.Invoke();
            Assert.False(scene.ChallengesShop.activeSelf);
            scene.ChallengesButton.onClick.Invoke();
            Assert.True(scene.ChallengesShop.activeSelf);
            Assert.Equal("Parcourez 150 m en 00:45\n", Scene.Get<Text>(Cell(scene, "TravelXInYTime"), "_challengeHeaderText").text);
            Assert.Equal("- Le serpent accélère jusqu'à x2", Scene.Get<Text>(Cell(scene, "TravelXInYTime"), "_challengeInfoText").text);

            Cell(scene, "BreakBlock").GetComponent<Button>().onClick.Invoke();
            // Tapping the BreakBlock cell, third in the list, sends a "Challenge Game Start" event
            // with ChallengeNo 3, the challenge name and no continue used. It also selects the
            // challenge's skin before start is pressed.
            var sent = AnalyticsEvent.Sent.Last(e => e.Key == "Challenge Game Start").Value;
            Assert.Equal(3, sent["ChallengeNo"]);
            Assert.Equal("Challenge_BreakBlock", sent["ChallengeName"]);
            Assert.Equal(false, sent["ContinueUsed"]);
            Assert.Equal("Challenge_BreakBlock", ChallengeName);

            scene.StartButton.onClick.Invoke();
            EngineHost.Frames(2);
            // The started challenge's mission text is in French too. Leaving through the leave
            // button ends the challenge, clears the selected name, stops the game and leaves the
            // list closed.
            Assert.Equal("Cassez 3 blocs de 20 ou plus", scene.ChallengeMissionText.text);
            scene.LeaveChallengesButton.GetComponent<Button>().onClick.Invoke();
            Assert.False(scene.ChallengeManager.CustomChallengeInProgress);
            Assert.Null(ChallengeName);
            Assert.False(scene.Game.IsGameStarted);
            Assert.False(scene.ChallengesShop.activeSelf);
        });
    }
}
