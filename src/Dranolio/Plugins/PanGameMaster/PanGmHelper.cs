using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Dranolio.Plugins.PanGameMaster
{
    public static class PanGmHelper
    {
        /// <summary>
        /// The game server answers a JSON object whose "success" field tells whether it accepted the
        /// request. result is the parsed object (null when the reply is not a JSON object).
        /// </summary>
        public static bool GetServerResult(string response, out Dictionary<string, object> result)
        {
            result = Json.Deserialize(response) as Dictionary<string, object>;
            return result != null && result.TryGetValue("success", out var success) && true.Equals(success);
        }
    }
}
