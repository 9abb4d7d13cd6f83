using System;
using UnityEngine;
using Circle.Data;

namespace Circle.MainGame
{
	public class MainGameData : ScriptableObject
	{
		// プレイヤーの添字
		// 0がスタミナ・クエスト画面からイベント画面まで全部操作してる人
		[SerializeField]
		private int[] playerIndex = new int[] { 3, 0, 1, 2 };

		/// <summary>
		///  キャラクタータイプ。
		///  0: 味方
		///  1: 敵
		/// </summary>
		[SerializeField]
		private int[] characterType = new int[4];

		
		/// <summary>
		/// Starts as four rows of six slots, one row per player index. SetUnitList replaces a whole
		/// row with the caller's array instead of copying into the slots.
		/// </summary>
		private UserUnitList[][] deck = new UserUnitList[][]
		{
			new UserUnitList[6], new UserUnitList[6], new UserUnitList[6], new UserUnitList[6]
		};

		[SerializeField]
		private int encountEnemyNo;

		[SerializeField]
		private int encountProgress;

		[SerializeField]
		private int dropRewardCount;


		[SerializeField]
		private bool finalEncountStep;


		[SerializeField]
		private StepDetail encountStepDetail;

		[SerializeField]
		private int[] enemyTable;
		[SerializeField]
		private bool raidFullPowerFlag;


		/// <summary>
		/// プロキシーの添字
		/// 例は ３人kill時
		/// 0から順番に見て、色々
		/// ０が　 ３の代役　　 
		/// １が 　bot
		/// ２が 　４の代役  ・・・という事
		/// Find関数もあるよ
		///  今回の場合3で操作権とられた人は２番さん
		/// </summary>
		[SerializeField]
		private int[] proxyIndex = new int[] { 3, 0, 1, 2 };
		[SerializeField]
		private int[] playerRanking = new int[]{0, 1, 2, 3 };

		//各クイズ結果(シャッフルした時にシードの同期したい人用)
		[SerializeField]
		private int[] battleRandomSeeds = new int[2];

		[SerializeField]
		private int[] playerEventStamina = new int[4];



		public MainGameData()
		{
		}


		public QuizTeamScore TeamScore { get { return teamScore; } }
		/// <summary>
		/// Created once with the session data and filled later through its MakeupScore.
		/// </summary>
		private QuizTeamScore teamScore = new QuizTeamScore();


		//プレイヤーの添字getter
		public int[] PlayerIndex
		{
			get { return playerIndex; }
			set { playerIndex = value; }
		}

		/// <summary>
		///  キャラクタータイプのgetter
		///  0: 味方
		///  1: 敵
		/// </summary>
		public int[] CharacterType
		{
			get { return characterType; }
			set { characterType = value; }
		}

		//プロキシー添字getter
		public int[] ProxyIndex
		{
			get { return proxyIndex;}
			set { proxyIndex = value; }
		}

		//エンカウント敵No.getter
		public int EncountEnemyNo
		{
			get { return encountEnemyNo; }
			set { encountEnemyNo = value; }
		}

		public int EncountProgress
		{
			get { return encountProgress; }
			set { encountProgress = value; }
		}


		public int DropRewardCount
		{
			get { return dropRewardCount; }
			set { dropRewardCount = value; }
		}

		/// <summary>
		/// 最終ステップのフラグを取得
		/// </summary>
		public bool IsFinalEncountStep
		{
			get { return finalEncountStep; }
			set { finalEncountStep = value; }
		}


		public StepDetail EncountStepDetail
		{
			get { return encountStepDetail; }
			set { encountStepDetail = value; }
		}

		//敵テーブルgetter
		public int[] EnemyTable
		{
			get { return enemyTable; }
			set { enemyTable = value; }
		}

		public int[] BattleRandomSeeds
		{
			get { return battleRandomSeeds; }
			set { battleRandomSeeds = value; }
		}

		public bool RaidFullPowerFlag
		{
			get { return raidFullPowerFlag; }
			set { raidFullPowerFlag = value; }
		}

		public int[] PlayerRanking
		{
			get { return playerRanking; }
			set { playerRanking = value; }
		}

		public int[] PlayerEventStamina
		{
			get { return playerEventStamina;}
			set { playerEventStamina = value; }
		}

		//Playerのデッキ取得
		public int[] GetDeck(int playerIndex)
		{
			// Copies the id of the first six units into a new array. The deck row must therefore
			// hold at least six entries, or indexing past its end throws.
			var unitList = deck[playerIndex];

			return new int[]
			{
				unitList[0].id,
				unitList[1].id,
				unitList[2].id,
				unitList[3].id,
				unitList[4].id,
				unitList[5].id

			};

		}

		public void SetUnitList(int playerIndex, UserUnitList[] deck)
		{
			this.deck[playerIndex] = deck;
		}

		public UserUnitList[] GetUserUnitList(int playerIndex)
		{

			return deck[playerIndex];

		}

		public UserUnitList GetUserUnit(int playerIndex, int unitIndex)
		{

			return deck[playerIndex][unitIndex];

		}


		/// <summary>
		/// 敵searchtable
		/// </summary>
		public int[] GetEnemyTable()
		{
			int max = 0;
			// A raid step has a single boss. The table then holds only the raid master id, and
			// enemyDetail is not read.
			if(encountStepDetail.type == (int)CardTypeEnum.RAID)
			{
				max = 1;
				EnemyTable = new int[max];

				EnemyTable[0] = encountStepDetail.raidDetail.mstRaidId;

				return EnemyTable;
			}


			//enemywaveに居るEnemyIDを詰める
			var length = encountStepDetail.enemyDetail.Count;
			// The table is rebuilt on every call and replaces the stored one. For a step with two
			// enemies it becomes a two-element array of their mstEnemyId values, in wave order.
			EnemyTable = new int[length];

			for (int i = 0; i < length; i++)
			{
				EnemyTable[i] = encountStepDetail.enemyDetail[i].mstEnemyId;

			}
			return EnemyTable;
		}
		

		public int[] GetRaidBossHp()
		{
			// For a raid step, returns {raidLife, life} in that order. Any other step gives null,
			// so callers must check the result before reading it.
			if (encountStepDetail.type==(int)CardTypeEnum.RAID)
			{
				return new int[] { encountStepDetail.raidDetail.raidLife,encountStepDetail.raidDetail.life};
			}

			return null;
		}

		/// <summary>
		/// そのプレイヤーの代役(プロキシープレイヤー)のブレインindex番号
		/// </summary>
		/// <param name="selfPlayerNo"></param>
		public int FindCoverPlayerNo(int selfPlayerNo)
		{
			int brainIndex = Array.IndexOf(PlayerIndex, selfPlayerNo);	//brain検索
			if (brainIndex < 0)
			{
				return -1;
			}

			for (var i = 0; i < ProxyIndex.Length; i++)
			{
				if (i == brainIndex)
				{
					continue;	//自分は飛ばす
				}

				if (ProxyIndex[i] == selfPlayerNo)
				{
					return PlayerIndex[i];
				}
			}

			return -1;	//自分しか該当しないので
		}


		/// <summary>
		/// そのブレインプレイヤーの代役番号
		/// </summary>
		/// <param name="playerNo"></param>
		public int FindProxyPlayerNo(int playerNo)
		{
			int brainIndex = Array.IndexOf(PlayerIndex, playerNo);	//brain検索
			if (brainIndex < 0)
			{
				return -1;
			}
			return ProxyIndex[brainIndex];
		}
	}
}
