/*
 * Lazily loads MasterConfig from Resources and, on the first GetData call, indexes its masterDatas
 * by runtime type so assets can be looked up by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMaster
{
	static readonly string masterConfigPath = "MasterConfig";
	//使い方　GameMaster.Config.(変数名)
	public static MasterConfig Config {
		get {
			if(localConfig == null) {
				localConfig = Resources.Load<MasterConfig>(masterConfigPath);
			}
			return localConfig;
		}
	}

	static Dictionary<Type, ScriptableObject> masterDatas;
	public static T GetData<T>() where T : ScriptableObject
	{
		if(masterDatas == null) {
			masterDatas = new Dictionary<Type, ScriptableObject>();
			foreach(var masterData in Config.masterDatas) {
				masterDatas.Add(masterData.GetType(), masterData);
			}
		}
		// Lookup uses the exact runtime type, so asking for a base type of a stored asset returns
		// null.
		if(! masterDatas.ContainsKey(typeof(T))) {
			return null;
		} else {
			return masterDatas[typeof(T)] as T;
		}
	}

	static MasterConfig localConfig;
}
