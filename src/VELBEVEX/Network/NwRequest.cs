/*
 * Coroutines that run one command end to end. Request builds the request from the command, sends
 * it, polls each frame until done, wraps the reply and hands the parsed result to cmd.Finish.
 * Sample and Sample2 fill a command's input, attach the success callback, yield Request and then
 * report cmd.Error to finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VELBEVEX.Network
{
	/// <summary>
	/// 旧通信の送信：コマンドを HttpRequest で送り、返答を NetworkSetting.Parse で解析する
	/// </summary>
	public static class NwRequest
	{
		public static IEnumerator Request(NwCmdBase cmd)
		{
			cmd.ExecCmd();
			var request = new HttpRequest(cmd.RequestUrl, cmd.RequestForm);
			// ハッシュ用のヘッダ（hkeys の順）、続いてコマンドのヘッダ
			foreach (string key in cmd.HeaderKeys) {
				// Headers go in HeaderKeys order. The command computes hkeys and hash; any other
				// key needs an entry in HeaderKeyRules and is skipped without one.
				if (key == NetworkSetting.HashHintKey)
					request.AddHeader(key, cmd.GetHkeys());
				else if (key == NetworkSetting.HashKey)
					request.AddHeader(key, cmd.GetHash());
				else if (cmd.HeaderKeyRules.ContainsKey(key))
					request.AddHeader(key, cmd.HeaderKeyRules[key]());
			}
			foreach (KeyValuePair<string, string> header in cmd.HeaderParam)
				request.AddHeader(header.Key, header.Value);
			// The Accept header follows the parser chosen in NetworkSetting, so SetParse also
			// changes the format the server is asked for.
			request.AddHeader("Accept", NetworkSetting.Parse is MsgPack.NwParse ? "application/x-msgpack" : "application/json");

			cmd.StartConnect();
			request.Send();
			while (!request.IsDone)
				yield return null;

			// 結果コードは result ヘッダ（正常なら無し）
			string result;
			var response = new HttpResponse();
			// A missing RESULT header becomes an empty string, the value HttpResponse.Result uses
			// for success.
			response.Result = request.Www.responseHeaders.TryGetValue("RESULT", out result) ? result : string.Empty;
			response.Text = request.Www.text;
			response.Bytes = request.Www.bytes;
			request.Dispose();
			cmd.Finish(NetworkSetting.Parse.Parse(cmd, response));
		}

		/// <summary>
		/// /sample/ を送る：成功すれば succeeded に出力パラメータ、終われば finished にエラー（無ければ null）
		/// </summary>
		public static IEnumerator Sample(int sampleId, int itemId, Action<NwDataSample.OutParameter> succeeded, Action<NetworkError> finished)
		{
			var cmd = new NwCmdSample();
			cmd.Data.InParam.sample_id = sampleId;
			cmd.Data.InParam.item_id = itemId;
			cmd.Data.SucceededEvent = succeeded;
			yield return Request(cmd);
			finished(cmd.Error);
		}

		/// <summary>
		/// /sample2/ を送る
		/// </summary>
		public static IEnumerator Sample2(string sampleId, string itemId, List<string> items, Action<NwDataSample2.OutParameter> succeeded, Action<NetworkError> finished)
		{
			var cmd = new NwCmdSample2();
			cmd.Data.InParam.sample_id = sampleId;
			cmd.Data.InParam.item_id = itemId;
			cmd.Data.InParam.items = items;
			cmd.Data.SucceededEvent = succeeded;
			yield return Request(cmd);
			finished(cmd.Error);
		}
	}
}
