/*
 * Login kinds Local and Toy; Count is 2.
 */
namespace ZenviRen.Protocol
{
	public enum LoginType
	{
		Local,
		Toy,
		Count
	}
}
