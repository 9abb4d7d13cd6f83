/*
 * Declares plain data containers for game state, covering action points, avatars, town NPCs, shop
 * items, mail, friends, chapters, quests, raids, gacha, rankings, purchases and unit or facility
 * results, almost entirely as public fields with no behaviour. Most string fields start as
 * string.Empty, and most lists and nested objects are created along with their owner, so a fresh
 * instance can be read without null checks; the exceptions are noted where they occur. Larger
 * containers nest smaller ones: QuestData gathers a ChapterDetail, a QuestDetail, a StepDetail
 * list, a QuestHelperDetail and a UserActionPointList, while StepDetail and RaidHelpList each
 * embed a RaidDetail. The only computation is DepositProduct.GetUsableMoney, which combines that
 * class's age, limit table and monthly charge.
 */
using System.Collections.Generic;
using Circle.Data;

namespace Circle.Data
{
    //所持体力リストクラス/
    public class UserActionPointList
    {
        public string id = string.Empty;                                //レコードのID/
        public string mstActionPointId = string.Empty;                  //返却された行動体力のID/
        public string name = string.Empty;                              //行動体力の名前/
        public string unit = string.Empty;                              //行動体力の単位/
        /// <summary>
        /// The time and count fields here are plain 32-bit ints, so every value this record carries
        /// must fit the int range.
        /// </summary>
        public int lastUpdateUnixtime;                                  //最後に行動体力の時間計算し直した時間/
        public int secondsPerPoint;                                     //行動体力の回復速度（秒）/
        public int currentValue;                                        //体力の匹数/
        public int valueMax;                                            //所持上限
    }
    // アバター所持情報
    public class AvatarParts
    {

        /// <summary>
        /// Every avatar field in this class starts at 1 instead of the int default of 0, so a newly
        /// built AvatarParts already holds a value in each slot before any data is copied in.
        /// </summary>
        public int gender = 1;   // 性別 

        public int faceType = 1;                                //顔ベース 

        public int faceParts = 1;                               //目鼻ロ 

        public int skinColor = 1;                               //肌色 

        public int eyeColor = 1;                                //目色 

        public int hairType = 1;                                //髪型 

        public int hairColor = 1;                               //髪色 

        /// <summary>
        /// The five style fields match, by name, the head, inner, outer, bottoms and shoes slots of
        /// AvatarDeckStyle.
        /// </summary>
        public int headStyle = 1;

        public int innerStyle = 1;

        public int outerStyle = 1;

        public int bottomsStyle = 1;

        public int shoesStyle = 1;

        /// <summary>
        /// The five accessory fields match, by name, the head, face, body, hand and back slots of
        /// AvatarDeckAccessory.
        /// </summary>
        public int headAccessory = 1;

        public int faceAccessory = 1;

        public int bodyAccessory = 1;

        public int handAccessory = 1;

        public int backAccessory = 1;
    }

    // アバター基礎
    public class AvatarBase
    {
        /// <summary>
        /// Repeats the seven appearance fields of AvatarParts with the same defaults of 1 but has
        /// no style or accessory slots. AvatarData.avatarBase keeps a list of these.
        /// </summary>
        public int gender = 1;   // 性別 

        public int faceType = 1;                              //顔ベース 

        public int faceParts = 1;                               //目鼻ロ 

        public int skinColor = 1;                               //肌色 

        public int eyeColor = 1;                                //目色 

        public int hairType = 1;                                //髪型 

        public int hairColor = 1;                               //髪色 

    }

    //町表示データ
    public class TownAvatarData
    {
        public int userId;
        public string userName = string.Empty;
        public int userLevel;
        /// <summary>
        /// parts is created together with its owner, so its fields read as 1 until real values are
        /// assigned.
        /// </summary>
        public AvatarParts parts = new AvatarParts();
    };

    public class TownNpc
    {
        /// <summary>
        /// The explicit zeros match the int default and change nothing at construction.
        /// </summary>
        public int mstTownNpcId = 0;
        public string name = string.Empty;
        public int npcAvatarId = 0;
        public int position = 0;
        public int actionType = 0;
        public int mstInformationId = 0;
        /// <summary>
        /// The NPC has its own start and end time, and each NpcBalloon in npcBalloon has a separate
        /// window. Nothing in this class keeps the balloon windows inside the NPC's window.
        /// </summary>
        public int startUnixtime = 0;
        public int endUnixtime = 0;
        /// <summary>
        /// Starts as an empty list rather than null, so an NPC with no balloons can be looped over
        /// directly.
        /// </summary>
        public List<NpcBalloon> npcBalloon = new List<NpcBalloon>();
    }

    public class NpcBalloon
    {
        public int startUnixtime = 0;
        public int endUnixtime = 0;
        public string balloon = string.Empty;
    }

