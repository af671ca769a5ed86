/*
 * Converts paths between four bases, the project folder, the Assets folder, the persistent storage
 * folder and Resources load names, and rewrites separators. Asset-relative paths carry no
 * "Assets/" prefix, while project paths do. Building a full path goes through PlatformCombine, so
 * the result uses the running OS separator. Turning a full path back into a relative one goes
 * through PathEx.ExtractRelativePath.
 */
using System.IO;
using UnityEngine;

namespace Melvezo {
/// <summary>
/// 유니티 프로젝트와 관련된 경로 처리
/// </summary>
public class UnityPath {
  private static readonly char[]  SEPARATORS = new char[]{ '\\', '/' };

  //-------------------------------------------------------------------------
  private static string projectPathBase;
  public static string ProjectName    { get => Path.GetFileName(ProjectPathBase); }
  /// <summary>
  /// Strips the last seven characters from Application.dataPath and caches the result, e.g.
  /// "C:/Game/Assets" gives "C:/Game", so ProjectName yields "Game".
  /// </summary>
  public static string ProjectPathBase {
    get {
      return UnityPath.projectPathBase ??
             (UnityPath.projectPathBase = Application.dataPath.Substring(0, Application.dataPath.Length - "/Assets".Length));
    }
  }
  public static string AssetPathBase   { get => Application.dataPath; }
  public static string StoragePathBase { get => Application.persistentDataPath; }

  //-------------------------------------------------------------------------
  public static string ToUnityPath(string path) => path.Replace('\\', '/');

  /// <summary>
  /// Path of a file shipped with the application (StreamingAssets); a rooted path stays as it is.
  /// </summary>
  public static string MakeLocalPath(string path) => Path.IsPathRooted(path) ? path : UnityCombine(Application.streamingAssetsPath, path);

  /// <summary>
  /// WWW.LoadFromCacheOrDownload()를 위한 경로 변경
  /// </summary>
  public static string ToWebPath(string path) => path.Replace('\\', '/');

  /// <summary>
  /// Path.DirectorySeparatorChar is '\\' only on Windows, so there forward slashes become
  /// backslashes; on other systems backslashes become forward slashes.
  /// </summary>
  public static string ToPlatformPath(string path) {
    return Path.DirectorySeparatorChar == '\\'
        ? path.Replace('/', '\\')
        : path.Replace('\\', '/');
  }

  //-------------------------------------------------------------------------
  public static string ProjectToAssetPath(string projectPath) {
    // Normalizing first lets "Assets\\Tex\\a.png" match the prefix below and give "Tex/a.png"; the
    // check ignores case.
    projectPath = ToUnityPath(projectPath);

    if (projectPath.StartsWith("Assets/", System.StringComparison.OrdinalIgnoreCase)) {
      return projectPath.Substring("Assets/".Length);
    } else if (string.Compare(projectPath, "Assets", System.StringComparison.OrdinalIgnoreCase) == 0) {
      // The Assets folder itself maps to the empty asset path, which AssetToProjectPath turns back
      // into "Assets".
      return System.String.Empty;
    }

    // Any path outside Assets, such as "Packages/x", yields null.
    return null;
  }

  public static string ProjectToFullPath(string projectPath) => PlatformCombine(ProjectPathBase, projectPath);

  public static string AssetToProjectPath(string assetPath) => assetPath.IsNullOrEmpty() ? "Assets" : UnityPath.ToUnityPath("Assets/" + assetPath);
  public static string AssetToFullPath(string assetPath) => PlatformCombine(AssetPathBase, assetPath);

  public static string FullToProjectPath(string fullPath) => PathEx.ExtractRelativePath(ProjectPathBase, UnityPath.ToUnityPath(fullPath));
  public static string FullToAssetPath(string fullPath) => PathEx.ExtractRelativePath(AssetPathBase, UnityPath.ToUnityPath(fullPath));

  public static string ProjectToResourcePath(string projectPath) {
    const string RESOURCES_FOLDER = "Resources/";

    string resourcePath = ToUnityPath(projectPath);

    // Only the first "Resources/" counts, e.g. "Assets/UI/Resources/Icons/Sword.png" becomes
    // "Icons/Sword" once the extension is dropped; a path naming the Resources folder itself has
    // no trailing slash and yields null.
    int resIndex = resourcePath.IndexOf(RESOURCES_FOLDER, System.StringComparison.OrdinalIgnoreCase);
    if (resIndex == -1) {
      return null;
    }

    resourcePath = resourcePath.Substring(resIndex + RESOURCES_FOLDER.Length);
    // Passing null removes the extension together with its dot, since Resources.Load takes names
    // without one.
    resourcePath = Path.ChangeExtension(resourcePath, null);

    return resourcePath;
  }

  //-------------------------------------------------------------------------
  public static string StorageToFullPath(string storagePath) => PlatformCombine(StoragePathBase,  storagePath);
  public static string FullToStoragePath(string fullPath) => PathEx.ExtractRelativePath(StoragePathBase, fullPath);

  //-------------------------------------------------------------------------
  public static string UnityCombine(string path1, string path2) => ToUnityPath(Path.Combine(path1, path2));
  public static string WebCombine(string path1, string path2) => ToWebPath(Path.Combine(path1, path2));
  public static string PlatformCombine(string path1, string path2) => ToPlatformPath(Path.Combine(path1, path2));

  /// <summary>
  /// Keeps the separator style of the inputs: the first '\\' or '/' in path1, or else in path2,
  /// decides, so Combine("a\\b", "c/d") gives "a\\b\\c\\d"; when neither input has a separator, the
  /// space sentinel falls through to the platform separator.
  /// </summary>
  public static string Combine(string path1, string path2) {
    char sepatator1 = ' ';

    int indexOf = path1.IndexOfAny(SEPARATORS);
    if (indexOf != -1) {
      sepatator1 = path1[indexOf];
    } else {
      indexOf = path2.IndexOfAny(SEPARATORS);
      if (indexOf != -1) {
        sepatator1 = path2[indexOf];
      }
    }

    if (sepatator1 == '\\') {
      return Path.Combine(path1, path2).Replace('/', '\\');
    }

    if (sepatator1 == '/') {
      return Path.Combine(path1, path2).Replace('\\', '/');
    }

    //-------------------------------------------------------------------------
    return ToPlatformPath(Path.Combine(path1, path2));
  }

  //-------------------------------------------------------------------------
  public static bool IsProjectPathStartsWithAsset(string projPath) =>
  projPath.StartsWith("Assets", System.StringComparison.OrdinalIgnoreCase) ||
  projPath.StartsWith("/Assets", System.StringComparison.OrdinalIgnoreCase);

  public static bool IsFullPath(string path) => Path.IsPathRooted(path);
}
} // namespace Melvezo
