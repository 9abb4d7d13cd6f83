// Part of the game server stand-in: the gacha draw. Units are drawn from the game's own unit
// master; a lot with a boss takes the drawn units' damage off the boss's life.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A gacha lot: the unit ids it draws from, and whether its draws fight a boss.</summary>
        public class GachaLot
        {
            public int[] UnitIds;
            public bool Boss;
        }

        public readonly Dictionary<int, GachaLot> GachaLots = new Dictionary<int, GachaLot>
        {
            { 1, new GachaLot { UnitIds = new[] { 1, 2, 3, 4, 5 } } },
            { 2, new GachaLot { UnitIds = new[] { 1, 2, 3, 4, 5 }, Boss = true } },
        };

        /// <summary>The draws' random source (a test may seed it).</summary>
        public Random GachaRandom = new Random();

        /// <summary>The boss the boss lots fight: its unit id, life and max life, and the next boss.</summary>
        public int BossId = 101, BossLife = 5000, BossMaxLife = 5000, NextBossId = 102;

        void AddGachaApis()
        {
            apis["/verified/gacha/draw"] = param => GachaDraw((int)param["mst_lot_id"], (int)param["count"]);
        }

        // 抽選: 持っていないユニットは新しく加え、持っているユニットは共鳴する
        JsonData GachaDraw(int lotId, int count)
        {
            GachaLot lot;
            if (!GachaLots.TryGetValue(lotId, out lot))
                throw new ApiError((int)Circle.Common.SCWeb.NetworkSCWebError.WebError, "ガチャがありません");
            var results = new List<JsonData>();
            var attacks = new List<JsonData>();
            int total = 0;
            for (int i = 0; i < count; i++)
            {
                int id = lot.UnitIds[GachaRandom.Next(lot.UnitIds.Length)];
                bool first = !Units.ContainsKey(id);
                if (first)
                    Units[id] = new OwnedUnit();
                else
                    Units[id].Reinforce++;
                var grown = Object();
                grown["user_card"] = UserCard(id);
                grown["params"] = Object();
                grown["params"]["new_flg"] = first;
                grown["params"]["add_reinforce_count"] = first ? 0 : 1;
                var got = NewReward((int)Circle.Data.CollectionRewardTypeType.SelectUnitCollection, 1);
                got["params"]["card_add_result"] = Object();
                got["params"]["card_add_result"]["first_flg"] = first;
                got["params"]["card_add_result"]["grow_result"] = grown;
                results.Add(got);
                // 攻撃: ユニットの攻撃力の10倍、UR は倍率 150
                int damage = unitMaster.GetPower(id, Units[id].Level, Units[id].Reinforce) * 10;
                var attack = Object();
                attack["id"] = i + 1;
                attack["damage"] = damage;
                attack["atack_effect"] = 0;
                attack["atack_scale"] = unitMaster.GetUnit(id).Rarity >= Circle.Data.UnitMaster.Rarity.UR ? 150 : 100;
                attacks.Add(attack);
                total += damage;
            }
            var data = Object();
            data["gacha_result"] = Object();
            var result = data["gacha_result"];
            result["get_results"] = ArrayOf(results);
            result["battle_results"] = ArrayOf();
            result["attack_list"] = ArrayOf();
            if (lot.Boss)
            {
                var battle = Object();
                battle["id"] = 1;
                battle["before_data"] = Object();
                battle["before_data"]["life"] = BossLife;
                battle["before_data"]["text"] = "よくぞ来たな！";
                bool win = total >= BossLife;
                result["boss_battle_asset_no"] = BossId;
                result["boss_max_life"] = BossMaxLife;
                result["carry_over_damage"] = win ? total - BossLife : 0;
                BossLife = win ? BossMaxLife : BossLife - total;
                if (win)
                    BossId = NextBossId;
                result["boss_result_asset_no"] = BossId;
                battle["win_flg"] = win;
                battle["after_data"] = Object();
                battle["after_data"]["life"] = win ? 0 : BossLife;
                battle["after_data"]["text"] = win ? "ぐああ…" : "今日はこのくらいにしてやる！";
                result["battle_results"] = ArrayOf(new[] { battle });
                result["attack_list"] = ArrayOf(attacks);
            }
            return data;
        }
    }
}
