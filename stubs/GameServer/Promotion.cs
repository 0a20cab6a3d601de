// Stand-in for the game's backend: one cross promotion the stand-in server offers (see GameServer.cs).
namespace GameServerStandIn
{
    public class Promotion
    {
        public string Id;
        public string GameId;
        public string GameName;
        public string StoreUrl;
    }
}
