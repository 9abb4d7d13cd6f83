/*
 * Coroutine helper that checks a WWW request once per frame until it finishes or the timeout runs
 * out.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Logic.Util
{
	public static class WWWExtensions
	{
		/// <summary>
		/// www が終わるか timeout 秒たつまで待つ。時間切れなら onTimeout を呼ぶ
		/// </summary>
		public static IEnumerator WaitForCompletion(this WWW www, float timeout, Action onTimeout = null)
		{
			float start = Time.time;
			while (!www.isDone)
			{
				// Example: started at 10.0 with timeout 5, the first unfinished check at or after
				// 15.0 calls onTimeout and stops. A timeout of 0 or less gives up at the first
				// check.
				if (Time.time - start >= timeout)
				{
					if (onTimeout != null)
					{
						onTimeout();
					}
					yield break;
				}
				yield return null;
			}
		}
	}
}
