// Stand-in for the game's backend: one request the stand-in server received (see GameServer.cs).
using System.Collections.Generic;

namespace GameServerStandIn
{
    public class ServerRequest
    {
        public string Path;
        public Dictionary<string, string> Fields;

        /// <summary>The named query or form field, or null when it was not sent.</summary>
        public string Field(string name)
        {
            return Fields.TryGetValue(name, out var value) ? value : null;
        }
    }
}
