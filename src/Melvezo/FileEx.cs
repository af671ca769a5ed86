using System;
using System.IO;
using System.Runtime.CompilerServices;

#if UNITY_EDITOR
using UnityEditor;
#endif
#if UNITY_EDITOR || UNITY_STANDALONE
#endif

namespace Melvezo
{
	public static class FileEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CompareCreationTime(string lhs, string rhs)
		{
			FileInfo file1 = new FileInfo(lhs);
			FileInfo file2 = new FileInfo(rhs);

			return file1.CreationTime.CompareTo(file2.CreationTime);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CompareLastWriteTime(string lhs, string rhs)
		{
			FileInfo file1 = new FileInfo(lhs);
			FileInfo file2 = new FileInfo(rhs);

			return file1.LastWriteTime.CompareTo(file2.LastWriteTime);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static long GetFileLength(string path)
		{
			FileInfo fileInfo = new FileInfo(path);
			return fileInfo.Length;
		}

		/// <summary>
		/// 해당 파일의 내용을 바이트 배열로 리턴합니다.
		/// </summary>
		/// <param name="path">대상 파일</param>
		/// <returns>파일을 읽지 못하면 null을 리턴합니다.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] ReadAllBytes(string path)
		{
			if (File.Exists(path) == false)
			{
				return null;
			}

			return File.ReadAllBytes(path);
		}

		/// <summary>
		/// 해당 파일의 내용을 문자열로 리턴합니다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReadAllText(string path)
		{
			if (File.Exists(path) == false)
			{
				return null;
			}

			return File.ReadAllText(path);
		}

		/// <summary>
		/// text 파일을 줄단위로 잘라서 반환합니다.
		/// </summary>
		/// <returns>해당 경로에 파일이 없다면 null을 리턴합니다.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string[] ReadAllLines(string path)
		{
			if (File.Exists(path) == false)
			{
				return null;
			}

			return File.ReadAllLines(path);
		}

		/// <summary>
		/// 바이트 배열을 해당 파일로 출력
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteAllBytes(string path, byte[] data)
		{
			PathEx.AssurePath(path);
			File.WriteAllBytes(path, data);
		}

		/// <summary>
		/// 문자열을 해당 파일로 출력
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteAllText(string path, string content)
		{
			PathEx.AssurePath(path);
			File.WriteAllText(path, content);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Delete(string path)
		{
			if (File.Exists(path) == false)
			{
				return false;
			}

			try
			{
				File.Delete(path);
				return true;
			}
			catch (Exception ex)
			{
				Trace.Exception(ex);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Exists(string path)
		{
			return File.Exists(path);
		}

		/// <summary>
		/// Copies on a worker thread (overwriting); yield the result in a chore to wait until the
		/// copy is over.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Collections.IEnumerator CopyAsync(string fromPath, string toPath)
		{
			var task = System.Threading.Tasks.Task.Run(() => Copy(fromPath, toPath, true));
			while (!task.IsCompleted)
				yield return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Copy(string fromPath, string toPath, bool overwrite = false)
		{
			try
			{
				PathEx.AssurePath(toPath);
				File.Copy(fromPath, toPath, overwrite);

				return true;
			}
			catch (Exception ex)
			{
				Trace.Exception(ex);
			}
			return false;
		}

		/// <summary>
		/// fromPath 폴더 아래의 파일들을 toPath 폴더로 단순 복사 한다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CopyFolder(string fromPath, string toPath, bool overwirte = false, bool includeSubfolder = false)
		{
			SearchOption searchOption = includeSubfolder == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			var fromFiles = Directory.GetFiles(fromPath, "*.*", searchOption);

			for (int i = 0; i < fromFiles.Length; i++)
			{
				var fromFile = fromFiles[i];
				var toFile = fromFile.Replace(fromPath, toPath);

				PathEx.AssurePath(toFile);
				File.Copy(fromFile, toFile, overwirte);
			}
		}
	}
}
