/*
 * Asks the server for a set of quiz questions for one quiz weight id and a single/multi flag, then
 * turns the returned quiz list into RawQuizData entries. The constructor only stores the two
 * request values. AddPost copies them into the POST body, and Parse decodes the reply with the
 * shared key, records the server error, then walks data.quiz_list entry by entry through
 * ParseRawQuizData. An entry that is badly formed is logged and dropped instead of failing the
 * whole call. Parse reports ParseError only when the list is absent, empty or not an array, when
 * no entry survives, or when one of the caught exceptions escapes.
 */
using System.Collections.Generic;
using Circle.Common.SCWeb;
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// クイズ取得のAPI通信クラス(共通/エントリー)
/// </summary>
public class NwSCWebCmdQuizGet : NwSCWebCmdBase
{
    /// <summary>
    /// APIパス
    /// </summary>
    private readonly string apiUrl = "/verified/quest/quiz/get";

    /// <summary>
    /// クイズウェイトID
    /// </summary>
    private int quiz_weight_id;

    /// <summary>
    /// フラグ（0:単出10問/1:複数5問）
    /// </summary>
    private int is_multi_flg;

    /// <summary>
    /// 入力情報
    /// </summary>
    private InParam inParam;

    /// <summary>
    /// レスポンスデータ
    /// </summary>
    public ResponseData Data { get; private set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="quizWeightId">クイズウェイトId</param>
    /// <param name="isMultiFlag">マルチフラグ</param>
    public NwSCWebCmdQuizGet(int quizWeightId, int isMultiFlag)
    {
        // 送信するURL情報作成
        urlData = new UrlData(apiUrl, false, true, true, false);
        // These are held unchanged and read only when AddPost builds the request body.
        quiz_weight_id = quizWeightId;
        is_multi_flg = isMultiFlag;
    }

    /// <summary>
    /// 受信電文解析
    /// </summary>
    /// <param name="bytes">パース対象データ</param>
    /// <returns>解析エラーコード</returns>
    public override NetworkSCWebError Parse(byte[] bytes)
    {
        // JSONデータの取得
        jsonData = GetJsonData(bytes, authClass.SharedSecurityKey);

        // エラーコードの共通セット
        SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);

        // エラー発生
        if (SCWebErrorCode != (int)NetworkSCWebError.NoError)
        {
            // On a server error Data is never assigned, so a new instance keeps Data null.
            return (NetworkSCWebError)SCWebErrorCode;
        }

        // レスポンス作成
        ResponseData responseData = new ResponseData();
        responseData.data = new ResultCmdQuizGetBody();
        // Data is published before the entries are parsed, so callers can see the entries added so
        // far even when Parse later returns ParseError.
        Data = responseData;

        // 解析結果の確認
        NetworkSCWebError error = NetworkSCWebError.NoError;

        try
        {
            // A missing key or a node of the wrong kind raises one of the exceptions caught below,
            // and each of them becomes ParseError.
            JsonData quizLists = jsonData["data"][keyQuizList];
            if (!quizLists.IsArray || quizLists.Count <= 0)
            {
                // An empty array counts as a failure too, so a reply with zero quizzes is never
                // NoError.
                return NetworkSCWebError.ParseError;
            }

            for (var i = 0; i < quizLists.Count; i++)
            {
                if (!quizLists[i].IsObject)
                {
                    // 本来はJsonTypeError(JSONのタイプが想定と異なる)を返したいが、想定外のクイズデータが一つあるだけで
                    // クエスト遷移が出来ない問題の対策のためここで想定と異なるJsonType(フォーマット)なクイズデータは無視する
                    Debug.LogWarningFormat("quizLists[{0}] is {1}", i, quizLists[i].GetJsonType().ToString());
                    continue;
                }
                // Jsonの値を取得する
                var rawQuizData = new RawQuizData();
                // An entry goes into the list only when every required field parsed. A partly
                // filled RawQuizData is discarded, so list order follows the server order minus
                // rejected entries.
                if (ParseRawQuizData(quizLists[i], rawQuizData))
                {
                    Data.data.QuizLists.Add(rawQuizData);
                }
            }

            // 想定したクイズ数を解析できたか？
            if (Data.data.QuizLists.Count < quizLists.Count)
            {
                // This only logs. For example, if 10 entries arrive and one is rejected, it logs
                // expected 10 and parsed 9, and Parse still returns NoError.
                Debug.LogErrorFormat("expected QuizList count:{0}. but parsed count :{1} ", quizLists.Count, Data.data.QuizLists.Count);
            }

            // クイズ解析が成功していないとき
            if (Data.data.QuizLists.Count == 0)
            {
                // Only a total loss of entries is treated as failure.
                error = NetworkSCWebError.ParseError;
            }
            return error;
        }
        catch (System.InvalidOperationException e)
        {
            // Entries added before the exception remain in Data even though ParseError is
            // returned.
            Debug.LogError(e.Message);
            return NetworkSCWebError.ParseError;
        }
        catch (System.Collections.Generic.KeyNotFoundException e)
        {
            Debug.LogError(e.Message);
            return NetworkSCWebError.ParseError;
        }
        catch (System.IndexOutOfRangeException e)
        {
            Debug.LogError(e.Message);
            return NetworkSCWebError.ParseError;
        }
        catch (System.ArgumentOutOfRangeException e)
        {
            Debug.LogError(e.Message);
            return NetworkSCWebError.ParseError;
        }
        catch (AssertionException e)
        {
            Debug.LogError(e.Message);
            return NetworkSCWebError.ParseError;
        }
    }

