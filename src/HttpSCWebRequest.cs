/*
 * Wraps one Unity WWW transfer. Construct it with a URL and an optional form or raw body, add
 * headers, call Send, then poll IsDone and read Www, and call Dispose at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HttpSCWebRequest
{
    private WWW www;
    private string url;
    private WWWForm form;
    private byte[] bodyData;
    private Dictionary<string, string> wwwHeaders = new Dictionary<string, string>();
    private bool isDisposed = false;

    public HttpSCWebRequest(string url, WWWForm form, byte[] bodyData)
    {
        this.url = url;
        this.form = form;
        this.bodyData = bodyData;
    }

    public HttpSCWebRequest(string url, WWWForm form)
    {
        this.url = url;
        this.form = form;
    }

    public HttpSCWebRequest(string url)
    {
        this.url = url;
    }

    /// <summary>
    /// Headers are read only when Send builds the WWW, so add them first; a repeated key replaces
    /// the earlier value.
    /// </summary>
    public void AddHeader(string key, string value)
    {
        wwwHeaders[key] = value;
    }

    public void Send()
    {
        // A form with zero-length data counts as no form. The JSON and gzip headers are set only
        // when a non-empty form and a body are both present, so a body alone goes out without
        // them. A null payload in the last branch makes WWW send a GET.
        if ((form != null) && (form.data.Length > 0))
        {
            if (bodyData != null)
            {
                AddHeader("Content-Type", "application/json; charset=utf8");
                AddHeader("Accept-Encoding", "gzip");
                www = new WWW(url, bodyData, wwwHeaders);
            }
            else
            {
                www = new WWW(url, form.data, wwwHeaders);
            }
        }
        else
        {
            if (bodyData != null)
            {
                www = new WWW(url, bodyData, wwwHeaders);
            }
            else
            {
                www = new WWW(url, null, wwwHeaders);
            }
        }
    }

    public void Dispose()
    {
        // Repeat calls do nothing; afterwards Www is null and IsDone is false.
        if ((www != null) && (isDisposed == false))
        {
            www.Dispose();
            isDisposed = true;
            www = null;
        }
    }

    public bool IsDone
    {
        get
        {
            return ((www != null) && (www.isDone));
        }
    }

    public WWW Www
    {
        get
        {
            return www;
        }
    }
}
