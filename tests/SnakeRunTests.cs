/*
 * Plays the snake run and checks steering by touch, camera follow, eating ball items, hitting
 * blocks, the score text, the body layout, spawning rows and moving-block holders, and the grid
 * that indexes items. Most tests go through Play, which starts the game and steps a frame before
 * handing over the scene. The others call TestGame.Run directly, some with the spawner disabled,
 * so that only objects they create exist. Spawned waits for a new object of a type,
 * AssertBodyFollows checks the spacing of the body, Drag moves a touch, and Sweep builds a
 * horizontally moving block by hand.
 */
using System.Linq;
using GameFramework.SimpleGame;
using MovingBlocks;
using SnakeBalls;
using UniMoney;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The snake run, on the example's playing field with the host calling the collisions.</summary>
    public class SnakeRunTests
    {
        static void Play(System.Action<Example.Scene> test) => TestGame.Run(game =>
        {
            // The one frame after GameStart lets the start take effect before the test body runs.
            game.Scene.Game.GameStart();
            EngineHost.Frame();
            test(game.Scene);
        }, online: false);

        /// <summary>The first one spawned from now on: one from the rows spawned at the start may be near its recycling.</summary>
        static T Spawned<T>() where T : Component
        {
            var before = Object.FindObjectsOfType<T>();
            // Takes a snapshot of the existing objects, steps frames until one appears that is not
            // in it, and fails if none ever does.
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<T>().Except(before).Any()));
            return Object.FindObjectsOfType<T>().Except(before).First();
        }

        static void AssertBodyFollows(BallSnake snake)
        {
            for (int i = 1; i < snake.BallCount; i++)
                Assert.Equal(1f, (snake.Balls[i].transform.position - snake.Balls[i - 1].transform.position).magnitude, 2);
        }

        /// <summary>The finger moves across in 20 frames, then rests for 40.</summary>
        static void Drag(float from, float to)
        {
            for (int i = 1; i <= 20; i++)
            {
                // The x value moves one twentieth of the way per frame and reaches the target on
                // frame 20. From 500 to 920 that is 21 pixels a frame. The y value stays at 800.
                Input.SetTouch(new Vector2(Mathf.Lerp(from, to, i / 20f), 800), TouchPhase.Moved);
                EngineHost.Frame();
            }
            EngineHost.Frames(40);
        }

        [Fact]
        public void TouchDragSteersTheHeadAndTheBodyFollows() => Sandbox.Run(typeof(SnakeRunTests), nameof(Steer));

        public static void Steer() => Play(scene =>
        {
            var head = scene.PlayerSnake.MainBall;
            // The touch begins at 500, which is the anchor the drags move from.
            Input.SetTouch(new Vector2(500, 800), TouchPhase.Began);
            EngineHost.Frame();
            // One inch to the right at 420 dpi: 2.54 cm, 1.5 world units each.
            Drag(500, 920);
            Assert.Equal(3.81f, head.transform.position.x, 1);
            // The head has also moved forward by more than 4 units during the drag.
            Assert.True(head.transform.position.y > 4);
            Assert.True(scene.PlayerSnake.Balls.Last().transform.position.x < head.transform.position.x);
            AssertBodyFollows(scene.PlayerSnake);

            // Past the band's edge the head stops at 4.5, and the way back starts from there.
            Drag(920, 1340);
            // A further 420 pixels would carry the head to 7.62, but it is clamped at 4.5.
            Assert.Equal(4.5f, head.transform.position.x, 1);
            Drag(1340, 920);
            // The way back is measured from the clamped 4.5 and not from the touch start: 4.5
            // minus 3.81 gives 0.69.
            Assert.Equal(4.5f - 3.81f, head.transform.position.x, 1);
            Input.SetTouch(new Vector2(920, 800), TouchPhase.Ended);
            EngineHost.Frames(30);
            // After the finger lifts, the head keeps its x.
            Assert.Equal(4.5f - 3.81f, head.transform.position.x, 1);
        });

        [Fact]
        public void CameraFollowsTheHead() => Sandbox.Run(typeof(SnakeRunTests), nameof(Camera));

        public static void Camera() => Play(scene =>
        {
            var camera = scene.Camera.transform;
            float start = camera.position.y;
            EngineHost.Frames(180);
            float head = scene.PlayerSnake.MainBall.transform.position.y;
            // After 180 frames the head is past y 15 and the camera is within 3 units of it.
            Assert.True(head > 15);
            Assert.InRange(camera.position.y, head - 3, head + 3);

            scene.Game.Restart();
            // Restart puts the camera back at its starting y, to 3 decimal places.
            Assert.Equal(start, camera.position.y, 3);
        });

        [Fact]
        public void EatingABallItemAddsItsValueInBalls() => Sandbox.Run(typeof(SnakeRunTests), nameof(Eat));

        public static void Eat() => Play(scene =>
        {
            var snake = scene.PlayerSnake;
            var item = BallItemFactory.Instance.CreateBallItem();
            item.Value = 3;
            item.transform.position = snake.MainBall.transform.position;
            int money = MoneyManager.Instance.GetMoney("Ball");

            EngineHost.Collide(snake.MainBall.sphereCollider, item.GetComponent<CircleCollider2D>());

            // The snake starts with 4 balls, as Layout shows, so eating an item worth 3 gives 7.
            Assert.Equal(7, snake.BallCount);
            Assert.Equal(money + 3, MoneyManager.Instance.GetMoney("Ball"));
            // The eaten item is deactivated and dropped from the manager's list, and its value is
            // also added to the money.
            Assert.False(item.gameObject.activeSelf);
            Assert.DoesNotContain(item, BallItemManager.Instance.BallItems);
            EngineHost.Frame();
            // The frame lets the new balls take their places behind the head before the spacing is
            // checked.
            AssertBodyFollows(snake);
        });

        [Fact]
        public void ABlockHitTakesBallsBreaksAndScores() => Sandbox.Run(typeof(SnakeRunTests), nameof(Break));

        public static void Break() => Play(scene =>
        {
            var snake = scene.PlayerSnake;
            Block killed = null;
            Block.onBlockKilled += b => killed = b;
            // A block worth 3 against 4 balls leaves 1 ball. The block dies, and the static
            // onBlockKilled event passes it on.
            var block = TestGame.Hit(snake, 3);

            Assert.Equal(1, snake.BallCount);
            Assert.Same(block, killed);
            Assert.False(block.gameObject.activeSelf);
            Assert.DoesNotContain(block, BlockManager.Instance.Blocks);
            Assert.Equal(3, ScoreManager.Instance.Score);
            // The snake keeps moving and the run goes on.
            Assert.True(snake.MainBall.movementController.Active);
            Assert.False(scene.Game.IsGameOver);
        });

        [Fact]
        public void TheScoreTextFollowsTheScoreAndShowsTheBestOrThePlacement() => Sandbox.Run(typeof(SnakeRunTests), nameof(ScoreOnScreen));

        public static void ScoreOnScreen() => Play(scene =>
        {
            var texts = scene.Canvas.GetComponentInChildren<ScoreText>();
            TestGame.Hit(scene.PlayerSnake, 3);
            EngineHost.Frame();
            // After a 3-point hit, both the score and the best show 3. Restart resets the score to
            // 0 but keeps the best.
            Assert.Equal(("3", "3"), (texts.scoreText.text, texts.bestScoreText.text));
            scene.Game.Restart();
            EngineHost.Frame();
            Assert.Equal(("0", "3"), (texts.scoreText.text, texts.bestScoreText.text));

            // Switching to the second game mode changes both texts to a placement string once the
            // run scores 2.
            scene.GameModeButtons[1].onClick.Invoke();
            scene.Game.Restart();
            scene.Game.GameStart();
            EngineHost.Frame();
            TestGame.Hit(scene.PlayerSnake, 2);
            EngineHost.Frame();
            Assert.Equal(("50th(2pt)", "50th(2pt)"), (texts.scoreText.text, texts.bestScoreText.text));
        });

        [Fact]
        public void ABlockWorthMoreThanTheSnakeTakesEveryBallKeepsTheRestAndEndsTheGame() => Sandbox.Run(typeof(SnakeRunTests), nameof(Overpaid));

        public static void Overpaid() => Play(scene =>
        {
            var snake = scene.PlayerSnake;
            // A block worth 6 takes all 4 balls, keeps the remaining 2 on its value and its text,
            // stays active and ends the game. The score counts only the 4 balls taken.
            var block = TestGame.Hit(snake, 6);

            Assert.Equal(0, snake.BallCount);
            Assert.Equal(2, block.Value);
            Assert.Equal("2", block.valueTextComponent.text);
            Assert.True(block.gameObject.activeSelf);
            Assert.Equal(4, ScoreManager.Instance.Score);
            Assert.True(scene.Game.IsGameOver);
        });

        [Fact]
        public void TheBodyIsLaidOutBehindTheHeadAndOnlyTheHeadMoves() => Sandbox.Run(typeof(SnakeRunTests), nameof(Layout));

        public static void Layout() => TestGame.Run(game =>
        {
            var snake = game.Scene.PlayerSnake;
            // Before the start, the balls stand 1 unit apart down from y 0. Only the head moves,
            // and each ball's Value is its index.
            Assert.Equal(new[] { 0f, -1f, -2f, -3f }, snake.Balls.Select(b => b.transform.position.y));
            Assert.Equal(new[] { true, false, false, false }, snake.Balls.Select(b => b.movementController.Active));
            Assert.Equal(new[] { 0, 1, 2, 3 }, snake.Balls.Select(b => b.Value));

            // Losing the head hands the lead to the next ball.
            game.Scene.Game.GameStart();
            var second = snake.Balls[1];
            float y = second.transform.position.y;
            // Hitting the head makes the second ball the main ball, turns on its movement and
            // renumbers the rest from 0.
            snake.MainBall.Hit();
            Assert.Same(second, snake.MainBall);
            Assert.True(second.movementController.Active);
            Assert.Equal(new[] { 0, 1, 2 }, snake.Balls.Select(b => b.Value));
            EngineHost.Frames(30);
            // Within 30 frames the new head has moved more than 1 unit forward.
            Assert.True(second.transform.position.y > y + 1);
            AssertBodyFollows(snake);
        }, online: false);

        [Fact]
        public void RowsItemsAndBarsAppearAheadAndTheGridHoldsThem() => Sandbox.Run(typeof(SnakeRunTests), nameof(Spawn));

        public static void Spawn() => Play(scene =>
        {
            // Loose rows only, every cell a block or a ball item, a bar on every other boundary.
            var spawner = scene.Spawner;
            // The chained assignment sets all four row-kind chances to 0, so only loose rows
            // spawn.
            spawner.blockLineChance = spawner.ellipseRowChance = spawner.circularRowChance = spawner.horizontalRowChance = 0;
            spawner.blockChance = spawner.ballItemChance = spawner.barChance = 0.5f;
            EngineHost.Frames(300);
            var blocks = BlockManager.Instance.Blocks;
            // Blocks are cast to SpawnItem so the three managers' lists can be joined into one.
            var items = blocks.Cast<SpawnItem>().Concat(BallItemManager.Instance.BallItems).Concat(BarManager.Instance.Bars).ToList();
            // Spawned up to the line above the view: the newest row is less than the greatest row gap below it.
            Assert.Contains(items, i => i.Position.y > spawner.Top - 0.5f + spawner.spawnDistanceAboveTop - spawner.maxRowGap * spawner.cellSize.y);
            Assert.Contains(items, i => i is BallItem);
            Assert.Contains(items, i => i is Bar);
            // Recycled below the view (the camera may have moved on since the spawner's update).
            Assert.All(items, i => Assert.True(i.TopY >= spawner.Bottom - 0.5f));
            // Every block must be found in the grid at the coordinates of its own position.
            Assert.All(blocks, b => Assert.Same(b, scene.Grid.GetItem(scene.Grid.WorldPositionToCoordinates(b.Position))));
        });

        [Fact]
        public void MovingRowsArePlacedOnTheirRowAndTheGridHoldsTheEllipseBlocks() => Sandbox.Run(typeof(SnakeRunTests), nameof(Moving));

        public static void Moving() => Play(scene =>
        {
            var spawner = scene.Spawner;
            var grid = scene.Grid;
            spawner.blockLineChance = 0;
            spawner.ellipseRowChance = 1;
            var holder = Spawned<EllipseMovingBlockHolder>();
            var row = BlockManager.Instance.Blocks
                .Select(b => b.GetComponent<EllipseMovingBlock>()).Where(m => m != null && m.CenterPosition.y == holder.transform.position.y).ToList();
            Assert.Equal(5, row.Count);
            Assert.All(row, m => Assert.Same(m.block, grid.GetItem(grid.WorldPositionToCoordinates(m.block.Position))));
            // A block's column is its x divided by 2.1, plus 2. For example, x 2.1 gives column 3,
            // as in GridCells, so subtracting 2 gives -2 to 2 across the five blocks.
            Assert.Equal(new[] { -2, -1, 0, 1, 2 }, row.Select(m => grid.WorldPositionToCoordinates(m.block.Position).y - 2));

            // The head entering the holder swaps the paired blocks along their arcs.
            EngineHost.Collide(holder.GetComponent<CircleCollider2D>(), scene.PlayerSnake.MainBall.sphereCollider);
            EngineHost.Frames(60);
            Assert.Contains(row, m => m.destinationPlaceX != m.initialPlaceX);
            // After 60 frames every block rests at its destination column times 2.1, on the
            // holder's y.
            Assert.All(row, m => Assert.Equal(new Vector2(m.destinationPlaceX * 2.1f, holder.transform.position.y), m.block.Position));

            spawner.ellipseRowChance = 0;
            spawner.circularRowChance = 1;
            var circular = Spawned<CircularMovingBlockHolder>();
            var around = circular.GetComponentsInChildren<Block>();
            // The circular holder carries 4 child blocks, and all of them are registered with
            // BlockManager.
            Assert.Equal(4, around.Length);
            Assert.All(around, b => Assert.Contains(b, BlockManager.Instance.Blocks));
            var start = around[0].Position;
            EngineHost.Frames(30);
            Assert.NotEqual(start, around[0].Position);
            // After 30 frames they have turned but stay between 1.8 and 2.2 units from the
            // holder's centre.
            Assert.All(around, b => Assert.InRange((b.Position - (Vector2)circular.transform.position).magnitude, 1.8f, 2.2f));

            spawner.circularRowChance = 0;
            spawner.horizontalRowChance = 1;
            var sweeping = Spawned<HorizontalMovingBlock>().transform;
            // min and max start at 0, the centre line, so the check is how far the block reaches
            // on each side.
            float min = 0, max = 0;
            for (int i = 0; i < 120; i++)
            {
                EngineHost.Frame();
                min = Mathf.Min(min, sweeping.position.x);
                max = Mathf.Max(max, sweeping.position.x);
            }
            Assert.Equal(-4f, min, 0);
            // Over 120 frames the block reaches -4 and 4 to the nearest unit.
            Assert.Equal(4f, max, 0);
        });

        /// <summary>A block sweeping around the centre as the spawner makes one, over 120 frames of the given time: the least and greatest x it reaches.</summary>
        static (float, float) Sweep(Vector3 center, float frameTime)
        {
            // The block is set up as the spawner would make it: the mover is added, given its
            // block and its centre, and then started.
            var block = BlockFactory.Instance.CreateBlock();
            block.transform.position = center;
            var mover = block.gameObject.AddComponent<HorizontalMovingBlock>();
            mover.block = block;
            mover.SetCenterPosition(center);
            mover.MoveToDestination();
            // The extremes start at the centre x, so a block that never moves reports the centre
            // on both sides.
            float min = center.x, max = center.x;
            for (int i = 0; i < 120; i++)
            {
                // Each frame advances by the given time step, so the tests can vary the frame
                // rate.
                EngineHost.Frame(frameTime);
                min = Mathf.Min(min, block.transform.position.x);
                max = Mathf.Max(max, block.transform.position.x);
            }
            return (min, max);
        }

        [Fact]
        public void ASweepingBlockOffTheCentreLineSweepsFourUnitsEachSideOfItsCentre() => Sandbox.Run(typeof(SnakeRunTests), nameof(OffCentre));

        public static void OffCentre() => TestGame.Run(game =>
        {
            game.Scene.Spawner.enabled = false;
            // A centre at x 1 gives a sweep from -3 to 5, four units each side of the centre.
            var (min, max) = Sweep(new Vector3(1, 20, 0), 1f / 60f);
            Assert.Equal(-3f, min, 2);
            Assert.Equal(5f, max, 2);
        }, online: false);

        [Fact]
        public void ASweepingBlockReachesBothSidesAtAboutThirtyFramesPerSecond() => Sandbox.Run(typeof(SnakeRunTests), nameof(SlowFrames));

        public static void SlowFrames() => TestGame.Run(game =>
        {
            game.Scene.Spawner.enabled = false;
            // Frames of 0.035 s are about 28.6 per second. Over 120 frames, or 4.2 s, the block
            // must still reach 4 on both sides, to 2 decimals.
            var (min, max) = Sweep(new Vector3(0, 20, 0), 0.035f);
            Assert.Equal(-4f, min, 2);
            Assert.Equal(4f, max, 2);
        }, online: false);

        [Fact]
        public void AnEllipseRowHasNoGhostOrSlowBlockWhileTheirManagersAreOff() => Sandbox.Run(typeof(SnakeRunTests), nameof(EllipseSpecials));

        public static void EllipseSpecials() => TestGame.Run(game =>
        {
            // Both special-block managers are switched off before any holder is made.
            GhostManager.Instance.enabled = SlowManager.Instance.enabled = false;
            var before = BlockManager.Instance.Blocks.ToList();
            // 300 rows draw each special type some 25 times.
            for (int i = 0; i < 300; i++)
                EllipseMovingBlockHolderFactory.Instance.CreateHolder().SetWorldPosition(new Vector3(0, 2.1f * (20 + i), 0));
            var row = BlockManager.Instance.Blocks.Except(before).ToList();
            // 300 rows of 5 blocks each give 1500 new blocks.
            Assert.Equal(1500, row.Count);
            Assert.DoesNotContain(row, b => b.BlockType == Models.Enums.BlockTypes.GhostBlock || b.BlockType == Models.Enums.BlockTypes.SlowBlock);
        }, online: false);

        [Fact]
        public void TheGridAddsUpdatesAndRemovesItemsAndBarWalls() => Sandbox.Run(typeof(SnakeRunTests), nameof(GridCells));

        public static void GridCells() => TestGame.Run(game =>
        {
            var grid = game.Scene.Grid;
            game.Scene.Spawner.enabled = false;
            // The spawner is off, so the grid holds only what this test adds.
            grid.Initialize();
            var a = VersusTests.Block(grid, 10, 2, 1);
            var b = VersusTests.Block(grid, 12, 2, 1);
            Assert.Same(a, grid.GetItem(10, 2));
            Assert.Same(b, grid.GetItem(12, 2));
            Assert.Null(grid.GetItem(11, 2));

            // y 21 is row 10 (21 / 2.1) and x 2.1 is column 3, so the block moves from (10, 2) to
            // (10, 3).
            a.transform.position = new Vector3(2.1f, 21, 0);
            grid.UpdateItem(a);
            Assert.Same(a, grid.GetItem(10, 3));
            Assert.Null(grid.GetItem(10, 2));

            // Emptied rows at the bottom are dropped and never made again.
            grid.Remove(a);
            Assert.Null(grid.GetItem(10, 3));
            Assert.Same(b, grid.GetItem(12, 2));
            grid.Add(a);
            // Removing a empties row 10, below b's row 12. Row 10 is dropped, and adding a back
            // there no longer places it.
            Assert.Null(grid.GetItem(10, 3));

            // A bar two rows tall on the boundary right of column 1, from row 12.
            var bar = BarFactory.Instance.CreateBar();
            // The bar's height, 4.2, is two rows of 2.1.
            bar.transform.localScale = new Vector3(0.2f, 2 * 2.1f, 1);
            // x -1.05 is the boundary between column 1 (x -2.1) and column 2 (x 0). The centre at
            // y 26.25 spans 24.15 to 28.35, which is rows 12 and 13.
            bar.transform.position = new Vector3(-1.05f, 25.2f - 1.05f + 2.1f, 0);
            grid.AddBar(bar);
            // Row 12 has a wall between columns 1 and 2. Row 13 has one between columns 0 and 4
            // because that span crosses the boundary.
            Assert.True(grid.IsThereAWallBetween(new Vector2Int(12, 1), new Vector2Int(12, 2)));
            Assert.True(grid.IsThereAWallBetween(new Vector2Int(13, 0), new Vector2Int(13, 4)));
            // Row 14 is above the bar, and columns 2 and 3 are on the same side of it, so neither
            // pair has a wall.
            Assert.False(grid.IsThereAWallBetween(new Vector2Int(14, 1), new Vector2Int(14, 2)));
            Assert.False(grid.IsThereAWallBetween(new Vector2Int(12, 2), new Vector2Int(12, 3)));
            // Removing the bar clears the wall it added.
            grid.RemoveBar(bar);
            Assert.False(grid.IsThereAWallBetween(new Vector2Int(12, 1), new Vector2Int(12, 2)));
        }, online: false);
    }
}
