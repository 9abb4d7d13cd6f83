using System.IO;
using System.Text;

namespace VELBEVEX.Network
{
	/// <summary>
	/// 通信ログ。AddLog で溜めて WriteLog でファイルに追記する
	/// </summary>
	public static class NwLogger
	{
		private static string logPath;
		private static StringBuilder buffer = new StringBuilder();

		public static void Initialize(string path)
		{
			logPath = path;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
		}

		// important marks a line the caller cares most about; every line is kept alike
		public static void AddLog(string log, bool important = false)
		{
			buffer.AppendLine(log);
		}

		public static void WriteLog(string log = null, bool important = false)
		{
			if (log != null)
				AddLog(log, important);
			if (logPath == null)
				return;
			File.AppendAllText(logPath, buffer.ToString());
			buffer.Length = 0;
		}
	}
}
