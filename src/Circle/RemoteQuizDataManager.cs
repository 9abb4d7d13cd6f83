/*
 * Requests quiz data through the SCWeb network manager and converts the raw server entries into
 * QuizRecord objects for the game. RequestDownload stores a success and a failure callback, then
 * issues the request with OnReceivedResponse as its completion handler. That handler checks the
 * error code and the list size, then converts each raw entry through ConvertToQuizRecord.
 * ConvertToQuizRecord validates the style and dispatches to one of four answer converters, and
 * only entries that convert are kept. Each stored callback is cleared after it fires, so it
 * reports at most once per RequestDownload.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Circle.Common.SCWeb;
using Circle.MainGame;

namespace Circle
{
    public class RemoteQuizDataManager : MonoBehaviour, IQuizDataManager
    {
        /// <summary>
        /// Numbers6 layout: the raw answers hold correct answers in slots 0 to 3 and incorrect ones
        /// in slots 4 to 7. An empty string ends a group early, and the two groups together must
        /// hold at least six answers.
        /// </summary>
        public const int Numbers6AnswersLength = 8;
        public const int Numbers6CorrectStart = 0;
        public const int Numbers6IncorrectStart = 4;
        public const int Numbers6SearchCount = 4;
        public const int Numbers6AnswersTotalCount = 6;
        /// <summary>
        /// Input layout: slots 0 and 1 are the answers, slot 2 is the text naming the fill
        /// character type, and slot 3 is the single supplementary answer, so at least four slots
        /// are required.
        /// </summary>
        public const int InputAnswersLength = 4;
        public const int InputAnswersCount = 2;
        public const int InputAnswersSupCount = 1;
        public const int InputAnswersFillCharTypeIndex = 2;

        // 一応コールバックをメンバとして持ちます.
        QuizLocalCache.DownloadCompleted onSuccessCallback;
        /// <summary>
        /// Both callbacks are overwritten by every RequestDownload and set to null once fired. A
        /// second request made before the first response arrives replaces the callbacks that the
        /// first response will use.
        /// </summary>
        QuizLocalCache.DownloadFailed onFailedCallback;

        /// <summary>
        /// A yes/no quiz is accepted only when its first raw answer is one of these two symbols.
        /// </summary>
        readonly string charYes = "○";
        readonly string charNo = "×";
        /// <summary>
        /// Keys are matched as substrings of the type text, so the text only has to contain a key.
        /// Dictionary enumeration order is not guaranteed, so text containing two keys may resolve
        /// to either type.
        /// </summary>
        readonly Dictionary<string, FillCharType> fillCharTypeMap = new Dictionary<string, FillCharType>()
        {
            { "カナ", FillCharType.Katakana },
            { "かな", FillCharType.Hiragana },
            { "数字", FillCharType.Number },
            { "英語", FillCharType.Alphabet },
        };

        public void RequestDownload(int difficultId, bool isMultiPlay, QuizLocalCache.DownloadCompleted onCompleted, QuizLocalCache.DownloadFailed onFailed)
        {
            // コールバックを覚えておく
            this.onSuccessCallback = onCompleted;
            this.onFailedCallback = onFailed;

            // The multiplayer flag is sent as 0 or 1.
            int assignMinsterNumberSeparateRow = isMultiPlay == false ? 0 : 1;  // 1=複数人で
            // rankwork is true exactly when the game manager reports single-play mode.
            bool rankwork = GameManager.Instance.IsSingleplayMode() != false;
            NetworkSCWebManager.Instance.QuizGet(difficultId, assignMinsterNumberSeparateRow, rankwork, OnReceivedResponse);
        }

        /// <summary>
        /// Ranks outside 1 to 5 fall back to 1, so 0 or 7 returns 1 while 3 returns 3.
        /// </summary>
        public int GetStarLevelFromQuizRank(int quizRank)
        {
            if (quizRank < 1 || quizRank > 5) {
                return 1;
            }
            return quizRank;
        }

        /// <summary>
        /// The quiz list is read from the manager's shared nwSCWebCmdQuizGet object; the request
        /// argument is only used for its error code.
        /// </summary>
        private void OnReceivedResponse(NwSCWebRequestBase lastRequest)
        {
            Debug.Log("*** NwCmdQuizGetリクエスト完了");

            // SCWebエラーチェック
            if (lastRequest.ErrorCode != NetworkSCWebError.NoError) {
                CallFailedCallback(lastRequest);
                return;
            }

            NwSCWebCmdQuizGet cmd = NetworkSCWebManager.Instance.nwSCWebCmdQuizGet;

            // An empty list still goes to the failure callback, which passes the request's error
            // code, NoError at this point.
            if (cmd.Data.data.QuizLists.Count == 0) {
                // レスポンス０件エラー
                CallFailedCallback(lastRequest);
                return;
            }

            Debug.LogFormat("quizList count:{0}", cmd.Data.data.QuizLists.Count);

            List<QuizRecord> quizRecords = new List<QuizRecord>();
            for (int i = 0; i < cmd.Data.data.QuizLists.Count; i++)
            {
                NwSCWebCmdQuizGet.RawQuizData rawQuizData = cmd.Data.data.QuizLists[i];
                // A fresh record is made per raw entry, so fields written before a failed
                // conversion are dropped along with the record.
                QuizRecord quizRecord = new QuizRecord();
                if (ConvertToQuizRecord(rawQuizData, quizRecord))
                {
                    quizRecords.Add(quizRecord);
                }
                else
                {
                    Debug.LogErrorFormat("Convert failed : QuizLists[{0}].", i);
                }
            }

            // 一つでも正しく変換できたのなら、コールバックを呼び出して処理を終了
            if (quizRecords.Count > 0)
            {
                Debug.LogFormat("RemoteQuizDataManager remoteCount:{0}, quizRecordCount:{1}", cmd.Data.data.QuizLists.Count, quizRecords.Count);
				// One converted record is enough for success: ten raw entries with three rejects
				// deliver seven records.
				if(onSuccessCallback != null){
	                onSuccessCallback(quizRecords);	// ダウンロードの終了
	                onSuccessCallback = null;
				}
            }
            else
            {
                // This branch runs when every entry was rejected, and the reported code is again
                // NoError.
                CallFailedCallback(lastRequest);
            }
        }
        
        /// <summary>
        /// Passes the error code as an int, then clears the callback so a later response cannot
        /// report again.
        /// </summary>
        private void CallFailedCallback(NwSCWebRequestBase lastRequest)
        {
			if(onFailedCallback != null){
	            onFailedCallback((int)lastRequest.ErrorCode); // ダウンロードの終了
	            onFailedCallback = null;
			}
        }

        /// <summary>
        /// Fills quizRecord in place and returns false on any rejection, leaving any fields already
        /// set. An AssertionException thrown during conversion is logged and treated as a
        /// rejection; other exceptions reach OnReceivedResponse.
        /// </summary>
        private bool ConvertToQuizRecord(NwSCWebCmdQuizGet.RawQuizData rawQuizData, QuizRecord quizRecord)
        {
            try
            {
                quizRecord.genre = rawQuizData.genre;
                quizRecord.subgenre = rawQuizData.subgenre;

                // クイズスタイルの補正
                int styleId = rawQuizData.style - 1;
                // The raw style is one higher than the enum value, so one is subtracted before
                // matching. Any value outside the four listed styles rejects the entry.
                switch (styleId) {
                    case (int)QuizStyle.option_4:
                    case (int)QuizStyle.numbers_6:
                    case (int)QuizStyle.yesno:
                    case (int)QuizStyle.input:
                        {
                            quizRecord.style = (QuizStyle)styleId;
                            break;
                        }

                    default:
                        {
                            // 不正なスタイル
                            return false;
                        }
                }

                quizRecord.id = rawQuizData.id;
                quizRecord.rank = rawQuizData.star;
                quizRecord.question = rawQuizData.sentence;
                quizRecord.answerRate = rawQuizData.quizAnswerRate;

                // quiz_anser が配列でなかった問題は答えが無いので捨てる
                if (rawQuizData.answers == null)
                {
                    return false;
                }

                bool convertSucceed = false;
                // Each converter checks the raw answer count, then sets answers and answersSup and
                // copies answerRate again.
                switch (quizRecord.style)
                {
                    case QuizStyle.option_4:
                        convertSucceed = ConvertOption4Answers(rawQuizData, quizRecord);
                        break;

                    case QuizStyle.yesno:
                        convertSucceed = ConvertYesnoAnswers(rawQuizData, quizRecord);
                        break;

                    case QuizStyle.numbers_6:
                        convertSucceed = ConvertNumbers6Answers(rawQuizData, quizRecord);
                        break;

                    case QuizStyle.input:
                        convertSucceed = ConvertInputAnswers(rawQuizData, quizRecord);
                        break;

                    default:
                        return false;
                }

                if (!convertSucceed)
                {
                    return false;
                }
            }
            catch (AssertionException ex)
            {
                Debug.LogError(ex.Message);
                return false;
            }

            return true;
        }

        private bool ConvertOption4Answers(NwSCWebCmdQuizGet.RawQuizData rawQuizData, QuizRecord quizRecord)
        {
            // Only the first four raw answers are copied and any extras are ignored. The
            // supplementary answers stay as four empty strings.
            if (rawQuizData.answers.Length < 4)
            {
                return false;
            }

            quizRecord.answers = new string[4];
            quizRecord.answersSup = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };

            for (int i = 0; i < 4; i++)
            {
                quizRecord.answers[i] = rawQuizData.answers[i];
            }
            quizRecord.answerRate = rawQuizData.quizAnswerRate;
            return true;
        }

        private bool ConvertYesnoAnswers(NwSCWebCmdQuizGet.RawQuizData rawQuizData, QuizRecord quizRecord)
        {
            // Only the first raw answer is read. × gives No and ○ gives Yes, while answers and
            // answersSup become four empty strings each.
            if(rawQuizData.answers.Length <= 0 ||
                (rawQuizData.answers[0] != charYes && rawQuizData.answers[0] != charNo))
            {
                return false;
            }

            quizRecord.answers = new string[]{ string.Empty, string.Empty, string.Empty, string.Empty };
            quizRecord.answersSup = new string[]{ string.Empty, string.Empty, string.Empty, string.Empty };
            quizRecord.yesno = (rawQuizData.answers[0] == charNo) ? QuizYesNo.No : QuizYesNo.Yes;
            quizRecord.answerRate = rawQuizData.quizAnswerRate;
            return true;
        }

        private bool ConvertNumbers6Answers(NwSCWebCmdQuizGet.RawQuizData rawQuizData, QuizRecord quizRecord)
        {
            if (rawQuizData.answers.Length < Numbers6AnswersLength)
            {
                return false;
            }

            int answersCount = 0;
            // Finds the first empty string in slots 0 to 3. Index 0 means there is no correct
            // answer, -1 means all four slots are filled, and any other index is the count.
            int startIndex = System.Array.IndexOf(rawQuizData.answers, string.Empty, Numbers6CorrectStart, Numbers6SearchCount);
            if (startIndex == Numbers6CorrectStart)
            {
                Debug.LogError("can not found Correct Answer!");
                return false;
            }

            if (startIndex == -1)
            {
                answersCount = Numbers6SearchCount;
            }
            else
            {
                answersCount = startIndex;
            }

            int answersSupCount = 0;
            // Does the same for slots 4 to 7, subtracting 4 from the found index. For example, an
            // empty string at slot 6 gives two incorrect answers.
            startIndex = System.Array.IndexOf(rawQuizData.answers, string.Empty, Numbers6IncorrectStart, Numbers6SearchCount);
            if (startIndex == Numbers6IncorrectStart)
            {
                Debug.LogError("can not found Incorrect Answer!");
                return false;
            }

            if (startIndex == -1)
            {
                answersSupCount = Numbers6SearchCount;
            }
            else
            {
                answersSupCount = startIndex - Numbers6IncorrectStart;
            }

            // 数字6で、正解6未満のものはスルーする
            if (answersCount + answersSupCount < Numbers6AnswersTotalCount)
            {
                // Each group holds 1 to 4 answers here. For example, 3 correct plus 2 incorrect is
                // 5 and is rejected, while 4 plus 2 passes.
                Debug.LogErrorFormat("illegal answers count. answers:{0}, sup:{1}", answersCount, answersSupCount);
                return false;
            }

            // Both arrays are sized exactly to their counts, so the lengths carry how many answers
            // exist.
            quizRecord.answers = new string[answersCount];
            for (int i = 0; i < answersCount; ++i)
            {
                quizRecord.answers[i] = rawQuizData.answers[Numbers6CorrectStart + i];
            }

            quizRecord.answersSup = new string[answersSupCount];
            for (int i = 0; i < answersSupCount; ++i)
            {
                quizRecord.answersSup[i] = rawQuizData.answers[Numbers6IncorrectStart + i];
            }
            quizRecord.answerRate = rawQuizData.quizAnswerRate;
            return true;
        }

        private bool ConvertInputAnswers(NwSCWebCmdQuizGet.RawQuizData rawQuizData, QuizRecord quizRecord)
        {
            if (rawQuizData.answers.Length < InputAnswersLength)
            {
                return false;
            }

            quizRecord.answers = new string[InputAnswersCount];
            quizRecord.answers[0] = rawQuizData.answers[0];
            quizRecord.answers[1] = rawQuizData.answers[1];

            quizRecord.answersSup = new string[InputAnswersSupCount];
            // Slot 2 is skipped here because it holds type text, not an answer.
            quizRecord.answersSup[0] = rawQuizData.answers[3];

            // If the type text contains no known key the entry is rejected, even though the
            // answers were already copied.
            if (!GetFillCharType(rawQuizData.answers[InputAnswersFillCharTypeIndex], ref quizRecord.charType))
            {
                return false;
            }
            quizRecord.answerRate = rawQuizData.quizAnswerRate;
            return true;
        }

        private bool GetFillCharType(string charTypeString, ref FillCharType charType)
        {
            foreach (string key in fillCharTypeMap.Keys)
            {
                // Returns on the first key contained in the text. On failure charType keeps its
                // previous value.
                if (charTypeString.IndexOf(key) >= 0)
                {
                    charType = fillCharTypeMap[key];
                    return true;
                }
            }

            Debug.LogErrorFormat("not support charType:{0}", charTypeString);
            return false;
        }

        private void DumpQuizRecord(List<QuizRecord> quizRecords)
        {
            // Writes one log line per record with its style, id and genre, and writes nothing for
            // an empty list.
            if (quizRecords.Count == 0)
            {
                return;
            }

            foreach(var data in quizRecords)
            {
                Debug.LogFormat("style:{0}, id:{1}, genre:{2}", data.style.ToString(),
                    data.id.ToString(),
                    data.genre.ToString());
            }
        }
        
        void Start()
        {

        }

    }
}
