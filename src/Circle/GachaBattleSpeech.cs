/*
 * Speech bubble: Close fires the close animation, and its OnClosed event then sets closed, which
 * callers can poll.
 */
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// ボスのセリフの吹き出し。Close で閉じるアニメーションを始め、閉じ終わると closed になる
	/// </summary>
	public class GachaBattleSpeech : MonoBehaviour
	{
		public bool closed;

		readonly int toCloseHash = Animator.StringToHash("ToClose");

		public void Close()
		{
			GetComponent<Animator>().SetTrigger(toCloseHash);
		}

		public void OnClosed()
		{
			closed = true;
		}
	}
}
