/*
 * Writes timestamped text entries about Photon connection events, API errors, quests and room
 * members into the shared logger from PhotonClientManager.Instance, and keeps that logger's
 * summary fields current. A session starts with StartRecordQuestLog or StartRecordTradeLog, which
 * choose the log target and reset the summary fields to placeholders. AddLog_AccessPoint then
 * fills those fields from GameData. If this component is destroyed between StartCriticalTiming and
 * EndCriticalTiming, the log is saved for the chosen target. A coroutine started in Start samples
 * the ping alongside all of this.
 */
namespace Circle
{
    using System.Collections;
    using System.Text;
    using UnityEngine;
    using Common.SCWeb;
    using Data;

    public class MultiplayLogRecorder : Photon.PunBehaviour
    {
        /// <summary>
        /// Seconds between ping samples while connected and ready. When not connected, the loop
        /// only waits the longer offline interval and takes no sample.
        /// </summary>
        private const float OnlineUpdatePingInterval = 2.0f;
        private const float OfflineUpdatePingInterval = 4.0f;
        /// <summary>
        /// OnDestroy saves the log while this is true. Both StartRecord methods clear it, so
        /// StartCriticalTiming must come after them to have any effect.
        /// </summary>
        private bool isCriticalTiming;
        /// <summary>
        /// Set by the last StartRecord call and passed to SaveLog. Before either call it holds the
        /// enum's default value.
        /// </summary>
        private PhotonLogger.LogTarget curLogTarget;

        public override void OnDisconnectedFromPhoton()
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(256);
            sb.AppendFormat("EV(OnDisconnectedFromPhoton),D:{0}", TimeStamp());
            logger.AddLog(sb.ToString());
        }

        public override void OnConnectionFail(DisconnectCause cause)
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(512);
            sb.AppendFormat("EV(OnConnectionFail): {0}, D:{1}", cause.ToString(), TimeStamp());
            logger.AddLog(sb.ToString());
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(512);
            sb.AppendFormat("EV(OnPhotonPlayerDisconnected): ActorID:{0}, D:{1}", otherPlayer.ID, TimeStamp());
            logger.AddLog(sb.ToString());
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(512);
            sb.AppendFormat("EV(OnMasterClientSwitched): NewMasterID:{0}, D:{1}", newMasterClient.ID, TimeStamp());
            logger.AddLog(sb.ToString());
        }

        public void StartCriticalTiming()
        {
            this.isCriticalTiming = true;
        }

        public void EndCriticalTiming()
        {
            this.isCriticalTiming = false;
        }

        public void WriteLogPoint(PhotonLogger.LogPoint logPoint)
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            // The point is kept as a field on the logger as well as being written into the text
            // entry.
            logger.LastLogPoint = logPoint;

            StringBuilder sb = new StringBuilder(128);
            sb.AppendFormat("L:{0},D:{1}", logPoint.ToString(), TimeStamp());
            logger.AddLog(sb.ToString());
        }

        public void StartRecordQuestLog()
        {
            curLogTarget = PhotonLogger.LogTarget.Quest;
            // Resetting also clears the critical flag, so an unfinished critical section from an
            // earlier session is not carried over.
            this.ClearCommonLogInfo();
            PhotonClientManager.Instance.Logger.AddLog(">Quest<");
        }

        public void StartRecordTradeLog()
        {
            curLogTarget = PhotonLogger.LogTarget.Trade;
            this.ClearCommonLogInfo();
            PhotonClientManager.Instance.Logger.AddLog(">Trade<");
        }

        private void ClearCommonLogInfo()
        {
            isCriticalTiming = false;
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            // These placeholders stay until AddLog_AccessPoint replaces them with the GameData
            // values.
            logger.PhotonAccessPoint = "not yet";
            logger.PhotonRoomName = "not yet";
            logger.PhotonPin = "not yet";
            logger.RecordStartTime = System.DateTime.Now.ToString();
        }

        public void AddLog_ApiErrorCode(NetworkSCWebError errorCode, string errorMessage)
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(1024);
            // Unlike the other entries, this one ends with a newline.
            sb.AppendFormat("ApiErr:{0},Msg:{1}, D:{2}\n", errorCode.ToString(), errorMessage, TimeStamp());
            logger.AddLog(sb.ToString());
        }

        public void AddLog_QuestNo(int chapterId, int questNo)
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(256);
            // For chapter 3 and quest 12 this gives chap:3,quest:12. That text is logged and also
            // kept as PlayedQuestNo.
            sb.AppendFormat("chap:{0},quest:{1}", chapterId, questNo);
            logger.AddLog(sb.ToString());
            logger.PlayedQuestNo = sb.ToString();
        }

        public void AddLog_AccessPoint()
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            logger.PhotonAccessPoint = GameData.photonAccessPoint;
            logger.PhotonRoomName = GameData.photonRoomName;
            logger.PhotonPin = GameData.photonPin;
            // Replaces the start time set by ClearCommonLogInfo with the moment the access point
            // was recorded, in the same format.
            logger.RecordStartTime = TimeStamp();
        }

        public void AddLog_GamePlayers()
        {
            // Outside a room, or with no players, nothing is logged and PlayerMembers keeps its
            // earlier value.
            if (!PhotonNetwork.inRoom || PhotonClientManager.Instance.GamePlayers.Keys.Count == 0)
            {
                return;
            }

            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(512);
            foreach (int actorId in PhotonClientManager.Instance.GamePlayers.Keys)
            {
                // With actors 1 and 2 this builds [actr:1, user:a], [actr:2, user:b], and keeps
                // the trailing separator. The same text is logged and stored as PlayerMembers.
                sb.AppendFormat("[actr:{0}, user:{1}], ", actorId, PhotonClientManager.Instance.GamePlayers[actorId].userId);
            }

            sb.AppendFormat(" D:{0}", TimeStamp());
            logger.AddLog(sb.ToString());
            logger.PlayerMembers = sb.ToString();
        }

        public void AddLog_DisbandGame(string errorMessage, int disconnectCause)
        {
            PhotonLogger logger = PhotonClientManager.Instance.Logger;
            StringBuilder sb = new StringBuilder(1024);
            // The cause is written as its integer value.
            sb.AppendFormat("Disband:{0}, cause:{1}, D:{2}", errorMessage, disconnectCause.ToString(), TimeStamp());
            logger.AddLog(sb.ToString());
        }

        public string TimeStamp()
        {
            // Gives local time in the current culture's format, so the text depends on device
            // settings.
            return System.DateTime.Now.ToString();
        }

        private IEnumerator PhotonPingRecorder()
        {
            // Runs until the game object is destroyed or deactivated, which stops the coroutine.
            while (true)
            {
                float intervalSec = OfflineUpdatePingInterval;
                if (PhotonNetwork.connectedAndReady)
                {
                    int lastPing = PhotonNetwork.GetPing();
                    PhotonClientManager.Instance.Logger.AddPhotonPing(lastPing);
                    intervalSec = OnlineUpdatePingInterval;
                }
                yield return new WaitForSeconds(intervalSec);
            }
        }

        void OnDestroy()
        {
            // The flag is still set here when EndCriticalTiming was never called, so the log is
            // saved under the last chosen target.
            if (this.isCriticalTiming)
            {
                PhotonClientManager.Instance.Logger.SaveLog(this.curLogTarget);
                this.isCriticalTiming = false;
            }
        }

        void Start()
        {
            StartCoroutine(this.PhotonPingRecorder());
        }

        void Awake()
        {
            this.isCriticalTiming = false;
        }
    }
}
