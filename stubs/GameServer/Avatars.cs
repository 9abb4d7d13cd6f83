// Part of the game server stand-in: the player's avatar looks (avatar get, change with an avatar
// change ticket, gender change), the time until the next rename, and the tutorial start.
using System;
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
