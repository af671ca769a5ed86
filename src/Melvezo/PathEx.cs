using System;
using System.IO;
using System.Runtime.CompilerServices;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Melvezo
{
	public static class PathEx
	{
		/// <summary>
		/// 해당 경로의 폴더가 없다면 생성하고 폴더가 존재하는지 여부를 리턴합니다.
		/// 경로의 마지막 부분은 파일명으로 간주합니다.
		/// PathEx.AssurePath(@"Invalid/path/file.txt") => true(create)
		/// PathEx.AssurePath(@"Valid/path/file.txt") => true(exists)
		/// </summary>
		/// <param name="path">유효한 경로인지 검사할 문자열</param>
		/// <returns>유효하면 true를 리턴합니다.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool AssurePath(this string path)
		{
			path = Path.GetDirectoryName(path);
			if (path.IsNullOrEmpty())
				return false;

			if (path.Length == 3 && path[1] == ':') // C:\
				return Directory.Exists(path);

			DirectoryInfo directory = Directory.CreateDirectory(path);
			return directory.Exists;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool AssureDirectory(string directoryPath)
		{
			DirectoryInfo directory = Directory.CreateDirectory(directoryPath);
			return directory.Exists;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string AssureUniqueFilePath(string path, string basename, string extension)
		{
			// 10,000 개 이상 검색해도 찾지 못하면 천지신명조차 도와줄수 없어
			for (int i = 0; i < 10000; ++i)
			{
				string filename = string.Format("{0}{1:D04}{2}", basename, i, extension);
				string fullfile = Path.Combine(path, filename);
				if (File.Exists(fullfile) == false)
				{
					return fullfile;
				}
			}

			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReplaceFileName(string path, string newName, bool preserveExtension = false)
		{
			string directory = Path.GetDirectoryName(path);
			string extension = preserveExtension ? Path.GetExtension(path) : null;
			string newpath = Path.Combine(directory, newName);
			return preserveExtension ? newpath + extension : newpath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Copy(string path1, string path2, bool overwrite = true)
		{
			try
			{
				System.IO.File.Copy(path1, path2, overwrite);
				return true;
			}
			catch (System.Exception ex)
			{
				Trace.Exception(ex);
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool DeleteDirectory(string path)
		{
			try
			{
				string[] files = Directory.GetFiles(path);
				for (int i = 0; i < files.Length; i++)
				{
					var filePath = files[i];
					File.Delete(filePath);
				}

				Directory.Delete(path, true);
			}
			catch (Exception ex)
			{
				Trace.Exception(ex);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToPlatformPath(string path)
		{
			return Path.DirectorySeparatorChar == '\\' ? path.Replace('/', '\\') : path.Replace('\\', '/');
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSeparator(char c)
		{
			return (c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Combine(string path1, string path2)
		{
			return ToPlatformPath(Path.Combine(path1, path2));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsBasePath(string basePath, string fullPath)
		{
			return fullPath.StartsWith(basePath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ExtractRelativePath(string basePath, string fullPath)
		{
			if (!IsBasePath(basePath, fullPath))
				return fullPath;

			// We only want to cut out the common parent here - note that this means :
			// a) If basePath == "Assets/Foo" and fullPath == "Assets/FooBar/Example.asset", relPath == "Bar/Example.asset"
			// b) If ap == "Assets/Foo" and fullPath == "Assets/Foo/Example.asset", relPath == "Example.asset"
			// If it weren't for a) the test could be a lot simpler and faster.

			var relPath = fullPath.Substring(basePath.Length);
			if (relPath.Length > 0 && (relPath[0] == '/' || relPath[0] == '\\'))
				return relPath.Substring(1);
			return relPath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsDirectoryWritable(string path)
		{
			try
			{
				if (Directory.Exists(path) == false)
				{
					return false;
				}

				string testfile = Path.Combine(path, Path.GetRandomFileName());
				using (File.Create(testfile, 1))
				{
				}

				File.Delete(testfile);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
