using System.Collections;
using UnityEngine;
using Circle.Data;

namespace Circle.Common.SCWeb
{
	/// <summary>
	/// サーバーへの唯一の入口。API ごとのメソッドがコマンドを作って送り、終わったら要求を渡して呼び返す
	/// </summary>
	public class NetworkSCWebManager : SingletonMonoBehaviour<NetworkSCWebManager>
	{
		public delegate void CompletedSCWebDelegate(NwSCWebRequestBase request);

		public NetworkConfig networkConfig;

		// 一度に送る要求はひとつだけ
		bool isSending;

		void Awake()
		{
			networkConfig = new NetworkConfig();
			NetworkSCWebSetting.Instance.Initialize(networkConfig);
		}

		#region API
		public void CreateNative(string nativeToken, string uuid, CompletedSCWebDelegate callback)
		{
			Send(new NwCmdCreateNative(GameData.UrlBridgeRoot.TrimEnd('/') + "/native/create", nativeToken, uuid), callback);
		}

		public void Finish(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFinish(), callback);
		}
		#endregion

		void Send(NwSCWebCmdBase cmd, CompletedSCWebDelegate callback)
		{
			StartCoroutine(SendProcess(cmd, callback));
		}

		IEnumerator SendProcess(NwSCWebCmdBase cmd, CompletedSCWebDelegate callback)
		{
			while (isSending)
				yield return null;
			isSending = true;
			NwSCWebRequestBase request = NetworkSCWebSetting.Instance.Request;
			request.AddCmd(cmd);
			request.Request();
			while (!request.IsDone)
				yield return null;
			isSending = false;
			if (callback != null)
				callback(request);
		}
	}
}
