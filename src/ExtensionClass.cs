/*
 * Adds small helpers for Animator coroutines, Rect scaling and GameObject activity. The Animator
 * methods are iterators and do nothing until they are run, for example with StartCoroutine. Both
 * wait until the current state's normalizedTime reaches 1 and then invoke the callback once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class ExtensionClass
{
#region Animator
    public static IEnumerator PendingEvent(this Animator animator, Action endEvent, int layer = 0)
    {
        while (animator.GetCurrentAnimatorStateInfo(layer).normalizedTime < 1f)
        {
            yield return null;
        }

        endEvent();
    }

    public static IEnumerator Play(this Animator animator, string pathName, Action endEvent, int layer = 0, float normalizedTime = 0f)
    {
        animator.Play(pathName, layer, normalizedTime);

        // アニメーション切り替え待ち
        yield return null;
        // Play takes effect on a later frame, so after skipping one frame this loop waits until
        // the named state is current; reading the time any earlier would measure the previous
        // state.
        while (!animator.GetCurrentAnimatorStateInfo(layer).IsName(pathName))
            yield return null;

        // アニメーション終了待ち
        while (animator.GetCurrentAnimatorStateInfo(layer).normalizedTime < 1f)
            yield return null;

        endEvent();
    }
#endregion
#region Rect
    public static Rect Scaling(this Rect rect, float scale = 1f)
    {
        // Position scales along with size, so (10, 20, 30, 40) scaled by 2 gives (20, 40, 60, 80)
        // and the rect moves away from the origin.
        return new Rect(rect.x*scale,rect.y*scale,rect.width*scale,rect.height*scale);
    }
    public static Rect Scaling(this Rect rect, Vector2 scaleSize)
    {
        return new Rect(rect.x * scaleSize.x, rect.y * scaleSize.y, rect.width * scaleSize.x, rect.height * scaleSize.y);
    }
#endregion

	// 自分自身がアクティブか
	public static bool GetActive(this GameObject obj)
	{
		return obj.activeSelf;
	}
}
