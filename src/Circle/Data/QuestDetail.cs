/*
 * Holds one quest's master data: its chapter and number, step count and cost, background and music
 * IDs, and the quiz weight IDs for single and multiplayer play. Rewards come as one stage reward
 * plus two lists, one for the first clear and one for completing the sub-quests. The submission
 * array is filled with three new objects, so indexes 0 to 2 hold objects from the start.
 */
using System.Collections.Generic;

namespace Circle.Data
{
	//クエスト詳細クラス/
	public class QuestDetail
	{
		public int mstChapterId;                                        //チャプターID/
		public int questNo;                                             //クエスト番号/
		public string name = string.Empty;                              //クエスト名/
		public int stepMax;                                             //ステップ数/
		public int cost;                                                //消費する行動体力/
		public int bgId;                                                //背景ID/
		public int bgmId;                                               //BGMのID/
		public int ratingId;                                            //評価ID/
		public int singleMstQuizWeightId;                               //シングルの問題の重みID/
		public int multiMstQuizWeightId;                                //マルチの問題の重みID/

		public int onMapNpcId;                                          //マップ上のNPC/
		/// <summary>
		/// Starts as a new GetRewardList whose type is 0, so a stage reward that is never set reads
		/// as no reward instead of null.
		/// </summary>
		public GetRewardList gettable = new GetRewardList();            //ステージの報酬(type 0は報酬なし)/
		public List<GetRewardList> rewardList = new List<GetRewardList>();            //初回クリア報酬/
		public List<GetRewardList> submissionRewardList = new List<GetRewardList>();  //サブクエスト制覇報酬/

		//サブクエスト(3つ)/
		public SubmissionDetail[] submission = new SubmissionDetail[]
		{
			new SubmissionDetail(), new SubmissionDetail(), new SubmissionDetail()
		};
	}
}
