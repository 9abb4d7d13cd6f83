/// <summary>
/// レイド・クエスト系コマンドの共通の基底
/// </summary>
public abstract class NwSCWebCmdRaidBase : NwSCWebCmdBase
{
}
