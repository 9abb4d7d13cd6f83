/*
 * Loads the tutorial progress flags from the server into GameData and derives the town phase from
 * them. AddPost sends an empty api_param. On a zero error code, Parse reads data.user_progress.
 * Set "1" there resets progress and lastProgress to false for every Progress value, then marks
 * each listed flag true in both. The flags then pick GameData.townPhase, and SetError and the
 * returned code report the outcome whether or not data was read.
 */
using System;
using System.Collections.Generic;
using SCWebCommon = Circle.Common.SCWeb;
using LitJson;

public class NwSCWebCmdProgressGet : NwSCWebCmdFriendBase
{
    private int flagSetID;

    public class InParam : NwSCWebData
    {
        public ApiParam api_param;
    }

    public class ApiParam
    {
    }

    //** Constructor **//
    public NwSCWebCmdProgressGet()
    {
        urlData = new UrlData("/verified/tutorial/progress/get", false, true, true, false);
    }

    protected NwSCWebCmdProgressGet.InParam inParam;

    protected override void AddHkeys()
    {
        hkeys.Clear();
    }

    protected override void AddPost()
    {
        inParam = new NwSCWebCmdProgressGet.InParam();
        inParam.api_param = new ApiParam();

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

            // user_progress is walked as key/value pairs keyed by set number, and any other set
            // present is skipped. If set "1" is absent, progress and lastProgress keep their old
            // contents.
            foreach (KeyValuePair<string, JsonData> item in container["user_progress"])
            {
                // とりあえずset_no=1だけみる
                if (item.Key == "1")
                {
                    gamedata.progress.Clear();
                    gamedata.lastProgress.Clear();

                    // Seeding every enum value first means a flag the server doesn't list still
                    // has a false entry in both maps.
                    foreach (Circle.Data.Progress val in Enum.GetValues(typeof(Circle.Data.Progress)))
                    {
                        gamedata.progress[val] = false;
                        gamedata.lastProgress[val] = false;
                    }

                    if (IsContain(item.Value, new string[] { "flag" }))
                    {
                        foreach (JsonData flag in item.Value["flag"])
                        {
                            // Each flag number is cast straight to Progress, so a number with no
                            // named member still becomes a key set to true.
                            int flagID = (int)flag;
                            gamedata.progress[(Circle.Data.Progress)flagID] = true;
                            gamedata.lastProgress[(Circle.Data.Progress)flagID] = true;
                        }
                    }
                }
            }
            // A flag never loaded (no set "1" yet) reads as unset.
            foreach (Circle.Data.Progress val in Enum.GetValues(typeof(Circle.Data.Progress)))
                if (!gamedata.progress.ContainsKey(val))
                    gamedata.progress[val] = false;
            // The checks run from earliest to latest and each one overwrites townPhase, so the
            // last step reached wins. For example, with N_TownUnlock and N_Scenario125 set but
            // N_Scenario155 not, the phase ends as "2". If none is set, townPhase keeps its
            // previous value.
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
            UnityEngine.Debug.LogWarning("townPhase = " + gamedata.townPhase);
        }

        SetError((SCWebCommon.NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);

        UnityEngine.Debug.Log("ERROR CODE=" + this.SCWebErrorCode + ",MESSAGE=" + this.SCWebErrorMessage);
        return (SCWebCommon.NetworkSCWebError)this.SCWebErrorCode;
    }
}
