/*
 * Holds the game's shared state in two kinds. Static fields last for the whole run: versions,
 * server endpoints, error and close flags, debug switches, deep-link invitation values and Photon
 * room data. Instance fields hold one user's data, such as money, units, friends, quests, events,
 * raids and shop items. Every reference-type field starts as an empty string, a new collection or
 * a new object, so readers can use it before any server data fills it. The methods merge unit
 * new-flags with PlayerPrefs, work out action-point recovery from elapsed Unix seconds, and look
 * up currency entries through GameManager.Instance.GameData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Circle.Data
{
	/// <summary>
	/// ゲーム全体のデータ。static は起動中ずっと共有される値、インスタンスは GameManager が持つユーザーデータ
	/// </summary>
	public class GameData
	{
		// バージョン
		public static string ClientVersion = "1.0.2";
		public static string ResourceVersion = "100";

		// ブリッジサーバーのルートURL。起動側が設定する
		public static string UrlBridgeRoot = string.Empty;

		// エラー取得で更新されるフラグ
		public static bool updateFlg;
		public static bool errorExamineFlg;
		public static string urlUpdate = string.Empty;

		// ゲーム終了（サービス終了）の判定
		public static bool gameClosed;
		public static string closeTime = "2099/12/31 23:59:59";

		// Photon の接続先
		public static string photonAccessPoint = string.Empty;

		// 所持金
		public int realMoneyValue;
		/// <summary>
		/// The total, paid and free amounts change as a set, because RestoreMoney assigns all three
		/// from one reward.
		/// </summary>
		public int realMoneyPaid;
		public int realMoneyFree;

		// ユニット
		public List<UserUnitList> userUnitList = new List<UserUnitList>();
		/// <summary>
		/// Keyed by unit master ID. UnitMaster.IsBonusUnit and GetBonusDetail read this dictionary
		/// to find bonus periods that are running now.
		/// </summary>
		public Dictionary<int, UnitBonusList> unitBonusList = new Dictionary<int, UnitBonusList>();
		public UnitGrowResult unitGrowResult = new UnitGrowResult();
		public UnitBreakResult unitBreakResult = new UnitBreakResult();

		// アバター
		public AvatarData avatarData = new AvatarData();
		public List<GetRewardList> avatarSellList = new List<GetRewardList>();
		public List<GetRewardList> avatarGetList = new List<GetRewardList>();

		// 施設
		public Dictionary<int, FacilityList> userFacilityList = new Dictionary<int, FacilityList>();
		public FacilityResult facilityResult = new FacilityResult();
		public FacilityLevelUpResult facilityLevelUpResult = new FacilityLevelUpResult();

		// フレンド
		public int friendRequestResult;
		public int friendRequestAllowResult;
		public List<FriendDetail> friendDetailList = new List<FriendDetail>();
		public List<FriendDetail> friendRequestDetailList = new List<FriendDetail>();
		public List<FriendDetail> friendRequestedDetailList = new List<FriendDetail>();
		public List<FriendRequestList> friendList = new List<FriendRequestList>();
		public List<FriendRequestList> friendRequestList = new List<FriendRequestList>();
		public List<FriendRequestList> friendRequestedList = new List<FriendRequestList>();
		/// <summary>
		/// The real-prefixed friend lists have the same types as the plain ones, but they are
		/// separate lists, so filling one set leaves the other unchanged.
		/// </summary>
		public List<FriendDetail> realFriendDetailList = new List<FriendDetail>();
		public List<FriendDetail> realFriendRequestDetailList = new List<FriendDetail>();
		public List<FriendDetail> realFriendRequestedDetailList = new List<FriendDetail>();
		public List<FriendRequestList> realFriendList = new List<FriendRequestList>();
		public List<FriendRequestList> realFriendRequestList = new List<FriendRequestList>();
		public List<FriendRequestList> realFriendRequestedList = new List<FriendRequestList>();
		public int realFriendAchivementLimit;
		public int realFriendAchivementProgress;
		public List<FirstLookData> firstlookList = new List<FirstLookData>();

		// チュートリアル進捗
		public Dictionary<Progress, bool> progress = new Dictionary<Progress, bool>();
		public Dictionary<Progress, bool> lastProgress = new Dictionary<Progress, bool>();
		public string townPhase = string.Empty;

		// クエスト・レイド
		public QuestData questData = new QuestData();
		/// <summary>
		/// Keyed by action-point ID. GetCurrentActionPoint indexes this dictionary directly, so an
		/// ID that is not in it throws KeyNotFoundException.
		/// </summary>
		public Dictionary<string, UserActionPointList> userActionPointList = new Dictionary<string, UserActionPointList>();
		public RaidDetail raidHelpResult = new RaidDetail();

		// ランキング報酬
		public List<RankReward> rankRewardList = new List<RankReward>();
		public List<RankReward> rankRewardLessList = new List<RankReward>();
		public string rankRewardDate = string.Empty;
		public int rankRewardUnixtime;
		public List<ScoreReward> scoreRewardList = new List<ScoreReward>();

		// ショップ
		public List<GetRewardList> shopGetResultList = new List<GetRewardList>();
		public List<ComcommodityList> commodityList = new List<ComcommodityList>();
		public Dictionary<int, ComcommodityCountList> shopCommodityCountList = new Dictionary<int, ComcommodityCountList>();

		/// <summary>
		/// 端末に記録したユニットの新規フラグを反映して記録し直す。記録済みのユニットは flag の値になり、
		/// 初めて見るユニットはサーバーの値のまま記録される
		/// </summary>
		public void SaveUnitNewFlag(bool flag)
		{
			// Each unit's flag is kept under its own key; for example, unit id 12 uses
			// "unitNewFlg12".
			foreach (UserUnitList unit in userUnitList)
			{
				string key = "unitNewFlg" + unit.id;
				// HasKey chooses between the two cases: a key that already exists means this
				// device has recorded the unit before.
				if (PlayerPrefs.HasKey(key))
				{
					unit.newFlg = flag ? 1 : 0;
				}
				// The value is written for every unit, changed or not. After the loop each listed
				// unit has a key, so a later call takes the flag branch for it.
				PlayerPrefs.SetInt(key, unit.newFlg);
			}
			// Save writes all the keys to storage once, after the loop, instead of once per unit.
			PlayerPrefs.Save();
		}

		/// <summary>
		/// 支払い結果の課金通貨の残高を所持金に戻す
		/// </summary>
		public void RestoreMoney(GetRewardList reward)
		{
			// The balances are overwritten, not added to, so the reward must carry the totals to
			// restore.
			realMoneyValue = reward.realMoneyValue;
			realMoneyPaid = reward.realMoneyPaid;
			realMoneyFree = reward.realMoneyFree;
		}

		// プッシュ通知のトークン（サーバーに送ったもの）。CircleNotification が読み書きする
		public static string pushToken = string.Empty;

		/// <summary>
		/// 今の Unix 時間（秒）。端末の時計から求める
		/// </summary>
		public static long GetUnixtimeNow()
		{
			// Subtracts the Unix epoch from the UTC device clock. The cast to long drops the
			// fractional part, so 1000.9 seconds becomes 1000.
			return (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
		}

		/// <summary>
		/// 今の行動体力。最後に計算し直した時からの経過秒を secondsPerPoint で割った分だけ回復し、
		/// 回復では valueMax を超えない（上限を超えて持っている値はそのまま）。
		/// 例: value 45, 上限 50, 60 秒に 1, 経過 130 秒 → 45 + 2 = 47
		/// </summary>
		public int GetCurrentActionPoint(string id)
		{
			// Throws KeyNotFoundException when id is not in userActionPointList.
			UserActionPointList actionPoint = userActionPointList[id];
			int value = actionPoint.currentValue;

			// 回復速度 0 は回復しない（0 で割らない）
			if (value >= actionPoint.valueMax || actionPoint.secondsPerPoint <= 0)
			{
				return value;
			}
			// Elapsed time is measured on the device clock. If that clock reads earlier than
			// lastUpdateUnixtime, elapsed is not positive and nothing is recovered.
			long elapsed = GetUnixtimeNow() - actionPoint.lastUpdateUnixtime;
			if (elapsed > 0)
			{
				// Integer division drops partial intervals: 119 seconds at 60 seconds per point
				// recovers only 1.
				long recovered = elapsed / actionPoint.secondsPerPoint;
				// Min is taken on longs before the cast back to int. For example, value 48, cap 50
				// and 600 seconds at 60 per point give min(50, 58) = 50.
				value = (int)System.Math.Min((long)actionPoint.valueMax, value + recovered);
			}
			return value;
		}

		// デバッグパネルで決めるデバッグ設定。OK で有効、キャンセルで無効
		public static bool isEnableDebugParam;
		public static bool isSpeedUp;

		// ガチャの抽選結果（演出とボスバトルが読む）
		public GachaResult gachaResult = new GachaResult();

		// プレイヤー名と、次に名前を変更できる時間（Unix 時間）
		public string playerName = string.Empty;
		/// <summary>
		/// Counted in Unix seconds like GetUnixtimeNow, so the two compare once this value is
		/// widened to long.
		/// </summary>
		public int limitChangeNameUnixtime;

		// 自分のアバターの表示データ
		public TownAvatarData myAvatarData = new TownAvatarData();

		// サーバー時間と端末時間の差（秒）
		public static double ServerTimeOffset;

		// クエストの参加者(プレイヤー番号 0～5 順)
		public List<QuestHelperDetail> questPlayers = new List<QuestHelperDetail>();

		// イベント: チャプター一覧(キーはチャプターID)。eventChapterList は全イベントのチャプター
		public Dictionary<string, ChapterList> eventWeekChapterList = new Dictionary<string, ChapterList>();
		public Dictionary<string, ChapterList> currentWeekChapterList = new Dictionary<string, ChapterList>();
		public Dictionary<string, ChapterList> eventAChapterList = new Dictionary<string, ChapterList>();
		public Dictionary<string, ChapterList> eventBChapterList = new Dictionary<string, ChapterList>();
		public Dictionary<string, ChapterList> eventCChapterList = new Dictionary<string, ChapterList>();
		public Dictionary<string, ChapterList> eventChapterList = new Dictionary<string, ChapterList>();

		// イベントA: 交換所の商品、スコア報酬、クリアしたばかりのステージ(-1 はなし)
		public List<ComcommodityList> eventAExchangeList = new List<ComcommodityList>();
		public List<ScoreReward> eventAScoreRewardList = new List<ScoreReward>();
		public int eventAPreStageNo = -1;
		public List<EnableRankingList> enableRankingList = new List<EnableRankingList>();

		// レイド
		public string trnUserId = string.Empty;
		public RaidDetail userRaid = new RaidDetail();
		public RaidQuestData raidQuestResultData = new RaidQuestData();
		public List<RaidHelpList> raidHelpList = new List<RaidHelpList>();

		// 支給品、ゲーム内通貨(キーは通貨ID)
		public List<SupplyList> userSupplyList = new List<SupplyList>();
		/// <summary>
		/// Keyed by currency ID. GetGameMoney reads its entries from here.
		/// </summary>
		public Dictionary<string, UserGameMoneyList> userGameMoneyList = new Dictionary<string, UserGameMoneyList>();

		public static UserGameMoneyList GetGameMoney(string id)
		{
			// Reads through GameManager.Instance instead of this instance, so it can be called
			// from static code. An unknown id throws KeyNotFoundException.
			return GameManager.Instance.GameData.userGameMoneyList[id];
		}

		// 課金商品の一覧（DepositGet で取得）
		public DepositProduct depositProduct = new DepositProduct();

		// ディープリンク（SNSマルチプレイのお誘い）: 新しいリンクを受け取ったか、お誘いの相手とパス
		public static bool isNewSchemeGet;
		public static int schemeUserId;
		public static int schemePass;

		// SNSマルチプレイのお誘いのお知らせを、出さない画面でも出す
		public static bool forceNotice;

		// 図鑑に載った（入手したことのある）ユニットID
		public List<int> collectionList = new List<int>();

		// 8 チームの編成
		public List<UserDeckList> userDeckList = new List<UserDeckList>
		{
			new UserDeckList(), new UserDeckList(), new UserDeckList(), new UserDeckList(),
			new UserDeckList(), new UserDeckList(), new UserDeckList(), new UserDeckList(),
		};

		// 共鳴の結果
		public UnitReinforceResult unitReinforceResult = new UnitReinforceResult();

		// 通常クエストのチャプター (mstChapterId をキー)。街のデモの判定がエリアごとに数える
		public Dictionary<string, ChapterList> chapterList = new Dictionary<string, ChapterList>();

		// ランキング上位(ランキングのポップアップが読む)
		public List<RankerList> totalAroundList = new List<RankerList>();

		// マルチプレイでホストが2倍速にしているか
		public bool isHostPlayerQuesthighSpeedFlag;

		// Photon の部屋の名前と暗証番号(接続先 photonAccessPoint と一緒に受け取る)
		public static string photonRoomName = string.Empty;
		public static string photonPin = string.Empty;
	}
}
