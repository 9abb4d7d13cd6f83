/*
 * Holds one battle enemy's hit points, its timed actions and its status effects, and drives its
 * UI: HP bar, turns-until-attack text, target mark, status icon and DOTween fades. Initialize must
 * run first, because every other member reads data, actions or hpMax. Each enemy turn,
 * AttackPlayer picks the action due that turn and stores it in attackAction. Attack then plays
 * that stored action and reports its power through a callback. SetDamage lowers hp and may start
 * the death fade, and the two status lists feed the icon animations.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Circle.Data.UnitMaster;
using EnemyData = Circle.Data.EnemyMaster.Enemy;
using EnemyAction = Circle.Data.EnemyMaster.Action;

namespace Circle.MainGame
{
	/// <summary>
	/// バトルの敵1体。体力、行動までのターン、的、状態アイコン、被ダメージと死亡の演出
	/// </summary>
	public class Enemy : MonoBehaviour
	{
		// 被ダメージの演出
		public enum DamageEffectType
		{
			None,
			Critical,
			Skill,
		}

		public Image image;
		public Image hpBar;
		public TextMeshProUGUI turnText;
		public GameObject targetMark;
		public Image statusIcon;
		public GameObject damageNumberPrefab;

		EnemyData data;
		List<EnemyAction> actions;
		int hp;
		int hpMax;
		readonly List<SkillEffect> status = new List<SkillEffect>();
		readonly List<SkillEffect> newStatus = new List<SkillEffect>();

		public Element Element { get { return data.Element; } }

		/// <summary>
		/// 体力は人数分。レイドボスは raidHp {最大, 残り}
		/// </summary>
		public void Initialize(int index, EnemyData data, List<EnemyAction> actions, int[] raidHp, int playerNum)
		{
			this.data = data;
			this.actions = actions;
			// Without raidHp the maximum is the enemy's Life times playerNum, e.g. Life 100 with 1
			// player gives 100; with raidHp, index 0 is the maximum and index 1 the current value.
			hpMax = raidHp != null ? raidHp[0] : data.Life * playerNum;
			hp = raidHp != null ? raidHp[1] : hpMax;
			image.sprite = null;
			targetMark.SetActive(false);
			statusIcon.gameObject.SetActive(false);
			UpdateHpBar();
		}

		void UpdateHpBar()
		{
			// The cast keeps the division fractional: hp 30 of 120 fills 0.25.
			hpBar.fillAmount = (float)hp / hpMax;
		}

		public void Appear()
		{
			gameObject.SetActive(true);
			image.DOFade(1f, 0.3f);
			Debug.LogFormat("[battle] {0} appears: hp {1}/{2}", data.Name, hp, hpMax);
		}

		public void Escape()
		{
			image.DOFade(0f, 0.3f).OnComplete(() => gameObject.SetActive(false));
		}

		// 行動の間隔ごとに攻撃する。先制なら 1 ターン目から
		EnemyAction GetTurnAction(int currentTurn)
		{
			// The first action in list order that fires this turn wins. Non-preemptive actions
			// fire on multiples of Interval (interval 3: turns 3, 6, 9), preemptive ones one turn
			// earlier (turns 1, 4, 7), and turn 0 or below never fires.
			foreach (var action in actions)
			{
				int turn = action.Preemptive ? currentTurn - 1 : currentTurn;
				if (currentTurn > 0 && turn % action.Interval == 0)
				{
					return action;
				}
			}
			return null;
		}

		/// <summary>
		/// このターンに攻撃する相手(プレイヤーの並び)。攻撃しなければ -1
		/// </summary>
		public int AttackPlayer(int currentTurn)
		{
			// The chosen action is kept for the following Attack call, and the returned target is
			// 0 whenever an action fires.
			attackAction = GetTurnAction(currentTurn);
			return attackAction == null ? -1 : 0;
		}

		EnemyAction attackAction;

		public void Attack(System.Action<int> onComplete)
		{
			// With no stored action the method returns without calling onComplete.
			if (attackAction == null)
			{
				return;
			}
			int power = attackAction.Power;
			Debug.LogFormat("[battle] {0} attacks: {1}", data.Name, power);
			SoundManager.Instance.Play("se_damage_01");
			// The power reaches the caller only after the 0.3 s shake finishes.
			transform.DOShakePosition(0.3f, 10f).OnComplete(() => onComplete(power));
		}

		/// <summary>
		/// 次の攻撃までのターン数を出す
		/// </summary>
		public void RefleshTurnNumber(int currentTurn, bool attack, bool init)
		{
			// Scans forward from the next turn until an action fires and shows the distance: at
			// turn 0 with one interval-3 action it stops at turn 3 and shows 3. An enemy with no
			// actions gets empty text at once.
			for (int turn = currentTurn + 1; ; turn++)
			{
				if (GetTurnAction(turn) != null || actions.Count == 0)
				{
					turnText.text = actions.Count == 0 ? string.Empty : string.Format("あと{0}", turn - currentTurn);
					return;
				}
			}
		}

		public void SetDamage(int damage, int element, DamageEffectType effect, bool dead)
		{
			// Hit points are clamped at 0, so the bar never goes negative.
			hp = Mathf.Max(0, hp - damage);
			UpdateHpBar();
			Debug.LogFormat("[battle] {0} takes {1}: hp {2}/{3}", data.Name, damage, hp, hpMax);
			// The death fade runs only when the caller marks the hit as lethal and hp has actually
			// reached 0.
			if (dead && hp <= 0)
			{
				EffectDead(true);
			}
		}

		public void DispDamage(int damage, int element)
		{
			var number = Instantiate(damageNumberPrefab);
			// Passing false keeps the prefab's local layout under this enemy instead of its world
			// position.
			number.transform.SetParent(transform, false);
			number.GetComponent<DamageNumber>().Disp(damage, element, Circle.Data.BattleData.Type.Normal, true);
		}

		public void EffectDead(bool hide)
		{
			Debug.LogFormat("[battle] {0} is defeated", data.Name);
			targetMark.SetActive(false);
			// With hide false the object stays active but fully transparent after the 0.5 s fade.
			image.DOFade(0f, 0.5f).OnComplete(() => gameObject.SetActive(!hide));
		}

		public bool IsDead()
		{
			return hp <= 0;
		}

		public int GetHp()
		{
			return hp;
		}

		public int GetHpMax()
		{
			return hpMax;
		}

		public void SetTarget(int playerIndex, int friendIndex)
		{
			targetMark.SetActive(true);
		}

		public void ResetTarget()
		{
			targetMark.SetActive(false);
		}

		public void ResetTarget(int playerIndex, int friendIndex)
		{
			targetMark.SetActive(false);
		}

		public void SetSkillEffect(SkillEffect effect)
		{
			AddStatus(effect, true);
		}

		/// <summary>
		/// 状態を足す。mark なら次の GetNewStatusIcon で新しいアイコンとして出す
		/// </summary>
		public void AddStatus(SkillEffect effect, bool mark)
		{
			// status holds each effect once, but newStatus gains an entry on every marked call.
			if (!status.Contains(effect))
			{
				status.Add(effect);
			}
			if (mark)
			{
				newStatus.Add(effect);
			}
		}

		public void ResetStatusIcon()
		{
			status.Clear();
			newStatus.Clear();
			statusIcon.gameObject.SetActive(false);
		}

		public bool IsPreemptiveAttack()
		{
			return actions.Exists(a => a.Preemptive);
		}

		public bool IsBoss()
		{
			return data.Boss;
		}

		/// <summary>
		/// 新しい状態のアイコンが大きく出る演出。新しい状態がなければ null
		/// </summary>
		public Sequence GetNewStatusIcon()
		{
			if (newStatus.Count == 0)
			{
				return null;
			}
			Debug.LogFormat("[battle] {0} status: {1}", data.Name, string.Join(",", newStatus));
			// Clearing here animates each batch of new effects once; the icon starts at double
			// size and shrinks to normal over 0.5 s.
			newStatus.Clear();
			statusIcon.gameObject.SetActive(true);
			statusIcon.transform.localScale = Vector3.one * 2f;
			return DOTween.Sequence().Append(statusIcon.transform.DOScale(1f, 0.5f));
		}

		/// <summary>
		/// page 番目の状態のアイコンを出して 1 秒かけて薄くする(状態が複数なら順に替わる)
		/// </summary>
		public IEnumerator DispStatusIcon(int page)
		{
			if (status.Count == 0)
			{
				yield break;
			}
			statusIcon.gameObject.SetActive(true);
			// The index wraps around the list: with 3 effects, page 4 shows index 1 and page -1
			// shows index 2.
			statusIcon.name = "status:" + status[(page + status.Count) % status.Count];
			// Alpha is reset to full before each 1 s fade to half.
			statusIcon.color = Color.white;
			yield return statusIcon.DOFade(0.5f, 1f).WaitForCompletion();
		}
	}
}