    /// <summary>
    /// One owned style or accessory item. Its flags (favoriteFlg, newFlg, unisexFlg) are ints
    /// rather than bools, and discoverTime is a string, not a Unix time.
    /// </summary>
    public class AvatarItem
    {
        public int orderNo;
        public int itemId;
        public string name = string.Empty;
        public string discoverTime = string.Empty;
        public int discoverUserId;
        public int favoriteFlg;
        public int newFlg;
        public int mainPosition;
        public int gender;
        public int unisexFlg;
        public int avatarRare;
    }

    /// <summary>
    /// One saved style set, identified by setId. AvatarData keeps a fixed array of five of these.
    /// </summary>
    public class AvatarDeckStyle
    {
        public int setId;
        public int head;
        public int inner;
        public int outer;
        public int bottoms;
        public int shoes;
    }

    /// <summary>
    /// One saved accessory set, identified by setId. It mirrors AvatarDeckStyle, with face, body,
    /// hand and back in place of inner, outer, bottoms and shoes.
    /// </summary>
    public class AvatarDeckAccessory
    {
        public int setId;
        public int head;
        public int face;
        public int body;
        public int hand;
        public int back;
    }

    //所持総資金クラス/
    public class UserGameMoneyList
    {
        public string id = string.Empty;                                //レコードのID/
        public string name = string.Empty;                              //ゲーム内通貨の名前/
        public string unit = string.Empty;                              //通貨の単位/
        public string comment = string.Empty;                           //ゲーム内通貨の説明文/
        public int currentValue;                                        //所持通貨数/
    }

    //モデルへの変換前支給管理マスタリストクラス/
    public class SupplyList
    {
        /// <summary>
        /// Unlike UserActionPointList and UserGameMoneyList, whose id is a string, this record id
        /// is an int.
        /// </summary>
        public int id;                                                  //支給管理マスタのレコードのID/
        public string name = string.Empty;                              //支給物名/
        public string comment = string.Empty;                           //支給物の説明文/
        public string imageId = string.Empty;                           //支給物の画像ID/
        public int startUnixtime;                                       //支給物開始時間/
        public int endUnixtime;                                         //支給物終了時間t/
        public int currentValue;                                        //支給物の残数量/
    }

    //メールボックス詳細/

    public class MailboxDetail
    {
        public int id;                                                  //メールボックスのID/
        public int type;                                              //種別/
        /// <summary>
        /// readFlg is a bool here, while many other flags in these classes are ints.
        /// </summary>
        public bool readFlg;                                            //既読フラグ/
        public string title = string.Empty;                             //件名/
        public string body = string.Empty;                              //本文/

        public int startUnixtime;                                       //配達開始日時/
        public int endUnixtime;                                         //配達終了日時/
        /// <summary>
        /// itemFlg and gettables are independent fields. Nothing here keeps the flag in step with
        /// whether the list has entries.
        /// </summary>
        public bool itemFlg = false;                                    //報酬フラグ/
        public List<GetRewardList> gettables = new List<GetRewardList>();//受取可能アイテム/
    }

    //モデルへの変換前コンテンツリストクラス/
    public class ComcommodityList
    {
        //変数宣言
        public int id;                                                      //コンテンツ定義が入ったレコードのID/
        /// <summary>
        /// The name, comment and gettables fields start empty. The id and other int fields start at
        /// 0.
        /// </summary>
        public string name = string.Empty;                                  //現在開催中のコンテンツの名称/
        public string comment = string.Empty;                               //現在開催中のコンテンツ定義説明/
        public int commodityType;                                           //コンテンツ種別/
        public int stock;                                                   //在庫/
        public int restockType;                                             //再入荷間隔/
        public List<GetRewardList> gettables = new List<GetRewardList>();   //報酬テーブル/
        public int startUnixtime = 0;                                     //開始日付/
        public int endUnixtime = 0;                                       //終了日付/
        /// <summary>
        /// payable and regularPayable have no initializer, so they are null until assigned. Read
        /// them with a null check, unlike the gettables list above.
        /// </summary>
        public GetRewardList payable;                                       //購入する為の課金素材/
        public GetRewardList regularPayable;                                //購入する為の通常購入素材/
    }



    /// <summary>
    /// Counters for one commodity id. It is the same counter set as GachaCount but lacks the
    /// guarantee counter, and its id is not named after a lot.
    /// </summary>
    public class ComcommodityCountList
    {
        public int id;                                //コンテンツ定義が入ったレコードのID/
        public int currentCount;
        public int dailyCount;
        public int weeklyCount;
        public int monthlyCount;
        public int lastUpdateUnixtime;
    }

    /// <summary>
    /// A pending friend request: the other user's id plus a limit time, both defaulting to 0.
    /// </summary>
    public class FriendRequestList
    {
        public int userId = 0;
        public int limitUnixtime = 0;
    }

    //フレンド詳細クラス/
    public class FriendDetail
    {
        public int userId;                                              //フレンドのユーザーID/
        public int favoriteFlg;                                         //お気に入りフラグ/
        public int direction;                                           //向き/
        public int lastRentalUnixtime;                                  //最後にレンタルした時間/
        public int limitRentalUnixtime;                                 //レンタル終了時間/
        public int limitRequestUnixtime;                             //レンタル申請終了時間/
        public int point;                                               //ポイント/
        public int achivementProgress;          //フレンド進捗/
        /// <summary>
        /// peopleDetail is created with the friend record, so reading it never meets null unless it
        /// is replaced.
        /// </summary>
        public PeopleDetail peopleDetail = new PeopleDetail();
    }

