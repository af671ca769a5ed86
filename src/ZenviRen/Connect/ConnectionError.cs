/*
 * Connection failure kinds numbered from 1, so zero names none of them and the last is 3.
 */
namespace ZenviRen.Connect
{
	public enum ConnectionError
	{
		HandshakeFailed = 1,
		KickedByServer,
		SessionRepairFailed
	}
}
