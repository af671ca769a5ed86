using System.IO;

namespace Melvezo
{
	public partial class FileLogOutput
	{
		/// <summary>
		/// Logs into a new file at path (its folder is made); immediate flushes after every write.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public FileLogOutput(string path, bool immediate)
		{
			Path = path;
			Immediate = immediate;
			PrintTimestamp = true;
			PrintLevel = true;
			PrintChannel = true;
			Level = LogLevel.Info;

			PathEx.AssurePath(path);
			writer = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
			writer.AutoFlush = immediate;
		}
	}
}