    /// <summary>
    /// A chapter entry with its quests and reward lists. Every list is created empty, so a chapter
    /// without quests or rewards yields empty lists, not null.
    /// </summary>
    public class ChapterList
    {
        //変数宣言
        public int chapterType;
        public int mstChapterId;
        public int mapNo;
        public int areaNo;
        public int level;                                               //必要プレイヤーレベル/
        public int limitUnixtime;                                       //開放終了時間/
        public int questNo;                                             //クエスト番号/
        public int chapterClearFlg;                                     //チャプタークリア報酬フラグ/
        public int dayOfWeek;                                           //曜日指定/
        public int extendFlg;                                           //体力消費増加フラグ/

        // レイドイベント
        public int openFlag;
        /// <summary>
        /// userOpenLimitUnixtime and clearFlg sit beside openFlag in the raid event group. They are
        /// separate from limitUnixtime and chapterClearFlg above.
        /// </summary>
        public int userOpenLimitUnixtime;
        public int clearFlg;

        public string name = string.Empty;                                          //チャプター名称/
        public string comment = string.Empty;                                       //チャプター概要/
        public string bannerId = string.Empty;                                      //バナー画像ID/
        public string mapId = string.Empty;
        public string mapName = string.Empty;
        public string areaId = string.Empty;
        public string areaName = string.Empty;
        public List<EventBanner> eventBannerList = new List<EventBanner>(); //イベントバナー情報
        /// <summary>
        /// quest and questAll are two separate lists of the same type. Nothing here derives one
        /// from the other, so each must be filled on its own.
        /// </summary>
        public List<QuestDetail> quest = new List<QuestDetail>();
        public List<QuestDetail> questAll = new List<QuestDetail>();
        public List<GetRewardList> chapterClearRewardList = new List<GetRewardList>();//クリア報酬一覧
        public List<GetRewardList> submissionRewardList = new List<GetRewardList>(); //チャプター制覇報酬一覧

    }

    /// <summary>
    /// Holds a subset of ChapterList's fields plus an int reward, with none of its lists.
    /// QuestData.chapter holds one of these.
    /// </summary>
    public class ChapterDetail
    {
        //変数宣言
        public int chapterType;
        public int mstChapterId;
        public int mapNo;
        public int areaNo;
        public int level;                                                           //必要プレイヤーレベル/
        public int limitUnixtime;                                                   //開放終了時間/
        public int reward;
        public string name = string.Empty;                                          //チャプター名称/
        public string comment = string.Empty;                                       //チャプター概要/
        public string bannerId = string.Empty;                                      //バナー画像ID/
        public string mapId = string.Empty;
        public string mapName = string.Empty;
        public string areaId = string.Empty;
        public string areaName = string.Empty;
    }

    /// <summary>
    /// One battle step of a quest. Its enemy list and raid data are created with it, so both exist
    /// even for steps that have no enemies or raid.
    /// </summary>
    public class StepDetail
    {
        /// <summary>
        /// The enum values are 1, 2 and 9, not consecutive. rewardRare below is a List&lt;int&gt;,
        /// not a list of this enum, so comparisons need a cast, for example
        /// (int)RewardRareType.Rainbow equals 2.
        /// </summary>
        public enum RewardRareType
        {
            Gold = 1,
            Rainbow = 2,
            NotCount = 9,
        }
        //基本情報//

        public int progress;                                            //現在何戦目かが入ってくるクエストの進行状況/
        public int type;                                                //ステップの種類/
        public string npcName = string.Empty;                           //敵がNPCの場合の名前/
        /// <summary>
        /// Starts empty. When the list has no entries, no drop-rate criterion is present for the
        /// step.
        /// </summary>
        public List<int> rewardRare = new List<int>();     //ドロップ確率UP基準
        public int npcId;                                               //敵がNPCの場合にロードするキャラのID/
        public int npcLeft;                                             //敵がNPCの場合に何位置右から何体目かの情報が入る/
        public int npcRight;                                            //敵がNPCの場合に何位置右から何体目かの情報が入る/
        public int reward;                                              //報酬ゴールドの量/
        public List<EnemyDetail> enemyDetail = new List<EnemyDetail>();
        /// <summary>
        /// A RaidDetail is created for every step whether or not it is a raid, so its fields read 0
        /// or empty when unused.
        /// </summary>
        public RaidDetail raidDetail = new RaidDetail();
    }

