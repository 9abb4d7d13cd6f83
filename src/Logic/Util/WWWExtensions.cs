using System.Collections;
using UnityEngine;

namespace Logic.Util
{
	public static class WWWExtensions
	{
		/// <summary>
		/// 通信が終わるか timeOut 秒（実時間）経つまで待つ
		/// </summary>
		public static IEnumerator WaitForCompletion(this WWW www, float timeOut)
		{
			float limit = Time.realtimeSinceStartup + timeOut;
			while (!www.isDone && Time.realtimeSinceStartup < limit)
				yield return null;
		}
	}
}
