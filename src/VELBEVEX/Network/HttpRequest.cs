/*
 * Wraps one Unity WWW transfer. The request stores a URL, an optional form and headers; Send
 * starts the transfer, IsDone and Www are polled afterwards, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VELBEVEX.Network
{
  /**
      WWWによるHTTP通信の取り回しクラス。
  */
  public class HttpRequest
  {
    WWW www;
    String url;
    WWWForm form;
    bool isDisposed = false;
    /// <summary>
    /// Headers added with AddHeader are kept here until Send. Form headers are written afterwards
    /// and replace any with the same key.
    /// </summary>
    Dictionary<string, string> wwwHeaders = new Dictionary<string, string>(); //WWWで利用する、ハッシュ

    /**
      コンストラクタ
    */
    public HttpRequest(string url, WWWForm form)
    {
      this.url = url;
      this.form = form;
    }

    /**
      コンストラクタ
    */
    public HttpRequest(string url)
    {
      this.url = url;
    }

    /**
        通信が完了したかどうかを判定。
    */
    public bool IsDone {
      // False before Send and after Dispose, since www is null then.
      get {
	if (www != null)
	  return www.isDone;
	else
	  return false;
      }
    }

    /**
      WWWプロパティ
    */
    public WWW Www {
      get {
	return www;
      }
    }
    
    /**
      ヘッダーを追加する。
    */
    public void AddHeader (string key, string value)
    {
      wwwHeaders[key] = value; //HashMapに格納
    }

    /**
      送信
    */
    public void Send ()
    {
      // A form with no data is ignored, its headers included, and the request goes out with null
      // data.
      if (form != null && form.data.Length > 0) {
	foreach (KeyValuePair<string, string> header in form.headers)
	{
	  wwwHeaders[System.Convert.ToString(header.Key)] = System.Convert.ToString(header.Value);
	}
	www = new WWW (url, form.data, wwwHeaders);

      }else{
	www = new WWW(url, null, wwwHeaders);
      }
    }

    /**
      WWWを破棄する。
    */
    public void Dispose ()
    {
      // The flag, together with nulling www, makes repeated calls do nothing.
      if (www != null && !isDisposed) {
	www.Dispose();
	isDisposed = true;
	www = null;
      }
    }
  } //-----HttpRequest
}
