/*
 * Play adds a MonoBehaviour to target and runs a coroutine on it that passes onValue the eased
 * progress each frame. The last value is exactly 1 because of the clamp. The coroutine then
 * removes that component and calls onEnd with this tween.
 */
using System;
using System.Collections;
using UnityEngine;

public enum TweenType
{
	EaseOutQuad
}

// 値を0から1へ動かすだけのトゥイーン。対象オブジェクトの上でフレームごとに進む
public class TweenData
{
	private GameObject target;
	private TweenType type;
	private float duration;
	private Action<float> onValue;

	public TweenData(GameObject target, TweenType type, float duration, Action<float> onValue)
	{
		this.target = target;
		this.type = type;
		this.duration = duration;
		this.onValue = onValue;
	}

	public void Play(Action<TweenData> onEnd)
	{
		var driver = target.AddComponent<TweenDriver>();
		driver.StartCoroutine(Run(driver, onEnd));
	}

	private IEnumerator Run(TweenDriver driver, Action<TweenData> onEnd)
	{
		float time = 0f;
		// With zero duration the loop never runs, so onValue is skipped and onEnd fires during
		// Play.
		while (time < duration)
		{
			time += Time.deltaTime;
			onValue(Evaluate(Mathf.Clamp01(time / duration)));
			yield return null;
		}
		UnityEngine.Object.Destroy(driver);
		if (onEnd != null)
			onEnd(this);
	}

	private float Evaluate(float t)
	{
		switch (type)
		{
		case TweenType.EaseOutQuad:
		default:
			return -t * (t - 2f);
		}
	}

	private class TweenDriver : MonoBehaviour { }
}
