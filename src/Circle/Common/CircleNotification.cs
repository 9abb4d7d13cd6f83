/*
 * Keeps one push-notification component alive across scenes and links the UTNotifications Manager
 * to the game's data and server. Awake keeps the first instance and destroys later copies, and
 * Start runs Init only for the one that was kept; Init hooks the Manager's events and initializes
 * it. The registration callback stores the provider's id in static fields, and
 * SendRegistrationData later posts that id to the server and caches it in PlayerPrefs under
 * "pushtoken". SetNotification clears all scheduled notifications and then schedules local
 * reminders with ids 1001 and 1002 for the moment each action point gauge is full again.
 */
using System.Collections.Generic;
using UnityEngine;
using Circle.Common.SCWeb;
using Circle.Data;
using UTNotifications;

namespace Circle.Common
{
    /// <summary>
    /// プッシュ通知用
    /// プロジェクト内でシングルトンになる
    /// </summary>
    public class CircleNotification : MonoBehaviour
    {
        /// <summary>
        /// Static accessor set by the first Awake; it is null until an instance has woken.
        /// </summary>
        public static CircleNotification Instance { get { return instance; } }
        static CircleNotification instance = null;

        System.Collections.Generic.List<string> remoteText = new List<string>();
        /// <summary>
        /// These values are filled by OnGetSendRegistrationId and are static so that the static
        /// SendRegistrationData can read them without an instance.
        /// </summary>
        static string gotProviderName = string.Empty;
        static string gotRegistrationId = string.Empty;
        static int badgeNum = 0;
        static bool hasRemote = false;
        /// <summary>
        /// Set in Awake so that Start skips Init on a duplicate, because Destroy only takes effect
        /// later in the frame.
        /// </summary>
        bool willDestroy;

        void Awake()
        {
            if (instance == null)
            {
                //	１つ目の生成なので，このオブジェクトをインスタンスにして破棄しないようにする
                willDestroy = false;
                instance = this;
                DontDestroyOnLoad(gameObject);
                hasRemote = false;
                remoteText.Clear();
            }
            else
            {
                //	もし既にインスタンスがあったら，このオブジェクトは破棄する
                willDestroy = true;
                Destroy(gameObject);
            }
        }

        // Use this for initialization
        void Start()
        {
            if (!willDestroy)
            {
                Init();
            }
        }

        /// <summary>
        /// プッシュ初期化
        /// </summary>
        public void Init()
        {
            // Loads the last token saved after a server send, so that SendRegistrationData can
            // skip an id that is unchanged.
            GameData.pushToken = PlayerPrefs.GetString("pushtoken", string.Empty);

            Manager manager = Manager.Instance;

            //	プッシュトークンを取得したら、呼び出される登録メソッドを登録
            manager.OnSendRegistrationId += OnGetSendRegistrationId;

            //	Notificationをクリックしたら、呼び出される処理メソッドを登録
            manager.OnNotificationClicked += OnNotificationClicked;

            manager.OnNotificationsReceived += OnNotificationsReceived;

            // All three events are subscribed before this call, so any of them raised once
            // initialization starts already has a handler.
            Manager.Instance.Initialize(true, 0, false);

            Manager.Instance.SetBadge(0);
        }
        
        /// <summary>
        /// SendRegistrationId ヒットしたら呼ばれるメソッド
        /// </summary>
        /// <param name="registrationId">Registration identifier.</param>
        protected void OnGetSendRegistrationId(string providerName, string registrationId)
        {
            var message = "!!!!登録通知が来ました =" + providerName + ", " + registrationId;
            DebugPrint.Print(0, 80, message, 300);
            // The id is only stored here; it is posted to the server only when
            // SendRegistrationData runs, for example from SetNotification.
            gotProviderName = providerName;
            gotRegistrationId = registrationId;
            Debug.LogWarning("*************** gotRegistrationId = " + gotRegistrationId + "********************");
        }

        /// <summary>
        /// Notificationをクリックしたら呼ばれるメソッド
        /// </summary>
        /// <param name="notification">Notification.</param>
        protected void OnNotificationClicked(ReceivedNotification notification)
        {
            Debug.Log("***** 通知クリックされました ******");
        }

        /// <summary>
        /// Notification呼ばれるメソッド
        /// </summary>
        protected void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
        {
            // Any batch of received notifications resets the badge to zero instead of counting
            // them.
            Manager.Instance.SetBadge(0);
        }

