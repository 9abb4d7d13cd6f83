/***
  名前空間無しで保存
***/
using System.Collections.Generic;
using VELBEVEX.Network;

/**
  httpステータスの直接パース管理クラス
*/
public class NwDataBase
{
  /// <summary>
  /// HkeyNames returns this same list, so callers adding to it change this instance's state.
  /// </summary>
  protected List<string> hkeyNames = new List<string>();

  public virtual string        ApiName	{get { return string.Empty; }}
  public virtual List<string>  HkeyNames {get { return hkeyNames; }}

  /// <summary>
  /// Both SetOutParam overloads are empty here, so a subclass overriding neither ignores the parsed
  /// response.
  /// </summary>
  public virtual void SetOutParam(NwParseBase parser, byte[] bytes)
  {
  }

  public virtual void SetOutParam(NwParseBase parser, string text)
  {
  }

  public NwDataBase()
  {
  }
}
