// Part of the game server stand-in: the player's avatar looks, owned parts and five outfit sets
// (avatar get, change with an avatar change ticket, gender change), the time until the next rename,
// and the tutorial start.
using System;
using System.Linq;
using System.Collections.Generic;
using Circle.Common.SCWeb;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The avatar's looks by the reply's key: gender, face_type, face_parts, skin_color, eye_color, hair_type, hair_color.</summary>
        public readonly Dictionary<string, int> AvatarLooks = new Dictionary<string, int>
        {
            ["gender"] = 1, ["face_type"] = 1, ["face_parts"] = 1, ["skin_color"] = 1, ["eye_color"] = 1, ["hair_type"] = 1, ["hair_color"] = 1,
        };

        /// <summary>Avatar parts owned: order_no -> part id (under 600 a style part, else an accessory).</summary>
        public readonly SortedDictionary<int, int> AvatarItems = new SortedDictionary<int, int> { [1] = 101, [2] = 201, [3] = 302, [4] = 401, [5] = 501, [6] = 601, [7] = 701 };

        /// <summary>The five outfit sets: the order_no worn in each slot (0: none).</summary>
        public static readonly string[] AvatarSlots = { "STYLE_HEAD", "STYLE_INNER", "STYLE_OUTER", "STYLE_BOTTOMS", "STYLE_SHOOSE",
            "ACCESSORIES_HEAD", "ACCESSORIES_FACE", "ACCESSORIES_BODY", "ACCESSORIES_HAND", "ACCESSORIES_BACK" };
        public readonly int[][] AvatarDecks = { new[] { 1, 2, 0, 4, 5, 6, 0, 0, 0, 0 }, new[] { 0, 0, 3, 0, 5, 0, 7, 0, 0, 0 }, new int[10], new int[10], new int[10] };

        /// <summary>Avatar change tickets; a change with change_type 1 uses one.</summary>
        public int AvatarChangeTickets = 1;

        /// <summary>Until this Unix time the name cannot be changed (0: it can); a rename sets it the interval ahead.</summary>
        public int LimitChangeNameUnixtime;
        public int NameChangeIntervalSeconds = 24 * 3600;

        /// <summary>The error code of a rename refused within the limit.</summary>
        public const int NameChangeLimited = 1100;

        /// <summary>The starter_no of each tutorial start received.</summary>
        public readonly List<int> TutorialStarts = new List<int>();

        void AddAvatarApis()
        {
            // {} -> user_avatar {name, limit_change_name_unixtime, and the looks}
            apis["/verified/avatar/get"] = param =>
            {
                var avatar = Object();
                avatar["name"] = UserName;
                avatar["limit_change_name_unixtime"] = LimitChangeNameUnixtime;
                foreach (var look in AvatarLooks)
                    avatar[look.Key] = look.Value;
                var data = Object();
                data["user_avatar"] = avatar;
                data["user_avatar_item_list"] = ArrayOf(AvatarItems.Select(item =>
                {
                    bool style = item.Value < 600;
                    var part = Object();
                    part["order_no"] = item.Key;
                    part[style ? "mst_avatar_style_id" : "mst_avatar_accessory_id"] = item.Value;
                    var reward = Object();
                    reward["type"] = style ? 11 : 12;
                    reward["params"] = Object();
                    reward["params"][style ? "avatar_style" : "avatar_accessory"] = part;
                    return reward;
                }));
                data["user_avatar_deck_list"] = ArrayOf(AvatarDecks.Select(deck =>
                {
                    var json = Object();
                    for (int i = 0; i < AvatarSlots.Length; i++)
                        json[AvatarSlots[i]] = deck[i];
                    return json;
                }));
                return data;
            };
            // {the looks, change_type}: change_type 1 uses a ticket
            apis["/verified/avatar/change"] = param =>
            {
                if ((int)param["change_type"] == 1)
                {
                    if (AvatarChangeTickets <= 0)
                        throw new ApiError((int)NetworkSCWebError.ShortageValue, "アバター変更チケットが足りません");
                    AvatarChangeTickets--;
                }
                return SetLooks(param);
            };
            // {the looks}: a new gender with new looks
            apis["/verified/avatar/gender/change"] = SetLooks;
            // {starter_no}
            apis["/verified/tutorial/start"] = param =>
            {
                TutorialStarts.Add((int)param["starter_no"]);
                return Object();
            };
        }

        JsonData SetLooks(JsonData param)
        {
            foreach (var key in new List<string>(AvatarLooks.Keys))
                AvatarLooks[key] = (int)param[key];
            return Object();
        }
    }
}
