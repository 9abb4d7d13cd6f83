/// <summary>
/// 名前設定の応答データ
/// </summary>
public class NwSCWebDataNameSet : NwSCWebCmdBase.NwSCWebResponseData
{
}
