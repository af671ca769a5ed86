/*
 * Formats log entries into newline-terminated text lines and writes them through a StreamWriter to
 * a file. Register can insert a time stamp into the file name and adds the output to
 * GameSystem.Logger. Each line is optionally prefixed with the entry's own timestamp, a level
 * character and a fixed-width channel label. Labels are cached per channel and rebuilt when the
 * width changes. Entries at Error or above are followed by their stack trace, and Flush and
 * Cleanup flush or close the writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melvezo
{
	/// <summary>
	/// 파일에 출력하는 로그 출력기입니다.
	/// </summary>
	public partial class FileLogOutput : Logger.IOutput
	{
		public readonly bool					Immediate;
		public readonly string					Path;
		public bool		PrintTimestamp;
		public bool		PrintLevel;
		public bool		PrintChannel;
		/// <summary>
		/// Width that every channel label is cut or padded to; set it through
		/// PrintChannelColumnSize so cached labels are rebuilt.
		/// </summary>
		private int		printChannelColumnSize = 14;
		/// <summary>
		/// Log drops entries whose level is below this, while LogException ignores it.
		/// </summary>
		public LogLevel	Level;

		private Dictionary<object, string>		channelToString = new Dictionary<object, string>();
		private StringBuilder					sb = new StringBuilder();
		private StreamWriter					writer;

		public int PrintChannelColumnSize
		{
			get { return printChannelColumnSize; }
			set
			{
				printChannelColumnSize = value;
				ResetChannelString();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static FileLogOutput Register(string  path, bool immediate = false, bool addTimestampToFilename = false)
		{
			if (addTimestampToFilename)
			{
				DateTime now = DateTime.Now;
				// The stamp is two-digit year, month and day, an underscore, then 24-hour hour,
				// minute and second, so "logs/game.txt" becomes "logs/gameYYMMDD_hhmmss.txt".
				string name = string.Format("{0:00}{1:00}{2:00}_{3:00}{4:00}{5:00}", now.Year % 100, now.Month, now.Day, now.Hour, now.Minute, now.Second );

				string dir = System.IO.Path.GetDirectoryName(path);
				string filename = System.IO.Path.GetFileNameWithoutExtension(path);
				string ext = System.IO.Path.GetExtension(path);

				path = System.IO.Path.Combine(dir, filename + name + ext);
			}

			FileLogOutput logOutput = new FileLogOutput(path, immediate);
			GameSystem.Logger.AddOutput(logOutput);
			return logOutput;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Log(LogSource source, LogLevel level, DateTime ts, object channel, string message, string stacktrace)
		{
			if (level < Level)
			{
				return;
			}

			message = ConstructLog(level, ts, channel, message);
			writer.Write(message);

			if (level >= LogLevel.Error)
			{
				// The stack trace is written as is, directly after the newline that ends the
				// message.
				writer.Write(stacktrace);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LogException(LogSource source, DateTime ts, object channel, Exception e)
		{
			// Writes the exception text with no prefix, no Level check and no added newline.
			writer.Write(e.ToString());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Cleanup()
		{
			// After Close, any further Log or Flush call goes to a closed writer.
			writer.Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Flush()
		{
			writer.Flush();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ResetChannelString()
		{
			channelToString.Clear();
			// Cached labels are cleared, and a blank label of the new width is stored for the
			// Null.Value key.
			channelToString.Add(Null.Value, string.Empty.PadRight(printChannelColumnSize, ' '));
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ConstructLog(LogLevel level, DateTime ts, object channel, string log)
		{
			sb.Length = 0;

            if (PrintTimestamp)
            {
				// Unlike the console output, the time comes from the entry's ts, so 09:30:01.005
				// is written as "09:30:01:005 ".
				TimeSpan time = ts.TimeOfDay;
				sb.Append(time.Hours.ToString("00")); sb.Append(':');
				sb.Append(time.Minutes.ToString("00")); sb.Append(':');
				sb.Append(time.Seconds.ToString("00")); sb.Append(':');
				sb.Append(time.Milliseconds.ToString("000")); sb.Append(' ');
			}

			if (PrintLevel)
            {
				sb.Append(Logger.LevelToChar(level));
				sb.Append(' ');
			}

			if (PrintChannel)
			{
				// 채널이름이 한도를 넘어섰을 경우, 제한된 길이만큼 잘라서 표시한다.
				string strChannel = channelToString.GetOrDefault(channel);
				if (strChannel == null)
				{
					// With width 14, a longer name keeps its first 14 characters and a shorter one
					// is padded with spaces up to 14.
					strChannel = channel.ToString();
					if (strChannel.Length > printChannelColumnSize)
						strChannel = strChannel.Substring(0, printChannelColumnSize);
					if (strChannel.Length < printChannelColumnSize)
						strChannel = strChannel.PadRight(printChannelColumnSize);
					channelToString.Add(channel, strChannel);
				}
				sb.Append(strChannel);
				sb.Append(' ');
			}

			sb.Append(log);
			// Each entry ends with a newline here, so callers write it without adding one.
			sb.AppendLine();

			return sb.ToString();
		}
	}
}
