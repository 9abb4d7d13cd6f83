using UnityEngine;

/**
	アニメーションが終わったら削除する
*/
public class AnimatorDestructorStateMachine : StateMachineBehaviour
{
	// OnStateUpdate is called right after Animator.OnAnimatorMove()
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// normalizedTime above 1 means the state has played past one full loop.
		if(stateInfo.normalizedTime > 1)
			Destroy(animator.gameObject);
	}
}
