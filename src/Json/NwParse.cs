/*
 * Routes a JSON response to the command's normal or error parser, depending on whether Result is
 * null or empty. Turns text into objects with LitJson's JsonMapper.
 */
using System;
using VELBEVEX.Network;

namespace Json
{
  /**
    LitJsonのパース処理
  */
  public class NwParse : NwParseBase
  {
    public NwParse() : base()
    {
    }

    public override NetworkError Parse(NwCmdBase cmd, HttpResponse response)
    {
      NwLogger.WriteLog("---- Json.Parse...");

      NetworkError error = null;

      //Error処理
      if (String.IsNullOrEmpty(response.Result))
      {
	//NormalResult処理
	error = cmd.Parse(response.Text);
      }
      else
      {
	//パース時にトラブル発生
	error = cmd.ParseAsError(response.Result, response.Text);
      }

      return error;
    }

    /**
      LitJsonでstringからパースする。
    */
    public override T ToObject<T>(string text)
    {
      T obj = default(T);

      // Any LitJson exception is logged and swallowed, so malformed text returns default(T), such
      // as null for a class.
      try
      {
	obj = LitJson.JsonMapper.ToObject<T>(text);
      }
      catch (Exception e)
      {
	NwLogger.WriteLog("Exception: ToObject()" + e.ToString());
      }

      return obj;
    }
  }
}
