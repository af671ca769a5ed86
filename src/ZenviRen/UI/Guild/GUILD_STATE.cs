namespace ZenviRen.UI.Guild
{
	/// <summary>
	/// Slots of GuildModule.Guild_State read by the guild screens: the etc (menu) button shows the join-request
	/// badge, as in GuildInfoUI and GuildLevelUI.
	/// </summary>
	public static class GUILD_STATE
	{
		public const int GUILD_UI_ETC = (int)GuildIndicatorState.JoinRequest;
	}
}
