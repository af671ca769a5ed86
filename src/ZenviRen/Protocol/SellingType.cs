/*
 * Selling schemes; Count is 5, one past Periodic.
 */
namespace ZenviRen.Protocol
{
	public enum SellingType
	{
		Once,
		TimeBonus,
		Fixed,
		Random,
		Periodic,
		Count
	}
}