    /// <summary>
    /// An event banner. The banner id is an int while the image reference is a string, and the
    /// field name bnnerId is kept exactly as written.
    /// </summary>
    public class EventBanner
    {
        public int bnnerId; //バナーID
        public int type; //イベントタイプ
        public string imageUrl = string.Empty; //画像ID
    }
    /// <summary>
    /// State of a raid boss and of the battle started against it. Most fields are ints, but
    /// trnUserRaidId is a long, matching RaidHelpList.fromTrnUserRaidId.
    /// </summary>
    public class RaidDetail
    {
        public int life;                                //レイドバトル残り（戦闘前に送られるデータ)HPが入る/
        public int trnUserId;                           //レイドバトルを開始したユーザーの情報/
        /// <summary>
        /// Kept as a long, so assigning it to an int would need an explicit cast and could lose the
        /// value.
        /// </summary>
        public long trnUserRaidId;                      //レイドバトルを開始したユーザーのレイド固有情報/
        public int mstChapterId;                        //レイドバトル中のクエスト情報/
        public int questNo;                             //レイドバトル中のクエスト情報/
        public int startUnixtime;                       //レイドバトルの開始日時/
        public int limitUnixtime;                       //レイドバトルの終了日時/
        public int totalAttackCount;                    //レイドバトル開始ユーザーの攻撃回数/
        public int helpFriendEnableFlg;                 //フレンドからの援助受付状況/
        public int helpPublicEnableFlg;                 //パブリック援助受付状況（フレンドーも含む）/
        public int mstRaidId;                           //startRaidアクセス時にDB内にあるダミー問題のIDが入ってくる
        public int singleMstQuizWeightId;               //単独バトル時の出題情報
        public int multiMstQuizWeightId;                //救援バトル時の出題情報
        public int raidLevel;                           //レイドバトル中の情報/
        public int raidLife;                            //レイドボスの最大体力/
        public int power;                               //レイドボスの攻撃力/
        public int mstEnemyId;                          //レイドボスのID/
        public int assetsNo;                            //レイドボスの画像No/
        public int element;                             //属性/
        public int species;                             //所属/
        public int size;                                //サイズ/
        public int mstEnemyActionId;                    //イベントボスのアクションパターン
        public string name = string.Empty;                              //レイドボスの名前/
        public string comment = string.Empty;                           //レイドボスの説明文/
    }

    /// <summary>
    /// A conquest reward entry. clearFlag is an int, and rewardList starts empty.
    /// </summary>
    public class SubmissionDetail
    {
        public int submissionType;                                         //制覇報酬の種類（アイテムを取得できるものと、ユニットを入手できるものがある）/
        public int clearFlag;                                              //制覇報酬を受け取ったかどうか/
        public List<GetRewardList> rewardList = new List<GetRewardList>();
    }

    /// <summary>
    /// A helper player for a quest. Here trnUserId is a string, while RaidDetail.trnUserId and
    /// RaidHelpList.fromTrnUserId are ints, so comparing them needs a conversion.
    /// </summary>
    public class QuestHelperDetail
    {
        public string trnUserId = string.Empty;                                            //ヘルパーユーザのユーザーID/
        public string name = string.Empty;                                                 //ヘルパーユーザの名前
        public int level;                                                  //ヘルパーユーザのレベル
        public string lastLoginDatetime = string.Empty;                                    //ヘルパーユーザの最終ログイン情報
        public int friendPoint;                                            //ヘルパーユーザとの友好度
        public AvatarParts avatar = new AvatarParts();                       //アバター情報
        /// <summary>
        /// The array has exactly six slots from construction. Its elements hold the default of
        /// UserUnitList until filled, and any index outside 0 to 5 throws IndexOutOfRangeException.
        /// </summary>
        public UserUnitList[] deck = new UserUnitList[6];  //デッキ情報
    }

    //フレンドポイント情報クラス/
    public class ResultFriendPoint
    {
        /// <summary>
        /// Result of a friend-point grant. friendRewardList starts empty, so a grant with no reward
        /// gives an empty list.
        /// </summary>
        public int type;                                                //そのフレンドへの親愛度報酬の種別/
        public int dealIndex;                                           //使用された通し般かせ判定済みの親愛度報酬テーブルの値/
        public int rewardValue;                                         //親愛度報酬テーブルで行われた通し般かせの回数/
        public int friendId;                                                //ポイントを受け取ったフレンドのユーザーID/
        public int point;                                               //所持ポイント数/
        public List<GetRewardList> friendRewardList = new List<GetRewardList>();    //親愛度報酬テーブルで行われた通し般かせの結果/
    }

    /// <summary>
    /// One mission entry. Its start and end dates are strings, unlike the int Unix times used by
    /// most other classes here.
    /// </summary>
    public class MissionData
    {
        public int type;                                                //ミッションのタイプ/
        public int genre;                                               //ミッションのジャンル/
        public int missionId;                                           //ミッションごとのID/
        public string name = string.Empty;                              //ミッション名/
        public string comment = string.Empty;                           //ミッション概要/
        public int sortNo;                                              //並び順番/
        public int rewardValue;                                         //報酬値/
        public int maxValue;                                            //最大値/
        /// <summary>
        /// Clear and receive state are separate bools, so a mission can read as cleared but not yet
        /// received.
        /// </summary>
        public bool isClread;                                           //クリアフラグ/
        public bool isReceived;                                         //受け取りフラグ/
        public int uiJump;                                              //リンクページ/
        public string gameCenterId = string.Empty;                      //iOS実績ID/
        public string googlePlayId = string.Empty;                      //Android実績ID/
        public string startDatetime = string.Empty;                     //開始日時/
        public string endDatetime = string.Empty;                       //終了日時/
        public List<GetRewardList> rewardList = new List<GetRewardList>();  //ミッション報酬/

