/*
 * Queues web API commands and runs them one at a time in a Unity coroutine, each going through
 * request creation, a connectivity wait, a send with a timeout and optional resends, and then
 * response checking. Request resets the shared error fields and starts ConnectLoopProcess, which
 * waits while a pass is busy and then runs ConnectProcess on the head command until the queue
 * empties or an error stops it. FailedLogic keeps only the first error recorded in a pass, so
 * later checks cannot overwrite it. On an error, a dialog either ends the run or waits for a retry
 * press, and a retry leaves the head command queued so the loop runs it again. DoneCommands
 * empties the queue and marks the request done.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Circle.Common;
using Circle.Data;
using Circle.Common.SCWeb;
using VELBEVEX.Network;

public class NwSCWebRequest : NwSCWebRequestBase
{
	private const bool lhdebugFlag = true;

	/// <summary>
	/// Outcome of the error handling in ConnectProcess: Retry keeps the head command queued for
	/// another run, None lets it be removed.
	/// </summary>
	public enum RetryMode : int
	{
		None,
		Retry
	}

	#region Private	Members
	/// <summary>
	/// Pending commands in order; index 0 is the command being run and is removed only after it
	/// finishes without a retry.
	/// </summary>
	private List<NwSCWebCmdBase> requestCmds		= new List<NwSCWebCmdBase>();
	/// <summary>
	/// Set by the CreateRequest overloads and cleared before each build in CreateWWW, so null after
	/// a build means no request exists.
	/// </summary>
	private HttpSCWebRequest requestWWW				= null;
	private HttpSCWebResponse response				= null;
	private NwSCWebCmdBase currCmd					= null;

	/// <summary>
	/// Countdowns that are reloaded from configClass at the start of each wait and reduced by the
	/// frame time.
	/// </summary>
	private float timeoutSeconds					= 0f;
	private float waitConnectSeconds				= 0f;

	public NwSCWebRequest ()
	{
	}

	/// <summary>
	/// Only queues the command; nothing is sent until Request.
	/// </summary>
	public override void AddCmd( NwSCWebCmdBase cmd )
	{
		this.requestCmds.Add( cmd );
	}

	/// <summary>
	/// Logs the queue, then clears every error field so FailedLogic can record a fresh first error.
	/// With an empty queue, NoRequest is recorded and DoneCommands marks the request done without
	/// starting a coroutine.
	/// </summary>
	public override void Request()
	{
		NwLogger.AddLog("requestCmds.Count: " + requestCmds.Count, true);
		foreach( var obj in requestCmds )
		{
			NwLogger.AddLog("requestCmds: " + obj.GetUrlData().ApiName, true);
		}
		NwLogger.AddLog("IsBusy: " + IsBusy, true);
		NwLogger.AddLog("responseClass.IsBusy: " + responseClass.IsBusy, true);
		NwLogger.WriteLog(null, false);
		this.isDone = false;
		this.errorCode = NetworkSCWebError.NoError;
		this.errorMessage = string.Empty;
		this.httpMessage = string.Empty;
		this.apiCheckerMessage = string.Empty;

		if ( CheckAvailableConnectProcess() )
		{
			StartCoroutine( this.ConnectLoopProcess() );
		}
		else
		{
			DoneCommands();
		}
	}

	public override void CreateRequest( string url, WWWForm form, byte[] bodyData )
	{
		requestWWW = new HttpSCWebRequest( url, form, bodyData );
	}
	public override void CreateRequest( string url, WWWForm form )
	{
		requestWWW = new HttpSCWebRequest( url, form );
	}
	public override void CreateRequest( string url )
	{
		requestWWW = new HttpSCWebRequest( url );
	}

	/// <summary>
	/// Has no effect before a CreateRequest overload has run, so headers must be added after the
	/// request is created.
	/// </summary>
	public override void AddHeader( string key, string value )
	{
		if ( requestWWW != null )
		{
			requestWWW.AddHeader( key, value );
		}
	}

	#region ConnectLoopLogic
	private bool CheckAvailableConnectProcess()
	{
		if ( requestCmds.Count == 0 )
		{
			FailedLogic( NetworkSCWebError.NoRequest );
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clears the previous request first, so a failed build cannot leave an earlier attempt's
	/// request in place. StartConnect is called only when the command reports NoError.
	/// </summary>
	private NetworkSCWebError CreateWWW()
	{
		requestWWW = null;
		var error = currCmd.CreateHTTPRequest( this );
		if ( error == NetworkSCWebError.NoError )
		{
			currCmd.StartConnect();
		}
		else
		{
			requestWWW = null;
		}
		return error;
	}

	/// <summary>
	/// Each pass checks availability, stops on any recorded error, and otherwise runs
	/// ConnectProcess, which either removes the head command or keeps it for a retry.
	/// </summary>
	private IEnumerator ConnectLoopProcess()
	{
		NwLogger.WriteLog("ConnectLoopProcess...", true);
		// Waits a frame at a time while another pass holds isBusy.
		while ( this.IsBusy == true )
		{
			yield return 0;
		}
		while ( requestCmds.Count > 0 )
		{
			// An unavailable config or head URL records Unavailable, and the error check below
			// then ends the loop. An error left by the previous ConnectProcess and not cleared by
			// a retry also ends it there.
			if ( configClass.IsAvailable == false || requestCmds[0].GetUrlData().IsAvailable == false )
			{
				FailedLogic( NetworkSCWebError.Unavailable );
			}
			if ( errorCode != NetworkSCWebError.NoError )
			{
				DoneCommands();
				yield break;
			}
			yield return StartCoroutine( this.ConnectProcess() );
		}
		DoneCommands();
	}
	#endregion
	#region ConnectLogic
	private IEnumerator ConnectProcess()
	{
		NwLogger.WriteLog("ConnectProcess...", true);
		if ( CheckAvailableConnectProcess() == false )
		{
			yield break;
		}

		// Makes any other loop that starts meanwhile wait at its IsBusy check.
		this.isBusy = true;

		currCmd = requestCmds[ 0 ];

		currCmd.ExecCmd();
		errorCode = CreateWWW();
		if ( errorCode == NetworkSCWebError.NoError )
		{
			yield return StartCoroutine( this.WaitConnectProcess() );
		}

		if ( errorCode == NetworkSCWebError.NoError )
		{
			yield return StartCoroutine( this.SendProcess() );
		}

		// A response object is built whenever a request exists, even after a failed wait or send.
		// CheckResponseError then turns a missing request, a missing Www, a missing response or a
		// nonzero Result into an error.
		if ( requestWWW != null )
		{
			response = new HttpSCWebResponse( requestWWW );
		}
		else
		{
			response = null;
		}
		CheckResponseError();
		responseClass.Response( currCmd, response, errorCode );

		Debug.Log("--- errorCode = " + errorCode);
		Debug.Log("--- currCmd.ErrorCode = " + currCmd.ErrorCode);
	
		// A negative command ErrorCode with no transport error clears both GameData flags and
		// parses the response bytes as an error payload.
		if( errorCode == NetworkSCWebError.NoError && currCmd.ErrorCode < 0 )
		{
			//ゲー閉じ
			GameData.updateFlg = false;
			GameData.errorExamineFlg = false;	//審査対応 

			NwSCWebCmdErrorGet errget = new NwSCWebCmdErrorGet();
			errget.Parse(response.Bytes);
		}

		// InvalidClientVersion is not recorded while GameData.errorExamineFlg is set. Any other
		// nonzero command error is recorded, but only if no transport error came first.
		if( errorCode == NetworkSCWebError.NoError && currCmd.ErrorCode == NetworkSCWebError.InvalidClientVersion && GameData.errorExamineFlg )
		{
			//審査対応：InvalidClientVersionは無視
			//FailedLogic()しない
		}
		else if ( errorCode == NetworkSCWebError.NoError && currCmd.ErrorCode != NetworkSCWebError.NoError )
		{
			FailedLogic( currCmd.ErrorCode );
		}

		NetworkSCWebError scError = NetworkSCWebError.OtherError;
		try
		{
			// If reading or casting SCWebErrorCode throws, OtherError is used instead. The same
			// InvalidClientVersion exception then applies to this code.
			scError = (NetworkSCWebError)currCmd.SCWebErrorCode;
		}
		catch
		{
			scError = NetworkSCWebError.OtherError;
		}

		//審査対応
		if ( errorCode == NetworkSCWebError.NoError && scError == NetworkSCWebError.InvalidClientVersion && GameData.errorExamineFlg )
		{
			//審査対応：InvalidClientVersionは無視
			//FailedLogic()しない
		}
		else if ( errorCode == NetworkSCWebError.NoError && scError != NetworkSCWebError.NoError )
		{
			FailedLogic( scError );
		}

		SetErrorMessage();
		RetryMode status = RetryMode.None;

		//ゲーム自動終了利用時
		if ( currCmd.GetUrlData().ApiName == "/public/config/get" || currCmd.GetUrlData().IsBridge || currCmd.GetUrlData().ApiName == "/public/native_token/get" || currCmd.GetUrlData().ApiName == "/public/servicelogin" )
		{
			if( IsGameClosed( errorCode ) ){
				errorCode = NetworkSCWebError.ClosedDummy;
			}
		}

		//審査ダミーエラー
		if( errorCode == NetworkSCWebError.InvalidClientVersion && GameData.errorExamineFlg ){
			errorCode = NetworkSCWebError.NoError;	//エラーなし
		}else
		if ( errorCode < NetworkSCWebError.NoError || errorCode == NetworkSCWebError.DeniedUser )
		{
			//通常画面で使用
			isDialogBusy = true;

			// URLs without deep retry and the listed account or version errors end the whole
			// request: the queue is cleared and ErrorDialog opens.
			if( currCmd.GetUrlData().IsDeepRetry == false ||
				errorCode == NetworkSCWebError.Maintenance ||
				errorCode == NetworkSCWebError.InvalidClientVersion ||
				errorCode == NetworkSCWebError.InvalidDataVersion ||
				errorCode == NetworkSCWebError.LoginAccountStop ||
				errorCode == NetworkSCWebError.DeniedUser )	//BAN対応
			{
				status = RetryMode.None;
				DoneCommands();
				ErrorDialog( errorCode, errorMessage );
			}
			else
			{
				// The retry button restores the loading indicators saved by ErrorWaitDialog,
				// releases the wait loop and sets the captured status to Retry.
				ErrorWaitDialog( errorCode, errorMessage, ( int buttonId )=>
				{
					PopupManager.ShowNowLoading( isShowNowLoading );
					PopupManager.ShowSceneLoading( isShowSceneLoading );
					this.isDialogBusy = false;
					status = RetryMode.Retry;
				});
			}
			while( this.isDialogBusy == true )
			{
				yield return 0;
			}
		}

		// Clearing errorCode lets the loop's error check pass, so the same head command runs
		// again. The Count check covers a queue already emptied by DoneCommands.
		if ( status == RetryMode.Retry )
		{
			this.errorCode = NetworkSCWebError.NoError;
		}
		else
		{
			if ( requestCmds.Count > 0 )
			{
				requestCmds.RemoveAt( 0 );
			}
		}

		this.isBusy = false;
	}

	/// <summary>
	/// Because FailedLogic keeps the first error, an earlier Timeout or NotConnected stays in place
	/// even if these checks fail as well.
	/// </summary>
	private void CheckResponseError()
	{
		if ( requestWWW == null )
		{
			NwLogger.WriteLog("requestWWW is null", true);
			FailedLogic( NetworkSCWebError.RequestError );
			return;
		}
		if ( requestWWW.Www == null )
		{
			NwLogger.WriteLog("requestWWW.Www is null", true);
			FailedLogic( NetworkSCWebError.RequestError );
			return;
		}
		if ( response != null )
		{
			if ( response.Result != 0 )
			{
				// A nonzero Result is cast straight into the error enum.
				FailedLogic( (NetworkSCWebError)response.Result );
				return;
			}
		}
		else
		{
			FailedLogic( NetworkSCWebError.NoResponse );
			return;
		}
	}

	/// <summary>
	/// Later assignments win, so SCWebErrorMessage replaces the command's ErrorMessage when both
	/// are set. Empty values leave the fields as Request reset them.
	/// </summary>
	private void SetErrorMessage()
	{
		if ( string.IsNullOrEmpty( currCmd.ErrorMessage ) == false )
		{
			this.errorMessage = currCmd.ErrorMessage;
		}
		if ( response != null )
		{
			if ( string.IsNullOrEmpty( response.HttpMessage ) == false )
			{
				this.httpMessage = response.HttpMessage;
			}

			if ( string.IsNullOrEmpty( response.ApiCheckerMessage ) == false )
			{
				this.apiCheckerMessage = response.ApiCheckerMessage;
			}
		}
		if ( string.IsNullOrEmpty( currCmd.SCWebErrorMessage ) == false )
		{
			this.errorMessage = currCmd.SCWebErrorMessage;
		}
	}

	/// <summary>
	/// Ends at once if reachable. With WaitConnectSeconds 3 at 60 frames per second, about 180
	/// unreachable frames pass before NotConnected is recorded.
	/// </summary>
	private IEnumerator WaitConnectProcess()
	{
		NwLogger.WriteLog("WaitConnectProcess...", true);
		this.waitConnectSeconds = configClass.WaitConnectSeconds;
		while ( !IsConnected() )
		{
			waitConnectSeconds -= Time.deltaTime;
			if ( this.waitConnectSeconds < 0f )
			{
				FailedLogic( NetworkSCWebError.NotConnected );
				yield break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// The counter is reduced before each send and the loop runs while it is at least zero, so a
	/// RetryCount of 2 allows up to 3 sends. Resending stops on an error, on completion, on a URL
	/// without IsRetry, or when the attempts are used up.
	/// </summary>
	private IEnumerator SendProcess()
	{
		NwLogger.WriteLog("SendProcess...", true);
		int retryCounter = configClass.RetryCount;
		while ( retryCounter >= 0 )
		{
			retryCounter--;

			requestWWW.Send();

			yield return StartCoroutine( this.WaitSendProcess() );

			if ( errorCode != NetworkSCWebError.NoError )
			{
				yield break;
			}
			if ( requestWWW.IsDone == true )
			{
				yield break;
			}
			if ( currCmd.GetUrlData().IsRetry == false )
			{
				yield break;
			}
			if ( retryCounter < 0 )
			{
				yield break;
			}

			// Rebuilds the request for the next send; a null result ends the resends.
			CreateWWW();
			if ( requestWWW == null )
			{
				yield break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// When the timeout expires, the request is disposed and the error is NotConnected if
	/// reachability was lost, otherwise Timeout.
	/// </summary>
	private IEnumerator WaitSendProcess()
	{
		this.timeoutSeconds = configClass.TimeoutSeconds;
		bool waitPopup = false;
		while ( !requestWWW.IsDone )
		{
			timeoutSeconds -= Time.deltaTime;
			if ( this.timeoutSeconds < 0f && !waitPopup )
			{
				requestWWW.Dispose();

				if ( IsConnected() == false )
				{
					FailedLogic( NetworkSCWebError.NotConnected );
					yield break;
				}

				FailedLogic( NetworkSCWebError.Timeout );

				yield break;
			}
			yield return 0;
		}
	}
	#endregion

	/// <summary>
	/// Unity's reachability only reports whether some network is available, not whether the server
	/// answers.
	/// </summary>
	private bool IsConnected()
	{
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}


	/// <summary>
	/// Only the first error of a pass is stored; for example, Timeout followed by NoResponse leaves
	/// errorCode as Timeout. Later errors only produce a warning log.
	/// </summary>
	private void FailedLogic( NetworkSCWebError error )
	{
		Debug.LogWarning("****FailedLogic:" + error.ToString());

		if ( errorCode == NetworkSCWebError.NoError )
		{
			NwLogger.WriteLog("****FailedLogic:" + error.ToString(), true);

			errorCode = error;
		}
	}

	/// <summary>
	/// Also clears isBusy, which releases any loop waiting at its IsBusy check.
	/// </summary>
	private void DoneCommands()
	{
		requestCmds.Clear();
		isDone = true;
		isBusy = false;
	}
	#endregion

	#region ErrorDialog
	/// <summary>
	/// Account and version errors open the maintenance panel. Other errors get a default text when
	/// the message is empty, turn "&lt;r&gt;" markers into line breaks, and show a close popup
	/// whose button reloads the "Init" scene.
	/// </summary>
	private void ErrorDialog( NetworkSCWebError error, string errorMessage )
	{
		if( error == NetworkSCWebError.Maintenance ||
			error == NetworkSCWebError.InvalidClientVersion ||
			error == NetworkSCWebError.InvalidDataVersion ||
			error == NetworkSCWebError.LoginAccountStop || 
			error == NetworkSCWebError.DeniedUser )	//BAN対応
		{
			NewMaintenancePanel.Instance.Open( error, errorMessage );
		}
		else
		{
			PopupManager.ShowSceneLoading( false );
			SequenceManager.Instance.frontPanel.GetComponent<Image>().color = Color.clear;
			errorMessage = GetAssertMessage( error, errorMessage );
			errorMessage = errorMessage.Replace( "<r>", "\n" );
			PopupManager.Instance.ShowPopupClose( "通信エラー:" + error.ToString() + "[" + ((int)error).ToString() + "]", errorMessage, new Action<int>( this.RestartGame ) );
		}
	}

	/// <summary>
	/// Loading indicator states saved when the retry dialog opens and restored by its callback.
	/// </summary>
	private bool isShowNowLoading = false;
	private bool isShowSceneLoading = false;
	private volatile bool isDialogBusy = false;
	/// <summary>
	/// Hides the scene loading indicator while the dialog is up; callBack runs when the retry
	/// button is pressed.
	/// </summary>
	private void ErrorWaitDialog( NetworkSCWebError error, string errorMessage, System.Action<int> callBack )
	{
		isShowNowLoading = PopupManager.IsShowNowLoading();
		isShowSceneLoading = PopupManager.IsShowSceneLoading();
		PopupManager.ShowSceneLoading( false );
		SequenceManager.Instance.frontPanel.GetComponent<Image>().color = Color.clear;
		errorMessage = GetAssertMessage( error, errorMessage );
		errorMessage = errorMessage.Replace( "<r>", "\n" );
		PopupManager.Instance.ShowPopup( "通信エラー:" + error.ToString() + "[" + ((int)error).ToString() + "]", errorMessage, PopupMode.Custom, callBack, "リトライ", string.Empty, string.Empty, false, false );
	}
	private void RestartGame( int buttonId )
	{
		Debug.LogWarning("RestartGame");
		SceneManager.LoadScene("Init");
	}

	/// <summary>
	/// A non-empty server message is kept. Otherwise a fixed text is chosen for each listed error,
	/// and errors outside the switch return the input unchanged.
	/// </summary>
	private string GetAssertMessage( NetworkSCWebError error, string errorMessage )
	{
		var ret = errorMessage;

		if( string.IsNullOrEmpty( ret ) )
		{
			switch( error )
			{
				case NetworkSCWebError.WebError:
					ret = "通信時にエラーが発生しました";
					break;

				case NetworkSCWebError.NotConnected:
					ret = "サーバーに接続することができません\n電波の状況を確認してください";
					break;

				case NetworkSCWebError.NoResponse:
					ret = "サーバーの応答が確認できませんでした";
					break;

				case NetworkSCWebError.InvalidClientVersion:
					ret = "アプリのバージョンが最新ではありません";
					break;

				case NetworkSCWebError.Timeout:
					ret = "通信がタイムアウトになりました\n電波の状況を確認してください";
					break;

				case NetworkSCWebError.LoginAccountStop:
					ret = "お客様のアカウントは停止中です";
					break;

				case NetworkSCWebError.NoRequest:
				case NetworkSCWebError.CreateHttpRequest:
					ret = "サーバーへの送信時にエラーが発生しました";
					break;

				case NetworkSCWebError.ParseError:
					ret = "サーバーからの情報を解析できませんでした";
					break;

				case NetworkSCWebError.Busy:	// no break
				case NetworkSCWebError.WWWError:	// no break
				case NetworkSCWebError.OtherError:
					ret = "通信処理でエラーが発生しました\n電波の状況を確認してください";
					break;
			}
		}

		return ( ret );
	}

	// 押しゲー閉じ対応

	private bool IsGameClosed(NetworkSCWebError errorCode)
	{
		if (GameData.gameClosed == true)
		{
			Debug.Log("IsGameClosed = GameClosed!!! 1");
			return (true);
		}
		else
		{
			if ( errorCode < NetworkSCWebError.NoError )
			{
				System.DateTime nowDT = System.DateTime.Now;
				System.DateTime closeDT = System.DateTime.Parse(GameData.closeTime);
				System.TimeSpan DiffDT = nowDT - closeDT;
		
				if( DiffDT.TotalSeconds >= 0 )
				{
					Debug.Log("IsGameClosed = GameClosed!!! 2");

					GameData.gameClosed = true;
					return (true);
				}
			}
		}
		return (false);
	}
	#endregion
}
