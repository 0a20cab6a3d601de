using System;
using Example;
using GameServerStandIn;
using SnakeBalls;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The example's scene, started against the game server stand-in (or offline), as a test sees it.</summary>
    public class TestGame
    {
        public GameServer Server;
        public Scene Scene;

        public static TestGame Start(bool online = true, Action<GameServer> configure = null)
        {
            var game = new TestGame { Server = new GameServer() };
            configure?.Invoke(game.Server);
            game.Server.Start();
            Environment.SetEnvironmentVariable("PAN_SERVER_URL", online ? game.Server.Url : "http://127.0.0.1:1");
            game.Scene = Scene.Build();
            EngineHost.RunUntil(() => game.Scene.GameController.IsInitialized, 1200);
            return game;
        }

        public static void Run(Action<TestGame> test, bool online = true, Action<GameServer> configure = null)
        {
            var game = Start(online, configure);
            try
            {
                test(game);
            }
            finally
            {
                game.Server.Stop();
                EngineHost.Reset();
            }
        }

        /// <summary>A plain block, or the one given, of the given value just ahead of the snake's head, registered as the spawner does.</summary>
        public static Block Ahead(BallSnake snake, int value, Block block = null)
        {
            block ??= BlockFactory.Instance.CreateBlock();
            block.StartValue = value;
            block.transform.position = snake.MainBall.transform.position + Vector3.up;
            BlockManager.Instance.Register(block);
            return block;
        }

        /// <summary>The snake's head runs into a block placed as <see cref="Ahead"/> places it.</summary>
        public static Block Hit(BallSnake snake, int value, Block block = null)
        {
            block = Ahead(snake, value, block);
            EngineHost.Collide(snake.MainBall.sphereCollider, block.GetComponent<Collider2D>());
            return block;
        }
    }
}