        /// <summary>
        /// The realFriend fields default to 0 and an empty name when the mission has no real-friend
        /// data.
        /// </summary>
        public int realFriendId;                                        //リアルフレンドのID/
        public string realFriendName = string.Empty;
        public int realFriendUnitId;                                    //リアルユニットID/
        public int realFriendUnitLevel;                                 //リアルフレンドユニットレベル/
        public int realFriendUnitReinforce;                             //リアルフレンド強化値/
    }

    //ガチャ詳細画像情報クラス/
    public class GachaImage
    {
        /// <summary>
        /// Image references for one gacha card slot. The image ids are ints and the three URL
        /// fields start empty.
        /// </summary>
        public int mstCardId;                                           //ユニットマスタのID/
        public int orderNo;                                             //カード内の順番/
        public int mainImageId;                                         //アップカード未割り込み時に出る画像ID/
        public int confirmImageId;                                      //ガチャ結果相驗時に表示する画像ID/
        public string bannerImageUrl = string.Empty;                                   //バナー/
        public string cardBackImageUrl = string.Empty;                                 //カード背景表示/
        public string url = string.Empty;                                          //バナー/
    }

    //ガチャ抽選履歴一覧詳細/
    public class GachaHistory
    {
        /// <summary>
        /// name and buyDatetime have no initializer, so unlike most strings in these classes they
        /// are null until assigned.
        /// </summary>
        public string name;                                             //ガチャ名/
        public string buyDatetime;                                      //購入日付/
        /// <summary>
        /// gettables is a single GetRewardList here, not a list, and it is created with the history
        /// entry.
        /// </summary>
        public GetRewardList gettables = new GetRewardList();                           //排出したアイテム情報/
    }

    //ガチャ抽選詳細/
    public class GachaResult
    {
        /// <summary>
        /// Every part of the result is created empty with the object, so a draw that returns no
        /// bonuses leaves empty collections.
        /// </summary>
        public GachaResultDetail gachaResultDetail = new GachaResultDetail();                         //ガチャ抽選の結果/
        public List<GachaBonus> gachaBonus = new List<GachaBonus>();                   //ガチャボーナスの抽選対象情報/
        public List<GetRewardList> getBonusResults = new List<GetRewardList>();               //ガチャボーナス結果/
        /// <summary>
        /// Reading this dictionary with the indexer throws KeyNotFoundException for an absent key.
        /// Use TryGetValue or ContainsKey where a key may be missing.
        /// </summary>
        public Dictionary<int, GachaCount> gachaCountList = new Dictionary<int, GachaCount>();  //ガチャ抽選回数/
    }

    //バトル詳細/
    public class BattleResult
    {
        /// <summary>
        /// beforeData and afterData are two separate BattleAttack instances, both created with the
        /// result, so both exist even when only one is filled.
        /// </summary>
        public int id;                                                  //バトルのレコードのユニークID/
        public bool winFlg;                                             //勝敗フラグ/
        public BattleAttack beforeData = new BattleAttack();                               //変化前のデータを格納する/
        public BattleAttack afterData = new BattleAttack();                                //変化後のデータを格納する/
        public List<GetRewardList> dropData = new List<GetRewardList>();                  //ドロップデータ/
    }

    //攻撃リスト/
    public class AttackList
    {
        /// <summary>
        /// One attack entry: its id, damage value and effect settings, all ints defaulting to 0.
        /// </summary>
        public int id;                                                  //攻撃のユニークID/
        public int damage;                                              //攻撃に掛かるダメージ値/
        public int atackEffect;                                         //攻撃時エフェクトのID/
        public int atackScale;                                          //攻撃時エフェクトのスケール/
    }

    //ガチャボーナス情報/
    public class GachaBonus
    {
        /// <summary>
        /// One gacha bonus candidate, made of a type, an id and a bonus value.
        /// </summary>
        public int type;                                                //ガチャボーナスの報酬種別/
        public int id;                                                  //アイテムを指す場合、アイテムマスタのユニークID/
        public int bonusValue;                                          //チャージ型の場合、チャージ消化情報/
    }

    //ガチャ外るパラメーター/
    public class GachaBattleData
    {
        /// <summary>
        /// life and maxLife are independent ints. Nothing here keeps life within 0 to maxLife.
        /// </summary>
        public int life;                                                //現在ライフ値/
        public int maxLife;                                             //最大ライフ値/
        public int bannerAssetNo;                                       //ボスのアセットNo/
    }

