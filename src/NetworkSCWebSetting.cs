/*
 * Builds and holds the networking pieces that a persistent singleton hands out. Initialize stores
 * the config, creates the auth, request, response and parse objects from the types the config
 * names, and links request to config and response, and response to parse. It then starts the
 * logger with the config's file name. All getters return null until Initialize has run.
 */
using UnityEngine;
using System;
using VELBEVEX.Network;
using Circle.Common.SCWeb;

public class NetworkSCWebSetting : SingletonMonoBehaviour<NetworkSCWebSetting>
{
    NwSCWebConfig configClass;
    NwSCWebAuthBase authClass;
    NwSCWebRequestBase requestClass;
    NwSCWebResponseBase responseClass;
    NwSCWebParseBase parseClass;

    public NwSCWebConfig Config { get { return configClass; } }
    public NwSCWebAuthBase Auth { get { return authClass; } }
    public NwSCWebRequestBase Request { get { return requestClass; } }
    public NwSCWebResponseBase Response { get { return responseClass; } }
    public NwSCWebParseBase Parse { get { return parseClass; } }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="configClass"></param>
    public void Initialize(NwSCWebConfig configClass)
    {
        this.configClass = configClass;
        // This must follow the config assignment, since CreateInstances reads its types from
        // configClass.
        CreateInstances();
        NwLogger.Initialize(configClass.LogFileName);
    }

    /// <summary>
    /// 各インスタンス作成
    /// </summary>
    void CreateInstances()
    {
        // The as cast gives null for a type outside the expected base, and requestClass and
        // responseClass are dereferenced just below.
        authClass = CreateInstance(configClass.AuthClassType) as NwSCWebAuthBase;
        requestClass = CreateInstance(configClass.RequestClassType) as NwSCWebRequestBase;
        responseClass = CreateInstance(configClass.ResponseClassType) as NwSCWebResponseBase;
        parseClass = CreateInstance(configClass.ParseClassType) as NwSCWebParseBase;

        requestClass.Config = configClass;
        requestClass.Response = responseClass;
        responseClass.Parse = parseClass;
    }

    /// <summary>
    /// インスタンス作成
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    object CreateInstance(Type type)
    {
        // MonoBehaviour types can't be built with a constructor, so they are added as components
        // on this object, which Awake keeps alive across scene loads. Other types use their
        // parameterless constructor.
        if (type.IsSubclassOf(typeof(MonoBehaviour))) {
            return this.gameObject.AddComponent(type);
        } else {
            return Activator.CreateInstance(type);
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
