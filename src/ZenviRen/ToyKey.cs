/*
 * Holds the push notification sender id as one string constant.
 */
namespace ZenviRen
{
	public static class ToyKey
	{
		public const string PUSH_NOTIFICATION_SENDER_ID = "YOUR_PUSH_SENDER_ID";
	}
}
