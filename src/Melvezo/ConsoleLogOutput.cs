/*
 * Formats each log entry into one line and writes it to a Windows console window. Log and
 * LogException return at once unless enabled is set. Each line is optionally prefixed with a
 * timestamp, a level character and a fixed-width channel label. Channel labels are cached per
 * channel and rebuilt when the column width changes. OutputOneLine colours each line by level and,
 * once the cursor passes a fixed row, shifts the lower half of the buffer to the top so output
 * keeps going in place. CreateConsole must capture the buffer sizes before lines are written, and
 * Cleanup closes the streams and frees the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melvezo
{
	/// <summary>
	/// 콘솔 창에 출력하는 로그 출력기입니다.
	/// </summary>
	public partial class ConsoleLogOutput : Logger.IOutput
	{
		/// <summary>
		/// The three Print flags choose which prefixes ConstructLog writes before the message, in
		/// the order timestamp, level character, channel label.
		/// </summary>
		public bool		PrintTimestamp;
		public bool		PrintLevel;
		public bool		PrintChannel;
		/// <summary>
		/// Width that every channel label is cut or padded to; change it through
		/// PrintChannelColumnSize so cached labels are rebuilt.
		/// </summary>
		private int		printChannelColumnSize = 14;
		/// <summary>
		/// Log drops entries whose level is below this, while LogException ignores it.
		/// </summary>
		public LogLevel	Level;

		/// <summary>
		/// While false, Log, LogException, Cleanup and the console helpers return without doing
		/// anything.
		/// </summary>
		private bool									enabled;
		/// <summary>
		/// Caches each channel's cut or padded label, so ToString, Substring and PadRight run once
		/// per channel.
		/// </summary>
		private Dictionary<object, string>				channelToString = new Dictionary<object, string>();
		/// <summary>
		/// One builder reused by ConstructLog for every entry and emptied by setting Length to
		/// zero.
		/// </summary>
		private StringBuilder							sb = new StringBuilder();
		private Stream									outStream;
		private StreamWriter							writer;
		/// <summary>
		/// bufferWidth, windowHeight and scrollThreshold are captured once in CreateConsole and
		/// read by OutputOneLine to decide when and how far to shift the buffer.
		/// </summary>
		private int										bufferWidth;
		private int										windowHeight;
		private int										scrollThreshold;

		public int PrintChannelColumnSize
		{
			get { return printChannelColumnSize; }
			set
			{
				printChannelColumnSize = value;
				// Labels cached at the old width would misalign the columns, so all of them are
				// discarded.
				ResetChannelString();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ConsoleLogOutput Register()
		{
			ConsoleLogOutput logOutput = new ConsoleLogOutput();
			// The new output is returned so the caller can set its Print flags and Level after
			// registration.
			GameSystem.Logger.AddOutput(logOutput);
			return logOutput;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Log(LogSource source, LogLevel level, DateTime ts, object channel, string message, string stacktrace)
		{
			if (!enabled)
			{
				return;
			}

			if (level < Level)
			{
				return;
			}

			string log = ConstructLog(level, channel, message);
			OutputOneLine(log, level);

			if (level == LogLevel.Critical)
			{
				// A Critical entry also prints its stack trace, split into lines with empty lines
				// dropped, each indented by two spaces and coloured as Error.
				string[] lines = stacktrace.Split(Separator.LINE_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < lines.Length; ++i)
				{
					string line = lines[i];
					System.Console.Write("  ");
					OutputOneLine(line, LogLevel.Error);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LogException(LogSource source, DateTime ts, object channel, Exception e)
		{
			if (!enabled)
			{
				return;
			}

			string strException = e.ToString();
			// The exception text, which includes its stack trace, is printed line by line with no
			// prefix and no Level check.
			string[] exceptionLines = strException.Split(Separator.LINE_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < exceptionLines.Length; ++i)
			{
				string line = exceptionLines[i];
				OutputOneLine(line, LogLevel.Error);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Cleanup()
		{
			if (!enabled)
			{
				return;
			}

			// The writer is closed before the stream it wraps, and both fields are set to null
			// before the console is released.
			writer.Close();
			writer = null;
			outStream.Close();
			outStream = null;

			DestroyConsole();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Clear()
		{
			System.Console.Clear();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ResetChannelString()
		{
			channelToString.Clear();
			// Adds a blank label of the new width for the Null.Value key.
			channelToString.Add(Null.Value, string.Empty.PadRight(printChannelColumnSize, ' '));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string ConstructLog(LogLevel level, object channel, string log)
		{
			sb.Length = 0;

			if (PrintTimestamp)
			{
				// Uses the time at formatting, not the ts passed to Log; 13:05:07.042 is written
				// as "13:05:07:042 ", with a colon before the milliseconds as well.
				DateTime ts = DateTime.Now;
				TimeSpan elapsed = ts.TimeOfDay;
				sb.Append(elapsed.Hours.ToString("00")); sb.Append(':');
				sb.Append(elapsed.Minutes.ToString("00")); sb.Append(':');
				sb.Append(elapsed.Seconds.ToString("00")); sb.Append(':');
				sb.Append(elapsed.Milliseconds.ToString("000")); sb.Append(' ');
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
				// Only the first sighting of a channel builds a label; later entries reuse the
				// cached one.
				if (strChannel == null)
				{
					strChannel = channel.ToString();
					// With width 14, "VeryLongChannelName" is cut to "VeryLongChanne", and "Net"
					// is padded with 11 spaces, so every label takes exactly 14 columns.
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

			return sb.ToString();
		}

		/// <summary>
		/// 로그를 한 줄 출력합니다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OutputOneLine(string line, LogLevel level)
		{
			int currentCursorTop = System.Console.CursorTop;

			// 최하단에 세로로 스크롤 임계값을 넘어서면, 상단으로 이동
			if (currentCursorTop >= scrollThreshold)
			{
				// With scrollThreshold 150, rows 75 to 149 are copied to rows 0 to 74 and the
				// cursor ends at row 75, so the buffer never grows past the threshold.
				System.Console.MoveBufferArea(0, scrollThreshold / 2, bufferWidth, scrollThreshold / 2, 0, 0);
				System.Console.SetCursorPosition(0, scrollThreshold / 2 - windowHeight);
				System.Console.SetCursorPosition(0, scrollThreshold / 2);
			}

			// Levels below Warning get a black background and all others get dark red.
			System.Console.BackgroundColor = level < LogLevel.Warning ? ConsoleColor.Black : ConsoleColor.DarkRed;
			System.Console.Write(line);
			// After writing, the cursor goes to column 0 of the row below the row where the text
			// ended, so a line that wrapped still starts the next entry on a fresh row.
			var postWriteTop = System.Console.CursorTop;
			System.Console.SetCursorPosition(0, ++postWriteTop);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateConsole()
		{
			if (!enabled)
			{
				return;
			}

			// A new console is allocated and titled only when the process has no console window
			// yet.
			IntPtr consoleHandle = Win32.GetConsoleWindow();
			if (consoleHandle == IntPtr.Zero)
			{
				Win32.AllocConsole();
				System.Console.Title	= "Log";
			}

			// Ctrl+C is read as input instead of ending the process.
			System.Console.TreatControlCAsInput = true;

			Encoding consoleOutputEncoding = System.Text.Encoding.Default;
			// The console and the writer use the same encoding, so the bytes written match what
			// the console decodes.
			System.Console.OutputEncoding = consoleOutputEncoding;
			outStream = System.Console.OpenStandardOutput();
			writer = new StreamWriter(outStream, consoleOutputEncoding);
			writer.AutoFlush = true;

			bufferWidth				= System.Console.BufferWidth;
			windowHeight			= System.Console.WindowHeight;
			// This is a fixed row count, not derived from the window size.
			scrollThreshold					= 150;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DestroyConsole()
		{
			if (!enabled)
			{
				return;
			}

			// DestroyConsole, ShowConsoleWindow and HideConsoleWindow each return without effect
			// when there is no console window.
			IntPtr consoleHandle = Win32.GetConsoleWindow();
			if (consoleHandle == IntPtr.Zero)
			{
				return;
			}

			Win32.FreeConsole();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowConsoleWindow()
		{
			if (!enabled)
			{
				return;
			}

			IntPtr consoleHandle = Win32.GetConsoleWindow();
			if (consoleHandle == IntPtr.Zero)
			{
				return;
			}

			Win32.ShowWindow(consoleHandle, Win32.SW_SHOW);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HideConsoleWindow()
		{
			if (!enabled)
			{
				return;
			}

			IntPtr consoleHandle = Win32.GetConsoleWindow();
			if (consoleHandle == IntPtr.Zero)
			{
				return;
			}

			Win32.ShowWindow(consoleHandle, Win32.SW_HIDE);
		}
	}
}
