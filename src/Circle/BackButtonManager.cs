/*
 * A static stack of screens to close on back plus a static enable flag. Push adds a mode, Pop
 * removes the top one and does nothing on an empty stack, and Clear empties it.
 */
using System.Collections.Generic;

namespace Circle
{
	/// <summary>
	/// 端末の戻るボタンで閉じる画面を積んでおくスタック。EnablePush(false) で戻るボタンを遮断し、EnablePop で戻す
	/// </summary>
	public static class BackButtonManager
	{
		public enum BackMode
		{
			ChangeName,
			ChangeNameConfirm,
			CollectionTop,
			CollectionDetail,
			UnitPowerUp,
			UnitResonance,
		}

		static readonly Stack<BackMode> modes = new Stack<BackMode>();
		static bool isEnable = true;

		public static void Push(BackMode mode)
		{
			modes.Push(mode);
		}

		public static void Pop()
		{
			if (modes.Count > 0)
				modes.Pop();
		}

		public static void Clear()
		{
			modes.Clear();
		}

		/// <summary>
		/// The parameter hides the field, hence the class-qualified assignment; EnablePop sets the
		/// flag back to true.
		/// </summary>
		public static void EnablePush(bool isEnable)
		{
			BackButtonManager.isEnable = isEnable;
		}

		public static void EnablePop()
		{
			isEnable = true;
		}
	}
}
