/*
 * Guild ranks numbered 1 to 4, from Member to Leader, so zero names no rank.
 */
namespace ZenviRen.UI.Guild
{
	public enum Grade
	{
		Member = 1,
		Elder,
		CoLeader,
		Leader
	}
}
