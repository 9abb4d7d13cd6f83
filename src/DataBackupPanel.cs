/// <summary>
/// Menu panel that closes itself on either button; OK also pops the back-button stack and opens the
/// bridge server's registration page with the saved UUID and device type.
/// </summary>
public class DataBackupPanel : MenuBase {
	// Use this for initialization
	void Start () {
	}
	public void OnClickOKButton(){

		Circle.BackButtonManager.Pop();
		Circle.SoundManager.Instance.Play ("se_ok_03");
		base.PanelOut (null);

		// URLを開く
		UserSaveData overwritedata = UserDataLoader.SaveData;
		string UUID = overwritedata.UUID;

		int dtype = Circle.Common.SCWeb.NetworkSCWebManager.Instance.networkConfig.DeviceType;
		// TrimEnd drops any trailing slash from the root so the joined path gets a single slash.
		string url = Circle.Data.GameData.UrlBridgeRoot.TrimEnd('/') + "/reg/top?UUID=" + UUID + "&type=" + dtype;
        UnityEngine.Debug.Log ("dataBackupUrl=" + url);

		UnityEngine.Application.OpenURL(url);
	}
	
	/// <summary>
	/// クリックイベント.
	/// </summary>
	public void OnClickBackButton()
    	{
        Circle.SoundManager.Instance.Play("se_cancel_01");
        base.PanelOut(null);
    }
}
