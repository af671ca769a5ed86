/*
 * Callback signature that receives one InboxMsg.
 */
namespace ZenviRen.Protocol
{
	public delegate void InboxMessageCallback(InboxMsg msg);
}
