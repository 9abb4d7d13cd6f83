/// <summary>
/// クエスト情報を取り直すコマンドの基底。受け取ったクエスト情報は NwSCWebCmdQuestStartBase.GetQuestData で読む
/// </summary>
public abstract class NwSCWebCmdQuestRefreshBase : NwSCWebCmdQuestStartBase
{
}
