/*
 * Drives a full game scene through each power-up block and asserts what it does to the player's
 * snake, the score and the timed effects. Every fact passes the name of a public static body to
 * Sandbox.Run. Each body runs inside TestGame.Run, starts play through Play, strikes blocks with
 * TestGame.Hit and advances time with EngineHost.Frames. Durations are checked by counting frames
 * at 60 per second. Each effect is also checked against game over or a restart, so that it cannot
 * leak into the next run.
 */
using System.Linq;
using SnakeBalls;
using SnakeBalls.PowerUpControllers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PowerUpTests
    {
        /// <summary>
        /// Starts a run and lets five frames pass so that the snake and the spawner are live before
        /// any block is struck.
        /// </summary>
        static void Play(TestGame game)
        {
            game.Scene.Game.GameStart();
            EngineHost.Frames(5);
        }

        /// <summary>
        /// Compares only red, green and blue, ignoring alpha. The summed difference must stay under
        /// 0.05, so colours reached through the HSB conversion still match. Both colours are
        /// printed on failure.
        /// </summary>
        static void AssertColor(Color expected, Color actual)
        {
            Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.05f, $"{expected} != {actual}");
        }

        [Fact]
        public void FuryBlockGivesTimedFuryThatCyclesTheSnakeColour() => Sandbox.Run(typeof(PowerUpTests), nameof(Fury));

        public static void Fury() => TestGame.Run(game =>
        {
            Play(game);
            var player = game.Scene.PlayerSnake;
            // The second ball's colour before any fury is the reference that every ball must
            // return to when fury ends or the game restarts.
            var normal = player.Balls[1].ballImage.color;

            // An AI snake breaking a fury block sets off nothing.
            var ai = VersusTests.Rival(game, 2.1f, 4);
            TestGame.Hit(ai.snake, 1, FuryBlockFactory.Instance.CreateBlock());
            Assert.False(ai.snake.furyController.FuryInProgress || player.furyController.FuryInProgress);

            // The fury block is still paid for with its value: striking it at 2 leaves 2 balls.
            // Its 2 points plus the 9 of the later block give the score of 11.
            var block = TestGame.Hit(player, 2, FuryBlockFactory.Instance.CreateBlock());
            Assert.False(block.gameObject.activeSelf);
            Assert.Equal(2, player.BallCount);
            Assert.True(player.furyController.FuryInProgress);
            // Right after the hit the head shows pure red. Fifteen frames later every ball sits at
            // hue 0.25 with full saturation and brightness, so the colour keeps changing with
            // time.
            AssertColor(Color.red, player.MainBall.ballImage.color);
            EngineHost.Frames(15);
            foreach (var ball in player.Balls)
                AssertColor(new HSBColor(0.25f, 1, 1).ToColor(), ball.ballImage.color);

            // Invincible: a block is smashed for its full value without costing a ball.
            TestGame.Hit(player, 9);
            Assert.Equal(2, player.BallCount);
            Assert.Equal(11, GameFramework.SimpleGame.ScoreManager.Instance.Score);

            // Five seconds at 60 frames per second outlasts the fury. After that the flag clears
            // and every ball is back to the colour saved before the fury started.
            EngineHost.Frames(5 * 60);
            Assert.False(player.furyController.FuryInProgress);
            foreach (var ball in player.Balls)
                AssertColor(normal, ball.ballImage.color);

            // Fury is started directly and the game restarted at once, so the restart on its own
            // must end the effect and restore the colours.
            player.furyController.StartFury();
            game.Scene.Game.Restart();
            Assert.False(player.furyController.FuryInProgress);
            foreach (var ball in player.Balls)
                AssertColor(normal, ball.ballImage.color);
        });

        [Fact]
        public void BombBlockBreaksEveryBlockOnScreen() => Sandbox.Run(typeof(PowerUpTests), nameof(Bomb));

        public static void Bomb() => TestGame.Run(game =>
        {
            Play(game);
            int bombs = 0;
            BombController.OnBombStart += () => bombs++;
            var player = game.Scene.PlayerSnake;
            // One block ahead is a fury block, to show that a bomb's victims set off nothing. The
            // other block ahead is moved three units above the spawner's top, outside the cleared
            // band.
            var onScreen = TestGame.Ahead(player, 9, FuryBlockFactory.Instance.CreateBlock());
            var above = TestGame.Ahead(player, 9);
            above.transform.position = new Vector3(0, game.Scene.Spawner.Top + 3, 0);
            Assert.Equal(0, bombs);

            TestGame.Hit(player, 1, BombBlockFactory.Instance.CreateBlock());
            Assert.Equal(1, bombs);
            // The screen band runs from Spawner.Bottom to Spawner.Top, inclusive. No block in
            // BlockManager may remain inside it, while the block above the band stays active.
            Assert.DoesNotContain(BlockManager.Instance.Blocks, b => b.Position.y >= game.Scene.Spawner.Bottom && b.Position.y <= game.Scene.Spawner.Top);
            Assert.False(onScreen.gameObject.activeSelf);
            Assert.True(above.gameObject.activeSelf);
            // Blocks the bomb clears set off nothing and score nothing.
            Assert.False(player.furyController.FuryInProgress);
            Assert.Equal(1, GameFramework.SimpleGame.ScoreManager.Instance.Score);
        });

        [Fact]
        public void SlowBlockSlowsTheRunForItsDurationAndNotTheNextRun() => Sandbox.Run(typeof(PowerUpTests), nameof(Slow));

        public static void Slow() => TestGame.Run(game =>
        {
            Play(game);
            var player = game.Scene.PlayerSnake;
            // The speed is read before the slow. During the slow it must equal this speed times
            // slowSpeedScale, and afterwards exactly this speed again.
            float speed = player.BaseVerticalSpeedWithModifiers;
            TestGame.Hit(player, 1, SlowBlockFactory.Instance.CreateBlock());
            Assert.True(SlowManager.Instance.SlowInProgress);
            Assert.Equal(speed * BallMovementManager.Instance.slowSpeedScale, player.BaseVerticalSpeedWithModifiers);
            // SlowDuration in seconds becomes frames at 60 per second, plus two frames of margin.
            // For example, a duration of 3 would run 182 frames.
            EngineHost.Frames((int)(SlowManager.Instance.SlowDuration * 60) + 2);
            Assert.False(SlowManager.Instance.SlowInProgress);
            Assert.Equal(speed, player.BaseVerticalSpeedWithModifiers);

            // A slow still running at game over does not carry into the next run.
            TestGame.Hit(player, 1, SlowBlockFactory.Instance.CreateBlock());
            // GameOver alone must clear the slow. The restart and Play then let the fresh run's
            // speed be compared with the one saved at the start.
            game.Scene.Game.GameOver();
            Assert.False(SlowManager.Instance.SlowInProgress);
            game.Scene.Game.Restart();
            Play(game);
            Assert.Equal(speed, player.BaseVerticalSpeedWithModifiers);
        });

        [Fact]
        public void GhostHeadPassesThroughBlocksForItsDuration() => Sandbox.Run(typeof(PowerUpTests), nameof(Ghost));

        public static void Ghost() => TestGame.Run(game =>
        {
            Play(game);
            var player = game.Scene.PlayerSnake;
            TestGame.Hit(player, 1, GhostBlockFactory.Instance.CreateBlock());
            Assert.True(GhostManager.Instance.GhostInProgress);
            // One frame passes so the ghost effect is active before the next block is struck.
            EngineHost.Frames(1);
            // While the ghost is active the value-2 block is passed through. It keeps its value of
            // 2 and the snake keeps its 3 balls.
            var block = TestGame.Hit(player, 2);
            Assert.Equal(2, block.Value);
            Assert.Equal(3, player.BallCount);

            // ghostDuration is converted to frames in the same way as the slow's duration.
            EngineHost.Frames((int)(GhostManager.Instance.ghostDuration * 60) + 2);
            Assert.False(GhostManager.Instance.GhostInProgress);
            // After the ghost ends, a block of the same value is struck normally: it is broken,
            // and its cost of 2 leaves 1 ball.
            block = TestGame.Hit(player, 2);
            Assert.False(block.gameObject.activeSelf);
            Assert.Equal(1, player.BallCount);
        });

        [Fact]
        public void WinnerAndGameOverBlocksEndThePlayLockedBlocksStandFast() => Sandbox.Run(typeof(PowerUpTests), nameof(EndAndLockedBlocks));

        public static void EndAndLockedBlocks() => TestGame.Run(game =>
        {
            var player = game.Scene.PlayerSnake;
            // Versus play comes first, so the winner block can be judged by the Placement it sets,
            // where first place is 1.
            VersusTests.PlayVersus(game);
            TestGame.Hit(player, 1, WinnerBlockFactory.Instance.CreateBlock());
            Assert.True(game.Scene.Game.IsGameOver);
            Assert.Equal(1, ScoreManager_SnakeBalls.Instance_SnakeBalls.Placement);

            game.Scene.Game.Restart();
            Play(game);
            // A game over block of value 0 ends the run without taking a ball, so the count stays
            // at 4.
            TestGame.Hit(player, 0, GameOverBlockFactory.Instance.CreateBlock());
            Assert.True(game.Scene.Game.IsGameOver);
            Assert.Equal(4, player.BallCount);

            game.Scene.Game.Restart();
            Play(game);
            // The locked block is reached through its LockedBlock_Reference child and struck by a
            // direct collision between the head's collider and the block's collider. Its reference
            // must point back at the scene's LockedBlock, and the hit neither costs a ball nor
            // ends the game.
            var locked = game.Scene.LockedBlock.GetComponentInChildren<LockedBlock_Reference>();
            EngineHost.Collide(player.MainBall.sphereCollider, locked.GetComponent<Collider2D>());
            Assert.Same(game.Scene.LockedBlock, locked.lockedBlock);
            Assert.Equal(4, player.BallCount);
            Assert.False(game.Scene.Game.IsGameOver);
        });
    }
}
