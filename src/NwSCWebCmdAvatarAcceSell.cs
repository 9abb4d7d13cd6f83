/*
 * Sells a set of owned avatar accessories. AddPost sends the order numbers as a numbered map. When
 * the error code is zero, Parse rebuilds the game data's sold and received lists from the response
 * and drops each sold accessory from the owned list. The error code is then recorded and returned
 * whatever its value.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Circle.Data;

public class NwSCWebCmdAvatarAcceSell : NwSCWebCmdBase
{
    readonly string apiUrl = "/verified/avatar/accessory/sell";

    protected InParam inParam;
    int[] orderIds;

    public NwSCWebCmdAvatarAcceSell(int[] orderIds) : base()
    {
        urlData = new UrlData(apiUrl, false, true, true, false);
        this.orderIds = orderIds;
    }

    /// <summary>
    /// 送信HTTPヘッダ生成
    /// </summary>
    protected override void AddHkeys()
    {
        // 未使用
        hkeys.Clear();
    }

    /// <summary>
    /// 送信Post Data生成
    /// </summary>
    protected override void AddPost()
    {
        inParam = new InParam();

        inParam.api_param = new ApiParam();
        inParam.api_param.order_ids = new Dictionary<string, int>();
        // Keys count from 1, so orderIds {40, 52} become {"1": 40, "2": 52}, and an empty array
        // sends an empty map.
        int i = 1;
        foreach (var id in orderIds)
        {
            inParam.api_param.order_ids.Add(i++.ToString(), id);
        }

        json = SetSCWebData(inParam);
    }

    /// <summary>
    /// WebAPI パーサー処理
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public override Circle.Common.SCWeb.NetworkSCWebError Parse(byte[] bytes)
    {

        JsonData response = GetJsonData(bytes, authClass.SharedSecurityKey);

        if(SCWebErrorCode == 0)
        {
            GameData gameData = GameManager.Instance.GameData;

            var parseData = response["data"]["delete_avatar_accessories_result"];

            // Both lists are cleared first, so they hold only this sale's results.
            gameData.avatarSellList.Clear();
            gameData.avatarGetList.Clear();

            // Each pay_results entry is copied into a reward and added to avatarSellList.
            foreach(JsonData getData in parseData["pay_results"])
            {
                GetRewardList data = new GetRewardList();
                CopyJsonToReward(getData, data);
                gameData.avatarSellList.Add(data);
                foreach (var item in gameData.avatarData.accessoryItem)
                {
                    // Because of the && short circuit, avatarItem is read only for entries whose
                    // type is 12.
                    if(data.type == 12 && data.avatarItem.orderNo == item.orderNo)
                    {
                        Debug.LogWarning("アクセサリー削除:" + item.orderNo);
                        gameData.avatarData.accessoryItem.Remove(item);
                        // The loop must end right after Remove, since continuing a foreach over a
                        // changed list throws InvalidOperationException.
                        break;
                    }
                }
            }

            // Entries from get_results are only listed here; they are not added to the owned
            // accessories.
            foreach(JsonData getData in parseData["get_results"])
            {
                GetRewardList data = new GetRewardList();
                CopyJsonToReward(getData, data);
                gameData.avatarGetList.Add(data);
            }

        }

        SetError((Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
        return (Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode;
    }

    #region 送信パラメータCLASS
    public class InParam : NwSCWebCmdBase.NwSCWebData
    {
        public ApiParam api_param;
    }
    #endregion Params

    public class ApiParam
    {
        public Dictionary<string, int> order_ids;
    }
}
