namespace CientMV.Cutscene
{
	public partial class VideoPlayerHelper
	{
		/// <summary>
		/// Bundle path of the video asset (a TextAsset holding the mp4 bytes), cached to a file on
		/// Awake and played from there.
		/// </summary>
		public string assetPath;

		/// <summary>
		/// Raised when the device has no room to cache the video.
		/// </summary>
		public event System.Action WhenNotEnoughSpace;
	}
}
