// Part of the game server stand-in: the players around the top of the total ranking, sent with the
// ranking rewards as total_around_list (rank, score and the player as CopyJsonToPeople reads one).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The total ranking, first place first: the player and its score.</summary>
        public readonly List<KeyValuePair<FriendUser, int>> Rankers = Enumerable.Range(1, 12).Select(rank => new KeyValuePair<FriendUser, int>(
            new FriendUser { Id = 3000 + rank, Name = "ランカー" + rank, Level = 60 - rank * 3,
                Deck = new[] { 3, 1, 2, 6, 7, 8 }.Select(id => new FriendCard { MstCardId = rank % 2 == 0 && id == 3 ? 8 : id, Level = 20 - rank }).ToList() },
            1300000 - rank * 100000)).ToList();

        JsonData TotalAroundList()
        {
            return ArrayOf(Rankers.Select((ranker, i) =>
            {
                var item = FriendPeople(ranker.Key);
                foreach (var slot in item["deck"].Keys)
                    item["deck"][slot]["card_level_max"] = 20;
                item["rank"] = i + 1;
                item["score"] = ranker.Value;
                return item;
            }));
        }
    }
}
