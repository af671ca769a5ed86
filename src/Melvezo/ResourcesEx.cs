/*
 * Loads text or bytes either from disk or through Unity's Resources, and saves text or bytes to
 * disk. Rooted paths always go to disk. For other paths, LoadText and LoadBinary choose the source
 * at runtime: the editor reads the file relative to the project through
 * UnityPath.ProjectToFullPath. A player maps the path with UnityPath.ProjectToResourcePath and
 * loads it as a TextAsset. The reader helpers wrap a fully loaded byte array in a MemoryStream, so
 * nothing stays open on disk.
 */
namespace Melvezo
{
    using System.IO;
    using UnityEngine;

    public class ResourcesEx
    {
        /// <summary>
        /// Suffixes checked in this order by RemoveUnityResourceExtension; the first match is the
        /// only one removed.
        /// </summary>
        static readonly string[] EXTENSIONS = new string[] { ".txt", ".html", ".htm", ".xml", ".bytes", ".json", ".csv", ".yaml", ".fnt" };

        //----------------------------------------------------------------------------
        public static string LoadTextResource(string resourcePath)
        {
            TextAsset asset = Resources.Load(resourcePath) as TextAsset;
            // A missing asset, or one that is not a TextAsset, gives an empty string here, whereas
            // LoadTextFile gives null for a missing file.
            return (asset == null) ? string.Empty : asset.text;
        }

        //----------------------------------------------------------------------------
        public static byte[] LoadBinaryResource(string resourcePath)
        {
            TextAsset asset = Resources.Load(resourcePath) as TextAsset;
            // Unlike the text variant, a missing asset yields null, which the reader helpers pass
            // straight into MemoryStream.
            return (asset == null) ? null : asset.bytes;
        }

        //----------------------------------------------------------------------------
        /// <summary>
        /// 프로젝트 폴더 기준으로 파일을 로드(text)
        /// 디버깅 용도
        /// </summary>
        public static string LoadTextFile(string platformPath, System.Text.Encoding encoding = null)
        {
            // Rooted paths are used as given; anything else is treated as project-relative.
            string fullPath = Path.IsPathRooted(platformPath) ? platformPath : UnityPath.ProjectToFullPath(platformPath);
            // A missing file returns null instead of throwing; other IO errors from the read still
            // propagate.
            if (!File.Exists(fullPath)) return null;

            return File.ReadAllText(fullPath, encoding ?? System.Text.Encoding.UTF8);
        }

        //----------------------------------------------------------------------------
        /// <summary>
        /// 프로젝트 폴더 기준으로 파일을 로드(byte array)
        /// 디버깅 용도
        /// </summary>
        public static byte[] LoadBinaryFile(string platformPath)
        {
            string fullPath = Path.IsPathRooted(platformPath) ? platformPath : UnityPath.ProjectToFullPath(platformPath);
            if (!File.Exists(fullPath)) return null;

            return File.ReadAllBytes(fullPath); 
        }

        //----------------------------------------------------------------------------
        /// <summary>
        /// 텍스트 로드
        /// 전체경로(path 앞에 Assets가 아닌 '/'로 시작) 또는 상대경로(Resources 폴더 개념) 지원
        /// </summary>
        public static string LoadText(string path, System.Text.Encoding encoding = null)
        {
            // A rooted path bypasses Resources even in a player build.
            if (Path.IsPathRooted(path))
                return LoadTextFile(path, encoding);

            // A relative path behaves differently by environment: if it is missing, a player
            // returns an empty string and the editor returns null.
            if (Application.isEditor == false)
            {
                return LoadTextResource(UnityPath.ProjectToResourcePath(path));
            }
            else
            {
                return LoadTextFile(path, encoding);
            }
        }

        //----------------------------------------------------------------------------
        public static byte[] LoadBinary(string path)
        {
            // Same routing as LoadText, but every missing case here yields null.
            if (Path.IsPathRooted(path))
                return LoadBinaryFile(path);

            if (Application.isEditor == false)
            {
                return LoadBinaryResource(UnityPath.ProjectToResourcePath(path));
            }
            else
            {
                return LoadBinaryFile(path);
            }
        }

        //----------------------------------------------------------------------------
        public static bool SaveTextFile(string platformPath, string content, System.Text.Encoding encoding = null)
        {
            string fullPath = Path.IsPathRooted(platformPath) ? platformPath : UnityPath.ProjectToFullPath(platformPath);
            // Failures are logged with the resolved path and reported as false rather than thrown;
            // missing directories are not created.
            try
            {
                File.WriteAllText(fullPath, content, encoding ?? System.Text.Encoding.UTF8);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("ResourcesEx.SaveTextFile(): Error while saving: " + fullPath);
                Debug.LogException(ex);
                return false;
            }
            return true;
        }

        //----------------------------------------------------------------------------
        public static bool SaveBinaryFile(string platformPath, byte[] data)
        {
            string fullPath = Path.IsPathRooted(platformPath) ? platformPath : UnityPath.ProjectToFullPath(platformPath);
            try
            {
                File.WriteAllBytes(fullPath, data);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("ResourcesEx.SaveBinaryFile(): Error while saving: " + fullPath);
                Debug.LogException(ex);
                return false;
            }
            return true;
        }

        //----------------------------------------------------------------------------
        public static StreamReader TextReaderFromResource(string resourcePath, System.Text.Encoding encoding = null)
        {
            // A missing resource makes LoadBinaryResource return null, and the MemoryStream
            // constructor then throws ArgumentNullException. The returned reader owns the stream,
            // so disposing the reader releases it.
            MemoryStream memoryStream = new MemoryStream(LoadBinaryResource(resourcePath));
            return new StreamReader(memoryStream, encoding ?? System.Text.Encoding.UTF8);
        }

        //----------------------------------------------------------------------------
        public static BinaryReader BinaryReaderFromResource(string resourcePath)
        {
            MemoryStream memoryStream = new MemoryStream(LoadBinaryResource(resourcePath));
            return new BinaryReader(memoryStream);
        }

        //----------------------------------------------------------------------------
        public static StreamReader TextReaderFromFile(string projectPath, System.Text.Encoding encoding = null)
        {
            // Goes through LoadBinaryFile, so rooted and project-relative paths both work, and a
            // missing file throws here rather than returning null.
            MemoryStream memoryStream = new MemoryStream(LoadBinaryFile(projectPath));
            return new StreamReader(memoryStream, encoding ?? System.Text.Encoding.UTF8);
        }

        //----------------------------------------------------------------------------
        public static BinaryReader BinaryReaderFromFile(string projectPath)
        {
            MemoryStream memoryStream = new MemoryStream(LoadBinaryFile(projectPath));
            return new BinaryReader(memoryStream);
        }

        //----------------------------------------------------------------------------
        public static T Instantiate<T>(string resourcePath) where T : Object
        {
            // Returns a fresh clone, or null when nothing of type T is at that path.
            var original = Resources.Load<T>(resourcePath);
            return original == null ? null : Object.Instantiate(original);
        }

		//----------------------------------------------------------------------------
        public static string RemoveUnityResourceExtension(string filename)
        {
            // Case-sensitive and removes one suffix only: "map.json" becomes "map", "a.txt.bytes"
            // becomes "a.txt", and "A.TXT" is returned unchanged.
            for(int i = 0; i < EXTENSIONS.Length; i++)
            {
                if(filename.EndsWith(EXTENSIONS[i]))
                    return filename.Substring(0, filename.Length - EXTENSIONS[i].Length);
            }

            return filename;
        }
    }
}
