/*
 * Drives versus mode of a snake game through the live scene. PlayVersus starts a run as a player
 * would, Rival and AISpawnPointFactory place opponents, and EngineHost steps frames or forces
 * collisions so each rule is checked right after it fires. The tests cover AI spawning and
 * steering, cutting and killing rivals, fury and size rules on contact, placement text in the
 * score display, A* pathing over a grid with a wall and blocks, and a username kept between two
 * runs. Score and placement live in singletons, so within one run the order of steps decides what
 * each assert sees.
 */
using System.Linq;
using SnakeBalls;
using UnityEngine;
using Xunit;
using Grid = SnakeBalls.Grid;

namespace Game.Tests
{
    public class VersusTests
    {
        /// <summary>A new run loaded, versus mode selected in its menu and started, as the player would.</summary>
        internal static void PlayVersus(TestGame game)
        {
            // The spawner's own spawn points are left out, so each test places the ones it needs.
            game.Scene.Spawner.aiSpawnPointChance = 0;
            // A fresh run and one frame come before the menu buttons are pressed. Button 1 is
            // versus: CutAndKill shows it moving VersusActivator from index 0 to 1. The ten frames
            // let the started run settle.
            game.Scene.Game.Restart();
            EngineHost.Frame();
            game.Scene.GameModeButtons[1].onClick.Invoke();
            game.Scene.StartButton.onClick.Invoke();
            EngineHost.Frames(10);
        }

        /// <summary>An AI snake of count balls a little ahead of the player's head, at column x.</summary>
        internal static AI Rival(TestGame game, float x, int count)
        {
            var ai = AIFactory.Instance.CreateAI();
            // The rival is placed 2 units above the player's head. Its start count is set before
            // any frame runs, and the two frames let it take up both before a test touches it.
            ai.transform.position = new Vector3(x, game.Scene.PlayerSnake.MainBall.transform.position.y + 2, 0);
            ai.snake.StartBallCount = count;
            EngineHost.Frames(2);
            return ai;
        }

        /// <summary>
        /// State on this singleton carries over between steps of one run, so its Score, Placement
        /// and display strings depend on everything done earlier.
        /// </summary>
        static ScoreManager_SnakeBalls Score => ScoreManager_SnakeBalls.Instance_SnakeBalls;

        [Fact]
        public void AiSnakesSpawnFromPassedPointsAndSteer() => Sandbox.Run(typeof(VersusTests), nameof(AiSpawn));

        public static void AiSpawn() => TestGame.Run(game =>
        {
            PlayVersus(game);
            var player = game.Scene.PlayerSnake;
            var point = AISpawnPointFactory.Instance.CreateAISpawnPoint();
            // The point sits one unit above the spawner's top, and the spawned AI's head must
            // appear at its x, 2.1, to three decimals.
            point.transform.position = new Vector3(2.1f, game.Scene.Spawner.Top + 1, 0);
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<AI>().Length > 0, 300));
            var ai = Object.FindObjectOfType<AI>();
            Assert.Equal(2.1f, ai.snake.MainBall.transform.position.x, 3);
            Assert.Equal(player.BallCount, ai.snake.BallCount);
            // The new AI copies the player's ball count and scores 5 to 20 above the player. Its
            // spawn moves the placement from 50 to 49.
            Assert.InRange(ai.snake.SnakeScore, player.SnakeScore + 5, player.SnakeScore + 20);
            Assert.Equal(49, Score.Placement);

            // It steers for a column centre of the grid and moves up the track.
            Assert.True(EngineHost.RunUntil(() => ai.input.Pressed, 300));
            // Grid coordinates are (row, column), so this lists the world x of columns 0 to 4 in
            // row 0. The target must be one of these centres.
            Assert.Contains(ai.input.HorizontalTarget, Enumerable.Range(0, 5).Select(j => game.Scene.Grid.CoordinatesToWorldPosition(new Vector2Int(0, j)).x));
            float y = ai.snake.MainBall.transform.position.y;
            EngineHost.Frames(30);
            Assert.True(ai.snake.MainBall.transform.position.y > y);

