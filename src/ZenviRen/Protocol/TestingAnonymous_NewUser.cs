/*
 * Sends an accountKey and gets back resync data with an optional user id and name; only resyncList
 * is asserted non-null.
 */
using System.Collections.Generic;

namespace ZenviRen.Protocol {
	public class TestingAnonymous_NewUser {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string accountKey;
			public Arg(string accountKey)
			{
				this.accountKey = accountKey;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public List<SilvervineServerEngine.DocumentTableResync> resyncList;
  public long? userId;
  public string userName;

  public Ret(List<SilvervineServerEngine.DocumentTableResync> resyncList, long? userId, string userName) {
   this.resyncList = resyncList;
   this.userId = userId;
   this.userName = userName;
   // userId and userName are not checked, so either may be null here, and an empty resync list
   // passes.
   SilvervineServerEngine.Assert.IsNotNull<List<SilvervineServerEngine.DocumentTableResync>>(resyncList, "must not be null: resyncList List<DocumentTableResync>");
  }
 }
	}
}
