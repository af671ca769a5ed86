/*
 * Exposes Windows console and window calls as plain static methods that do no native work: each
 * returns false, or IntPtr.Zero for GetConsoleWindow, whether or not Enabled is set.
 */
using System;

using UnityEngine;

namespace Melvezo {
/// <summary>
/// Windows Api 함수들
/// </summary>
public class Win32 {
  /// <summary>
  /// Standard ShowWindow command values: 0 hides a window and 5 shows it.
  /// </summary>
  public const int SW_HIDE = 0;
  public const int SW_SHOW = 5;

  public static readonly bool Enabled;

  public static bool AllocConsole() {
    if (Enabled == false) {
      return false;
    }
    return false;
  }

  public static bool FreeConsole() {
    if (Enabled == false) {
      return false;
    }
    return false;
  }

  public static IntPtr GetConsoleWindow() {
    if (Enabled == false) {
      return IntPtr.Zero;
    }
    return IntPtr.Zero;
  }

  public static bool ShowWindow(IntPtr hWnd, int nCmdShow) {
    if (Enabled == false) {
      return false;
    }
    return false;
  }

  // 콘솔 화면 버퍼 Size 설정
  public static bool SetConsoleScreenBufferSize(IntPtr hConsoleOutput, uint dwSize) {
    if (Enabled == false) {
      return false;
    }
    return false;
  }
}
} // namespace Melvezo
