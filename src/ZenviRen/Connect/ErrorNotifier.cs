/*
 * Callback signature that reports a connection failure kind together with an integer code.
 */
namespace ZenviRen.Connect
{
	public delegate void ErrorNotifier(ConnectionError error, int code);
}
