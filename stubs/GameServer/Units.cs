// Part of the game server stand-in: the unit (card), avatar accessory and facility APIs, with the
// player's units, accessories and facilities they act on. Unit life and power come from the
// game's own unit master (src/Resources/UnitMaster.json), as a server shares the master data.
using System;
using System.Collections.Generic;
using Circle.Common.SCWeb;
using LitJson;
using UnitMasterData = Circle.Data.UnitMaster.UnitMaster;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A unit the player owns.</summary>
        public class OwnedUnit
        {
            public int Level = 1;
            public int Reinforce;
            public int Exp;
            public int LevelMaxExtend;
            public int FavoriteFlg;
            public int GetUnixtime = UnitsNow();

            public int LevelMax { get { return UnitLevelMax + UnitLevelMaxStep * LevelMaxExtend; } }
        }

        /// <summary>A unit's level bonus window (card_bonus_list).</summary>
        public class UnitBonus
        {
            public int ReinforceCount;
            public int LifeScale = 100;
            public int PowerScale = 100;
            public int PointScale = 100;
            public int StartUnixtime;
            public int EndUnixtime;
        }

        /// <summary>An avatar accessory the player owns.</summary>
        public class OwnedAccessory
        {
            public int ItemId;
            public string Name = "";
            public int FavoriteFlg;
            public int SellPrice = 100;
        }

        /// <summary>A facility the player has built; it makes GeneratePerHour(level) game money an hour, up to FacilityStock(level).</summary>
        public class OwnedFacility
        {
            public string Name = "";
            public int Level = 1;
            public int LevelMax = 3;
            public int LastUpdateUnixtime = UnitsNow();
        }

        public const int UnitLevelMax = 20;           // card_level_max before any limit break
        public const int UnitLevelMaxStep = 5;        // levels one limit break adds
        public const int UnitLevelMaxExtendLimit = 4; // limit breaks a unit can take
        public const int UnitBreakCost = 1000;        // game money per limit break
        const int YudamaId = 5;                       // mst_game_money_id of 遊玉

        /// <summary>The player's units by master id (units of the client's unit master, six for a full team).</summary>
        public readonly Dictionary<int, OwnedUnit> Units = new Dictionary<int, OwnedUnit>
        {
            { 1, new OwnedUnit() }, { 2, new OwnedUnit() }, { 3, new OwnedUnit() },
            { 6, new OwnedUnit() }, { 7, new OwnedUnit() }, { 8, new OwnedUnit() },
        };

        /// <summary>Level bonuses by unit master id.</summary>
        public readonly Dictionary<int, List<UnitBonus>> UnitBonuses = new Dictionary<int, List<UnitBonus>>
        {
            { 3, new List<UnitBonus> { new UnitBonus { ReinforceCount = 1, LifeScale = 120, PowerScale = 150, StartUnixtime = UnitsNow() - 86400, EndUnixtime = UnitsNow() + 7 * 86400 } } },
        };

        /// <summary>The player's avatar accessories by order number.</summary>
        public readonly Dictionary<int, OwnedAccessory> Accessories = new Dictionary<int, OwnedAccessory>
        {
            { 1, new OwnedAccessory { ItemId = 101, Name = "花の髪飾り" } },
            { 2, new OwnedAccessory { ItemId = 102, Name = "丸めがね", SellPrice = 150 } },
            { 3, new OwnedAccessory { ItemId = 103, Name = "赤いリボン" } },
        };

        /// <summary>The player's facilities by master id.</summary>
        public readonly Dictionary<int, OwnedFacility> Facilities = new Dictionary<int, OwnedFacility>
        {
            { 1, new OwnedFacility { Name = "遊玉工房" } },
        };

        UnitMasterData unitMaster;

        /// <summary>Game money to raise unit id from level to level + levels: the unit master's power-up cost for its rarity, as the power-up screen reckons it.</summary>
        int GrowCost(int id, int level, int levels)
        {
            return unitMaster.GetPowerUpCost(level, level + levels, (int)unitMaster.GetUnit(id).Rarity);
        }

        public static int GeneratePerHour(int level) { return 100 * level; }
        public static int FacilityStock(int level) { return 500 * level; }
        public static int LevelUpPrice(int level) { return 1000 * level; }

        static int UnitsNow() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        void AddUnitApis()
        {
            unitMaster = UnityEngine.Resources.Load<UnitMasterData>("UnitMaster");

            // 強化: 強化画面の GetUpLevel と同じく、指定の段数（as_possible_flg なら上限まで）を上限と払える段数まで下げて
            // レベルを上げ、遊玉を払う。一段も払えなければ断る
            apis["/verified/card/grow"] = param =>
            {
                int id = (int)param["mst_card_id"];
                var unit = Known(Units, id);
                int levels = (int)param["as_possible_flg"] == 1 ? unit.LevelMax - unit.Level : Math.Min((int)param["grow_level"], unit.LevelMax - unit.Level);
                while (levels > 1 && GrowCost(id, unit.Level, levels) > GameMoney)
                    levels--;
                int cost = GrowCost(id, unit.Level, levels);
                if (cost > GameMoney)
                    throw new ApiError((int)NetworkSCWebError.ShortageValue, "遊玉が足りません");
                int life = unitMaster.GetLife(id, unit.Level, unit.Reinforce);
                int power = unitMaster.GetPower(id, unit.Level, unit.Reinforce);
                GameMoney -= cost;
                unit.Exp += cost;
                unit.Level += levels;

                var grown = Object();
                grown["user_card"] = UserCard(id);
                grown["params"] = Object();
                grown["params"]["new_flg"] = false;
                grown["params"]["add_current_exp"] = cost;
                grown["params"]["add_card_level"] = levels;
                grown["params"]["add_reinforce_count"] = 0;
                grown["params"]["add_life"] = unitMaster.GetLife(id, unit.Level, unit.Reinforce) - life;
                grown["params"]["add_power"] = unitMaster.GetPower(id, unit.Level, unit.Reinforce) - power;
                var got = NewReward((int)Circle.Data.CollectionRewardTypeType.UnitDetail, 1);
                got["params"]["card_grow_result"] = Object();
                got["params"]["card_grow_result"]["grow_result"] = grown;

                var result = Object();
                result["pay_result"] = GameMoneyReward(cost);
                result["get_results"] = ArrayOf(got);
                var data = Object();
                data["grow_card_result"] = result;
                return data;
            };

            // 所持ユニット一覧とボーナス
            apis["/verified/user/card/refresh"] = param =>
            {
                var data = Object();
                data["user_card_list"] = Object();
                foreach (var id in Units.Keys)
                    data["user_card_list"][id.ToString()] = UserCard(id);
                data["card_bonus_list"] = Object();
                foreach (var bonuses in UnitBonuses)
                {
                    var list = ArrayOf();
                    foreach (var bonus in bonuses.Value)
                    {
                        var item = Object();
                        item["reinforce_count"] = bonus.ReinforceCount;
                        item["life_scale"] = bonus.LifeScale;
                        item["power_scale"] = bonus.PowerScale;
                        item["point_scale"] = bonus.PointScale;
                        item["start_unixtime"] = bonus.StartUnixtime;
                        item["end_unixtime"] = bonus.EndUnixtime;
                        list.Add(item);
                    }
                    data["card_bonus_list"][bonuses.Key.ToString()] = list;
                }
                return data;
            };

            // 限界突破: レベル上限を一段広げ、遊玉を払う（上限に達していれば何もせず、払えなければ断る）
            apis["/verified/card/limit_break"] = param =>
            {
                int id = (int)param["mst_card_id"];
                var unit = Known(Units, id);
                if (unit.LevelMaxExtend < UnitLevelMaxExtendLimit && GameMoney < UnitBreakCost)
                    throw new ApiError((int)NetworkSCWebError.ShortageValue, "遊玉が足りません");
                var pays = ArrayOf();
                int added = 0;
                if (unit.LevelMaxExtend < UnitLevelMaxExtendLimit && GameMoney >= UnitBreakCost)
                {
                    GameMoney -= UnitBreakCost;
                    unit.LevelMaxExtend++;
                    added = UnitLevelMaxStep;
                    pays.Add(GameMoneyReward(UnitBreakCost));
                }
                var card = Object();
                card["mst_card_id"] = id;
                card["get_unixtime"] = unit.GetUnixtime;
                card["current_exp"] = unit.Exp;
                card["favorite_flg"] = unit.FavoriteFlg;
                CardFields(card, id);
                var got = NewReward(13, added);
                got["params"]["value"] = added;
                got["params"]["card_limit_result"] = card;

                var result = Object();
                result["pay_results"] = pays;
                result["get_results"] = ArrayOf(got);
                var data = Object();
                data["grow_card_result"] = result;
                return data;
            };

            // アクセサリーのお気に入り
            apis["/verified/avatar/accessory/favorite"] = param =>
            {
                Accessories[(int)param["order_no"]].FavoriteFlg = (int)param["favorite_flg"];
                return Object();
            };

            // アクセサリーの売却: 売った品を手放し、売値の遊玉を受け取る
            apis["/verified/avatar/accessory/sell"] = param =>
            {
                var pays = ArrayOf();
                int price = 0;
                foreach (KeyValuePair<string, JsonData> orderId in param["order_ids"])
                {
                    int orderNo = (int)orderId.Value;
                    OwnedAccessory accessory;
                    if (!Accessories.TryGetValue(orderNo, out accessory))
                        continue;
                    Accessories.Remove(orderNo);
                    price += accessory.SellPrice;
                    var sold = NewReward((int)Circle.Data.CollectionRewardTypeType.AvatarAccessory, 1);
                    sold["params"]["user_avatar_accessory"] = Object();
                    sold["params"]["user_avatar_accessory"]["order_no"] = orderNo;
                    sold["params"]["user_avatar_accessory"]["mst_avatar_accessory_id"] = accessory.ItemId;
                    sold["params"]["user_avatar_accessory"]["favorite_flg"] = accessory.FavoriteFlg;
                    sold["params"]["user_avatar_accessory"]["name"] = accessory.Name;
                    pays.Add(sold);
                }
                GameMoney += price;
                var result = Object();
                result["pay_results"] = pays;
                result["get_results"] = ArrayOf(GameMoneyReward(price));
                var data = Object();
                data["delete_avatar_accessories_result"] = result;
                return data;
            };

            // 施設の生産物の回収: 前回から1時間ごとに生産量（貯蔵上限まで）の遊玉
            apis["/verified/facility/generate"] = param =>
            {
                int id = (int)param["mst_facility_id"];
                var facility = Known(Facilities, id);
                int hours = (UnitsNow() - facility.LastUpdateUnixtime) / 3600;
                int amount = Math.Min(FacilityStock(facility.Level), hours * GeneratePerHour(facility.Level));
                GameMoney += amount;
                facility.LastUpdateUnixtime += hours * 3600;

                var result = Object();
                result["user_facility"] = UserFacility(id);
                result["get_results"] = ArrayOf(GameMoneyReward(amount));
                var data = Object();
                data["generate_result"] = result;
                data["user_facility_list"] = FacilityList();
                return data;
            };

            // 施設のレベルアップ: 価格の遊玉を払って一段上げる（最大なら何もせず、払えなければ断る）
            apis["/verified/facility/levelup"] = param =>
            {
                int id = (int)param["mst_facility_id"];
                var facility = Known(Facilities, id);
                var result = Object();
                result["pay_results"] = ArrayOf();
                result["get_results"] = ArrayOf();
                int price = LevelUpPrice(facility.Level);
                if (facility.Level < facility.LevelMax && GameMoney < price)
                    throw new ApiError((int)NetworkSCWebError.ShortageValue, "遊玉が足りません");
                if (facility.Level < facility.LevelMax && GameMoney >= price)
                {
                    GameMoney -= price;
                    facility.Level++;
                    result["pay_results"].Add(GameMoneyReward(price));
                    var got = NewReward((int)Circle.Data.CollectionRewardTypeType.UserFacility, 1);
                    got["params"] = UserFacility(id);
                    result["get_results"].Add(got);
                }
                var data = Object();
                data["levelup_result"] = result;
                data["user_facility_list"] = FacilityList();
                return data;
            };
        }

        // user_card: 所持情報と card（マスターの値とレベル）
        JsonData UserCard(int id)
        {
            var unit = Units[id];
            var userCard = Object();
            userCard["get_unixtime"] = unit.GetUnixtime;
            userCard["favorite_flg"] = unit.FavoriteFlg;
            userCard["current_exp"] = unit.Exp;
            userCard["card"] = Object();
            userCard["card"]["mst_card_id"] = id;
            userCard["card"]["unitBonusCounts"] = UnitBonuses.ContainsKey(id) ? UnitBonuses[id].Count : 0;
            CardFields(userCard["card"], id);
            return userCard;
        }

        void CardFields(JsonData card, int id)
        {
            var unit = Units[id];
            card["name"] = unitMaster.GetUnit(id).Name;
            card["card_level"] = unit.Level;
            card["card_level_max"] = unit.LevelMax;
            card["reinforce_count"] = unit.Reinforce;
            card["card_level_max_extend"] = unit.LevelMaxExtend;
            card["card_level_max_extend_limit"] = UnitLevelMaxExtendLimit;
            card["next_exp"] = GrowCost(id, unit.Level, 1);
            card["life"] = unitMaster.GetLife(id, unit.Level, unit.Reinforce);
            card["power"] = unitMaster.GetPower(id, unit.Level, unit.Reinforce);
        }

        JsonData UserFacility(int id)
        {
            var userFacility = Object();
            userFacility["trn_user_id"] = UserId;
            userFacility["mst_facility_id"] = id;
            userFacility["level"] = Facilities[id].Level;
            userFacility["last_update_unixtime"] = Facilities[id].LastUpdateUnixtime;
            return userFacility;
        }

        // user_facility_list: 施設ごとに今のレベルの情報、次のレベルの情報と価格
        JsonData FacilityList()
        {
            var list = Object();
            foreach (var pair in Facilities)
            {
                var facility = pair.Value;
                var item = FacilityLevel(pair.Key, facility, facility.Level);
                item["user_facility"] = UserFacility(pair.Key);
                if (facility.Level < facility.LevelMax)
                {
                    item["next_facility"] = FacilityLevel(pair.Key, facility, facility.Level + 1);
                    item["price"] = Object();
                    item["price"]["name"] = "遊玉";
                    item["price"]["pay_type"] = (int)Circle.Data.CollectionRewardTypeType.GameMoney;
                    item["price"]["pay_id"] = YudamaId;
                    item["price"]["pay_value"] = LevelUpPrice(facility.Level);
                }
                list[pair.Key.ToString()] = item;
            }
            return list;
        }

        static JsonData FacilityLevel(int id, OwnedFacility facility, int level)
        {
            var item = Object();
            item["mst_facility_id"] = id;
            item["level"] = level;
            item["generate_offset_type"] = 1;
            item["generate_type"] = (int)Circle.Data.CollectionRewardTypeType.GameMoney;
            item["generate_value"] = GeneratePerHour(level);
            item["stock"] = FacilityStock(level);
            item["name"] = facility.Name;
            item["comment"] = "1時間ごとに遊玉を" + GeneratePerHour(level) + "作る";
            return item;
        }

        // 報酬: type と value、中身は params に
        static JsonData NewReward(int type, int value)
        {
            var reward = Object();
            reward["type"] = type;
            reward["value"] = value;
            reward["params"] = Object();
            return reward;
        }

        // 遊玉の支払い／受け取り: value はその額、params の value は後の残高
        JsonData GameMoneyReward(int value)
        {
            var reward = NewReward((int)Circle.Data.CollectionRewardTypeType.GameMoney, value);
            var money = Object();
            money["game_money"] = Object();
            money["game_money"]["mst_game_money_id"] = YudamaId;
            money["game_money"]["name"] = "遊玉";
            money["game_money"]["unit"] = "個";
            money["game_money"]["comment"] = "";
            money["value"] = GameMoney;
            reward["params"]["user_game_money"] = money;
            return reward;
        }
    }
}
