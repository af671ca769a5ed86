/*
 * Both the request and the reply are empty, so the call itself is the whole message.
 */
namespace ZenviRen.Protocol {
	public class Account_Withdraw {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
		}
	}
}
