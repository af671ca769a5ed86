/*
 * Serializable pair of float settings: a wave interval and an idle time.
 */
using System;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
	[Serializable]
	public class DownloadPresentationLayerParameter
	{
		public float WaveInterval;
		public float IdleTime;
	}
}
