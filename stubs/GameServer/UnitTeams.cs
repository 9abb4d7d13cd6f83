// Part of the game server stand-in: resonance, team save, the collection and the game money
// held (強化Pt and the SR/UR resonance materials), acting on the player's units.
using System.Collections.Generic;
using LitJson;
using Rarity = Circle.Data.UnitMaster.Rarity;

namespace GameServer
{
    public partial class Server
    {
        public const int MaterialSR = 55;   // mst_game_money_id of the SR resonance material
        public const int MaterialUR = 56;   // mst_game_money_id of the UR resonance material

        /// <summary>Resonance materials held, by game money id.</summary>
        public readonly Dictionary<int, int> Materials = new Dictionary<int, int> { { MaterialSR, 2 }, { MaterialUR, 0 } };

        /// <summary>The eight teams, six unit ids each (0 is an empty slot).</summary>
        public readonly int[][] Decks = { new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6] };

        void AddUnitTeamApis()
        {
            // 共鳴: SR 以上で上限未満なら、レアリティの素材を1つ使って共鳴回数を1上げる
            apis["/verified/card/reinforce"] = param =>
            {
                int id = (int)param["mst_card_id"];
                var unit = Units[id];
                var master = unitMaster.GetUnit(id);
                int key = master.Rarity >= Rarity.URMin ? MaterialUR : master.Rarity >= Rarity.SRMin ? MaterialSR : 0;
                if (key == 0 || unit.Reinforce >= master.ReinforceMax)
                    throw new ApiError(1002, "共鳴できません");
                if (Materials[key] <= 0)
                    throw new ApiError(1001, "共鳴素材が不足しています");
                Materials[key]--;
                unit.Reinforce++;

                var pay = NewReward((int)Circle.Data.CollectionRewardTypeType.GameMoney, 1);
                pay["params"]["user_game_money"] = UserGameMoney(key, "共鳴素材", Materials[key]);
                var result = Object();
                result["pay_results"] = ArrayOf(pay);
                result["get_results"] = ArrayOf();
                var data = Object();
                data["reinforce_card_result"] = result;
                return data;
            };

            // チーム保存: 所持しているユニット6体でなければ断る
            apis["/verified/deck/set"] = param =>
            {
                int deckNo = (int)param["deck_no"];
                var ids = new int[6];
                for (int i = 0; i < 6; i++)
                {
                    ids[i] = (int)param["mst_card_ids"][i];
                    if (!Units.ContainsKey(ids[i]))
                        throw new ApiError(1002, "チームに入れられないユニットです");
                }
                Decks[deckNo - 1] = ids;
                return Object();
            };

            // 図鑑: 入手したことのあるユニット
            apis["/verified/collection/get"] = param =>
            {
                var data = Object();
                data["collection_card_ids"] = ArrayOf();
                foreach (var id in Units.Keys)
                    data["collection_card_ids"].Add(id);
                return data;
            };
        }

        static JsonData UserGameMoney(int id, string name, int value)
        {
            var money = Object();
            money["game_money"] = Object();
            money["game_money"]["mst_game_money_id"] = id.ToString();
            money["game_money"]["name"] = name;
            money["game_money"]["unit"] = "個";
            money["game_money"]["comment"] = "";
            money["value"] = value;
            return money;
        }
    }
}