    /// <summary>
    /// Draw counters for one lot. The remaining counts and the guarantee count are plain ints, so
    /// nothing here stops them from going below 0.
    /// </summary>
    public class GachaCount
    {
        public int mstLotId;                              //ガチャのレコードのユニークID/
        public int currentCount;                          //全体での残抽選回数/
        public int dailyCount;                            //1日での残抽選回数/
        public int weeklyCount;                           //1週間での残抽選回数/
        public int monthlyCount;                          //1ヶ月で残抽選回数/
        /// <summary>
        /// guaranteeCount has no counterpart in ComcommodityCountList.
        /// </summary>
        public int guaranteeCount;                        //保証カウント/
        public int lastUpdateUnixtime;                    //最後に抽選を行った日時/
    }

    //ランキング/
    public class RankReward
    {
        /// <summary>
        /// One rank tier: its score threshold, colour type and reward list, with the list starting
        /// empty.
        /// </summary>
        public int rank;                                                //ランキングの種類/
        public int nextScore;                                           //次のランクになるために必要なスコア/
        public int colorType;                                           //ランキングの色/
        public List<GetRewardList> rewards = new List<GetRewardList>();
    }

    //スコア/
    public class ScoreReward
    {
        /// <summary>
        /// One score milestone and its rewards. The rewards list starts empty.
        /// </summary>
        public int score;                                               //ゲーム内スコア/
        public List<GetRewardList> rewards = new List<GetRewardList>();
    }

    //ランキング情報/
    public class RankerList
    {
        /// <summary>
        /// One ranking row. peopleDetail is created with the row, so it is never null after
        /// construction.
        /// </summary>
        public int rank;                                                //順位/
        public PeopleDetail peopleDetail = new PeopleDetail();                               //人物情報/
        public int score;                                               //ランキング種類ごとに変動するスコア/
    }

    //プレイヤーランキング情報/
    public class PlayerRankInfo
    {
        public int rank;                                                //順位/
        public int score;                                               //ランキング種類ごとに変動するスコア/
        /// <summary>
        /// nextRank has no comment of its own but sits beside nextScore.
        /// </summary>
        public int nextRank;
        public int nextScore;                                           //次のランクになるために必要なスコア/
    }

    // アバター
    public class AvatarData
    {

        /// <summary>
        /// Like AvatarParts, each appearance field and the three selected set ids start at 1.
        /// </summary>
        public int gender = 1;   // 性別 

        public int baseId = 1;

        public int styleId = 1;

        public int accessoryId = 1;

        public int faceType = 1;                                //顔ベース 

        public int faceParts = 1;                              //目鼻ロ 

        public int skinColor = 1;                               //肌色 

        public int eyeColor = 1;                                //目色 

        public int hairType = 1;                                //髪型 

        public int hairColor = 1;                               //髪色 

        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        public List<AvatarBase> avatarBase = new List<AvatarBase>();      // アイテム一覧情報

        /// <summary>
        /// Both deck arrays have five slots, and AvatarDeckStyle and AvatarDeckAccessory are
        /// classes, so each slot is null until an instance is stored there. Indexing past 4 throws.
        /// </summary>
        public AvatarDeckStyle[] avatarDeckStyle = new AvatarDeckStyle[5];
        public AvatarDeckAccessory[] avatarDeckAccessory = new AvatarDeckAccessory[5];

        /// <summary>
        /// The item lists start empty, separate for styles and accessories.
        /// </summary>
        public List<AvatarItem> styleItem = new List<AvatarItem>();      // ヘアスタイル/服
        public List<AvatarItem> accessoryItem = new List<AvatarItem>();  // アクセサリ
    }

    /// <summary>
    /// State passed through quest selection and the battles that follow. Each nested object and
    /// list is created with it, so a QuestData can be read before every part has arrived.
    /// </summary>
    public class QuestData
    {
        public int mstChapterId;                                                //クエストセレクトで選択されたクエストID/

        /// <summary>
        /// questNo and the other ints are explicitly set to 0, which is the same as the int
        /// default.
        /// </summary>
        public int questNo = 0;                                                //クエストセレクトまたは前戦闘報酬で送られてくるクエスト番号/
        public int teamId = 0;                                                 //クエストセレクトで選択された編成班情報/
        public int helperUserId = 0;                                           //クエストセレクトで選択された援助者情報/

        public int userNextExp = 0;                                            //クエストセレクト完了時送られてくる、プレイヤー次の経験値/ 
        public int userCurrentExp = 0;                                         //クエストセレクト完了時送られてくる、プレイヤー現在の経験値/
        public int userLevel = 0;                                              //クエストセレクト完了時送られてくる、プレイヤーレベル/
        public int userPercent = 0;                                            //クエストセレクト完了時送られてくる、プレイヤーレベル%/
        public ChapterDetail chapter = new ChapterDetail();                                   //クエストセレクト完了時送られてくるチャプター情報/
        public QuestDetail quest = new QuestDetail();                                         //クエストセレクト/前戦闘報酬で送られてくるクエスト情報/
        /// <summary>
        /// Starts empty. Code that takes the first step must check Count before indexing, or the
        /// indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public List<StepDetail> step = new List<StepDetail>();           //クエストセレクト/前戦闘報酬で送られてくるステップ情報/
        public QuestHelperDetail helper = new QuestHelperDetail();                            //援助者情報/
        public UserActionPointList userActionPoint = new UserActionPointList();               //クエストセレクトで送られてくる、プレイヤー現在の行動体力/

