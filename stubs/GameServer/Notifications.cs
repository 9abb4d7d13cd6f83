// Part of the game server stand-in: the push-notification API. The server keeps the push token the
// client sends for this player.
namespace GameServer
{
    public partial class Server
    {
        /// <summary>The push token last sent by the client (/verified/push/token/set), or null.</summary>
        public string PushToken;

        void AddNotificationApis()
        {
            // api_param {token}: the token replaces the one kept before; the reply carries no data.
            apis["/verified/push/token/set"] = param => { PushToken = (string)param["token"]; return Object(); };
        }
    }
}
