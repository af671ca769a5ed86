/*
 * Data for one pending join request, shown as a scroll row.
 */
namespace ZenviRen.UI.Guild
{
	public class GuildJoinRequestScrollData : IScrollItemData
	{
		public long UserID;

		public int Level;

		public string CharacterName;

		public string CharacterImg;

		public string Introduce;
	}
}
