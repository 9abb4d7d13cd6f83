/*
 * Sends a quest-continue request and applies the reward it returns. The constructor stores item
 * type, chapter ID, quest number and play type. AddPost copies these into an ApiParam, wraps it in
 * InParam and turns it into json with SetSCWebData. Parse decodes the response with the shared
 * security key. On NoError with a continue_result entry, Parse copies that entry into a
 * GetRewardList and passes it to GameData.RestoreMoney. Whatever the code, Parse records it
 * through SetError and returns it.
 */
using LitJson;
using Circle.Common.SCWeb;
using Circle.Data;
public class NwSCWebCmdQuestContinue : NwSCWebCmdBase
{
    /// <summary>
    /// アイテムタイプ 0:勇者 1:キャル 2:メタスラ
    /// </summary>
    private int itemType;

    /// <summary>
    /// チャプターID
    /// </summary>
    private int chapterId;

    /// <summary>
    /// クエストNo
    /// </summary>
    private int questNo;

    /// <summary>
    /// プレイタイプ 0:ノーマル 1:挑戦 2:Reプレイ
    /// </summary>
    private int playType;

    protected NwSCWebCmdQuestContinue.InParam inParam;

    #region 定数
    //URL情報
    private readonly string apiUrl   = "/verified/quest/continue";
    #endregion

    //-------------------------------------------------------------
    public NwSCWebCmdQuestContinue(int itemType, int chapterId, int questNo, int playType)
    {
        urlData = new UrlData(apiUrl, false, true, true, false);
        this.itemType = itemType;
        this.chapterId = chapterId;
        this.questNo = questNo;
        this.playType = playType;

    }
    //-------------------------------------------------------------
    protected override void AddHkeys()
    {
        // Only clears hkeys and adds nothing, so this command sends an empty hkeys set.
        hkeys.Clear();
    }
    //-------------------------------------------------------------
    protected override void AddPost()
    {
        //----------
        //リクエスト情報
        this.inParam = new NwSCWebCmdQuestContinue.InParam();
        // A new ApiParam is filled from the constructor fields on each AddPost, so repeated calls
        // build the same payload.
        this.inParam.api_param = new NwSCWebCmdQuestContinue.ApiParam();
        this.inParam.api_param.item_type = this.itemType;
        this.inParam.api_param.chapter_id = this.chapterId;
        this.inParam.api_param.quest_no = this.questNo;
        this.inParam.api_param.play_type = this.playType;

        //Jsonデータ作成
        json = this.SetSCWebData(this.inParam);
    }
    //------------------------------------------
    public override NetworkSCWebError Parse(byte[] bytes)
    {
        // SCWebErrorCode is checked only after this decode has run on the received bytes.
        JsonData jsonData = this.GetJsonData(bytes, authClass.SharedSecurityKey);

        //エラーコードによる分岐
        if ((NetworkSCWebError)SCWebErrorCode == NetworkSCWebError.NoError)
        {
            GameData data = GameManager.Instance.GameData;
            //--- 正常処理 ---//
            JsonData recvData = jsonData["data"];

            // If continue_result is absent, nothing is restored and the method can still return
            // NoError.
            if (IsContain(recvData, "continue_result"))
            {
                GetRewardList rewardList = new GetRewardList();

                //報酬
                CopyJsonToReward(recvData["continue_result"], rewardList);
                //報酬を反映
                data.RestoreMoney(rewardList);
            }



        }

        // Runs for every code, NoError included, so the recorded error state always matches the
        // returned value.
        SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
        return (NetworkSCWebError)SCWebErrorCode;
    }

    public class InParam : NwSCWebData
    {
        public ApiParam api_param;
    }

    public class ApiParam
    {
        /// <summary>
        /// アイテムタイプ 0:勇者 1:キャル 2:メタスラ
        /// </summary>
        public int item_type;

        /// <summary>
        /// チャプターID
        /// </summary>
        public int chapter_id;

        /// <summary>
        /// クエストNo
        /// </summary>
        public int quest_no;

        /// <summary>
        /// プレイタイプ 0:ノーマル 1:挑戦 2:Reプレイ
        /// </summary>
        public int play_type;
    }
}
