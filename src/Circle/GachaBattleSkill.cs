/*
 * Plays one unit's skill cut-in. It starts loading the picture, plays a sound and fires the
 * trigger, then waits for the animation event before calling back and destroying itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	/// <summary>
	/// UR ユニットのスキル演出。ユニットの絵でカットインし、終わったら自分を消す
	/// </summary>
	public class GachaBattleSkill : MonoBehaviour
	{
		[SerializeField] Image unitImage;

		readonly int toSkillHash = Animator.StringToHash("ToSkill");
		bool finished;

		public IEnumerator StartSkill(int unitID, Action onFinished)
		{
			finished = false;
			GameManager.Instance.UnitImageMaster.StartGetImageAsync(unitID, sprite => unitImage.sprite = sprite);
			SoundManager.Instance.Play("se_skill_05");
			GetComponent<Animator>().SetTrigger(toSkillHash);
			// The animation must call OnSkillCompleted. Until it does, onFinished is not called
			// and the object is not destroyed.
			yield return new WaitUntil(() => finished);
			onFinished();
			Destroy(gameObject);
		}

		public void OnSkillCompleted()
		{
			finished = true;
		}
	}
}
