// The host's part: starts the game server stand-in, points the game at it, builds the scene and runs frames,
// as the Unity player would after loading the scene.
using System;
using Dranolio.Plugins.PanGameMaster;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new GameServerStandIn.GameServer();
            server.Start();
            Environment.SetEnvironmentVariable("PAN_SERVER_URL", server.Url);

            Dranolio.Plugins.PanLog.PanLog.IsDebugModeOn = true;
            var scene = Scene.Build();
            EngineHost.RunUntil(() => scene.GameController.IsInitialized, 1200);
            Debug.Log("Initialized: " + scene.GameController.IsInitialized + ", player id: " + PanGm.PlayerId);
            EngineHost.Frames(args.Length > 0 ? int.Parse(args[0]) : 600);
            EngineHost.SendApplicationPause(true);
            EngineHost.Frames(30);
            server.Stop();
        }
    }
}
