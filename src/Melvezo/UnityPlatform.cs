using UnityEngine;
using UnityEngine.Rendering;

namespace Melvezo {

/// <summary>
/// 플랫폼
/// </summary>
public class UnityPlatform {
  public static bool IsEditor        { get => Application.isEditor; }

  public static bool IsWindowsEditor { get => Application.platform == RuntimePlatform.WindowsEditor; }
  public static bool IsMacEditor     { get => Application.platform == RuntimePlatform.OSXEditor; }

  public static bool IsWindows { get => Application.platform == RuntimePlatform.WindowsPlayer; }

  public static bool IsAndroid { get => Application.platform == RuntimePlatform.Android; }
  public static bool IsIOS     { get => Application.platform == RuntimePlatform.IPhonePlayer; }

  // 타겟 플랫폼 확인
#if PLATFORM_DESKTOP || PLATFORM_WINDOWS
  public static bool IsForWindows { get => true; }
#else
  public static bool IsForWindows { get => false; }
#endif

#if PLATFORM_MOBILE
  public static bool IsForIOS { get => false; }
#elif PLATFORM_IOS
  public static bool IsForIOS { get => true; }
#else
  public static bool IsForIOS { get => false; }
#endif

#if PLATFORM_MOBILE
  public static bool IsForAndroid { get => true; }
#elif PLATFORM_ANDROID
  public static bool IsForAndroid { get => true; }
#else
  public static bool IsForAndroid { get => false; }
#endif

#if PLATFORM_WEBGL
  public static bool IsForWebGL { get => true; }
#else
  public static bool IsForWebGL { get => false; }
#endif

  public static PlatformKind Kind {
    get {
      switch (Application.platform) {
        case RuntimePlatform.WindowsEditor:
        case RuntimePlatform.WindowsPlayer:               return PlatformKind.Windows;

        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXPlayer:                   return PlatformKind.OSX;

        case RuntimePlatform.Android:                     return PlatformKind.Android;

        case RuntimePlatform.IPhonePlayer:                return PlatformKind.IOS;

        case RuntimePlatform.WebGLPlayer:                 return PlatformKind.WebGL;

        default:                                          return PlatformKind.Etc;
      }
    }
  }

  public static bool IsThreadSupported { get => true; }

  public static string Backend      { get => "Mono"; }
  public static bool   IsAOT        { get => Backend == "IL2CPP"; }

  public static bool IsRequiredGenericReificaton   { get => false; }
  public static bool IsCloudBuilt { get => false; }

  // 유니티 텍스쳐 API 가 OpenGL인지 체크
  public static bool IsOpenGL {
    get {
      switch (SystemInfo.graphicsDeviceType) {
        case GraphicsDeviceType.OpenGLES2:
        case GraphicsDeviceType.OpenGLES3:
        case GraphicsDeviceType.OpenGLCore:
          return true;
      }

      return false;
    }
  }
}
} // namespace Melvezo