        // クエスト毎のブースター情報
        public List<int> userBoosterQuestEnableIds = new List<int>();                           //クエスト毎のブースター情報
    }

    //レイドバトルデータ/
    public class RaidQuestData
    {
        /// <summary>
        /// Raid start data. payResult, raidDetail and helper are created with it, while
        /// fullPowerFlg defaults to 0 and key starts empty.
        /// </summary>
        public GetRewardList payResult = new GetRewardList();                 //行動体力回復アイテムの消費結果/

        public RaidDetail raidDetail = new RaidDetail();                    //チャプター情報/
        public QuestHelperDetail helper = new QuestHelperDetail();              //援助者情報/

        public int fullPowerFlg;                                            //体力回復アイテムが適応しているかどうか/
        public string key = string.Empty;                                           //生成された支払い処理キー/
    }

    //購入データ保持クラス/
    public class DepositProduct
    {
        /// <summary>
        /// Purchase data for both store platforms in one class. The fields for the other platform
        /// stay string.Empty.
        /// </summary>
        public string purchaseData = string.Empty;                  //Androidの課金データ/
        public string dataSignature = string.Empty;                 //Androidの署名データ/
        public string receiptData = string.Empty;                   //iOSの領収書データ/
        public string transactionId = string.Empty;                 //iOSのトランザクションID/
        public string productId = string.Empty;                     //iOSとAndroid共通のプロダクトID/
        public string priceString = string.Empty;                   //レシートのプライス値/
        /// <summary>
        /// chargeMoneyThisMonth and age are the two inputs that GetUsableMoney combines with
        /// depositLimitist.
        /// </summary>
        public int chargeMoneyThisMonth;                    //総額課金上限により購入ができない商品を事前にはじくために必要な変数/
        public int age;                                     //総額課金上限により購入ができない商品を事前にはじくために必要な変数/
        public int bridgeTransId;                           //ID決済用の変数/

        /// <summary>
        /// Maps an int key, compared against age in GetUsableMoney, to a limit value. Keys are
        /// unique as in any Dictionary.
        /// </summary>
        public Dictionary<int, int> depositLimitist = new Dictionary<int, int>(); //課金上限値保存
        public List<DepositProductList> depositProductList = new List<DepositProductList>();

        /// <summary>
        /// Returns the smallest limit among entries whose key is greater than age, minus
        /// chargeMoneyThisMonth. For example, with {15: 5000, 20: 10000}, age 18 and 3000 charged,
        /// only key 20 qualifies, so the result is 10000 - 3000 = 7000. With age 14 both keys
        /// qualify, so the result is 5000 - 3000 = 2000.
        /// </summary>
        public int GetUsableMoney()
        {
            // int.MaxValue stays as the result base when no key is greater than age, including an
            // empty dictionary. The method then returns int.MaxValue - chargeMoneyThisMonth.
            int minLimit = int.MaxValue;
            foreach (KeyValuePair<int, int> pair in depositLimitist)
            {
                // The comparison is strictly greater, so a key equal to age is skipped. For
                // example, with age 20, a key of 20 does not apply.
                if (pair.Key > age)
                {
                    if (pair.Value < minLimit)
                        minLimit = pair.Value;
                }
            }
            // The subtraction is not clamped, so a charge above the limit yields a negative
            // number. For example, a limit of 5000 with 6000 charged returns -1000.
            return minLimit - chargeMoneyThisMonth;
        }
    }

    //ユニット削除クラス/
    public class UnitDeleteResult
    {
        /// <summary>
        /// Payments and gains from deleting units, each as a list that starts empty.
        /// </summary>
        public List<GetRewardList> payResults = new List<GetRewardList>();                //料金情報/
        public List<GetRewardList> getResults = new List<GetRewardList>();                //材料情報/
    }

    //限界突破実行クラス/
    public class UnitGrowResult
    {
        /// <summary>
        /// Here payResult is a single GetRewardList, while the reinforce, evolution and break
        /// results hold their payments as lists.
        /// </summary>
        public UnitDetail unitDetail = new UnitDetail();                    //リザルトの結果反映後のユニットの情報/
        public GetRewardList payResult = new GetRewardList();              //料金情報/
        public List<GetRewardList> getResults = new List<GetRewardList>();                //材料情報/
    }

    //強化実行クラス/
    public class UnitReinforceResult
    {
        /// <summary>
        /// unitDetailList holds a single UnitDetail despite its name. It is created with the
        /// result.
        /// </summary>
        public UnitDetail unitDetailList = new UnitDetail();                   //リザルトの結果反映後のユニットの情報/
        public List<GetRewardList> payResultList = new List<GetRewardList>();                //料金情報/
        public List<GetRewardList> getResults = new List<GetRewardList>();                //材料情報/
    }

