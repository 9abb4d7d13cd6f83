/*
 * Supplies the network layer's settings. Version strings, server base URLs and the stage are
 * settable fields. Game and world ids, device type, hash key, timing and retry counts, the log
 * path, and the classes used for auth, request, response and parsing are virtual getters. A
 * subclass changes the fixed values by overriding the virtual members, while the URL and stage
 * properties are non-virtual and change only by assignment at run time.
 */
using System;
using UnityEngine;

public class NwSCWebConfig
{
    protected string clientVersion = "1.0.2";
    protected string resourceVersion = "100";
    protected string baseURL = "sample-server.example";
    protected string assetBaseURL = "sample-server.example";
    protected string fileBaseURL = "sample-server.example";
    protected string bannerBaseURL = "sample-server.example";
    protected string bannerURL = "sample-server.example";
    protected string stage = "dev";

    public virtual bool IsAvailable
    {
        get { return true; }
    }

    /// <summary>
    /// Protocol and ProtocolBridge return the plain and the TLS scheme prefix, each already ending
    /// in the double slash.
    /// </summary>
    public virtual string Protocol
    {
        get { return "http://"; }
    }

    public virtual string ProtocolBridge
    {
        get { return "https://"; }
    }

    public virtual string ClientVersion
    {
        get { return this.clientVersion; }
        set { this.clientVersion = value; }
    }
    
    public virtual string ResourceVersion
    {
        get { return this.resourceVersion; }
        set { this.resourceVersion = value; }
    }

    public virtual int GameId
    {
        get { return 274; }
    }

    public virtual int WorldId
    {
        get { return 759; }
    }

    public string BaseURL
    {
        get { return this.baseURL; }
        set { this.baseURL = value; }
    }

    public string AssetBaseURL
    {
        get { return this.assetBaseURL; }
        set { this.assetBaseURL = value; }
    }

    public string FileBaseURL
    {
        get { return this.fileBaseURL; }
        set { this.fileBaseURL = value; }
    }

    /// <summary>
    /// Reads and writes bannerBaseURL; BannerURL below uses a separate field.
    /// </summary>
    public string BnnerBaseURL
    {
        get { return this.bannerBaseURL; }
        set { this.bannerBaseURL = value; }
    }

    public string BannerURL
    {
        get { return this.bannerURL; }
        set { this.bannerURL = value; }
    }

    public string Stage
    {
        get { return this.stage; }
        set { this.stage = value; }
    }

    public virtual int DeviceType
    {
        get { return 1; }
    }

    public virtual string FixedHashKey
    {
        get { return "YOUR_FIXED_HASH_KEY"; }
    }

    public virtual float WaitConnectSeconds
    {
        get { return 8.0f; }
    }

    public virtual int RetryCount
    {
        get { return 2; }
    }

    public virtual float TimeoutSeconds
    {
        get { return 30.0f; }
    }

    public virtual int ServerRetryCount
    {
        get { return 5; }
    }

    public virtual string LogFileName
    {
        // Rebuilt from Application.dataPath on every read, so the path follows the running
        // player's data folder.
        get { return Application.dataPath + "/BelvotiaFramework/Network/Resources/NwLog.txt"; }
    }

    /// <summary>
    /// These four return Type objects rather than instances; overriding one swaps in a subclass
    /// without touching the other settings.
    /// </summary>
    public virtual Type AuthClassType
    {
        get { return typeof(NwSCWebAuthBase); }
    }

    public virtual Type RequestClassType
    {
        get { return typeof(NwSCWebRequest); }
    }

    public virtual Type ResponseClassType
    {
        get { return typeof(NwSCWebResponse); }
    }

    public virtual Type ParseClassType
    {
        get { return typeof(Circle.Common.SCWeb.NwSCWebParse); }
    }
}
