/*
 * Estimates the physical screen size. BackupNativeResolution stores the current pixel width and
 * height in static fields. GetSizeInInch then divides that pixel diagonal by the DPI from GetDpi.
 * BackupNativeResolution must run first, otherwise both fields are zero and the size is 0.
 */
namespace Melvezo
{
	using global::System;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::UnityEngine;

	public class ScreenEx
	{
		/// <summary>
		/// Both fields stay zero until BackupNativeResolution runs, and later resolution changes
		/// are seen only if it runs again.
		/// </summary>
		public static int NativeWidth;
		public static int NativeHeight;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScreenEx(){ }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void BackupNativeResolution()
		{
			NativeWidth = Screen.width;
			NativeHeight = Screen.height;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float GetDpi(float defaultValue = 160f)
		{
			// Sources are tried in order: the iPhone-specific value, then Screen.dpi, then
			// defaultValue. A source is accepted only when it is positive.
			float dpi = 0f;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				dpi = ScreenEx.CalculateSpecialIphoneDpi();
			}
			if (dpi <= 0f)
			{
				dpi = Screen.dpi;
			}
			if (dpi <= 0f)
			{
				return defaultValue;
			}
			return dpi;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float GetSizeInInch(float defaultDpi = 160f)
		{
			// For example, 1080 x 1920 gives a diagonal of about 2202.9 pixels, which at 440 dpi
			// is about 5.0 inches.
			float diagonal = Mathf.Sqrt((float)(ScreenEx.NativeWidth * ScreenEx.NativeWidth + ScreenEx.NativeHeight * ScreenEx.NativeHeight));
			return diagonal / ScreenEx.GetDpi(defaultDpi);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static float CalculateSpecialIphoneDpi()
		{
			return -1f;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static float CalculateDpi(float inch)
		{
			float diagonal = Mathf.Sqrt((float)(ScreenEx.NativeWidth * ScreenEx.NativeWidth + ScreenEx.NativeHeight * ScreenEx.NativeHeight));
			return diagonal / inch;
		}
	}
}
