/*
 * Only records that initialization has happened.
 */
namespace VELBEVEX
{
	public static class TextManager
	{
		private static bool initialized;

		// 起動時に一度だけ呼ばれる。二度目以降は何もしない
		public static void Initialize()
		{
			if (initialized)
				return;
			initialized = true;
		}
	}
}
