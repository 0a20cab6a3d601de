using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs a test body in a fresh load of the game and its stand-ins, so that each test starts like a new app
    /// run: no static state, no PlayerPrefs, no server left over from another test.
    /// </summary>
    public static class Sandbox
    {
        private static readonly string[] Isolated = { "Game", "Stubs", "Game.Tests" };

        public static void Run(Type type, string method, string dataDirectory = null)
        {
            dataDirectory ??= Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDirectory);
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
