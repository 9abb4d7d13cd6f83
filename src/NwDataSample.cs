/*
 * Defines one request/response pair for the /sample/ route on top of NwDataBase. The constructor
 * registers header key names, SetPostData and SetHeaderData copy InParam values into a command as
 * int parameters, and the SetOutParam overloads parse the reply into OutParam. Callers fill
 * InParam before the command is built, and OutParam stays null until a SetOutParam overload has
 * run.
 */
using VELBEVEX.Network;

/// <summary>
/// サンプル(大幅な編集をかける事)：単一データ返却
/// </summary>
public class NwDataSample : NwDataBase
{
    private InParameter inParam;                                    // 入力パラメータ

    private OutParameter outParam;                                  // 出力パラメータ

    /// <summary>
    /// An empty default delegate, so it can be invoked without a null check.
    /// </summary>
    public System.Action<OutParameter> SucceededEvent = (OutParameter a) => { return; };

    public NwDataSample()
    {
        // Created here so InParam is never null; its fields start at 0 until the caller sets them.
        inParam = new InParameter();

        // The names go into the base class's hkeyNames list; item_id matches the header that
        // SetHeaderData writes.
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
    }

    /// <summary>
    /// API
    /// </summary>
    public override string ApiName
    {
        // The route for this request, with the leading and trailing slashes included in the
        // returned value.
        get { return "/sample/"; }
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
        cmd.SetPostIntParam("sample_id", this.inParam.sample_id);
    }

    /// <summary>
    /// HEADERデータ
    /// </summary>
    public void SetHeaderData(NwCmdBase cmd)
    {
        // HEADERデータを生成(入力パラメータを追加)
        cmd.SetHeaderIntParam("item_id", this.inParam.item_id);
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
        /// <summary>
        /// SetPostData sends this as an int POST field.
        /// </summary>
        public int sample_id;
        /// <summary>
        /// SetHeaderData sends this as an int header.
        /// </summary>
        public int item_id;
    }

    /// <summary>
    /// 出力パラメータ
    /// </summary>
    public class OutParameter
    {
        /// <summary>
        /// Filled from the data field of the parsed NwParseBase.Result wrapper by either
        /// SetOutParam overload.
        /// </summary>
        public int _00;
        public int _01;
    }
}
