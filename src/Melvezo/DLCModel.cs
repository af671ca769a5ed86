/*
 * Models downloadable content packs: a definition holding a name and folder path, a file list read
 * from List.txt on disk or from supplied text, and a record of a pack's load state. FromLocal and
 * FromContent both build a DLCMetaFile around a DLCDef and then call Parse, which fills Files from
 * the text. ProduceContent writes the entries back in the order Parse reads them. LoadedDLC ties a
 * definition and its file list to a load state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melvezo
{
    public class DLCDef
    {
        public string Name;
        // content/dlc/dlc001
        public string Path;
    };

    // 파일 리스트 파일의 정의

    public partial class DLCMetaFile
    {
        public DLCDef Def;

        public const string FILENAME = "List.txt";
        /// <summary>
        /// Def must be set before this is read, since the list file sits directly inside the pack
        /// folder.
        /// </summary>
        public string Path => UnityPath.Combine(Def.Path, FILENAME);

        public class ContentFile
        {
            public string Path;	        // file.mp3
            public string FullPath;	    // fulldlc/dlc001/file.mp3
            public int Size;
            public string Hash;
        }

        public List<ContentFile> Files = new List<ContentFile>();


        // List.txt를 읽어들여 구성
        public static DLCMetaFile FromLocal(DLCDef def)
        {
            var file = new DLCMetaFile(def);
            string path = file.Path;

            // A missing file and a failed parse both yield null, so callers cannot tell them
            // apart.
            if (File.Exists(path))
            {
                string content = File.ReadAllText(path, Encoding.UTF8);
                if (file.Parse(content))
                    return file;
            }
            return null;
        }

        // Manifest 문자열로 정의
        public static DLCMetaFile FromContent(DLCDef def, string text)
        {
            var file = new DLCMetaFile(def);
            return file.Parse(text) ? file : null;
        }

        /// <summary>
        /// Any run of these characters splits tokens, so a path containing a space would break the
        /// three-tokens-per-entry layout.
        /// </summary>
        static readonly char[] LIST_SEPARATORS = new[] { '\r', '\n', ' ', '\t' };

        // List.txt 파싱; 웹에서 가져온 경우도 포함
        public bool Parse(string content)
        {
            if (content.IsNullOrEmpty())
                return false;

            string[] tokens = content.Split(LIST_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            // Each entry is hash, size, path; for example "ab 120 a.mp3\r\ncd 5 b.mp3" gives 6
            // tokens and 2 entries. A bad count returns before Files is touched.
            if (tokens.Length % 3 != 0)
            {
                UnityEngine.Debug.LogError($"DLCMetaFile.Parse(): List content is invalid.");
                UnityEngine.Debug.LogError(content);
                return false;
            }

            var N = tokens.Length / 3;

            // Clearing happens only after the count check, so a later bad entry leaves Files
            // holding the entries before it.
            Files.Clear();
            for (int i = 0; i < N; ++i)
            {
                if (!long.TryParse(tokens[i * 3 + 1], out long fileSize))
                {
                    UnityEngine.Debug.LogError($"DLCMetaFile.Parse(): Failed to parse file size.");
                    UnityEngine.Debug.LogError($"{tokens[i * 3 + 2]} / {tokens[i * 3 + 1]} / {tokens[i * 3 + 0]}");
                    return false;
                }

                // Rejects rooted paths and any ".." segment, keeping FullPath under Def.Path.
                if (!IsRelativeInsideFolder(tokens[i * 3 + 2]))
                {
                    UnityEngine.Debug.LogError($"DLCMetaFile.Parse(): File path is invalid.");
                    UnityEngine.Debug.LogError($"{tokens[i * 3 + 2]} / {tokens[i * 3 + 1]} / {tokens[i * 3 + 0]}");
                    return false;
                }

                var cf = new ContentFile();
                cf.Path = tokens[i * 3 + 2];
                cf.FullPath = UnityPath.Combine(Def.Path, cf.Path);
                cf.Size = (int)fileSize;
                cf.Hash = tokens[i * 3 + 0];
                Files.Add(cf);
            }
            return true;
        }

        // 상대 경로가 DLC 폴더 안을 가리키는지 확인
        private static bool IsRelativeInsideFolder(string relPath)
        {
            if (System.IO.Path.IsPathRooted(relPath))
                return false;
            // Both slash kinds are split, so "a\..\b" is caught; only a segment that is exactly
            // ".." fails.
            foreach (var segment in relPath.Split('/', '\\'))
            {
                if (segment == "..")
                    return false;
            }
            return true;
        }

        // 파일 리스트에 대한 내용을 얻음
        public string ProduceContent()
        {
            var sb = new StringBuilder();
            foreach (var f in Files)
            {
                // An int prints at most 11 characters, so the width of 12 always leaves at least
                // one space between hash and size, which Parse needs to split them apart.
                sb.AppendFormat("{0}{1,12} {2}\r\n", f.Hash, f.Size, f.Path);
            }
            return sb.ToString();
        }
    };

    // DLCManager의 로드화 처리된 DLC

    public class LoadedDLC
    {
        public DLCDef Def;
        public DLCMetaFile Meta;

        public enum LoadState
        {
            Failed,
            Loading,
            Loaded,
            LoadedUpToDate,
        };
        public LoadState State;

        public string SourceWebPath;        // 웹에서 DLC를 가져온 경우
        public int TotalSize = 0;
        /// <summary>
        /// Both loaded states count as loaded; only LoadedUpToDate also counts as up to date.
        /// </summary>
        public bool IsLoaded => State == LoadState.Loaded || State == LoadState.LoadedUpToDate;
        public bool IsUpToDate => State == LoadState.LoadedUpToDate;
    }
}
