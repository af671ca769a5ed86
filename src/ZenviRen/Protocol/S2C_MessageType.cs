/*
 * Server-to-client message kinds; InboxMsg is the only one, so Count is 1.
 */
namespace ZenviRen.Protocol
{
	public enum S2C_MessageType
	{
		InboxMsg,
		Count
	}
}
