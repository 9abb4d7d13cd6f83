/*
 * Saves a list of tutorial progress flags for one flag set on the server, then refreshes GameData
 * from the progress the server returns. The constructor keeps the set number and the flag list,
 * and AddPost turns them into api_param.set_no and flag_nos. On a zero error code, Parse rebuilds
 * progress, lastProgress and townPhase from set "1" of data.user_progress, the same way the
 * progress get command does.
 */
using System;
using System.Collections.Generic;
using SCWebCommon = Circle.Common.SCWeb;
using LitJson;

public class NwSCWebCmdProgressSet : NwSCWebCmdFriendBase
{
    private List<Circle.Data.Progress> flagID = new List<Circle.Data.Progress>();
    private int flagSetID;

    public class InParam : NwSCWebData
    {
        public ApiParam api_param;
    }

    public class ApiParam
    {
        public int set_no;
        public List<int> flag_nos = new List<int>();
    }

    //** Constructor **//
    public NwSCWebCmdProgressSet(int flagSetID, List<Circle.Data.Progress> flagID)
    {
        urlData = new UrlData("/verified/tutorial/progress/set", false, true, true, false);

        this.flagSetID = flagSetID;
        // The caller's list is kept by reference, not copied, so changes made to it before AddPost
        // runs are the ones sent.
        this.flagID = flagID;
    }

    protected NwSCWebCmdProgressSet.InParam inParam;

    protected override void AddHkeys()
    {
        hkeys.Clear();
    }

    protected override void AddPost()
    {
        inParam = new NwSCWebCmdProgressSet.InParam();
        inParam.api_param = new ApiParam();
        inParam.api_param.set_no = flagSetID;
        // Flags go out as their integer enum values in list order, duplicates included. An empty
        // list leaves flag_nos empty.
        foreach (var item in flagID)
            inParam.api_param.flag_nos.Add((int)item);

        this.json = SetSCWebData(inParam);

        return;
    }

    //** Response **//
    public override SCWebCommon.NetworkSCWebError Parse(byte[] bytes)
    {
        JsonData root = this.GetJsonData(bytes, this.authClass.SharedSecurityKey);
        if (this.SCWebErrorCode == 0)
        {
            Circle.Data.GameData gamedata = GameManager.Instance.GameData;
            JsonData container = root["data"];

            // Only set "1" of the reply is applied, whichever set_no was sent. When it is missing,
            // progress and lastProgress keep their earlier contents.
            foreach (KeyValuePair<string, JsonData> item in container["user_progress"])
            {
                // とりあえずset_no=1だけみる
                if (item.Key == "1")
                {
                    gamedata.progress.Clear();
                    gamedata.lastProgress.Clear();

                    foreach (Circle.Data.Progress val in Enum.GetValues(typeof(Circle.Data.Progress)))
                    {
                        gamedata.progress[val] = false;
                        gamedata.lastProgress[val] = false;
                    }

                    foreach (JsonData flag in item.Value["flag"])
                    {
                        // Each number is cast straight to Progress and marked true in both maps,
                        // after every enum value was first reset to false.
                        int flagID = (int)flag;
                        gamedata.progress[(Circle.Data.Progress)flagID] = true;
                        gamedata.lastProgress[(Circle.Data.Progress)flagID] = true;
                    }
                }
            }
            // Later checks overwrite earlier ones, so the furthest scenario flag reached sets
            // townPhase. For example, N_Scenario115 and N_Scenario155 both set gives "2.5", and no
            // flag set leaves townPhase as it was.
            if (gamedata.progress[Circle.Data.Progress.N_TownUnlock])
            {
                gamedata.townPhase = "1";
            }

            if (gamedata.progress[Circle.Data.Progress.N_Scenario115])
            {
                gamedata.townPhase = "1.5";
            }

            if (gamedata.progress[Circle.Data.Progress.N_Scenario125])
            {
                gamedata.townPhase = "2";
            }

            if (gamedata.progress[Circle.Data.Progress.N_Scenario155])
            {
                gamedata.townPhase = "2.5";
            }

            if (gamedata.progress[Circle.Data.Progress.N_Scenario1105])
            {
                gamedata.townPhase = "3";
            }
        }

        SetError((SCWebCommon.NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);

        UnityEngine.Debug.Log("ERROR CODE=" + this.SCWebErrorCode + ",MESSAGE=" + this.SCWebErrorMessage);
        return (SCWebCommon.NetworkSCWebError)this.SCWebErrorCode;
    }
}
