/*
 * Sends a raid attack for a target user's raid occurrence, together with full-power,
 * friend-support and supply flags. The constructor stores the values, and AddPost copies them into
 * the api_param fields named for the server. Parse only decodes the reply and hands back the
 * server error code. It reads no response body, so any result data must come from whatever the
 * base class does with the decoded reply.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

/// <summary>
/// 攻撃通信クラス
/// </summary>
public class NwSCWebCmdRaidAttack : NwSCWebCmdQuestStartBase
{
    private readonly string apiUrl = "/verified/raid/attack";
    private int userId;
    private long userRaidId;
    private int fullPowerFlg;
    private int friendUsrrId;
    private int useSupplyFlg;

    protected InParam inParam;

    /// <summary>
    /// 入力情報
    /// </summary>
    public class InParam : NwSCWebData
    {
        /// <summary>
        /// APIパラメータ
        /// </summary>
        public ApiParam api_param;
    }

    /// <summary>
    /// APIパラメータ
    /// </summary>
    public class ApiParam
    {
        /// <summary>
        /// 攻撃するユーザーID
        /// </summary>
        public int to_trn_user_id;

        /// <summary>
        /// 攻撃するレイド発生ID
        /// </summary>
        public long to_trn_user_raid_id;

        /// <summary>
        /// フルパワーフラグ
        /// </summary>
        public int full_power_flg;

        /// <summary>
        /// サポートに選択されたフレンドのユーザーID
        /// </summary>
        public int friend_trn_user_id;

        /// <summary>
        /// 補給使用フラグ
        /// </summary>
        public int use_supply_flg;
    }

    /// <summary>
    /// Values are stored as given, with no range or flag check, so any int passes straight into the
    /// request.
    /// </summary>
    public NwSCWebCmdRaidAttack(int userId, long userRaidId, int fullPowerFlg, int friendUsrrId, int useSupplyFlg)
    {
        // 送信するURL情報作成
        urlData = new UrlData(apiUrl, false, true, true, false);

        this.userId = userId;
        this.userRaidId = userRaidId;
        this.fullPowerFlg = fullPowerFlg;
        this.friendUsrrId = friendUsrrId;
        this.useSupplyFlg = useSupplyFlg;
    }

    /// <summary>
    /// 付加HTTPヘッダの作成
    /// </summary>
    protected override void AddHkeys()
    {
        hkeys.Clear();
    }

    /// <summary>
    /// 送信するPOSTデータの作成
    /// </summary>
    protected override void AddPost()
    {
        inParam = new InParam();
        inParam.api_param = new ApiParam();
        inParam.api_param.to_trn_user_id = userId;
        inParam.api_param.to_trn_user_raid_id = userRaidId;
        inParam.api_param.full_power_flg = fullPowerFlg;
        inParam.api_param.friend_trn_user_id = friendUsrrId;
        inParam.api_param.use_supply_flg = useSupplyFlg;
        // The serialized body is kept in json for the send step.
        json = SetSCWebData(inParam);
    }

    public override NetworkSCWebError Parse(byte[] bytes)
    {
        // The decoded JSON is not stored or inspected here. Only the error code and message that
        // decoding sets are used.
        GetJsonData(bytes, authClass.SharedSecurityKey);

        //エラーコードの共通セット
        SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);

        // The server code is returned directly, so success is NoError and any other value is the
        // server's own error.
        return (NetworkSCWebError)SCWebErrorCode;
    }


} // end NwSCWebCmdRaidAttack
