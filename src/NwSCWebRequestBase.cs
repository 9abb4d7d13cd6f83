/*
 * Declares the abstract Unity component that sends commands. A subclass fills in the contract for
 * queuing commands, creating an HTTP request, adding headers and sending. It exposes the error
 * code, messages and done flag for callers to poll.
 */
using UnityEngine;

using Circle.Common.SCWeb;

/// <summary>
/// request basic class
/// </summary>
public abstract class NwSCWebRequestBase : MonoBehaviour
{
    protected NwSCWebConfig configClass;
    protected NwSCWebResponseBase responseClass;

    protected NetworkSCWebError errorCode;
    protected string errorMessage;
    protected string httpMessage;
    protected string apiCheckerMessage;

    protected bool isDone;
    /// <summary>
    /// Volatile, so a write from another thread is seen by the IsBusy getter rather than a cached
    /// value.
    /// </summary>
    protected volatile bool isBusy;

    #region Member Variable Methods

    public NwSCWebConfig Config
    {
        set { this.configClass = value; }
    }

    public NwSCWebResponseBase Response
    {
        set { this.responseClass = value; }
    }

    public NetworkSCWebError ErrorCode
    {
        get { return this.errorCode; }
    }

    public string ErrorMessage
    {
        get { return this.errorMessage; }
    }

    public string HttpMessage
    {
        get { return this.httpMessage; }
    }

    public string ApiCheckerMessage
    {
        get { return this.apiCheckerMessage; }
    }

    public bool IsDone
    {
        get { return this.isDone; }
    }
    
    public bool IsBusy
    {
        // Busy while either this object or its response object is busy. Response must be set
        // before this is read, or the null responseClass throws.
        get { return this.isBusy || this.responseClass.IsBusy; }
    }

    #endregion (member variable method)
    #region Pure Virtual Methods

    public abstract void AddCmd(NwSCWebCmdBase cmd);
    public abstract void Request();

    /// <summary>
    /// The three overloads take the same arguments as HttpSCWebRequest's constructors.
    /// </summary>
    public abstract void CreateRequest(string url, WWWForm form, byte[] bodyData);
    public abstract void CreateRequest(string url, WWWForm form);
    public abstract void CreateRequest(string url);

    public abstract void AddHeader(string key, string value);

    #endregion (pure virtual method)
}
