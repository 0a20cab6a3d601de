// Stand-in for the Fabric Crashlytics SDK (Fabric.Crashlytics): breadcrumb logs are kept in a list instead of being sent.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        /// <summary>Every breadcrumb passed to Log, oldest first (host/test hook).</summary>
        public static readonly List<string> Logs = new List<string>();

        public static void Log(string message)
        {
            Logs.Add(message);
        }
    }
}
