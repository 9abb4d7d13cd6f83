/*
 * Plays a gacha reveal sequence as a state machine driven from Update. The sequence runs from a
 * guide avatar and speech bubble, through an optional shake and a leftward swipe on the block
 * image, to a book that releases pages and a per-result reveal, and ends in Result, where the
 * completion callback runs. Init works out the cosmetic outcome from the gacha result: the highest
 * rarity fixes the true book color, and weighted random tables pick a costume, a shown book color
 * that can be below the true one, and a shake type. Enter methods start child controls and then
 * either reset the shared localClock, which the matching Update methods poll, or register
 * completion callbacks that advance the state. The page phases share generatedPageCount and
 * needPageCount to step through results one page per timer tick, and a skip jumps to SkipAction,
 * which stops coroutines, hides everything and goes to Result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;
using Gamelogic;

using Circle.Common;
using Circle.Data;
using UnitMaster = Circle.Data.UnitMaster;

using Object = UnityEngine.Object;

#pragma warning disable 0649


namespace Circle
{
	/// <summary>
	/// ガチャ動画のアニメーションを司るクラスです。
	/// </summary>
	public class GachaShowAnimation : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IClockListener
	{
		/// <summary>
		/// Size of gacya004Pages and pageOrders, so every page index used by the page phases must
		/// stay below it.
		/// </summary>
		public const int PageMax = 10;	//!< ガチャキャラ枚数の最大数
		/// <summary>
		/// OnEndDrag uses this as the reference width: 1136 × SwipeLengthThreshold 0.25 gives a
		/// drag length of 284 units, in blockImage local coordinates, that completes a swipe.
		/// </summary>
		public const float BlockImageWidth = 1136f;	//!< ブロック画像の横半が長さ
		public const float SwipeLengthThreshold = 0.25f;	//!< スワイプ終了と判定するスワイプの移動距離量（ブロック画像幅に対する割合）
		/// <summary>
		/// Compared with the absolute x of the pointer's last-frame delta at drag end, so a short
		/// but quick flick of at least 4 units still counts.
		/// </summary>
		public const float SwipeSpeedThreshold = 4f;	//!< スワイプが終わったと判定するスワイプの最低速度
		/// <summary>
		/// Compared with the dot of the normalized drag direction and Vector2.left; 0.9 allows
		/// about 25.8 degrees off straight left, and any other direction is ignored.
		/// </summary>
		public const float SwipeDirDotThreshold = 0.9f;	//!< スワイプが終わったと判定するスワイプの方向内積
		/// <summary>
		/// Loaded into localClock when the swipe phase starts; UpdateGacya003Swipe itself advances
		/// only on isSwipeActionCompleted.
		/// </summary>
		public const float SwipeTimeout = 15f;	//!< スワイプ時のタイムアウト値
		public const float BaseScale = 0.01f;	//!< アバターの基本スケール値
		const string assetBundleName = "gacha";	//!< アセットバンドル名

		public GachaRoot gachaSequence;	//!< GachaRoot
		public Image blockImage;	//!< ブロック画像
		public Transform panelRoot;	//!< パネルのルート
		public GachaAvatarControl avatarRoot;	//!< アバター制御
		public GachaFukidasiControl fukidasiRoot;	//!< 吹き出し制御
		public GachaFukidasiTextControl fukidasiText;	//!< 吹き出しテキスト制御
		public GachaGrimoireControl grimoireRoot;	//!< 魔導書制御
		public GachaBgMoveControl bgMoveRoot;	//!< 背景動かし
		public GachaGacyaEditedControl gacyaRoot;	//!< ガチャ演出を動かす制御
		public GachaGacya004BookControl bookRoot;	//!< 本の制御
		public GachaGacya004PageControl[] gacya004Pages = new GachaGacya004PageControl[PageMax];	//!< マジックブックで動かすキャラ
		public GachaGacya006PageControl pageForwardRoot;	//!< キャラ演出のルート
		public GachaGacya006ExistcharaControl existCharaControl;	//!< キャラ出現した演出制御
		public GachaGacya006RankupFox rankupFox;	//!< ランクアップした時のキツネのアニメーション制御
		public Sprite[] magicCircles = new Sprite[(int)BookColor.Max];	//!< キャラ演出時での背景の魔方陣の色差分
		public Button skipButton;	//!< スキップボタン
		public Transform grimoireFallEffect;	//!< 魔導書が落ちる時の地面の煙エフェクト
		public Transform brightNormalEffect;	//!< アバターの周りに飛んでるエフェクト
		public Transform twinkleEffect;	//!< 魔法陣表示する時のキラーンエフェクト
		public Transform questionRoot;	//!< クエスチョンマークのルート
		public Transform arrowRoot;	//!< 矢印のルート
		public Transform handRoot;	//!< 手のルート
		public Transform pagesRoot;	//!< マジックブックのページ演出のルート
		public Transform bgStarrySky;	//!< 背景星空

		/// <summary>
		/// ChooseRandom reads each costume table index by index against the costume array picked in
		/// ChooseCostume. Only the relative weights matter, because it scales by the table's sum.
		/// As public fields, values saved in the scene can replace these initializers.
		/// </summary>
		[Header("ポルタの衣装の確率")]
		public float[] costumeProbs_N = { 1f, 0f, 0f };	//!< ブロンズガチャ（Ｎ）で出るポルタの衣装の確率
		public float[] costumeProbs_R = { 1f, 0f, 0f };	//!< シルバーガチャ（Ｒ）で出るポルタの衣装の確率
		public float[] costumeProbs_SR = { 0.5f, 0.5f, 0f };	//!< ゴールドガチャ（ＳＲ）で出るポルタの衣装の確率
		public float[] costumeProbs_UR = { 0.2f, 0.3f, 0.5f };	//!< ゴールドガチャ（ＵＲ）で出るポルタの衣装の確率

		/// <summary>
		/// Index order matches BookColor (Bronze, Silver, Gold, Rainbow) where ChooseBookColor uses
		/// the full color array, and the suffix A, B or C follows the costume Normal, Rare or
		/// SuperRare. Because weights are relative, the single 0.1 in bookColorProbs_SR_B still
		/// picks Gold every time.
		/// </summary>
		[Header("本の色の確率")]
		public float[] bookColorProbs_N_A = { 1f, 0f, 0f, 0f };	//!< Ｎ(普通の衣装）ガチャで出る本の色の確率
		public float[] bookColorProbs_R_A = { 0f, 1f, 0f, 0f };	//!< Ｒ(普通の衣装）ガチャで出る本の色の確率
		public float[] bookColorProbs_SR_A = { 0f, 0.5f, 0.5f, 0f };	//!< ＳＲ(普通の衣装）ガチャで出る本の色の確率
		public float[] bookColorProbs_SR_B = { 0f, 0f, 0.1f, 0f };	//!< ＳＲ(レアな衣装）ガチャで出る本の色の確率
		public float[] bookColorProbs_UR_A = { 0f, 0.8f, 0.17f, 0.03f };	//!< ＵＲ(普通の衣装）ガチャで出る本の色の確率
		public float[] bookColorProbs_UR_B = { 0f, 0f, 0.8f, 0.2f };	//!< ＵＲ(レアな衣装）ガチャで出る本の色の確率
		public float[] bookColorProbs_UR_C = { 0f, 0f, 0f, 1f };	//!< ＵＲ(レアな衣装2）ガチャで出る本の色の確率

		/// <summary>
		/// Each table's three weights pair with the three-entry Shake array that ChooseShake builds
		/// for the same case; for example, shakeProbs_UR_Silver gives None 10%, Fake 9% and Real
		/// 81%.
		/// </summary>
		[Header("シェイクの確率")]
		public float[] shakeProbs_R_Bronze = { 0.7f, 0.3f, 0f };	//!< Ｒブロンズガチャで出るシェイクの確率
		public float[] shakeProbs_R_Silver = { 0.7f, 0.3f, 0f };	//!< Ｒシルバーガチャで出るシェイクの確率
		public float[] shakeProbs_SR_Silver = { 0f, 0f, 1f };		//!< ＳＲシルバーガチャで出るシェイクの確率
		public float[] shakeProbs_SR_Gold = { 0.6f, 0.4f, 0f };	//!< ＳＲゴールドガチャで出るシェイクの確率
		public float[] shakeProbs_UR_Silver = { 0.1f, 0.09f, 0.81f };	//!< ＵＲシルバーガチャで出るシェイクの確率
		public float[] shakeProbs_UR_Gold = { 0.4f, 0.3f, 0.3f };	//!< ＵＲゴールドガチャで出るシェイクの確率
		public float[] shakeProbs_UR_Rainbow = { 1f, 0f, 0f };	//!< ＵＲレインボーガチャで出るシェイクの確率

		/// <summary>
		/// Assigned as the guide avatar's localScale; the negative x mirrors it horizontally, while
		/// x and y keep a magnitude of 0.01.
		/// </summary>
		public readonly Vector3 RightDirection = new Vector3(-0.01f, 0.01f, 1f);	//!< 右方向

		/// <summary>
		/// ガチャアバターのアニメーションの名前のHash値です。
		/// </summary>
		readonly int avatarNormalHash = Animator.StringToHash("Normal");
		/// <summary>
		/// Trigger hashes passed to SetGuideAvatarAnimation; computing them once avoids hashing the
		/// names again on each state entry.
		/// </summary>
		readonly int avatarSurpriseHash = Animator.StringToHash("Surprise");
		readonly int avatarGachaSerifHash = Animator.StringToHash("GachaSerif");

		/// <summary>
		/// ガチャ演出の状態です。
		/// </summary>
		public enum State
		{
			/// <summary>
			/// Transitions come from explicit assignments in Enter and Update methods and in
			/// callbacks, never from the enum order.
			/// </summary>
			Idle, //!< Idle
			Init, //!< 初期化
			Gacya001Avatar, //!< ガチャ演出（001Avatar）
			Gacya001FukidasiAppear, //!< ガチャ演出（001FukidasiAppear）
			Gacya001Grimoire, //!< ガチャ演出（001Grimoire）
			Gacya001FukidasiOut, //!< ガチャ演出（001FukidasiOut）
			Gacya002Shock, //!< ガチャ演出（002Shock）
			Gacya002AvatarOut, //!< ガチャ演出（002AvatarOut）
			Gacya002Bright, //!< ガチャ演出（002Bright）
			Gacya003, //!< ガチャ演出（003）
			Gacya003Swipe, //!< ガチャ演出（003Swipe）
			Gacya004BookOpen, //!< ガチャ演出（004BookOpen）
			Gacya004PageMoveup, //!< ガチャ演出（004PageMoveup）
			Gacya004BGMove, //!< ガチャ演出（004BGMove）
			Gacya005Twinkle, //!< ガチャ演出（005Twinkle）
			Gacya005Page, //!< ガチャ演出（005Page）
			Gacya006, //!< ガチャ演出（006）
			Gacya006Rankup, //!< ガチャ演出（006Rankup）
			Gacya006Existchara, //!< ガチャ演出（006Existchara）
			Gacya006Pageforward, //!< ガチャ演出（006Pageforward）
			SkipAction, //!< ガチャ演出（SkipAction）
			Result, //!< ガチャ演出（Result）
		}

		/// <summary>
		/// 魔導書の色です。
		/// </summary>
		public enum BookColor
		{
			/// <summary>
			/// Declaration order matters: values index magicCircles, and OnChangeBookColor raises
			/// the color by adding one, so Silver becomes Gold.
			/// </summary>
			Bronze,
			Silver,
			Gold,
			Rainbow,
			Max
		}

		/// <summary>
		/// ポルタの衣装の種類です。
		/// </summary>
		private enum Costume
		{
			/// <summary>
			/// As the initial cachedCostume, None guarantees that the first Init loads avatar
			/// materials and creates the guide avatar.
			/// </summary>
			None = 0,
			/// <summary>
			/// The numbers are cast to int as NPC avatar master ids in GetNpcAvatarParts, and
			/// GetFukidashi subtracts Normal, so Normal, Rare and SuperRare map to bubbles A, B and
			/// C.
			/// </summary>
			Normal = 16,	//!< 通常
			Rare = 17,	//!< Ｒａｒｅ
			SuperRare = 18,	//!< ＳｕｐｅｒＲａｒｅ
			Max = 19
		}

		/// <summary>
		/// ガチャ演出でのシェイクの種類です。
		/// </summary>
		private enum Shake
		{
			/// <summary>
			/// Fake plays the decoy sound and shows the question mark without touching the book,
			/// while Real shows the grimoire fall effect and starts the book color change.
			/// </summary>
			None,
			Fake,
			Real
		}

		/// <summary>
		/// 吹き出しの種類です。
		/// </summary>
		public enum Fukidashi
		{
			A = 0,
			B = 1,
			C = 2,
			Max
		}

		/// <summary>
		/// レアリティによるグループインデックスです。
		/// </summary>
		public enum RarityIndex
		{
			/// <summary>
			/// Ordered so that tests such as rarityIndex &gt;= RarityIndex.SR also select every
			/// higher group; MAX is a count, not a group.
			/// </summary>
			N = 0,
			R = 1,
			SR = 2,
			SRP = 3,
			UR = 4,
			URP = 5,
			MAX = 6,
		}

		/// <summary>
		/// Handlers are registered in Awake, and every transition in the class is made by assigning
		/// CurrentState.
		/// </summary>
		StateMachine<State> stateMachine = new StateMachine<State>();
		State prevState;
		/// <summary>
		/// Stored by StartShowAnimation; EnterResult invokes it once and clears it.
		/// </summary>
		System.Action actionCompleted;
		/// <summary>
		/// Number of results of type 5, fixed in EnterGacya004PageMoveup and shared by every later
		/// page phase.
		/// </summary>
		int needPageCount;	//!< 必要ページ数
		/// <summary>
		/// Step cursor reused by each page phase: it is reset to 0 at each phase start and
		/// incremented once per page handled.
		/// </summary>
		int generatedPageCount;	//!< 生成したページ数
		/// <summary>
		/// Maps step number to result index; as an identity table, step i handles getResults[i].
		/// </summary>
		int[] pageOrders = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };	//!< ガチャ結果の順番で動かすページのインデックス
		Clock localClock = new Clock();	//!< ガチャ演出ローカルクロック
		Vector2 localCursorStartPos = Vector2.zero;	//!< カーソルのスタート座標
		bool dragging = false;	//!< ドラッグ中フラグ
		bool isSwipeActionCompleted = false;	//!< スワイプ操作完了フラグ
		GameObject guideAvatar = null;
		AvatarManager cachedAvatarManager = null;
		AvatarParts cachedNpcAvatarParts = null;
		Costume cachedCostume = Costume.None;
		/// <summary>
		/// Result indices whose rarity group equals the highest one; these pages show
		/// currentBookColor and are where the rank-up plays.
		/// </summary>
		List<int> bookColorChangedPageList;
		/// <summary>
		/// Color shown on the grimoire and book. It starts from ChooseBookColor, rises one step per
		/// OnChangeBookColor call and is set to trueBookColor during the rank-up.
		/// </summary>
		BookColor currentBookColor;
		/// <summary>
		/// Color implied by the highest rarity, from GetBookColor.
		/// </summary>
		BookColor trueBookColor;
		Shake shakeType = Shake.None;
		/// <summary>
		/// Set by SetupRankupEffects for UR and higher; it starts MeteorSE and turns on the star
		/// and aurora children of the starry sky.
		/// </summary>
		bool meteorEffectEnabled;
		bool raitaEffectEnabled;

		/// <summary>
		/// レアリティからグループインデックスを取得します。
		/// </summary>
		/// <returns>The rarity index.</returns>
		/// <param name="rarity">Rarity.</param>
		public static RarityIndex GetRarityIndex(UnitMaster.Rarity rarity)
		{
			// Each branch is a half-open range of UnitMaster.Rarity values, so a rarity between SR
			// and SRP lands in SR. Anything at or below N gives N, and anything at or above URP
			// gives URP.
			var rarityIndex = RarityIndex.N;
			if (rarity <= UnitMaster.Rarity.N) {
				rarityIndex = RarityIndex.N;
			} else if (rarity >= UnitMaster.Rarity.R && rarity < UnitMaster.Rarity.SR) {
				rarityIndex = RarityIndex.R;
			} else if (rarity >= UnitMaster.Rarity.SR && rarity < UnitMaster.Rarity.SRP) {
				rarityIndex = RarityIndex.SR;
			} else if (rarity >= UnitMaster.Rarity.SRP && rarity < UnitMaster.Rarity.UR) {
				rarityIndex = RarityIndex.SRP;
			} else if (rarity >= UnitMaster.Rarity.UR && rarity < UnitMaster.Rarity.URP) {
				rarityIndex = RarityIndex.UR;
			} else if (rarity >= UnitMaster.Rarity.URP) {
				rarityIndex = RarityIndex.URP;
			}
			return rarityIndex;
		}

		/// <summary>
		/// ドラッグさせ始めたイベントを処理します。
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			// Drags count only in the swipe phase and only with the left button; other drags leave
			// dragging false, so their end is ignored.
			if (stateMachine.CurrentState != State.Gacya003Swipe) {
				return;
			}
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			// 開始座標を記録する
			this.localCursorStartPos = Vector2.zero;
			// The start is stored in blockImage local coordinates so that the end point, converted
			// the same way, can be subtracted from it.
			RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)blockImage.rectTransform, eventData.position, eventData.pressEventCamera, out localCursorStartPos);
			dragging = true;
		}

		/// <summary>
		/// ドラッグし終わったイベントを処理します
		/// </summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			if (stateMachine.CurrentState != State.Gacya003Swipe) {
				return;
			}
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			// A begin must have been recorded in the swipe phase, and once a swipe is accepted,
			// later drags are ignored.
			if (!dragging) {
				return;
			}
			if (isSwipeActionCompleted) {
				return;
			}
			// ドラッグ終了を記録する
			dragging = false;
			// 終了座標を記録する
			var localCursorEndPos = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)blockImage.rectTransform, eventData.position, eventData.pressEventCamera, out localCursorEndPos);
			// Before normalization, the vector's magnitude is the drag length, kept in
			// lengthThreshold.
			var moveVector = localCursorEndPos - localCursorStartPos;
			var lengthThreshold = moveVector.magnitude;
			// A zero-length drag normalizes to the zero vector, its dot is 0, and it is rejected
			// as not leftward.
			moveVector.Normalize();
			var dirDot = Vector2.Dot(moveVector, Vector2.left);
			// dragging is already cleared here, so a rejected drag needs a fresh press before it
			// can try again.
			if (dirDot < SwipeDirDotThreshold) {
				return;
			}
			// For example, a leftward drag of 300 units passes the 284 limit; a drag of 200 units
			// passes only if the last delta.x has a magnitude of at least 4.
			if (lengthThreshold > BlockImageWidth * SwipeLengthThreshold) {
				isSwipeActionCompleted = true;
				return;
			}
			if (Mathf.Abs(eventData.delta.x) >= SwipeSpeedThreshold) {
				isSwipeActionCompleted = true;
				return;
			}
		}
		public void OnSecondsChanged(int seconds)
		{}
		public void OnTimeOut()
		{}
		/// <summary>
		/// スキップボタンの押下時の処理
		/// </summary>
		public void OnClickSkipButton()
		{
			// Skip is refused before Init has finished its setup and once the sequence is skipping
			// or finished, so SkipAction's cleanup runs at most once per show.
			if (stateMachine.CurrentState == State.Idle ||
			   stateMachine.CurrentState == State.Init ||
			   stateMachine.CurrentState == State.SkipAction ||
			   stateMachine.CurrentState == State.Result) {
				return;
			}
			SoundManager.Instance.Play("se_ok_03");
			prevState = stateMachine.CurrentState;
			stateMachine.CurrentState = State.SkipAction;
		}

		/// <summary>
		/// ガチャ演出スタート
		/// </summary>
		public void StartShowAnimation(System.Action onCompleted)
		{
			// The raycast is turned on and the panel is shown before Init is entered, whose Enter
			// starts the setup coroutine.
			EnableBlockImageRaycast();
			ShowPanel();
			this.actionCompleted = onCompleted;
			stateMachine.CurrentState = State.Init;
		}
		/// <summary>
		/// ガチャ演出Idle
		/// </summary>
		public void EndShowAnimation()
		{
			// Idle has no handlers, so the sequence stops advancing before the starry sky, raycast
			// and panel are turned off.
			stateMachine.CurrentState = State.Idle;
			HideBgStarrySkyPanel();
			DisableBlockImageRaycast();
			HidePanel();
		}

		/// <summary>
		/// Shows the panel and moving background without touching the state machine.
		/// </summary>
		public void ShowBG()
		{
			ShowPanel();
			bgMoveRoot.ShowPanel();
		}

		#region 汎用

		/// <summary>
		/// 確率配列から要素を取り出します
		/// </summary>
		static Type ChooseRandom<Type>(Type[] values, float[] probs)
		{
			// The weights are summed first, so they need not add up to 1, and a random point in
			// [0, total] is then walked down the table. Example: for probs {0.2, 0.3, 0.5} and a
			// random value of 0.6, x is 0.6, then 0.4 after the first entry, then 0.1, which is
			// below 0.5, so values[2] is chosen.
			float probTotal = 0;
			foreach (var prob in probs) {
				probTotal += (float)prob;
			}
			var x = UnityEngine.Random.value * probTotal;
			// This fallback is used when x is below no entry, for instance when Random.value
			// returns exactly 1 or every weight is 0. It is the last element of values, not of
			// probs, and values needs at least probs.Length entries.
			var defaultValue = values[values.Length - 1];
			for (var i = 0; i < probs.Length; i++) {
				// The strict comparison skips zero-weight entries even when x is 0.
				if (x < probs[i]) {
					return values[i];
				}
				x -= probs[i];
			}
			return defaultValue;
		}

		#endregion

		#region ガチャ演出

		/// <summary>
		/// ガチャ結果から一番出たレアリティのグループインデックスを取ります。
		/// </summary>
		/// <returns>The max rarity.</returns>
		/// <param name="result">Result.</param>
		public static RarityIndex GetMaxRarityIndex(GachaResult result)
		{
			// すべて０スタートで考える
			var getResults = result.gachaResultDetail.getResults;
			// Starting at N means an empty result list yields N; each unit's rarity is looked up
			// in UnitMaster by its master id.
			var rarityIndex = RarityIndex.N;
			for (var i = 0; i < getResults.Count; i++) {
				var getResult = getResults[i];
				var unit = GameManager.Instance.UnitMaster.GetUnit(getResult.unitDetail.mstUnitId);
				var tempRarityIndex = GetRarityIndex(unit.Rarity);
				if (tempRarityIndex > rarityIndex) {
					rarityIndex = tempRarityIndex;
				}
			}
			return rarityIndex;
		}

		/// <summary>
		/// ガチャ結果の指定レアリティが出ているページ番号を取ります。
		/// </summary>
		/// <returns>The page list by rarity index.</returns>
		List<int> GetPageListByRarityIndex(GachaResult result, RarityIndex rarityIndex)
		{
			// ページ番号なのでリストの長さとしては使わないことにする
			var pageIndexList = new List<int>();
			// Indices are positions in getResults, the same values pageOrders holds, so they can
			// be matched against page steps.
			var getResults = result.gachaResultDetail.getResults;
			for (var i = 0; i < getResults.Count; i++) {
				var getResult = getResults[i];
				var unit = GameManager.Instance.UnitMaster.GetUnit(getResult.unitDetail.mstUnitId);
				var tempRarityIndex = GetRarityIndex(unit.Rarity);
				if (rarityIndex == tempRarityIndex) {
					pageIndexList.Add(i);
				}
			}
			return pageIndexList;
		}

		/// <summary>
		/// 衣装をランダムで決定します。
		/// </summary>
		/// <param name="rarityIndex">Rarity index.</param>
		Costume ChooseCostume(RarityIndex rarityIndex)
		{
			if (gachaSequence.isFirstGacha) {
				// 初めてのガチャは普段の服装に固定
				return Costume.Normal;
			}
			// Nはプロトのリターンが存在なんだけど、ブロンズの確率引く時は別の確率を引かないと駄目なので、とりあえずそのまま突っ込んでおく
			var costumes = new Costume[] { Costume.Normal, Costume.Normal, Costume.Normal };
			// The default N case uses an all-Normal array, so the weights cannot change the
			// outcome.
			var probs = costumeProbs_N;
			// The branches test from the highest group down because the >= tests overlap; SRP
			// falls into the SR branch and URP into UR. With the default UR weights, the odds are
			// Normal 20%, Rare 30% and SuperRare 50%.
			if (rarityIndex >= RarityIndex.UR) {
				costumes = new Costume[] { Costume.Normal, Costume.Rare, Costume.SuperRare };
				probs = costumeProbs_UR;
			} else if (rarityIndex >= RarityIndex.SR) {
				costumes = new Costume[] { Costume.Normal, Costume.Rare, Costume.Rare };
				probs = costumeProbs_SR;
			} else if (rarityIndex >= RarityIndex.R) {
				costumes = new Costume[] { Costume.Normal, Costume.Normal, Costume.Normal };
				probs = costumeProbs_R;
			}
			return ChooseRandom<Costume>(costumes, probs);
		}

		/// <summary>
		/// 本の色をランダムで決定します。
		/// </summary>
		/// <param name="rarityIndex">Rarity index.</param>
		/// <param name="costume">Costume.</param>
		BookColor ChooseBookColor(RarityIndex rarityIndex, Costume costume)
		{
			// Relies on trueBookColor being set already, which Init does just before this call.
			if (gachaSequence.isFirstGacha) {
				// 初めてのガチャは本当の本の色に固定
				return trueBookColor;
			}
			// For N the array keeps its default values, all Bronze, so the pick is Bronze whatever
			// the weights.
			var bookColors = new BookColor[4];
			var probs = bookColorProbs_N_A;
			if (rarityIndex >= RarityIndex.UR) {
				bookColors = new BookColor[] { BookColor.Bronze, BookColor.Silver, BookColor.Gold, BookColor.Rainbow };
				// A costume without a case keeps the bookColorProbs_N_A weights, which pick the
				// first color of the rarity's array.
				switch (costume) {
					case Costume.Normal:
						probs = bookColorProbs_UR_A;
						break;
					case Costume.Rare:
						probs = bookColorProbs_UR_B;
						break;
					case Costume.SuperRare:
						probs = bookColorProbs_UR_C;
						break;
				}
			} else if (rarityIndex >= RarityIndex.SR) {
				bookColors = new BookColor[] { BookColor.Bronze, BookColor.Silver, BookColor.Gold, BookColor.Gold };
				switch (costume) {
					case Costume.Normal:
						probs = bookColorProbs_SR_A;
						break;
					case Costume.Rare:
						probs = bookColorProbs_SR_B;
						break;
				}
			} else if (rarityIndex >= RarityIndex.R) {
				// R always yields Silver because every entry is Silver.
				bookColors = new BookColor[] { BookColor.Silver, BookColor.Silver, BookColor.Silver, BookColor.Silver };
				probs = bookColorProbs_R_A;
			}
			return ChooseRandom<BookColor>(bookColors, probs);
		}

		/// <summary>
		/// ガチャ結果から、引いたレアリティのガチャの色を返します
		/// </summary>
		BookColor GetBookColor(RarityIndex rarityIndex)
		{
			// UR and URP map to Rainbow, SR and SRP to Gold, R to Silver, and N to Bronze.
			if (rarityIndex >= RarityIndex.UR) {
				return BookColor.Rainbow;
			} else if (rarityIndex >= RarityIndex.SR) {
				return BookColor.Gold;
			} else if (rarityIndex >= RarityIndex.R) {
				return BookColor.Silver;
			}
			return BookColor.Bronze;
		}

		/// <summary>
		/// シェイクの有無を決定します。
		/// </summary>
		/// <param name="rarityIndex">Rarity index.</param>
		Shake ChooseShake(RarityIndex rarityIndex)
		{
			if (gachaSequence.isFirstGacha) {
				// 初めてのガチャはシェイクしないことに固定
				return Shake.None;
			}
			// Reads currentBookColor, so ChooseBookColor must run first; the shake depends on the
			// shown color, not the true one.
			var bookColor = this.currentBookColor; // 元のブックカラー
			var shakes = new Shake[] { Shake.None, Shake.Fake, Shake.Fake };
			// The default table covers N results and book colors without a case, such as a Bronze
			// book on a UR result.
			var probs = shakeProbs_R_Bronze;
			if (rarityIndex >= RarityIndex.UR) {
				switch (bookColor) {
					case BookColor.Silver:
						shakes = new Shake[] { Shake.None, Shake.Fake, Shake.Real };
						probs = shakeProbs_UR_Silver;
						break;
					case BookColor.Gold:
						shakes = new Shake[] { Shake.None, Shake.Fake, Shake.Real };
						probs = shakeProbs_UR_Gold;
						break;
					case BookColor.Rainbow:
						// On UR a Rainbow book already shows the true color, so every entry is
						// None.
						shakes = new Shake[] { Shake.None, Shake.None, Shake.None };
						probs = shakeProbs_UR_Rainbow;
						break;
				}
			} else if (rarityIndex >= RarityIndex.SR) {
				switch (bookColor) {
					case BookColor.Silver:
						shakes = new Shake[] { Shake.None, Shake.Fake, Shake.Real };
						probs = shakeProbs_SR_Silver;
						break;
					case BookColor.Gold:
						// With the default weights, SR with a Gold book gives None 60% and Fake
						// 40%.
						shakes = new Shake[] { Shake.None, Shake.Fake, Shake.None };
						probs = shakeProbs_SR_Gold;
						break;
				}
			} else if (rarityIndex >= RarityIndex.R) {
				shakes = new Shake[] { Shake.None, Shake.Fake, Shake.Fake };
				probs = shakeProbs_R_Silver;
			}
			return ChooseRandom<Shake>(shakes, probs);
		}

		/// <summary>
		/// 隕石、ライト演出の有効無効状態を決定します。
		/// </summary>
		/// <param name="rarityIndex">Rarity index.</param>
		void SetupRankupEffects(RarityIndex rarityIndex)
		{
			// Runs after ChooseShake and can override its pick, so it must come last in Init.
			meteorEffectEnabled = false;
			raitaEffectEnabled = false;

			// With the default tables, a UR result on a Silver book always ends with a Real shake
			// and the raita effect, whatever ChooseShake returned.
			if (rarityIndex >= RarityIndex.UR) {
				meteorEffectEnabled = true;
				switch (this.currentBookColor) {
					case BookColor.Silver:
						shakeType = Shake.Real;	// シルバーブックがゴールドかレインボーに変更する時はシェイクが発生する
						raitaEffectEnabled = true;
						break;
					case BookColor.Gold:
						if (shakeType != Shake.Real) {	// シェイクすると、Goldからの変更もRaitaEffectが再生される
							raitaEffectEnabled = true;
						}
						break;
				}
			} else if (rarityIndex >= RarityIndex.SR) {
				// For SR, any shown color other than Gold, which is trueBookColor here, forces a
				// Real shake.
				if (this.currentBookColor != trueBookColor) {	// シルバーブックがゴールドかレインボーに変更する時はシェイクが発生する
					shakeType = Shake.Real;
				}
			} else {
				// Below SR, the shown color always equals the true one, so a Real shake is
				// downgraded to Fake.
				if (shakeType == Shake.Real) {	// それ以外の時はリアルシェイクをフェイクシェイクに変更する
					shakeType = Shake.Fake;
				}
			}
		}

		/// <summary>
		/// 吹き出しの種類を返します。
		/// </summary>
		/// <returns>The fukidashi.</returns>
		/// <param name="costume">Costume.</param>
		Fukidashi GetFukidashi(Costume costume)
		{
			// Example: Rare is 17 and Normal is 16, so 17 − 16 = 1, which is bubble B; None would
			// give −16, so a chosen costume is expected.
			return (Fukidashi)(costume - Costume.Normal);
		}

		/// <summary>
		/// Init状態の開始動作
		/// </summary>
		void EnterInit()
		{
			EnableBlockImageRaycast();
			// Runs as a coroutine because avatar material loading reports completion through a
			// callback.
			StartCoroutine(Init());
		}

		/// <summary>
		/// Init状態の更新
		/// </summary>
		IEnumerator Init()
		{
			// Order matters: trueBookColor before ChooseBookColor, currentBookColor before
			// ChooseShake, and shakeType before SetupRankupEffects.
			var rarityIndex = GetMaxRarityIndex(gachaSequence.GachaResult);
			this.bookColorChangedPageList = GetPageListByRarityIndex(gachaSequence.GachaResult, rarityIndex);
			this.trueBookColor = GetBookColor(rarityIndex);
			var costume = ChooseCostume(rarityIndex);
			this.currentBookColor = ChooseBookColor(rarityIndex, costume);
			this.shakeType = ChooseShake(rarityIndex);
			SetupRankupEffects(rarityIndex);
			// GetNpcLoadAvatarAssetIds updates cachedCostume, so a later Init with the same
			// costume skips loading and keeps the existing guide avatar.
			if (costume != cachedCostume) {
				PopupManager.ShowNowLoading(true);
				var wait = true;
				var npcIds = GetNpcLoadAvatarAssetIds(costume);
				AvatarManagerInstance.LoadAvatarMaterial(npcIds, () => {
					wait = false;
				});
				// Waits frame by frame until the load callback clears wait; the loading popup
				// stays up the whole time.
				yield return new WaitWhile(() => wait);
				PopupManager.ShowNowLoading(false);
				CreateGuideAvatar(costume);
			}
			var fukidashi = GetFukidashi(costume);
			this.fukidasiRoot.Setup(fukidashi);
			this.fukidasiText.Setup(fukidashi);
			// Both book views start in the shown color, which can differ from the true one until a
			// shake or the rank-up changes it.
			this.grimoireRoot.Setup(this.currentBookColor);
			this.bookRoot.Setup(this.currentBookColor);
			stateMachine.CurrentState = State.Gacya001Avatar;
		}

		/// <summary>
		/// Gacya001Avatar状態の開始動作
		/// </summary>
		void EnterGacya001Avatar()
		{
			ShowSkipButton();
			HideBgStarrySkyPanel();
			bgMoveRoot.ShowPanel();
			avatarRoot.ShowPanel();
			avatarRoot.StartAppearAction();
			SetGuideAvatarFace("Normal");
			SetGuideAvatarAnimation(avatarNormalHash);
			// Each timed state resets and unpauses the shared clock; here 4/3 ≈ 1.33 s for the
			// avatar's appear action before the bubble.
			localClock.Reset(4f/3f);
			localClock.Unpause();
		}

		/// <summary>
		/// Gacya001Avatar状態の更新
		/// </summary>
		void UpdateGacya001Avatar()
		{
			// The sound plays on the same frame that starts the bubble state.
			if (localClock.IsDone) {
				SoundManager.Instance.Play("se_unitchange");
				stateMachine.CurrentState = State.Gacya001FukidasiAppear;
			}
		}

		/// <summary>
		/// Gacya001FukidasiAppear状態の開始動作
		/// </summary>
		void EnterGacya001FukidasiAppear()
		{
			fukidasiRoot.ShowPanel();
			fukidasiRoot.StartAppearAction();
			localClock.Reset(0.5f);
			localClock.Unpause();
		}

		/// <summary>
		/// Gacya001FukidasiAppear状態の更新
		/// </summary>
		void UpdateGacya001FukidasiAppear()
		{
			if (localClock.IsDone) {
				stateMachine.CurrentState = State.Gacya001Grimoire;
			}
		}

		/// <summary>
		/// Gacya001Grimoire状態の開始動作
		/// </summary>
		void EnterGacya001Grimoire()
		{
			// The text is placed at the bubble's center, so the bubble must already be set up and
			// shown.
			var fukidashiCenter = this.fukidasiRoot.TextCenterPos;
			fukidasiText.SetTargetPos(fukidashiCenter);
			fukidasiText.ShowPanel();
			SetGuideAvatarAnimation(avatarGachaSerifHash);
			grimoireRoot.ShowPanel();
			grimoireRoot.StartAppearAction();
			// 25/15 ≈ 1.67 s for the grimoire appear action and the speech.
			localClock.Reset(25f/15f);
			localClock.Unpause();
			SoundManager.Instance.Play("se_skill_05");
		}

		/// <summary>
		/// Gacya001Grimoire状態の更新
		/// </summary>
		void UpdateGacya001Grimoire()
		{
			if (localClock.IsDone) {
				stateMachine.CurrentState = State.Gacya001FukidasiOut;
			}
		}

		/// <summary>
		/// Gacya001FukidasiOut状態の開始動作
		/// </summary>
		void EnterGacya001FukidasiOut()
		{
			// The bubble's panel stays active through its 1 s out action and is hidden only in
			// LeaveGacya001FukidasiOut.
			fukidasiText.HidePanel();
			fukidasiRoot.StartOutAction();
			localClock.Reset(1f);
			localClock.Unpause();
		}

		/// <summary>
		/// Gacya001FukidasiOut状態の更新
		/// </summary>
		void UpdateGacya001FukidasiOut()
		{
			if (localClock.IsDone) {
				stateMachine.CurrentState = State.Gacya002Shock;
			}
		}
	
		/// <summary>
		/// Gacya001FukidasiOut状態の終了動作
		/// </summary>
		void LeaveGacya001FukidasiOut()
		{
			fukidasiRoot.HidePanel();
		}

		/// <summary>
		/// Gacya002Shock状態の開始動作
		/// </summary>
		void EnterGacya002Shock()
		{
			// With no shake, the state moves on at once; otherwise only the shock action's
			// callback advances it, since UpdateGacya002Shock is empty.
			if (shakeType != Shake.None) {
				SetGuideAvatarFace("Surprise");
				SetGuideAvatarAnimation(avatarSurpriseHash);
				gacyaRoot.StartShockAction(OnShockActionCompleted);
				if (shakeType == Shake.Fake) {
					SoundManager.Instance.Play("se_gacha_08_damashi");
				} else {
					SoundManager.Instance.Play("se_gacha_08");
				}
			} else {
				stateMachine.CurrentState = State.Gacya002AvatarOut;
			}
		}

		/// <summary>
		/// Gacya002Shock状態の更新
		/// </summary>
		void UpdateGacya002Shock()
		{}

		/// <summary>
		/// Gacya002Shocの終わった通知を受け取る関数
		/// </summary>
		void OnShockActionCompleted()
		{
			// The guard stops a callback that arrives after a skip, or after any state change,
			// from pulling the state back.
			if (stateMachine.CurrentState == State.Gacya002Shock) {
				stateMachine.CurrentState = State.Gacya002AvatarOut;
			}
		}

		/// <summary>
		/// Gacya002AvatarOut状態の開始動作
		/// </summary>
		void EnterGacya002AvatarOut()
		{
			StartCoroutine(Gacya002AvatarOut());
		}

		IEnumerator Gacya002AvatarOut()
		{
			// For Fake, there is a 0.5 s pause and then the question mark is shown for 1 s.
			if (shakeType == Shake.Fake) {
				yield return new WaitForSeconds(0.5f);
				questionRoot.gameObject.SetActive(true);
				yield return new WaitForSeconds(1.0f);
				questionRoot.gameObject.SetActive(false);
			}
			// Acts only on Real, where it also starts the book color change.
			ShowGrimoireFallEffect();
			avatarRoot.StartOutAction(OnAvatarOutCompleted);
			// Real advances here after 2 s on localClock, while other shakes advance in
			// OnAvatarOutCompleted; both paths test shakeType, so only one of them moves to
			// Bright.
			if (shakeType == Shake.Real) {
				localClock.Reset(2f);
				localClock.Unpause();
				while (!localClock.IsDone) {
					yield return null;
				}
				stateMachine.CurrentState = State.Gacya002Bright;
			}
		}

		/// <summary>
		/// Gacya002AvatarOut状態の終了動作
		/// </summary>
		void LeaveGacya002AvatarOut()
		{
			HideGrimoireFallEffect();
			avatarRoot.HidePanel();
		}

		/// <summary>
		/// AvatarActionの終わった通知を受け取る関数
		/// </summary>
		void OnAvatarOutCompleted()
		{
			// Skipped for Real, whose timed path in Gacya002AvatarOut does the transition.
			if (shakeType != Shake.Real) {
				stateMachine.CurrentState = State.Gacya002Bright;
			}
		}

		/// <summary>
		/// Gacya002Bright状態の開始動作
		/// </summary>
		void EnterGacya002Bright()
		{
			ShowBrightNormalEffect();
			// The effect stays on through the swipe and is hidden in LeaveGacya003Swipe or on
			// skip.
			stateMachine.CurrentState = State.Gacya003;
		}

		/// <summary>
		/// Gacya003状態の開始動作
		/// </summary>
		void EnterGacya003()
		{
			ShowGacya003Arrow();
			ShowGacya003Hand();
			gacyaRoot.StartGacya003AppearAction(OnGacya003AppearCompleted);
		}

		/// <summary>
		/// Gacya003AppearAction状態の完了通知を受け取る関数
		/// </summary>
		void OnGacya003AppearCompleted()
		{
			// Guarded like the shock callback so a late completion cannot re-enter the swipe
			// phase.
			if (stateMachine.CurrentState == State.Gacya003) {
				stateMachine.CurrentState = State.Gacya003Swipe;
			}
		}

		/// <summary>
		/// Gacya003Swipe状態の開始動作
		/// </summary>
		void EnterGacya003Swipe()
		{
			// Cleared so that a swipe accepted in an earlier show cannot complete this one.
			isSwipeActionCompleted = false;
			localClock.Reset(SwipeTimeout);
			localClock.Unpause();
		}

		/// <summary>
		/// Gacya003Swipe状態の更新
		/// </summary>
		void UpdateGacya003Swipe()
		{
			// OnEndDrag only sets the flag; the transition happens here inside the state machine's
			// update.
			if (isSwipeActionCompleted) {
				SoundManager.Instance.Play("se_gacha_03");
				localClock.Reset(SwipeTimeout);
				stateMachine.CurrentState = State.Gacya004BookOpen;
			}
		}

		/// <summary>
		/// Gacya003Swipe状態の終了動作
		/// </summary>
		void LeaveGacya003Swipe()
		{
			grimoireRoot.HidePanel();
			HideBrightNormalEffect();
			HideGacya003Arrow();
			HideGacya003Hand();
			gacyaRoot.StartNoAction();
		}
	
		/// <summary>
		/// Gacya004BookOpen状態の開始動作
		/// </summary>
		void EnterGacya004BookOpen()
		{
			bookRoot.ShowPanel();
			bookRoot.StartBookAppearAction(OnGacya004BookAppearCompleted);
		}

		/// <summary>
		/// Gacya004BookAppear状態の完了通知を受け取る関数
		/// </summary>
		void OnGacya004BookAppearCompleted()
		{
			// se_gacha_04 started here is faded out with Stop when the page move-up phase ends.
			SoundManager.Instance.Play("se_gacha_04");
			SoundManager.Instance.Play("se_recovery");
			stateMachine.CurrentState = State.Gacya004PageMoveup;
		}
	
		/// <summary>
		/// Gacya004PageMoveup状態の開始動作
		/// </summary>
		void EnterGacya004PageMoveup()
		{
			// needPageCount is fixed here, and page 0 is shown before any count check, so the
			// count is expected to be between 1 and PageMax.
			needPageCount = ComputeNeedPageCount();
			generatedPageCount = 0;
			MakeGacya004PageMoveup();
			SetupGacya004PageMoveupTimer();
		}
	
		/// <summary>
		/// Gacya004PageMoveup状態の更新
		/// </summary>
		void UpdateGacya004PageMoveup()
		{
			if (localClock.IsDone) {
				// The finished check follows the timer, so the pause after the last page elapses
				// before the background move begins.
				if (IsGacya004PageMoveupFinished()) {
					stateMachine.CurrentState = State.Gacya004BGMove;
					SoundManager.Instance.Stop("se_gacha_04", 100);
				} else {
					MakeGacya004PageMoveup();
					SetupGacya004PageMoveupTimer();
				}
			}
		}
	
		/// <summary>
		/// ページの移動が終わったかどうかを返します
		/// </summary>
		bool IsGacya004PageMoveupFinished()
		{
			// Moves on once every counted page has been started.
			return this.generatedPageCount >= this.needPageCount;
		}

		/// <summary>
		/// ページを移動させる
		/// </summary>
		void MakeGacya004PageMoveup()
		{
			// Slot and result index share the step number, so slot i carries
			// getResults[pageOrders[i]].
			var gacya004page = gacya004Pages[generatedPageCount];
			var pageOrder = pageOrders[generatedPageCount];
			gacya004page.ShowPanel();
			gacya004page.StartMoveupAction(pageOrder);
			SoundManager.Instance.Play("se_trade_01");
			generatedPageCount++;
		}

		/// <summary>
		/// ページの移動タイマーをセットアップします
		/// </summary>
		void SetupGacya004PageMoveupTimer()
		{
			// Between pages the delay is 0.2 × 2/3 ≈ 0.13 s, and after the last page it is 2/3 ≈
			// 0.67 s. With 3 pages, the sequence is: page 0, 0.13 s, page 1, 0.13 s, page 2, 0.67
			// s, then BGMove.
			var page = generatedPageCount < needPageCount ? 0.2f * 2f/3f : 2f/3f;
			localClock.Reset(page);
			localClock.Unpause();
		}

		/// <summary>
		/// Gacya004BGMove状態の開始動作
		/// </summary>
		void EnterGacya004BGMove()
		{
			ShowBgStarrySkyPanel();
			bgMoveRoot.StartMoveAction(OnGacya004BgMoveCompleted);
			SoundManager.Instance.Play("se_gacha_05");

			if (meteorEffectEnabled) {
				StartCoroutine(MeteorSE());
			}

			bookRoot.StartBookOutAction(OnGacya004BookOutCompleted);
			// The cursor restarts so that the same slots now move to the center.
			generatedPageCount = 0;
			MakeGacya004PageMovecenter();
			SetupGacya004PageMovecenterTimer();
		}

		IEnumerator MeteorSE()
		{
			// Starts 3.3 s after the background move begins and plays four times 1/6 s apart; a
			// skip stops it through StopAllCoroutines.
			yield return new WaitForSeconds(3.3f);
			for (var i = 0; i < 4; i++) {
				SoundManager.Instance.Play("se_skill_08");
				yield return new WaitForSeconds(1f/6f);
			}
		}
			
		/// <summary>
		/// Gacya004BGMove状態の更新
		/// </summary>
		void UpdateGacya004BGMove()
		{
			// Same tick pattern as the move-up phase, now driving the center moves.
			if (localClock.IsDone) {
				if (IsGacya004PageMovecenterFinished()) {
					stateMachine.CurrentState = State.Gacya005Twinkle;
				} else {
					MakeGacya004PageMovecenter();
					SetupGacya004PageMovecenterTimer();
				}
			}
		}

		/// <summary>
		/// Gacya004BGMove状態の終了動作
		/// </summary>
		void LeaveGacya004BGMove()
		{
			// Hides every PageMax slot, not only the used ones.
			for (var i = 0; i < gacya004Pages.Length; i++) {
				gacya004Pages[i].HidePanel();
			}
		}

		/// <summary>
		/// ページの移動が終わったかどうかを返します
		/// </summary>
		bool IsGacya004PageMovecenterFinished()
		{
			return generatedPageCount >= needPageCount;
		}

		/// <summary>
		/// ページを移動させる
		/// </summary>
		void MakeGacya004PageMovecenter()
		{
			var gacya004page = gacya004Pages[generatedPageCount];
			var pageOrder = pageOrders[generatedPageCount];
			gacya004page.ShowPanel();
			gacya004page.StartMovecenterAction(pageOrder);
			generatedPageCount++;
		}
	
		/// <summary>
		/// ページの移動タイマーをセットアップします
		/// </summary>
		void SetupGacya004PageMovecenterTimer()
		{
			// 0.2 × 1/3 ≈ 0.067 s between pages and 4 + 2/3 ≈ 4.67 s after the last, which leaves
			// room for the background move before Twinkle.
			var page = generatedPageCount < needPageCount ? 0.2f * 1f/3f : (4 + 2f/3f);
			localClock.Reset(page);
			localClock.Unpause();
		}

		/// <summary>
		/// Gacya004BgMoveAction状態の完了通知を受け取る関数
		/// </summary>
		void OnGacya004BgMoveCompleted()
		{
			bgMoveRoot.HidePanel();
		}
	
		/// <summary>
		/// Gacya004BookOut状態の完了通知を受け取る関数
		/// </summary>
		void OnGacya004BookOutCompleted()
		{
			bookRoot.HidePanel();
		}
	
		/// <summary>
		/// Gacya005Twinkle状態の開始動作
		/// </summary>
		void EnterGacya005Twinkle()
		{
			StartCoroutine(Gacya005Twinkle());
		}

		IEnumerator Gacya005Twinkle()
		{
			// Waits for gachaSequence to report its download complete before the twinkle, so the
			// reveal does not start early.
			while (!gachaSequence.DownloadCompleted) {
				yield return null;
			}

			ShowTwinkleEffect();
			SoundManager.Instance.Play("se_skillok");
			// The twinkle holds for 1 s before the pages are revealed.
			localClock.Reset(1);
			localClock.Unpause();

			while (!localClock.IsDone) {
				yield return null;
			}
			stateMachine.CurrentState = State.Gacya005Page;
		}

		/// <summary>
		/// Gacya005Page状態の開始動作
		/// </summary>
		void EnterGacya005Page()
		{
			generatedPageCount = 0;
			// All nodes are hidden first, then shown again one per step.
			pageForwardRoot.HideAllPageNode();
			pageForwardRoot.ShowPanel();
			MakeGacya005Page();
			SetupGacya005PageTimer();
		}
	
		/// <summary>
		/// Gacya005Page状態の更新
		/// </summary>
		void UpdateGacya005Page()
		{
			if (localClock.IsDone)
			{
				if (IsGacya005PageFinished()) {
					stateMachine.CurrentState = State.Gacya006;
				}
				else
				{
					MakeGacya005Page();
					SetupGacya005PageTimer();
				}
			}
		}
	
		/// <summary>
		/// Gacya005Page状態の終了動作
		/// </summary>
		void LeaveGacya005Page()
		{
			HideTwinkleEffect();
		}

		/// <summary>
		/// ページの移動が終わったかどうかを返します
		/// </summary>
		bool IsGacya005PageFinished()
		{
			return generatedPageCount >= needPageCount;
		}

		/// <summary>
		/// ページを移動させる
		/// </summary>
		void MakeGacya005Page()
		{
			var showPage = pageForwardRoot.Gacya005PageControl(generatedPageCount);
			var pageOrder = pageOrders[generatedPageCount];
			var getResults = gachaSequence.GachaResult.gachaResultDetail.getResults;
			var unit = GameManager.Instance.UnitMaster.GetUnit(getResults[pageOrder].unitDetail.mstUnitId);
			var rarityIndex = GetRarityIndex(unit.Rarity);
			// Pages in bookColorChangedPageList show the current, possibly lower color, and other
			// pages show their own rarity's color. Example: in a UR result with a Silver book, the
			// UR pages show Silver, an SR page Gold and an R page Silver.
			var bookColor = bookColorChangedPageList.Contains(pageOrder) ? currentBookColor : GetBookColor(rarityIndex);
			pageForwardRoot.ShowPageNode(generatedPageCount);
			showPage.magicCircleSprite.sprite = magicCircles[(int)bookColor];
			showPage.ShowPanel();
			showPage.StartPageAction(pageOrder);

			SoundManager.Instance.Play("se_gacha_03");

			generatedPageCount++;
		}

		/// <summary>
		/// ページの移動タイマーをセットアップします
		/// </summary>
		void SetupGacya005PageTimer()
		{
			// 0.2 × 1/3 ≈ 0.067 s between pages and 11/15 ≈ 0.73 s after the last.
			var page = generatedPageCount < needPageCount ? 0.2f * 1f/3f : 11f/15f;
			localClock.Reset(page);
			localClock.Unpause();
		}

		/// <summary>
		/// Gacya006状態の開始動作
		/// </summary>
		void EnterGacya006()
		{
			// The reveal loops Rankup → Existchara → Pageforward → Rankup, with generatedPageCount
			// as the step.
			generatedPageCount = 0;
			stateMachine.CurrentState = State.Gacya006Rankup;
		}

		/// <summary>
		/// Gacya006Rankup状態の開始動作
		/// </summary>
		void EnterGacya006Rankup()
		{
			// The rank-up plays at most once: the first step whose result is in the changed list
			// triggers it, and afterwards currentBookColor equals trueBookColor. Example: a UR
			// result shown as Gold plays the fox at the first UR page, then every later page goes
			// straight to Existchara.
			if (currentBookColor != trueBookColor) {
				var page = pageOrders[generatedPageCount];
				if (bookColorChangedPageList.Contains(page)) {
					// The fox gets the old color's circle, and its completion callback is what
					// moves to Existchara.
					rankupFox.StartAction(magicCircles[(int)currentBookColor], () => {
						stateMachine.CurrentState = State.Gacya006Existchara;
					});
					// The state is updated right away, before the fox finishes, so the pages
					// repainted below already use the true color.
					this.currentBookColor = this.trueBookColor;
					foreach (var pageID in bookColorChangedPageList) {
						var showPage1 = pageForwardRoot.Gacya005PageControl(pageID);
						showPage1.magicCircleSprite.sprite = magicCircles[(int)trueBookColor];
					}
					{
						// Page control 0 is repainted as well.
						var showPage2 = pageForwardRoot.Gacya005PageControl(0);
						showPage2.magicCircleSprite.sprite = magicCircles[(int)trueBookColor];
					}
					// Returning here leaves the transition to the fox callback.
					return;
				}
			}
			stateMachine.CurrentState = State.Gacya006Existchara;
		}

		/// <summary>
		/// Gacya006Existchara状態の開始動作
		/// </summary>
		void EnterGacya006Existchara()
		{
			var page = pageOrders[generatedPageCount];
			existCharaControl.ShowPanel();
			// Receives the step number rather than the pageOrders value; with the identity table
			// they are equal.
			existCharaControl.StartAction(gachaSequence.GachaResult, generatedPageCount, OnExistcharaActionCompleted);
		}

		/// <summary>
		/// Gacya006Existchara状態の終了動作
		/// </summary>
		void LeaveGacya006Existchara()
		{
			existCharaControl.HidePanel();
		}

		/// <summary>
		/// ExistcharaAction状態の完了通知を受け取る関数
		/// </summary>
		void OnExistcharaActionCompleted()
		{
			// Example: with needPageCount 3, the steps go 0→1 and 1→2 through Pageforward, then
			// 2→3 ends in Result.
			generatedPageCount++;
			HideGacya006PageForwardLastPage();
			stateMachine.CurrentState = (generatedPageCount < needPageCount) ? State.Gacya006Pageforward : State.Result;
		}

		/// <summary>
		/// Gacya006Pageforward状態の開始動作
		/// </summary>
		void EnterGacya006Pageforward()
		{
			pageForwardRoot.StartPageForwardAction(OnGacya006PageForwardCompleted);
		}

		/// <summary>
		/// Gacya006Pageforward状態の終了動作
		/// </summary>
		void LeaveGacya006Pageforward()
		{
		}
			
		/// <summary>
		/// PageForwardAction状態の完了通知を受け取る関数
		/// </summary>
		void OnGacya006PageForwardCompleted()
		{
			stateMachine.CurrentState = State.Gacya006Rankup;
		}

		/// <summary>
		/// ガチャ006ページ送りの最後は非表示にする
		/// </summary>
		void HideGacya006PageForwardLastPage()
		{
			// Copies the next result's circle sprite onto page control 0 while pages remain, then
			// passes the remaining count to HidePageNode. Example: with 3 pages after step 1,
			// restPageCount is 2 and control 0 takes the sprite of result 1.
			var restPageCount = needPageCount - generatedPageCount;
			if (pageForwardRoot != null) {
				if (restPageCount > 0) {
					var gachaResultIndex = pageOrders[generatedPageCount];
					var firstPageControl = pageForwardRoot.Gacya005PageControl(0);
					var selectPageControl = pageForwardRoot.Gacya005PageControl(gachaResultIndex);
					firstPageControl.magicCircleSprite.sprite = selectPageControl.magicCircleSprite.sprite;
				}
				pageForwardRoot.HidePageNode(restPageCount);
			}
		}

		/// <summary>
		/// SkipAction状態の開始動作
		/// </summary>
		void EnterSkipAction()
		{
			HideSkipButton();
			// The clock is zeroed and every coroutine is stopped so that pending AvatarOut,
			// Twinkle or MeteorSE code cannot change state or show objects after this cleanup.
			localClock.Reset(0);
			StopAllCoroutines();
			gacyaRoot.StartNoAction();
			bgMoveRoot.HidePanel();
			avatarRoot.HidePanel();
			fukidasiRoot.HidePanel();
			fukidasiText.HidePanel();
			grimoireRoot.HidePanel();
			HideGrimoireFallEffect();
			HideBrightNormalEffect();
			HideGacya003Arrow();
			HideGacya003Hand();
			bookRoot.HidePanel();
			HideTwinkleEffect();
			rankupFox.Hide();
			questionRoot.gameObject.SetActive(false);
			for (var i = 0; i < gacya004Pages.Length; i++) {
				gacya004Pages[i].HidePanel();
			}
			// Page nodes are hidden before their root so that no node is left showing on a later
			// show.
			pageForwardRoot.HideAllPageNode();
			pageForwardRoot.HidePanel();
			existCharaControl.HidePanel();
			// The normal end and the skip both reach the same Result handler.
			stateMachine.CurrentState = State.Result;
		}

		/// <summary>
		/// Result状態の開始動作
		/// </summary>
		void EnterResult()
		{
			// Fades out every sound effect over 300 while the starry sky stays up behind the
			// result.
			SoundManager.Instance.StopAllSE(300);
			HideSkipButton();
			existCharaControl.HidePanel();
			pageForwardRoot.HidePanel();
			ShowBgStarrySkyPanel();
			// Cleared after the call, so the callback runs once even if Result is entered again.
			if (actionCompleted != null) {
				actionCompleted();
				actionCompleted = null;
			}

		}

		/// <summary>
		/// ブロック画像のタップを可能にする
		/// </summary>
		void EnableBlockImageRaycast()
		{
			if (blockImage != null) {
				blockImage.raycastTarget = true;
			}
		}
		/// <summary>
		/// ブロック画像のタップを不可にする
		/// </summary>
		void DisableBlockImageRaycast()
		{
			if (blockImage != null) {
				blockImage.raycastTarget = false;
			}
		}
		/// <summary>
		/// パネルを表示します。
		/// </summary>
		void ShowPanel()
		{
			if (panelRoot != null) {
				panelRoot.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// パネルを非表示にします。
		/// </summary>
		void HidePanel()
		{
			if (panelRoot != null) {
				panelRoot.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// グリモワールが床に落ちた時のエフェクトを表示します。
		/// </summary>
		void ShowGrimoireFallEffect()
		{
			// Acts only for a Real shake; the change action calls OnChangeBookColor to raise the
			// book color.
			if (grimoireFallEffect != null && shakeType == Shake.Real) {
				grimoireFallEffect.gameObject.SetActive(true);
				grimoireRoot.StartChangeAction(OnChangeBookColor);
			}
		}
		void OnChangeBookColor()
		{
			// One step up in BookColor order, for example Silver to Gold; both book views are set
			// up again so they match.
			var nextColor = (BookColor)((int)currentBookColor + 1);
			currentBookColor = nextColor;
			grimoireRoot.Setup(currentBookColor);
			bookRoot.Setup(currentBookColor);
		}
		/// <summary>
		/// グリモワールが床に落ちた時のエフェクトを消します。
		/// </summary>
		void HideGrimoireFallEffect()
		{
			if (grimoireFallEffect != null) {
				grimoireFallEffect.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// アバターの周りに飛んでるエフェクトを表示します。
		/// </summary>
		void ShowBrightNormalEffect()
		{
			if (brightNormalEffect != null) {
				brightNormalEffect.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// アバターの周りに飛んでるエフェクトを表示を消します。
		/// </summary>
		void HideBrightNormalEffect()
		{
			if (brightNormalEffect != null) {
				brightNormalEffect.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// ガチャ演出のスワイプ時に出る手のアニメーションを表示します。
		/// </summary>
		void ShowGacya003Hand()
		{
			if (handRoot != null) {
				handRoot.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// ガチャ演出のスワイプ時に出る手のアニメーションを消します。
		/// </summary>
		void HideGacya003Hand()
		{
			if (handRoot != null) {
				handRoot.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// 左矢印を表示します。
		/// </summary>
		void ShowGacya003Arrow()
		{
			if (arrowRoot != null) {
				arrowRoot.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// 左矢印を消します。
		/// </summary>
		void HideGacya003Arrow()
		{
			if (arrowRoot != null) {
				arrowRoot.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// 星空を表示します。
		/// </summary>
		void ShowBgStarrySkyPanel()
		{
			if (bgStarrySky != null) {
				bgStarrySky.FindChild("ef_twinklestar").gameObject.SetActive(true);
				// The child objects are looked up by name each time; the star and aurora follow
				// meteorEffectEnabled, so they show only for UR and higher.
				bgStarrySky.FindChild("ef_Star_Root").gameObject.SetActive(meteorEffectEnabled);
				bgStarrySky.FindChild("ef_Aurora").gameObject.SetActive(meteorEffectEnabled);
				bgStarrySky.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// 星空を非表示にします。
		/// </summary>
		public void HideBgStarrySkyPanel()
		{
			if (bgStarrySky != null) {
				bgStarrySky.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// キラキラエフェクトを表示します。
		/// </summary>
		void ShowTwinkleEffect()
		{
			if (twinkleEffect != null) {
				twinkleEffect.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// キラキラエフェクトを非表示にします。
		/// </summary>
		void HideTwinkleEffect()
		{
			if (twinkleEffect != null) {
				twinkleEffect.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// スキップボタンを表示します。
		/// </summary>
		void ShowSkipButton()
		{
			if (skipButton != null) {
				skipButton.gameObject.SetActive(true);
				// Restores interaction in case the button was left non-interactable.
				if (!skipButton.IsInteractable()) {
					skipButton.interactable = true;
				}
			}
		}
		/// <summary>
		/// スキップボタンを非表示にします。
		/// </summary>
		void HideSkipButton()
		{
			if (skipButton != null) {
				skipButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// ガイド用の人間のアバターを作ります
		/// </summary>
		/// <param name="costume"></param>
		void CreateGuideAvatar(Costume costume)
		{
			// No avatar is created if the manager or the parts are missing, and the phases then
			// skip face and animation calls because guideAvatar stays null.
			if (AvatarManagerInstance == null) return;
			var avatarParts = GetNpcAvatarParts(costume);
			if (avatarParts == null) return;

			var parent = avatarRoot.gameObject;
			// The previous guide avatar is destroyed before a new costume's avatar replaces it.
			Object.Destroy(guideAvatar);
			guideAvatar = AvatarManagerInstance.CreateAvatar(parent, avatarParts, false);
			if (guideAvatar != null) {
				guideAvatar.transform.localPosition = new Vector3(-0.8f, -0.43f, -2f);
				guideAvatar.transform.localScale = RightDirection;
				// Places the avatar on the Default sorting layer at order 1.
				AvatarManagerInstance.SetSortingLayer(guideAvatar, "Default", 1);
			}
		}

		/// <summary>
		/// アバターマネージャーをキャッシュ化して返します。
		/// </summary>
		AvatarManager AvatarManagerInstance
		{
			get
			{
				// Looked up once on GameManager, then reused.
				if (cachedAvatarManager == null) {
					cachedAvatarManager = GameManager.Instance.GetComponent<AvatarManager>();
				}
				return cachedAvatarManager;
			}
		}
		/// <summary>
		/// 人間のアバターで読み込むべきパーツIDリストを取得します
		/// </summary>
		/// <param name="costume">服装</param>
		int[] GetNpcLoadAvatarAssetIds(Costume costume)
		{
			var avatarParts = GetNpcAvatarParts(costume);
			return AvatarManagerInstance.GetAvatarPartsAssetIds(avatarParts);
		}
		/// <summary>
		/// 人間のアバターのパーツを取得します
		/// </summary>
		/// <param name="costume">服装</param>
		AvatarParts GetNpcAvatarParts(Costume costume)
		{
			// Re-reads the NPC master only when the costume changes or nothing is cached yet, with
			// the costume's numeric value as the id.
			if (costume != cachedCostume || cachedNpcAvatarParts == null) {
				cachedCostume = costume;
				cachedNpcAvatarParts = GameManager.Instance.NpcAvatarMaster.GetAvatarParts((int)costume);
			}
			return cachedNpcAvatarParts;
		}
		/// <summary>
		/// 人間のアバターの顔アニメーションを設定
		/// </summary>
		/// <param name="face">表情名</param>
		void SetGuideAvatarFace(string face)
		{
			if (guideAvatar != null) {
				AvatarManagerInstance.SetFaceAnimation(guideAvatar, face);
			}
		}
		/// <summary>
		/// 人間のアバターのアニメーションを設定
		/// </summary>
		/// <param name="animationHash">アニメーションのハッシュ値</param>
		void SetGuideAvatarAnimation(int animationHash)
		{
			if (guideAvatar != null) {
				Animator animator = guideAvatar.GetComponent<Animator>();
				// A guide avatar without an Animator quietly gets no trigger.
				if (animator != null) {
					animator.SetTrigger(animationHash);
				}
			}
		}
		/// <summary>
		/// ガチャ結果を元に必要なガチャページ数を求める
		/// </summary>
		int ComputeNeedPageCount()
		{
			var result = gachaSequence.GachaResult;
			int count = 0;
			for (int i = 0; i < result.gachaResultDetail.getResults.Count; ++i) {
				var res = result.gachaResultDetail.getResults[i];
				// Only results of type 5 get a page, so needPageCount can be smaller than the
				// number of results.
				if (res.type == 5) {
					++count;
				}
			}
			return count;
		}
		#endregion
		#region メソッド
		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			// The clock is advanced before the state machine so that IsDone checks see this
			// frame's elapsed time.
			localClock.Update();
			stateMachine.Update();
		}
		/// <summary>
		/// 起動時の処理
		/// </summary>
		void Start()
		{
			LoadResource();
		}
		/// <summary>
		/// 起動時の処理
		/// </summary>
		void Awake()
		{
			// Registered in Awake so that every state exists before StartShowAnimation can be
			// called; Idle and the states without an update take null handlers.
			stateMachine.AddState(State.Idle);
			stateMachine.AddState(State.Init, EnterInit);
			stateMachine.AddState(State.Gacya001Avatar, EnterGacya001Avatar, UpdateGacya001Avatar);
			stateMachine.AddState(State.Gacya001FukidasiAppear, EnterGacya001FukidasiAppear, UpdateGacya001FukidasiAppear);
			stateMachine.AddState(State.Gacya001FukidasiOut, EnterGacya001FukidasiOut, UpdateGacya001FukidasiOut, LeaveGacya001FukidasiOut);
			stateMachine.AddState(State.Gacya001Grimoire, EnterGacya001Grimoire, UpdateGacya001Grimoire);
			stateMachine.AddState(State.Gacya002Shock, EnterGacya002Shock, UpdateGacya002Shock);
			stateMachine.AddState(State.Gacya002AvatarOut, EnterGacya002AvatarOut, null, LeaveGacya002AvatarOut);
			stateMachine.AddState(State.Gacya002Bright, EnterGacya002Bright);
			stateMachine.AddState(State.Gacya003, EnterGacya003);
			stateMachine.AddState(State.Gacya003Swipe, EnterGacya003Swipe, UpdateGacya003Swipe, LeaveGacya003Swipe);
			stateMachine.AddState(State.Gacya004BookOpen, EnterGacya004BookOpen);
			stateMachine.AddState(State.Gacya004PageMoveup, EnterGacya004PageMoveup, UpdateGacya004PageMoveup);
			stateMachine.AddState(State.Gacya004BGMove, EnterGacya004BGMove, UpdateGacya004BGMove, LeaveGacya004BGMove);
			stateMachine.AddState(State.Gacya005Twinkle, EnterGacya005Twinkle);
			stateMachine.AddState(State.Gacya005Page, EnterGacya005Page, UpdateGacya005Page, LeaveGacya005Page);
			stateMachine.AddState(State.Gacya006, EnterGacya006);
			stateMachine.AddState(State.Gacya006Rankup, EnterGacya006Rankup);
			stateMachine.AddState(State.Gacya006Existchara, EnterGacya006Existchara, null, LeaveGacya006Existchara);
			stateMachine.AddState(State.Gacya006Pageforward, EnterGacya006Pageforward, null, LeaveGacya006Pageforward);
			stateMachine.AddState(State.SkipAction, EnterSkipAction);
			stateMachine.AddState(State.Result, EnterResult);
			stateMachine.CurrentState = State.Idle;
		}
		/// <summary>
		/// 起動時の処理
		/// </summary>
		void LoadResource()
		{
			// Starts the image loads for the starry sky and every ImageLoader under the moving
			// background.
			bgStarrySky.GetComponent<ImageLoader>().Load();

			var imageLoaders = bgMoveRoot.GetComponentsInChildren<ImageLoader>();
			foreach (var imageLoader in imageLoaders) {
				imageLoader.Load();
			}
		}
		#endregion
	}
}