    //進化実行クラス/
    public class UnitEvolutionResult
    {
        /// <summary>
        /// The fields match UnitBreakResult exactly.
        /// </summary>
        public List<GetRewardList> payResultList = new List<GetRewardList>();                   //料金情報/
        public UnitDetail unitDetail = new UnitDetail();                       //リザルトの結果反映後のユニットの情報/
        public List<GetRewardList> getResults = new List<GetRewardList>();                   //材料情報/
    }

    //合成実行クラス/
    public class UnitBreakResult
    {
        /// <summary>
        /// The fields match UnitEvolutionResult: payment list, updated unit, and gained items.
        /// </summary>
        public List<GetRewardList> payResultList = new List<GetRewardList>();                   //料金情報/
        public UnitDetail unitDetail = new UnitDetail();                       //リザルトの結果反映後のユニットの情報/
        public List<GetRewardList> getResults = new List<GetRewardList>();                   //材料情報/
    }

    //使用済み情報クラス/
    public class SupplyUseResult
    {
        /// <summary>
        /// The supply id and the remaining amount after use, plus the draw result, which is created
        /// with the object.
        /// </summary>
        public int mstSupplyId;                                             //使用済みの支給マスタID/
        public int currentValue;                                            //使用後の残量/
        public GetRewardList getSupplyResult = new GetRewardList();              //使用結果支給抽選結果/
    }

    //モデルへの変換前施設情報リストクラス/
    public class FacilityResult
    {
        /// <summary>
        /// userFacility is a single FacilityDetail, created with the result, and getResults starts
        /// empty.
        /// </summary>
        public FacilityDetail userFacility = new FacilityDetail();                        //ユーザーが所持している施設群/
        public List<GetRewardList> getResults = new List<GetRewardList>();                   //取得済み施設の報酬情報/
    }

    //施設レベルアップクラス/
    public class FacilityLevelUpResult
    {
        /// <summary>
        /// Payment and gain are each a single GetRewardList, and both are created with the result.
        /// </summary>
        public GetRewardList payResult = new GetRewardList();              //料金情報/
        public GetRewardList getResult = new GetRewardList();              //施設情報/
    }

    //キャンペーンお知らせ情報クラス/
    public class CampaignInfomation
    {
        /// <summary>
        /// One campaign notice. Its limit is an int time and the text starts empty.
        /// </summary>
        public int id;                                                  //バナー導線先/
        public int limitUnixtime;                                       //期限/
        public string information = string.Empty;                                   //キャンペーンのお知らせ情報/
    }

    public class BoosterList
    {
        /// <summary>
        /// One booster entry. limitSec is a duration, while startUnixtime, endUnixtime and
        /// limitUnixTime are time points, all held as ints.
        /// </summary>
        public int mstBoosterId;    //ブースターID
        public string name = string.Empty;         //ブースター名
        public string unit = string.Empty;         //ブースター単位
        public string comment = string.Empty;      //コメント
        public int limitSec;        //期間
        public int startUnixtime;   //開始時間
        public int endUnixtime;     //終了時間
        public int currentValue;    //所持数
        public int limitUnixTime;   //サーバーからの下限時間
    }

    public class RaidAttackList
    {
        /// <summary>
        /// One raid attacker row. peopleDetail is created with it.
        /// </summary>
        public int rank;                                    //ランキング順位
        public PeopleDetail peopleDetail = new PeopleDetail();           //プレイヤーの情報詳細
    }

    public class RaidHelpList
    {
        /// <summary>
        /// One raid help request. fromTrnUserRaidId is a long, matching RaidDetail.trnUserRaidId.
        /// </summary>
        public int orderNo;                                 //DBの生データに入っている番号
        public int fromTrnUserId;                           //援助を出してくれたユーザー
        public int fromStartUnixtime;                       //援助出し始めた時間
        public long fromTrnUserRaidId; //フォルダキーとしてそれぞれのユーザーのレイドバトル一意情報が入る
        /// <summary>
        /// userRaid and peopleDetail are both created with the entry, so neither is null after
        /// construction.
        /// </summary>
        public RaidDetail userRaid = new RaidDetail();                      //そのユーザーのレイドバトル情報
        public PeopleDetail peopleDetail = new PeopleDetail();                //プレイヤーの情報詳細
        /// <summary>
        /// friendFlg is an int while firstFlg is a bool, so the two are tested differently.
        /// </summary>
        public int friendFlg;                               //フレンドフラグ
        public bool firstFlg;                               //初回フラグ
    }

    public class FirstLookData
    {
        /// <summary>
        /// A user id with two bool flags, both false by default.
        /// </summary>
        public int trnUserId;
        public bool firstlookFlg;                           //ファーストルックフラグ
        public bool beginnerFlg;                            //初心者クエストフラグ
    }

}
