/*
 * Each call passes a level filter set once by the static constructor, builds a line of local time,
 * managed thread id and level, then formats the message and appends it to the file. Any failure,
 * in setup or in writing, is swallowed, so logging never throws to its caller.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace SelreLix.Util
{
	/// <summary>
	/// Appends lines to Inbox.log in the user's app-data folder. Below INFO is written only in
	/// debug mode.
	/// </summary>
	public static class Logger
	{
		public enum Level { Verbose, DEBUG, INFO, WARN, ERROR, FATAL }

		private static readonly object sync = new object();
		private static string logFile;
		/// <summary>
		/// Stays INFO unless the static constructor finds debug mode on, which lowers it to Verbose
		/// so that every level passes.
		/// </summary>
		private static Level threshold = Level.INFO;

		static Logger()
		{
			try
			{
				logFile = NGUtils.GetUserAppDataPath() + "Inbox.log";
				// ConfigInfo.DebugMode (on unless the value says 0), read without ConfigInfo.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\GarbeBex\Inbox"))
				{
					if (key == null || Convert.ToString(key.GetValue("DebugMode", 1)) != "0")
						threshold = Level.Verbose;
				}
			}
			catch (Exception)
			{
			}
		}

		public static bool IsDebugEnabled
		{
			get { return threshold <= Level.DEBUG; }
		}

		public static void Debug(string format, params object[] args) { Log(Level.DEBUG, format, args); }
		public static void Info(string format, params object[] args) { Log(Level.INFO, format, args); }
		public static void Warn(string format, params object[] args) { Log(Level.WARN, format, args); }
		public static void Error(string format, params object[] args) { Log(Level.ERROR, format, args); }

		public static void Log(Level level, string format, params object[] args)
		{
			// logFile stays null when setup failed, and then nothing is written.
			if (level < threshold || logFile == null)
				return;
			StringBuilder line = new StringBuilder();
			line.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} ", DateTime.Now, Thread.CurrentThread.ManagedThreadId, level);
			format = format ?? "";
			string text = format;
			if (args != null && args.Length > 0)
			{
				try { text = String.Format(format, args); }
				catch (FormatException) { text = format + " " + String.Join(" ", Array.ConvertAll(args, a => Convert.ToString(a))); }
				// An exception the format does not show is written out in full after the line.
				for (int i = 0; i < args.Length; i++)
				{
					// For Error("StartBrowser: ", ex) the format has no {0}, so the exception
					// follows on its own line.
					if (args[i] is Exception && !format.Contains("{" + i + "}"))
						text += Environment.NewLine + args[i];
				}
			}
			line.Append(text);
			try
			{
				lock (sync)
				{
					// The lock keeps appends from several threads from clashing.
					File.AppendAllText(logFile, line.ToString() + Environment.NewLine);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
