// Part of the game server stand-in: the player's state that several areas share, and the list of
// the areas' APIs.
namespace GameServer
{
    public partial class Server
    {
        /// <summary>This player's user id.</summary>
        public int UserId = 1000;

        /// <summary>Real-money balance, paid and free (shop, continues).</summary>
        public int RealMoneyPaid = 100;
        public int RealMoneyFree = 50;

        /// <summary>In-game money.</summary>
        public int GameMoney = 10000;

        partial void AddApis()
        {
            AddUnitApis();
            AddFriendApis();
            AddQuestApis();
            AddShopApis();
            AddNotificationApis();
            AddGachaApis();
            AddAvatarApis();
            AddEventApis();
            AddDepositApis();
            AddUnitTeamApis();
        }
    }
}
