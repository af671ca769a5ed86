/*
 * Row data pairing a guild level with an own-guild flag.
 */
using ZenviRen.Data;

namespace ZenviRen.UI.Guild
{
	public class GuildLevelScrollData : IScrollItemData
	{
		public GuildLevelData GuildLevelData;

		public bool IsMyGuild;
	}
}
