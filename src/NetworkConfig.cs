/*
 * Connection settings for the game's network layer. The constructor fills in the versions from
 * GameData and the base hosts from literals, then RemakeURL derives the versioned asset and banner
 * URLs. The protocol prefix and numeric identifiers are returned as fixed values, and the legal
 * page links are public constants.
 */
using Circle.Data;
using UnityEngine;

public class NetworkConfig : NwSCWebConfig
{
    public NetworkConfig()
    {
        ClientVersion = GameData.ClientVersion;
        ResourceVersion = GameData.ResourceVersion;
        baseURL = "game.example/game/connect";
        assetBaseURL = "http://cache.example";
        bannerBaseURL = "http://cache.example";

        RemakeURL();
    }
    public override string ClientVersion
    {
        get { return clientVersion; }
        set { clientVersion = value; }
    }
    public override string ResourceVersion
    {
        get { return resourceVersion; }
        set { resourceVersion = value; }
    }

    public override string ProtocolBridge { get { return "https://"; } }
    public override int GameId { get { return 274; } }
    public override int WorldId { get { return 759; } }
    public override int DeviceType { get { return 2; } }

    public const string EulaUrl = "http://game-site.example/eula.html";
    public const string PrivacyUrl = "http://www.publisher.example/privacy/";
    public const string RightUrl = "http://game-site.example/rights.html";
    
    public void RemakeURL()
    {
        Debug.LogWarning("baseURL=" + baseURL);
        // Reloads the version, so a later call builds the URLs from GameData's current value.
        ResourceVersion = GameData.ResourceVersion;
        this.assetBaseURL = this.assetBaseURL.TrimEnd('/');
        this.bannerBaseURL = this.bannerBaseURL.TrimEnd('/');
        this.fileBaseURL = this.assetBaseURL + "/" + ResourceVersion.Replace(".", string.Empty);
        this.bannerURL = this.bannerBaseURL + "/" + ResourceVersion.Replace(".", string.Empty);
        Debug.LogWarning("-------------- fileBaseURL = " + fileBaseURL);
        Debug.LogWarning("-------------- bannerURL = " + bannerURL);
    }
}
