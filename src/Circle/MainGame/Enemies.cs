/*
 * Builds a row of enemy objects for a battle and passes battle actions on to each one's Enemy
 * component. SetEnemies destroys any earlier row, creates one prefab per enemy ID from the enemy
 * master, and centers the row by width and gap. It then reports each position to MainGame. Most
 * other methods loop over the enemies array and skip any slot IsDead reports. DispStatusIcon keeps
 * one coroutine running: it first plays the new status icons together, then pages through the
 * icons every two seconds.
 */
namespace Circle.MainGame
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Collections;

	using DG.Tweening;
	using Circle.Data.EnemyMaster;
	using Circle.Data.ActiveSkillMaster;
	using Circle.Data.EnemySkillMaster;
	using Circle.Data.UnitMaster;

	public class Enemies : MonoBehaviour
	{

		[SerializeField]
		GameObject[] enemies = null;

		[SerializeField]
		GameObject enemyPrefab = null;

		Coroutine statusIconCoroutine = null;

		/// <summary>
		/// Width of each size class, used only for layout. A size that is not in this table makes
		/// getEnemyWidth throw KeyNotFoundException.
		/// </summary>
		[SerializeField]
		static Dictionary<EnemySize, int> sizeTable = new Dictionary<EnemySize, int>()
		{
			{ EnemySize.T, 128 },
			{ EnemySize.S, 192 },
			{ EnemySize.M, 256 },
			{ EnemySize.L, 384 },
			{ EnemySize.X, 512 },
		};

		/// <summary>
		/// Gap between neighbouring enemies, counted once per adjacent pair.
		/// </summary>
		static int space = 48;

		int getEnemyWidth(EnemySize size)
		{
			return sizeTable[size];
		}

		public void SetEnemies(int[] enemies, int playerNum = 1, int[] raidBossHp = null)
		{

			// Destroys the old row so that calling SetEnemies again replaces the enemies instead
			// of adding more objects.
			if (this.enemies != null)
			{
				foreach (GameObject enemy in this.enemies)
				{
					GameObject.Destroy(enemy);
				}
				this.enemies = null;
			}

			int num = enemies.Length;

			this.enemies = new GameObject[num];

			for (int i = 0; i < num; i++)
			{

				GameObject enemy = GameObject.Instantiate(enemyPrefab);
				enemy.transform.SetParent(transform, false);

				enemy.name = "Enemy:" + i;
				int enemyID = enemies[i];
				Circle.Data.EnemyMaster.Enemy enemyData = GameManager.Instance.EnemyMaster.GetEnemy(enemyID);
				List<Circle.Data.EnemyMaster.Action> actionData = GameManager.Instance.EnemyMaster.GetAction(enemyID);

				// The slot index, raidBossHp and playerNum are passed to each Enemy unchanged.
				enemy.GetComponent<Enemy>().Initialize(i, enemyData, actionData, raidBossHp, playerNum);

				this.enemies[i] = enemy;
			}

			// Total row width is the sum of the widths plus one gap per pair. Example: an S and an
			// M enemy give 192 + 256 + 48 = 496.
			int total = 0;
			foreach (int enemyID in enemies)
			{
				Circle.Data.EnemyMaster.Enemy enemyData = GameManager.Instance.EnemyMaster.GetEnemy(enemyID);
				total += getEnemyWidth(enemyData.Size);
			}

			if (num > 1)
			{
				total += (num - 1) * space;
			}

			// Starts at the left edge so the row is centered. For 496, x begins at -248. The first
			// center is -248 + 96 = -152. Then x becomes -8, and the second center is -8 + 128 =
			// 120, so the right edge is 248.
			int x = -total / 2;
			for (int i = 0; i < num; i++)
			{

				int enemyID = enemies[i];
				Circle.Data.EnemyMaster.Enemy enemyData = GameManager.Instance.EnemyMaster.GetEnemy(enemyID);

				int w = getEnemyWidth(enemyData.Size);

				Vector2 pos = new Vector2(x + (w / 2), 0f);
				this.enemies[i].GetComponent<RectTransform>().anchoredPosition = pos;
				// The same anchored position is given to MainGame for each slot index.
				MainGame.Instance.SetEnemyPosition(i, pos);

				x += w + space;
			}
		}

		public int GetEnemyNum()
		{
			return enemies.Length;
		}

		public GameObject GetEnemy(int index)
		{
			return enemies[index];
		}

		public void Appear()
		{
			for (int i = 0; i < enemies.Length; ++i)
			{
				if (IsDead(i))
				{
					continue;
				}

				GameObject enemy = enemies[i];
				enemy.GetComponent<Enemy>().Appear();
			}
		}

		public void Escape()
		{
			for (int i = 0; i < enemies.Length; ++i)
			{
				if (IsDead(i))
				{
					continue;
				}

				GameObject enemy = enemies[i];
				enemy.GetComponent<Enemy>().Escape();
			}
		}

		public int[] AttackPlayer(int currentTurn)
		{

			// Each living enemy's AttackPlayer result goes in its own slot. Dead slots get -1, so
			// the indexes still match the enemies array.
			int[] ran = new int[enemies.Length];

			for (int i = 0; i < enemies.Length; ++i)
			{

				if (!IsDead(i))
				{
					GameObject enemy = enemies[i];
					int r = enemy.GetComponent<Enemy>().AttackPlayer(currentTurn);
					ran[i] = r;
				}
				else
				{
					ran[i] = -1;
				}
			}

			return ran;
		}

		public void Attack(int index, System.Action<int> onComplete)
		{
			// For a dead or invalid index nothing runs, and onComplete is never called.
			if (!IsDead(index))
			{
				GameObject enemy = enemies[index];
				enemy.GetComponent<Enemy>().Attack(onComplete);
			}
		}

		//ターン経過で行う処理
		public void RefleshTurnNumber(int currentTurn, bool attack, bool init = false)
		{
			for (int i = 0; i < enemies.Length; i++)
			{
				if (!IsDead(i))
				{
					enemies[i].GetComponent<Enemy>().RefleshTurnNumber(currentTurn, attack, init);
				}
			}
		}

		public void SetDamage(int index, int damage, int element, Enemy.DamageEffectType effect = Enemy.DamageEffectType.None, bool dead = true)
		{
			// No IsDead check here, so damage reaches dead or inactive enemies too. The index must
			// be in range.
			GameObject enemy = enemies[index];

			enemy.GetComponent<Enemy>().SetDamage(damage, element, effect, dead);
		}

		public void DispDamage(int enemyIndex, int damage, int element)
		{

			GameObject enemy = enemies[enemyIndex];
			enemy.GetComponent<Enemy>().DispDamage(damage, element);
		}

		public bool IsDeadAll()
		{
			// Null slots are skipped. An empty array returns true.
			foreach (GameObject enemy in enemies)
			{
				if (enemy == null)
				{
					continue;
				}

				if (!enemy.GetComponent<Enemy>().IsDead())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A missing array, an out-of-range index, a null slot or an inactive object all count as
		/// dead before the component is asked.
		/// </summary>
		public bool IsDead(int index)
		{
			if (enemies == null)
			{
				return true;
			}

			if (index < 0 || index >= enemies.Length)
			{
				return true;
			}

			if (enemies[index] == null)
			{
				return true;
			}

			if(enemies[index].activeSelf == false)
			{
				return true;
			}

			return enemies[index].GetComponent<Enemy>().IsDead();
		}

		public void EffectDead(bool hide = true)
		{
			foreach (GameObject enemy in enemies)
			{
				if (enemy == null)
				{
					continue;
				}

				// Selects by HP <= 0, not by IsDead, so inactive objects with no HP left are also
				// included.
				if (enemy.GetComponent<Enemy>().GetHp() <= 0)
				{
					enemy.GetComponent<Enemy>().EffectDead(hide);
				}
			}
		}

		public int GetHp(int index)
		{
			if (IsDead(index))
			{
				return 0;
			}

			GameObject enemy = enemies[index];
			return enemy.GetComponent<Enemy>().GetHp();
		}

		public int GetHpMax(int index)
		{
			if (IsDead(index))
			{
				return 0;
			}

			GameObject enemy = enemies[index];
			return enemy.GetComponent<Enemy>().GetHpMax();
		}

		public float GetHpRate(int index)
		{
			if (IsDead(index))
			{
				return 0f;
			}

			GameObject enemy = enemies[index];
			Enemy e = enemy.GetComponent<Enemy>();
			// The division is done in float, so 30 HP of 120 gives 0.25.
			return (float)e.GetHp() / e.GetHpMax();
		}

		public void SetTarget(int enemyIndex, int playerIndex)
		{

			for (int i = 0; i < enemies.Length; i++)
			{

				if (IsDead(i))
				{
					continue;
				}

				if (enemyIndex == i)
				{

					// Only the chosen enemy gets a target, with friend index 0. Every other living
					// enemy has its target reset.
					enemies[enemyIndex].GetComponent<Enemy>().SetTarget(playerIndex, 0);
				}
				else
				{
					if (enemies[i].GetActive())
					{
						enemies[i].GetComponent<Enemy>().ResetTarget();
					}
				}
			}
		}

		public void SetTarget(int enemyIndex, int playerIndex, int friendIndex)
		{

			for (int i = 0; i < enemies.Length; i++)
			{

				if (IsDead(i))
				{
					continue;
				}

				if (enemyIndex == i)
				{

					enemies[enemyIndex].GetComponent<Enemy>().SetTarget(playerIndex, friendIndex);
				}
				else
				{
					// The other living enemies are reset with the same player and friend indexes.
					enemies[i].GetComponent<Enemy>().ResetTarget(playerIndex, friendIndex);
				}
			}
		}

		public void SetActiveSkillEffect(int enemyIndex, Circle.Data.ActiveSkillMaster.EffectData effect)
		{

			if (IsDead(enemyIndex))
			{
				return;
			}
			enemies[enemyIndex].GetComponent<Enemy>().SetSkillEffect(effect.Effect);
		}

		public void SetEnemySkillEffect(int enemyIndex, Circle.Data.EnemySkillMaster.EffectData effect)
		{

			if (IsDead(enemyIndex))
			{
				return;
			}
			enemies[enemyIndex].GetComponent<Enemy>().SetSkillEffect(effect.Effect);
		}

		/// <summary>
		/// True as soon as any living enemy attacks first.
		/// </summary>
		public bool IsPreemptiveAttack()
		{
			for (int i = 0; i < enemies.Length; i++)
			{
				if (IsDead(i))
				{
					continue;
				}
				if (enemies[i].GetComponent<Enemy>().IsPreemptiveAttack())
				{
					return true;
				}
			}
			return false;
		}

		public bool IsBoss()
		{
			for (int i = 0; i < enemies.Length; i++)
			{
				if (IsDead(i))
				{
					continue;
				}
				if (enemies[i].GetComponent<Enemy>().IsBoss())
				{
					return true;
				}
			}
			return false;
		}

		public void ResetStatusIcon()
		{
			for (int i = 0; i < enemies.Length; i++)
			{
				if (IsDead(i))
				{
					continue;
				}
				enemies[i].GetComponent<Enemy>().ResetStatusIcon();
			}
		}

		public void AddStatus(int enemyIndex, Circle.Data.UnitMaster.SkillEffect effect, bool mark)
		{
			if (IsDead(enemyIndex))
			{
				return;
			}
			enemies[enemyIndex].GetComponent<Enemy>().AddStatus(effect, mark);
		}

		public void DispStatusIcon()
		{

			// Stops the previous loop so only one paging loop runs at a time. Per-enemy icon
			// coroutines that it already started are not stopped here.
			if (statusIconCoroutine != null)
			{
				StopCoroutine(statusIconCoroutine);
			}

			statusIconCoroutine = StartCoroutine(DispStatusIconLoop());
		}

		IEnumerator DispStatusIconLoop()
		{

			int newIcon = 0;

			// New-icon sequences are all inserted at time 0 so they play at the same time. The
			// wait happens only if at least one enemy returned a sequence.
			Sequence seq = DOTween.Sequence();

			for (int i = 0; i < enemies.Length; i++)
			{
				if (IsDead(i))
				{
					continue;
				}
				Sequence s = enemies[i].GetComponent<Enemy>().GetNewStatusIcon();

				if (s != null)
				{
					seq.Insert(0f, s);
					newIcon++;
				}
			}

			if (newIcon > 0)
			{
				seq.Play();
				yield return seq.WaitForCompletion();
			}

			// page starts at -1 and goes up by one every two seconds. The loop never ends on its
			// own; it stops only when DispStatusIcon starts a new one or Unity stops this object's
			// coroutines.
			int page = -1;
			while (true)
			{

				for (int i = 0; i < enemies.Length; i++)
				{
					if (IsDead(i))
					{
						continue;
					}
					StartCoroutine(enemies[i].GetComponent<Enemy>().DispStatusIcon(page));
				}
				yield return new WaitForSeconds(2f);
				page++;
			}
		}
	}
}
