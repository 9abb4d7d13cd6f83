/*
 * Has the same request/response shape as NwDataSample, but for the /sample2/ route, with string
 * parameters and a string list sent as an array header. The constructor registers header key
 * names, including items. SetPostData and SetHeaderData copy InParam into a command, and
 * SetOutParam parses the reply's data field into OutParam, which holds one nested Items object.
 */
using System.Collections.Generic;

using VELBEVEX.Network;

/// <summary>
/// サンプル(大幅な編集をかける事)：リスト返却
/// </summary>
public class NwDataSample2 : NwDataBase
{
    private InParameter inParam;                                    // 入力パラメータ

    private OutParameter outParam;                                  // 出力パラメータ

    /// <summary>
    /// An empty default delegate, so it can be invoked without a null check.
    /// </summary>
    public System.Action<OutParameter> SucceededEvent = (OutParameter a) => { return; };

    public NwDataSample2()
    {
        // InParam exists from construction, but its strings and its items list start null and must
        // be assigned by the caller.
        inParam = new InParameter();

        this.hkeyNames.Add("uid");
        this.hkeyNames.Add("cver");
        this.hkeyNames.Add("hkeys");
        this.hkeyNames.Add("atime");
        this.hkeyNames.Add("device");
        this.hkeyNames.Add("User-Agent");
        this.hkeyNames.Add("apstage");
        this.hkeyNames.Add("hash");
        this.hkeyNames.Add("sid");
        this.hkeyNames.Add("item_id");
        // items is registered with the other keys, and SetHeaderData writes a header under the
        // same name.
        this.hkeyNames.Add("items");
    }

    /// <summary>
    /// API
    /// </summary>
    public override string ApiName
    {
        get { return "/sample2/"; }
    }

    /// <summary>
    /// 入力パラメータ
    /// </summary>
    public InParameter InParam { get { return this.inParam; } }

    /// <summary>
    /// 出力パラメータ
    /// </summary>
    public OutParameter OutParam { get { return this.outParam; } }

    /// <summary>
    /// POSTデータ
    /// </summary>
    public void SetPostData(NwCmdBase cmd)
    {
        // POSTデータを生成(入力パラメータを追加)
        cmd.SetPostStrParam("sample_id", this.inParam.sample_id);
    }

    /// <summary>
    /// HEADERデータ
    /// </summary>
    public void SetHeaderData(NwCmdBase cmd)
    {
        // HEADERデータを生成(入力パラメータを追加)
        cmd.SetHeaderStrParam("item_id", this.inParam.item_id);
        // ToArray copies the list when this runs, so later changes to the list do not reach this
        // command; a null items list throws NullReferenceException here.
        cmd.SetHeaderArrayParam<string>("items", this.inParam.items.ToArray());
    }

    /// <summary>
    /// 出力パラメータの設定
    /// </summary>
    public override void SetOutParam(NwParseBase parser, byte[] bytes)
    {
        // JSON解析
        outParam = parser.ToObject<NwParseBase.Result<OutParameter>>(bytes).data;
    }

    /// <summary>
    /// 出力パラメータの設定(文字列版)
    /// </summary>
    public override void SetOutParam(NwParseBase parser, string text)
    {
        // JSON解析
        outParam = parser.ToObject<NwParseBase.Result<OutParameter>>(text).data;
    }

    /// <summary>
    /// 入力パラメータ
    /// </summary>
    public class InParameter
    {
        public string sample_id;
        public string item_id;
        /// <summary>
        /// Sent as an array header, not as a POST field.
        /// </summary>
        public List<string> items;
    }

    /// <summary>
    /// 出力パラメータ
    /// </summary>
    public class OutParameter
    {
        public int _00;
        public int _01;

        /// <summary>
        /// Parsed as a single Items object, not as a collection.
        /// </summary>
        public Items items;

        public class Items
        {
            /// <summary>
            /// Fields of the Items object, filled from the reply's items entry by the parser.
            /// </summary>
            public int item_id;
            public int item_num;
            public string item_name;
        }
    }
}