        /// <summary>
        /// 通知にSend対応させるデータを送信する
        /// </summary>
        public static void SendRegistrationData()
        {
            // Sends only when an id has arrived and it differs from both the in-memory token and
            // the saved one; for example, id "abc" with saved token "abc" is skipped, so each new
            // id is posted once.
            if (gotRegistrationId != string.Empty && GameData.pushToken != gotRegistrationId && gotRegistrationId != PlayerPrefs.GetString("pushtoken", string.Empty))
            {
                DebugPrint.Print(0, 140, "--- 通知をサーバーに送信します --- = " + gotRegistrationId, 300);
                // The token is stored only when the request's callback runs, so until then each
                // further call sends the same id again.
                NetworkSCWebManager.Instance.TokenSet(gotRegistrationId, ((NwSCWebRequestBase req) =>
                {
                    GameData.pushToken = gotRegistrationId;
                    PlayerPrefs.SetString("pushtoken", GameData.pushToken);
                    PlayerPrefs.Save();
                }));
            }
        }

        /// <summary>
        /// 通知の設定
        /// </summary>
        public static void SetNotification()
        {
            Debug.LogWarning("!!! プッシュ通知 !!!");
            Circle.Data.GameData gameData = GameManager.Instance.GameData;
            SendRegistrationData();

            // Cancelling everything first means repeated calls replace the scheduled reminders
            // instead of adding more.
            Manager.Instance.CancelAllNotifications();

            UserSaveData saveData = UserDataLoader.SaveData;
            // Action point "1" is governed by the IsPushLife setting and uses notification id
            // 1001; the block for key "2" below repeats these steps with IsPushEventLife and id
            // 1002.
            if (saveData.IsPushLife && gameData.userActionPointList.ContainsKey("1"))
            {
                string pointId = "1";
                // Nothing is scheduled when the gauge is already at or above its maximum.
                if (gameData.userActionPointList[pointId].valueMax > gameData.GetCurrentActionPoint(pointId))
                {
                    // The delay is the missing points times the seconds per point; for example,
                    // max 50, current 45 and 180 s per point give (50-45)*180 = 900 seconds.
                    int pushTimeSecs = (gameData.userActionPointList[pointId].valueMax - gameData.GetCurrentActionPoint(pointId)) * gameData.userActionPointList[pointId].secondsPerPoint;
                    var data = new Dictionary<string, string>();
                    data.Add("user", "data");
                    // The fixed id 1001 lets CancelStaminaNotification remove just this reminder.
                    Manager.Instance.ScheduleNotification(pushTimeSecs, "マギメモからのお知らせ", "スタミナが回復しました!", 1001, data, "stamina", 1);
                    Debug.LogWarning("プッシュ通知する秒数 = " + pushTimeSecs);
                    DebugPrint.Print(0, 80, "!!! プッシュ通知 !!! sec=" + pushTimeSecs, 1);
                }
            }

            if (saveData.IsPushEventLife && gameData.userActionPointList.ContainsKey("2"))
            {
                string pointId = "2";
                if (gameData.userActionPointList[pointId].valueMax > gameData.GetCurrentActionPoint(pointId))
                {
                    int pushTimeSecs = (gameData.userActionPointList[pointId].valueMax - gameData.GetCurrentActionPoint(pointId)) * gameData.userActionPointList[pointId].secondsPerPoint;
                    var data = new Dictionary<string, string>();
                    data.Add("user", "data");
                    // Id 1002 matches the one that CancelEventStaminaNotification cancels.
                    Manager.Instance.ScheduleNotification(pushTimeSecs, "マギメモからのお知らせ", "討伐スタミナが回復しました!", 1002, data, "stamina", 1);
                    Debug.LogWarning("イベント プッシュ通知する秒数 = " + pushTimeSecs);
                }
            }
        }

        /// <summary>
        /// 通知を解除する
        /// </summary>
        public static void CancelNotification()
        {
            Manager.Instance.CancelAllNotifications();
        }

        /// <summary>
        /// スタミナ通知を解除する
        /// </summary>
        public static void CancelStaminaNotification()
        {
            Manager.Instance.CancelNotification(1001);
        }

        /// <summary>
        /// イベントスタミナ通知を解除する
        /// </summary>
        public static void CancelEventStaminaNotification()
        {
            Manager.Instance.CancelNotification(1002);
        }

        /// <summary>
        /// 通知トークンをリセットする
        /// </summary>
        public static void ResetToken()
        {
            // Clearing both the field and the saved value makes the next SendRegistrationData call
            // post the current id again, because its checks compare the id against these two
            // values.
            GameData.pushToken = string.Empty;
            PlayerPrefs.SetString("pushtoken", string.Empty);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// badgeに数を表示する
        /// </summary>
        /// <param name="num">Number.</param>
        public static void SetBadgeNum(int num)
        {
        }

        public void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                // On resume, when paused is false, the badge is cleared; pausing leaves it
                // unchanged.
                Manager.Instance.SetBadge(0);
            }
        }
    }
}
