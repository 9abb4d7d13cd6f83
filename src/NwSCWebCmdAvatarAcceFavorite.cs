/*
 * Marks one owned avatar accessory as a favorite or not. AddPost packs the order number and flag
 * into the request body. When the error code is zero, Parse copies the flag onto the matching
 * accessory in the game data, then records and returns the error code.
 */
using UnityEngine;
using LitJson;
using Circle.Data;

public class NwSCWebCmdAvatarAcceFavorite : NwSCWebCmdBase
{
    readonly string apiUrl = "/verified/avatar/accessory/favorite";

    protected InParam inParam;
    int orderNo;
    int favoriteFlg;

    public NwSCWebCmdAvatarAcceFavorite(int orderNo, int favoriteFlg) : base()
    {
        urlData = new UrlData(apiUrl, false, true, true, false);
        this.orderNo = orderNo;
        this.favoriteFlg = favoriteFlg;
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
        // For orderNo 5 and favoriteFlg 1, the body carries api_param with order_no 5 and
        // favorite_flg 1.
        inParam.api_param.order_no = orderNo;
        inParam.api_param.favorite_flg = favoriteFlg;

        json = SetSCWebData(inParam);
    }

    /// <summary>
    /// WebAPI パーサー処理
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public override Circle.Common.SCWeb.NetworkSCWebError Parse(byte[] bytes)
    {
        // GetJsonData receives the auth object's shared security key, the value that
        // NwCmdCreateNative.Parse stores there.
        JsonData response = GetJsonData(bytes, authClass.SharedSecurityKey);

        if(SCWebErrorCode == 0)
        {
            GameData gameData = GameManager.Instance.GameData;
            // Only the first accessory with the same order number is updated; with no match, the
            // local data stays unchanged.
            for(int i = 0; i < gameData.avatarData.accessoryItem.Count; i++)
            {
                if(gameData.avatarData.accessoryItem[i].orderNo == orderNo)
                {
                    gameData.avatarData.accessoryItem[i].favoriteFlg = favoriteFlg;
                    break;
                }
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
        public int order_no;        // アクセサリ保管番号
        public int favorite_flg;    // お気に入り状態
    }
}
