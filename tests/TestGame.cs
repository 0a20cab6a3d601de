using System;
using Example;
using GameServerStandIn;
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
    }
}