            // The point spawns a worse snake once it falls behind; a new run recycles them all.
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<AI>().Length == 2, 600));
            // The second, worse snake moves the placement back from 49 to 50.
            Assert.Equal(50, Score.Placement);
            game.Scene.Game.Restart();
            EngineHost.Frames(2);
            Assert.Empty(Object.FindObjectsOfType<AI>());
        });

        [Fact]
        public void NoAiSpawnsOutsideVersusOrAheadOfTheWinner() => Sandbox.Run(typeof(VersusTests), nameof(AiSpawnRules));

        public static void AiSpawnRules() => TestGame.Run(game =>
        {
            // Here the run starts without versus. A point already below the spawner's top must
            // yield no AI within five frames.
            game.Scene.Game.GameStart();
            var point = AISpawnPointFactory.Instance.CreateAISpawnPoint();
            point.transform.position = new Vector3(0, game.Scene.Spawner.Top - 1, 0);
            EngineHost.Frames(5);
            Assert.Empty(Object.FindObjectsOfType<AI>());

            PlayVersus(game);
            // NotifyWinner sets the placement to 1. After that, a point with spawnBottom off
            // spawns nothing and deactivates itself.
            PlacementManager.Instance.NotifyWinner();
            point = AISpawnPointFactory.Instance.CreateAISpawnPoint();
            point.spawnBottom = false;
            point.transform.position = new Vector3(0, game.Scene.Spawner.Top - 1, 0);
            EngineHost.Frames(5);
            Assert.Empty(Object.FindObjectsOfType<AI>());
            Assert.False(point.gameObject.activeSelf);
            Assert.Equal(1, Score.Placement);
        });

        [Fact]
        public void HeadCutsARivalAndAKillPays() => Sandbox.Run(typeof(VersusTests), nameof(CutAndKill));

        public static void CutAndKill() => TestGame.Run(game =>
        {
            var select = game.Scene.VersusActivator;
            // SelectedIndex follows the mode buttons: 0 at start, 1 after PlayVersus, and back to
            // 0 once button 0 is pressed after a restart. Child 1 is shown while in versus.
            Assert.Equal(0, select.SelectedIndex);
            PlayVersus(game);
            Assert.Equal(1, select.SelectedIndex);
            Assert.True(select.transform.GetChild(1).gameObject.activeSelf);

            var player = game.Scene.PlayerSnake;
            var ai = Rival(game, 2.1f, 3);
            // The positions of the balls behind the rival's head are saved before the cut, because
            // the dropped items must lie exactly where those balls were.
            var cut = ai.snake.Balls.Skip(1).Select(ball => ball.transform.position).ToList();
            float speed = player.VerticalSpeed;
            // Hitting ball 1, the first behind the head, cuts the rival from 3 balls to 1. Each
            // cut ball becomes a BallItem of value 1 at its old spot. The player reads 5 balls and
            // speeds up, but a cut alone starts no fury.
            EngineHost.Collide(player.MainBall.sphereCollider, ai.snake.Balls[1].sphereCollider);
            Assert.Equal(1, ai.snake.BallCount);
            Assert.Equal(5, player.BallCount);
            var items = Object.FindObjectsOfType<BallItem>();
            Assert.All(cut, position => Assert.Contains(items, item => item.Value == 1 && item.transform.position == position));
            Assert.True(player.VerticalSpeed > speed);
            Assert.False(player.furyController.FuryInProgress);

            var head = ai.snake.MainBall;
            // A head-on hit on the one-ball rival kills it. The player gets fury and 10 points,
            // and the display joins placement and points as "50th(10pt)". After one frame a
            // PointFx shows "+10" and the rival object is inactive.
            EngineHost.Collide(player.MainBall.sphereCollider, head.sphereCollider);
            Assert.Equal(0, ai.snake.BallCount);
            Assert.True(player.furyController.FuryInProgress);
            Assert.Equal(10, Score.Score);
            Assert.Equal("50th(10pt)", Score.ScoreDisplay);
            EngineHost.Frames(1);
            var fx = Object.FindObjectOfType<PointFx>();
            Assert.Equal("+10", fx.valueText.text);
            Assert.False(ai.gameObject.activeSelf);

            game.Scene.Game.Restart();
            EngineHost.Frame();
            game.Scene.GameModeButtons[0].onClick.Invoke();
            Assert.Equal(0, select.SelectedIndex);
        });

        [Fact]
        public void BiggerOrFuriousRivalsHurtThePlayer() => Sandbox.Run(typeof(VersusTests), nameof(RivalRules));

        public static void RivalRules() => TestGame.Run(game =>
        {
            PlayVersus(game);
            var player = game.Scene.PlayerSnake;

            // Both in fury: no harm either way.
            var ai = Rival(game, 2.1f, 6);
            ai.snake.furyController.StartFury(10);
            player.furyController.StartFury(10);
            // With both snakes in fury, touching the rival's ball 2 leaves the counts at 6 and 4.
            EngineHost.Collide(player.MainBall.sphereCollider, ai.snake.Balls[2].sphereCollider);
            Assert.Equal(6, ai.snake.BallCount);
            Assert.Equal(4, player.BallCount);

            // Only the rival in fury: the player's head is lost on its body.
            player.furyController.StopFury();
            EngineHost.Collide(player.MainBall.sphereCollider, ai.snake.Balls[2].sphereCollider);
            Assert.Equal(6, ai.snake.BallCount);
            Assert.Equal(3, player.BallCount);

            // Head on, the bigger snake eats the smaller one whole: the run is over.
            ai.snake.furyController.StopFury();
            // Head on, player 3 against rival 6: the rival grows to 7 and enters fury, and the run
            // ends with a score of 0.
            EngineHost.Collide(player.MainBall.sphereCollider, ai.snake.MainBall.sphereCollider);
            Assert.Equal(0, player.BallCount);
            Assert.Equal(7, ai.snake.BallCount);
            Assert.True(ai.snake.furyController.FuryInProgress);
            Assert.True(game.Scene.Game.IsGameOver);
            Assert.Equal(0, Score.Score);
        });

        [Fact]
        public void PlacementShowsWithTheScoreAndTheBestIsKept() => Sandbox.Run(typeof(VersusTests), nameof(Placement));

        public static void Placement() => TestGame.Run(game =>
        {
            Score.AddScore(7);
            // Outside versus the display is the bare score. Choosing versus and restarting resets
            // the score, so 5 points read "50th(5pt)", and the best display starts equal to it.
            Assert.Equal("7", Score.ScoreDisplay);
            game.Scene.GameModeButtons[1].onClick.Invoke();
            game.Scene.Game.Restart();
            Score.AddScore(5);
            Assert.Equal("50th(5pt)", Score.ScoreDisplay);
            Assert.Equal("50th(5pt)", Score.BestScoreDisplay);

            int changes = 0;
            ScoreManager_SnakeBalls.onPlacementChange += () => changes++;
            // 11, 12 and 13 take "th" while 21, 22 and 23 take "st", "nd" and "rd". The ten
            // settings give only 9 changes because the last repeats 2, so onPlacementChange fires
            // only when the value changes.
            foreach (var (place, text) in new[] { (23, "23rd"), (22, "22nd"), (21, "21st"), (13, "13th"), (12, "12th"), (11, "11th"), (4, "4th"), (3, "3rd"), (2, "2nd"), (2, "2nd") })
            {
                Score.Placement = place;
                Assert.Equal(text + "(5pt)", Score.ScoreDisplay);
            }
            Assert.Equal(9, changes);
            // NotifySpawnAI(true) sets the current placement to 49th, while the best display keeps
            // 2nd. NotifyWinner then makes the best 1st, which survives the restart that resets
            // the current display to "50th(0pt)".
            PlacementManager.Instance.NotifySpawnAI(true);
            Assert.Equal("49th(5pt)", Score.ScoreDisplay);
            Assert.Equal("2nd(5pt)", Score.BestScoreDisplay);
            PlacementManager.Instance.NotifyWinner();
            game.Scene.Game.Restart();
            Assert.Equal("50th(0pt)", Score.ScoreDisplay);
            Assert.Equal("1st(5pt)", Score.BestScoreDisplay);
        });

        [Fact]
        public void AStarTakesTheShortestWayAroundWallsAndBlocks() => Sandbox.Run(typeof(VersusTests), nameof(AStarPath));

        /// <summary>Rows 10-12 of five columns; a wall right of column 1 on rows 10-11, so row 12 is the only way across.</summary>
        static (Grid, GridAStarEvaluator) WalledGrid(TestGame game)
        {
            var grid = new GameObject("Grid").AddComponent<Grid>();
            grid.spawner = game.Scene.Spawner;
            var bar = BarFactory.Instance.CreateBar();
            // The bar is two cells tall. Its x sits on the right edge of cell (10,1), and its
            // bottom lines up with the bottom of row 10, so it covers rows 10 and 11.
            float height = 2 * grid.CellSize.y;
            bar.transform.localScale = new Vector3(bar.transform.localScale.x, height, 1);
            var cell = grid.CoordinatesToWorldPosition(new Vector2Int(10, 1));
            bar.transform.position = new Vector3(cell.x + grid.CellSize.x * 0.5f, cell.y - grid.CellSize.y * 0.5f + height * 0.5f, 0);
            grid.AddBar(bar);
            // The evaluator is given the player snake, against whose balls block values are
            // weighed.
            return (grid, new GridAStarEvaluator(grid, game.Scene.PlayerSnake));
        }

        internal static Block Block(Grid grid, int row, int column, int value)
        {
            var block = BlockFactory.Instance.CreateBlock();
            block.StartValue = value;
            block.transform.position = grid.CoordinatesToWorldPosition(new Vector2Int(row, column));
            grid.Add(block);
            return block;
        }

        public static void AStarPath() => TestGame.Run(game =>
        {
            var (grid, evaluator) = WalledGrid(game);
            Block(grid, 11, 1, 3);
            Block(grid, 12, 4, 1);
            var path = AStar.Search(evaluator, new Vector2Int(10, 0), new Vector2Int(12, 4), out float cost);
            var expected = new[] { (10, 0), (11, 0), (12, 0), (12, 1), (12, 2), (12, 3), (12, 4) };
            // The route climbs column 0 to row 12, away from the value-3 block at (11,1), then
            // crosses. Six steps at 1 each, plus the goal block's value of 1, give a cost of 7.
            Assert.Equal(expected.Select(c => new Vector2Int(c.Item1, c.Item2)), path);
            Assert.Equal(7, cost);
        });

        [Fact]
        public void AStarFindsNoPathPastAWallAndABlockTheSnakeCannotPay() => Sandbox.Run(typeof(VersusTests), nameof(AStarNoPath));

        public static void AStarNoPath() => TestGame.Run(game =>
        {
            var (grid, evaluator) = WalledGrid(game);
            var block = Block(grid, 12, 2, 4);
            var start = new Vector2Int(10, 0);
            var goals = new[] { new Vector2Int(12, 4), new Vector2Int(12, 3) }.ToList();
            // With no route, the single-goal Search returns an empty path, the list overload
            // returns null and CanTravelTo returns false. Callers must handle both empty and null.
            Assert.Empty(AStar.Search(evaluator, start, goals[0]));
            Assert.False(AStar.CanTravelTo(evaluator, start, goals));
            Assert.Null(AStar.Search(evaluator, start, goals));

            // At value 4 the block on row 12 cannot be passed. At 3 it can, and the list search
            // ends at (12,3). To (12,4) it costs six steps plus the block's 3, which is 9.
            block.Value = 3;
            Assert.Equal(new Vector2Int(12, 3), AStar.Search(evaluator, start, goals).Last());
            AStar.Search(evaluator, start, goals[0], out float cost);
            Assert.Equal(9, cost);
        });

        [Fact]
        public void UsernameIsKeptBetweenRuns() => Sandbox.Run(typeof(VersusTests), nameof(TypeUsername), nameof(UsernameShown));

        public static void TypeUsername() => TestGame.Run(game =>
        {
            var field = game.Scene.UsernameField.inputField;
            // The field starts empty, so "Ann" in the next run can only come from what onEndEdit
            // stored through UsernameManager.
            Assert.Equal("", field.text);
            field.text = "Ann";
            field.onEndEdit.Invoke("Ann");
            Assert.Equal("Ann", UsernameManager.PlayerUsername);
        });

        public static void UsernameShown() => TestGame.Run(game => Assert.Equal("Ann", game.Scene.UsernameField.inputField.text));
    }
}
