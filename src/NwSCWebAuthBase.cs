/// <summary>
/// Holds one user's login and session state as plain read-write properties: identifiers,
/// credentials, token and session ids, device details, data version, tutorial progress, login time,
/// policy acceptance and native-login values. No property here checks or transforms its value;
/// callers store and read each field directly. NwSCWebConfig.AuthClassType names this type as the
/// default auth class. Most strings start empty, but loginTime and userPolicyURL start null, so
/// code that reads those two should allow for null.
/// </summary>
public class NwSCWebAuthBase
{
    public const string InvalidUserId = "";

    private string userId = string.Empty;
    private string userName = string.Empty;
    private string transferId = string.Empty;
    private string password = string.Empty;
    private string token = string.Empty;
    private string sessionId = string.Empty;
    private string deviceName = string.Empty;
    private string userAgent = string.Empty;
    private string terminalId = string.Empty;

    // user data version
    private int dataVersion = 0;

    // tutorial
    private int tutorialProgress = 0;

    // login bonus
    private string loginTime;

    // user policy
    private bool userPolicyAccepted;
    /// <summary>
    /// Left null until set, unlike the empty-string defaults above.
    /// </summary>
    private string userPolicyURL;

    // native login
    private string sharedSecurityKey = string.Empty;
    /// <summary>
    /// Kept separate from sessionId, so ClearSessionId leaves the native session untouched.
    /// </summary>
    private string nativeSessionId = string.Empty;

    #region Member Variable Methods

    public string UserId
    {
        get { return userId; }
        set { userId = value; }
    }

    public string UserName
    {
        get { return userName; }
        set { userName = value; }
    }

    /// <summary>
    /// Checks only the argument, not the stored UserId, and returns false just for an empty string.
    /// </summary>
    public bool IsValidUserId(string id)
    {
        return (id != string.Empty);
    }

    public string UserPassword
    {
        get { return password; }
        set { password = value; }
    }

    public string Token
    {
        get { return token; }
        set { token = value; }
    }

    public string SessionId
    {
        get { return sessionId; }
        set { sessionId = value; }
    }

    /// <summary>
    /// Resets to empty rather than null, matching the field's starting value, so comparisons
    /// against string.Empty still hold afterwards.
    /// </summary>
    public void ClearSessionId()
    {
        sessionId = string.Empty;
    }

    public string DeviceName
    {
        get { return deviceName; }
        set { deviceName = value; }
    }

    public string UserAgent
    {
        get { return userAgent; }
        set { userAgent = value; }
    }
	
	/// <summary>
	/// transfer user / server identification without login
    /// </summary>
    public string TransferId
    {
        get { return transferId; }
        set { transferId = value; }
    }

    public string TerminalId
    {
        get { return terminalId; }
        set { terminalId = value; }
    }

    /// <summary>
    /// user data version
    /// </summary>
    public int DataVersion
    {
        get { return dataVersion; }
        set { dataVersion = value; }
    }

    /// <summary>
    /// tutorial progress
    /// </summary>
    public int TutorialProgress
    {
        get { return tutorialProgress; }
        set { tutorialProgress = value; }
    }

    /// <summary>
    /// login bonus
    /// </summary>
    public string LoginTime
    {
        // Kept as a string; no parsing or format check happens here.
        get { return loginTime; }
        set { loginTime = value; }
    }

    /// <summary>
    /// user policy
    /// </summary>
    public bool UserPolicyAccepted
    {
        get { return userPolicyAccepted; }
        set { userPolicyAccepted = value; }
    }

    /// <summary>
    /// user policy
    /// </summary>
    public string UserPolicyURL
    {
        get { return userPolicyURL; }
        set { userPolicyURL = value; }
    }

    // native login

    /// <summary>
    /// for native login/logout guard
    /// </summary>
    public string SharedSecurityKey
    {
        get { return sharedSecurityKey; }
        set { sharedSecurityKey = value; }
    }

    /// <summary>
    /// for native login/logout guard
    /// </summary>
    public string NativeSessionId
    {
        get { return nativeSessionId; }
        set { nativeSessionId = value; }
    }
}
#endregion
