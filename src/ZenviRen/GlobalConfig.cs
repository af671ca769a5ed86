using Melvezo;

namespace ZenviRen
{
	/// <summary>
	/// Switches of the client read from the config at first use.
	/// </summary>
	public static class GlobalConfig
	{
		/// <summary>
		/// When on, MainUIModule.Reconnect points the main UI canvases at the scene's cameras again.
		/// Config "UseMainUICanvasCameraUpdater"; on unless the config turns it off.
		/// </summary>
		public static bool useMainUICanvasCameraUpdater =>
			GameSystem.Config.GetBool("UseMainUICanvasCameraUpdater", true);
	}
}
