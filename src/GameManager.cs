/*
 * Holds the shared game data and hands out master data, image masters and the web view to the rest
 * of the game. Most master properties come from GameMaster.GetData, while the image and NPC avatar
 * masters are components. It also answers play-mode questions from the Photon room state and
 * converts unix times to elapsed seconds. It lists event and weekly chapters, and parses the
 * deep-link query into the invitation user id and pass kept in GameData.
 */
using UnityEngine;
using Circle.Data;

/// <summary>
/// ゲーム全体のデータとマスターデータを持つマネージャー。GameController と一緒にシーンをまたいで残る
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	public GameData GameData = new GameData();

	/// <summary>
	/// Looked up through GameMaster on every access, not cached here.
	/// </summary>
	public Circle.Data.UnitMaster.UnitMaster UnitMaster { get { return GameMaster.GetData<Circle.Data.UnitMaster.UnitMaster>(); } }

	// 演出の設定 (マスターデータ)
	public GameSetting GameSetting { get { return GameMaster.GetData<GameSetting>(); } }

	// アプリ内の Web ビュー
	public WebViewManager webViewManager = new WebViewManager();

	/// <summary>
	/// Found with GetComponent on each access, so these components must sit on the GameManager
	/// object itself.
	/// </summary>
	public Circle.Data.BgImageMaster BgImageMaster { get { return GetComponent<Circle.Data.BgImageMaster>(); } }

	public Circle.Data.UnitImageMaster UnitImageMaster { get { return GetComponent<Circle.Data.UnitImageMaster>(); } }

	public Circle.Data.UnitIconImageMaster UnitIconImageMaster { get { return GetComponent<Circle.Data.UnitIconImageMaster>(); } }

	public Circle.Data.NpcAvatarMaster NpcAvatarMaster { get { return GetComponent<Circle.Data.NpcAvatarMaster>(); } }

	// ChangeName シーンでアバター変更を行うか（false なら名前変更）
	public bool IsChangeAvatar { get; set; }

	// Photon のルームにいなければシングルプレイ。ルームではマスタークライアントがホスト
	public bool IsSingleplayMode() { return !PhotonNetwork.inRoom; }
	/// <summary>
	/// Exactly one of the three mode checks is true at a time. Outside a room it is single play;
	/// inside one, isMasterClient splits host from guest.
	/// </summary>
	public bool IsMultiplayHost() { return PhotonNetwork.inRoom && PhotonNetwork.isMasterClient; }
	public bool IsMultiplayGuest() { return PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient; }

	// 曜日クエストの曜日コード("01"〜"08")。チャプターIDの2〜3桁目と比べる
	public string WeekChapterType = string.Empty;

	// 自分のレイドが見つかって救援依頼を出せるとき true。依頼を出す画面が戻す
	public bool SendRelief { get; set; }

	public SubmissionMaster SubmissionMaster { get { return GameMaster.GetData<SubmissionMaster>(); } }
	public ItemSupplyMaster ItemSupplyMaster { get { return GameMaster.GetData<ItemSupplyMaster>(); } }
	public ItemSupplyIconImageMaster ItemSupplyIconImageMaster { get { return GameMaster.GetData<ItemSupplyIconImageMaster>(); } }

	/// <summary>
	/// unixtime から今までの秒数。unixtime がまだ先なら負
	/// </summary>
	public static long GetDiffTime(int unixtime)
	{
		// For example, now 1000 and unixtime 400 give 600, while a unixtime of 1500 gives -500.
		return GameData.GetUnixtimeNow() - unixtime;
	}

	// イベントAは最初のチャプターだけを使う
	public ChapterList EventAChapter() { return System.Linq.Enumerable.FirstOrDefault(GameData.eventAChapterList.Values); }
	public ChapterList[] EventBChapter() { return System.Linq.Enumerable.ToArray(GameData.eventBChapterList.Values); }
	// イベントCの一覧は末尾の要素から並ぶ (EventQuestController は Length - 1 - 行 で読む)
	public ChapterList[] EventCChapter() { return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Reverse(GameData.eventCChapterList.Values)); }
	public ChapterList[] GetCurrentWeekChapter() { return System.Linq.Enumerable.ToArray(GameData.currentWeekChapterList.Values); }

	// ディープリンクの URL (...?user_id=N&pass=N) からお誘いの相手とパスを読み直す
	public void RegetScheme()
	{
		// Clearing first means a key missing from the URL ends up as 0 instead of keeping an old
		// value.
		ClearCurrentScheme();
		string url = LH.DeepLink.DeepLinkManager.Url;
		// Everything after the first ? is split on &. With no ?, IndexOf gives -1 and the whole
		// URL is parsed.
		foreach (string pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
		{
			string[] keyValue = pair.Split('=');
			// The text after the last = is parsed, so user_id=12&pass=34 sets 12 and 34. A value
			// that is not a number is written as 0 by TryParse.
			if (keyValue[0] == "user_id") int.TryParse(keyValue[keyValue.Length - 1], out GameData.schemeUserId);
			if (keyValue[0] == "pass") int.TryParse(keyValue[keyValue.Length - 1], out GameData.schemePass);
		}
	}

	public void ClearCurrentScheme()
	{
		GameData.schemeUserId = 0;
		GameData.schemePass = 0;
	}

	public void ClearNewScheme()
	{
		GameData.isNewSchemeGet = false;
	}

	public void ClearAllScheme()
	{
		ClearCurrentScheme();
		// Resets the ids and also the new-scheme flag.
		ClearNewScheme();
	}

	// ユニット画面と図鑑で読むマスター
	public ItemGameMoneyMaster ItemGameMoneyMaster { get { return GameMaster.GetData<ItemGameMoneyMaster>(); } }
	public LeaderSkillMaster LeaderSkillMaster { get { return GameMaster.GetData<LeaderSkillMaster>(); } }
	public AvatarPartsMaster AvatarPartsMaster { get { return GameMaster.GetData<AvatarPartsMaster>(); } }
	public AvatarPartsIconImageMaster AvatarPartsIconImageMaster { get { return GameMaster.GetData<AvatarPartsIconImageMaster>(); } }
	public AreaMaster AreaMaster { get { return GameMaster.GetData<AreaMaster>(); } }

	public Circle.Data.EnemyMaster.EnemyMaster EnemyMaster { get { return GameMaster.GetData<Circle.Data.EnemyMaster.EnemyMaster>(); } }
}
