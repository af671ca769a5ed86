/*
 * Joins the device name, type, model and unique identifier reported by Unity's SystemInfo into one
 * newline-separated string.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class DeviceDataModule
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetDeviceData()
	{
		return string.Format("{0}\n{1}\n{2}\n{3}", new object[]
		{
			SystemInfo.deviceName,
			SystemInfo.deviceType,
			SystemInfo.deviceModel,
			SystemInfo.deviceUniqueIdentifier
		});
	}
}
