/*
 * Checks whether a path is a directory and deletes directories or their contents. The delete
 * helpers return false for a missing directory rather than throwing.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class DirectoryEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsDirectory(string path)
		{
			// GetAttributes throws when nothing exists at path, so this is not a plain existence
			// test.
			FileAttributes attributes = File.GetAttributes(path);
			return (attributes & FileAttributes.Directory) == FileAttributes.Directory;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Delete(string path, bool recursive)
		{
			if (Directory.Exists(path))
			{
				// With recursive false, Directory.Delete throws if the directory still has
				// entries.
				Directory.Delete(path, recursive);
				return true;
			}

			return false;
		}

		/// <summary>
		/// 서브디렉토리를 포함해서 전부 삭제
		/// </summary>
		/// <param name="path">거의 모든 파일을 삭제할 수 있다는 위험이 있으므로 절대 경로를 지정하지 말 것</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool DeleteAllFiles(string path, bool recursive = true)
		{
			if (Directory.Exists(path) == false)
				return false;

			if (recursive)
			{
				// Every file in the whole tree is removed first, so the directory deletes below
				// meet only empty folders.
				string[] files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
				foreach (string eachFile in files)
				{
					File.Delete(eachFile);
				}

				// Only top-level subdirectories are listed, because each recursive delete takes
				// its own subtree; the root at path itself is kept.
				string[] dirs = Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
				foreach (string eachDir in dirs)
				{
					Directory.Delete(eachDir, true);
				}
			}
			else
			{
				// The non-recursive branch removes files directly under path and leaves every
				// subdirectory untouched.
				string[] files = Directory.GetFiles(path);
				for (int i = 0; i < files.Length; i++)
				{
					string eachFile = files[i];
					File.Delete(eachFile);
				}
			}

			return true;
		}
	}
}
