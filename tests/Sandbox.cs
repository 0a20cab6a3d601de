using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs each test body in a fresh load of the game and its stand-ins, so that each starts like a new app
    /// run: no static state, no server left over from another test. The bodies of one call are runs of the app one
    /// after another on one device: they share the saved data (PlayerPrefs, caches), which starts empty.
    /// </summary>
    public static class Sandbox
    {
        private static readonly string[] Isolated = { "Game", "Stubs", "Game.Tests" };

        public static void Run(Type type, params string[] methods)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
            foreach (var method in methods) Run(type, method);
        }

        private static void Run(Type type, string method)
        {
            var context = new Context();
            try
            {
                var assembly = context.LoadFromAssemblyName(type.Assembly.GetName());
                assembly.GetType(type.FullName).GetMethod(method).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                context.Unload();
                Environment.SetEnvironmentVariable("PAN_SERVER_URL", null);
            }
        }

        private class Context : AssemblyLoadContext
        {
            public Context() : base(isCollectible: true) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (Array.IndexOf(Isolated, name.Name) < 0) return null;
                return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
            }
        }
    }
}