    /// <summary>
    /// 付加HTTPヘッダの作成
    /// </summary>
    protected override void AddHkeys()
    {
        // No extra headers are sent. Clearing removes anything left from an earlier build on this
        // instance.
        hkeys.Clear();
    }

    /// <summary>
    /// 送信するPOSTデータの作成
    /// </summary>
    protected override void AddPost()
    {
        // A fresh InParam is built on each call, so the body always reflects the current field
        // values.
        inParam = new InParam();
        inParam.api_param = new ApiParam();
        inParam.api_param.mst_quiz_weight_id = quiz_weight_id;
        inParam.api_param.is_multi_flg = is_multi_flg;
        json = SetSCWebData(inParam);
    }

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
        /// クイズウェイトID
        /// </summary>
        public int mst_quiz_weight_id;

        /// <summary>
        /// フラグ（0:単出10問/1:複数5問）
        /// </summary>
        public int is_multi_flg;
    }

    /// <summary>
    /// フラグ（0:単出10問/1:複数5問）
    /// </summary>
    public enum MultiFlag
    {
        /// <summary>単出</summary>
        Single = 0,
        /// <summary>複数</summary>
        Multi = 1
    }

    /// <summary>
    /// 出力情報
    /// </summary>
    public class ResponseData : NwSCWebResponseData
    {
        /// <summary>
        /// OUTパラメータ
        /// </summary>
        public ResultCmdQuizGetBody data;
    }

    /// <summary>
    /// OUTパラメータ
    /// </summary>
    public class ResultCmdQuizGetBody
    {
        /// <summary>クイズリスト</summary>
        public readonly List<RawQuizData> QuizLists = new List<RawQuizData>();
    }

    /// <summary>
    /// サーバから取得したクイズ情報
    /// </summary>
    public class RawQuizData
    {
        /// <summary>
        /// クイズid
        /// </summary>
        public int id;

        /// <summary>
        /// ジャンルid
        /// </summary>
        public int genre;

        /// <summary>
        /// サブジャンルid
        /// </summary>
        public int subgenre;

        /// <summary>
        /// 型分id
        /// </summary>
        public int style;

        /// <summary>
        /// タグ
        /// </summary>
        public string tag;

        /// <summary>
        /// 星
        /// </summary>
        public int star;

        /// <summary>
        /// クイズの説明1
        /// </summary>
        public string sentence;

        /// <summary>
        /// クイズの答え
        /// </summary>
        public string[] answers;

        /// <summary>
        /// クイズ全体の正解率(少数値は切り捨てる)
        /// </summary>
        public int quizAnswerRate;
    }

    // json利用のためのキー
    private readonly string keyQuizList = "quiz_list";
    /// <summary>
    /// Per-entry keys read by ParseRawQuizData. Lookups use these strings exactly as written,
    /// including quiz_anser.
    /// </summary>
    private readonly string keyQuizId = "quiz_id";
    private readonly string keyQuizGenre = "quiz_genre";
    private readonly string keyQuizSubgenre = "quiz_subgenre";
    private readonly string keyQuizStyle = "quiz_style";
    private readonly string keyQuizTag = "quiz_tag";
    private readonly string keyQuizStar = "quiz_star";
    private readonly string keyQuizSentence = "quiz_sentence";
    private readonly string keyQuizAnser = "quiz_anser";
    private readonly string keyQuizAnswerRate = "quiz_answer_rate";

    /// <summary>
    /// RawQuizData のBasic解析を行い結果を返却する
    /// </summary>
    /// <param name="jsonQuizData">入力</param>
    /// <param name="rawQuizData">解析対象RawQuizData</param>
    /// <returns>解析結果</returns>
    private bool ParseRawQuizData(JsonData jsonQuizData, RawQuizData rawQuizData)
    {
        bool result = false;
        try
        {
            // The required fields are chained with &&, so the first failure skips every later
            // lookup and leaves the later fields at their defaults. A missing required key throws
            // and is caught below.
            result = ParseIntValue(jsonQuizData[keyQuizId], ref rawQuizData.id);
            result = result && ParseIntValue(jsonQuizData[keyQuizGenre], ref rawQuizData.genre);
            result = result && ParseIntValue(jsonQuizData[keyQuizSubgenre], ref rawQuizData.subgenre);
            result = result && ParseIntValue(jsonQuizData[keyQuizStyle], ref rawQuizData.style);
            result = result && ParseIntValue(jsonQuizData[keyQuizStar], ref rawQuizData.star);
            result = result && ParseStringValue(jsonQuizData[keyQuizSentence], ref rawQuizData.sentence);

            if (result)
            {
                // The return value of GetInt is ignored, so the answer rate never decides whether
                // the entry is accepted.
                GetInt(ref rawQuizData.quizAnswerRate, jsonQuizData, keyQuizAnswerRate);
            }

            // クイズのアンサー解析
            if (result)
            {
                // If quiz_anser exists but is not an array, answers stays null and the entry is
                // still accepted. If the key is missing, the lookup throws and the entry is
                // rejected.
                if (jsonQuizData[keyQuizAnser].IsArray)
                {
                    // クイズのアンサー部分を解析する
                    var answerCount = jsonQuizData[keyQuizAnser].Count;
                    rawQuizData.answers = new string[answerCount];
                    bool parseAnswerSucceed = true;
                    for (var i = 0; i < answerCount; i++)
                    {
                        // A non-string answer becomes an empty string, and the loop still fills
                        // every slot. For example, ["a", 3, "c"] gives ["a", "", "c"], and the
                        // entry is then rejected through result.
                        if (!ParseStringValue(jsonQuizData[keyQuizAnser][i], ref rawQuizData.answers[i]))
                        {
                            parseAnswerSucceed = false;
                            rawQuizData.answers[i] = string.Empty;
                        }
                    }
                    result = parseAnswerSucceed;
                }
            }

            // タグのパース
            if (result)
            {
                // Tag is optional. IsContain is checked first so the lookup cannot throw, and a
                // missing or non-string tag yields an empty string.
                if (!IsContain(jsonQuizData, keyQuizTag) || !ParseStringValue(jsonQuizData[keyQuizTag], ref rawQuizData.tag))
                {
                    rawQuizData.tag = string.Empty;
                }
            }
        }
        catch (System.InvalidOperationException e)
        {
            // Any of these exceptions rejects only this entry, and Parse moves on to the next one.
            Debug.LogError(e.Message);
            return false;
        }
        catch (System.Collections.Generic.KeyNotFoundException e)
        {
            Debug.LogError(e.Message);
            return false;
        }
        catch (System.ArgumentOutOfRangeException e)
        {
            Debug.LogError(e.Message);
            return false;
        }
        catch (AssertionException e)
        {
            Debug.LogError(e.Message);
            return false;
        }
        return result;
    }

    #region Json高水準解析関数

    /// <summary>
    /// 指定したjsonからint値解析
    /// </summary>
    /// <param name="quizKey">JSONデータ</param>
    /// <param name="output">解析結果</param>
    /// <returns>成功:true 失敗 false</returns>
    private bool ParseIntValue(JsonData quizKey, ref int output)
    {
        // cmdquestが想定しているint type
        if (quizKey.IsInt)
        {
            // An int node is copied directly.
            output = (int)quizKey;
        }
        // typeがlong
        else if (quizKey.IsLong)
        {
            Debug.LogWarning("JsonType is Long!");
            // A long node is narrowed to int with a warning. In an unchecked context the high bits
            // are lost, so 4294967297 becomes 1.
            output = (int)(long)quizKey;
        }
        // エラー
        else
        {
            // Any other JSON type fails and leaves output untouched.
            return false;
        }
        return true;
    }

    /// <summary>
    /// 指定したjsonのstring解析
    /// </summary>
    /// <param name="quizKey">JSONデータ</param>
    /// <param name="output">解析結果</param>
    /// <returns>成功:true 失敗:false</returns>
    private bool ParseStringValue(JsonData quizKey, ref string output)
    {
        if (quizKey.IsString)
        {
            // Only string nodes are accepted. Any other type returns false without writing output.
            output = (string)quizKey;
        }
        else // エラー
        {
            return false;
        }
        return true;
    }
    #endregion
}
