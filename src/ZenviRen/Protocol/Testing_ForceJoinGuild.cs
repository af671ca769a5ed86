/*
 * Sends an account string; the reply's resyncList field holds a single DocumentTableResync rather
 * than a list.
 */
namespace ZenviRen.Protocol {
	public class Testing_ForceJoinGuild {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string account;
			public Arg(string account)
			{
				this.account = account;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentTableResync resyncList;
		}
	}
}
