/*
 * Login variant that takes only an accountId. Its reply has the same six fields and the same
 * constructor checks as the full login reply, with only resyncList and userCaches asserted
 * non-null.
 */
using System.Collections.Generic;

namespace ZenviRen.Protocol {
	public class TestingAnonymous_LoginSession {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string accountId;
			public Arg(string accountId)
			{
				this.accountId = accountId;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public List<SilvervineServerEngine.DocumentTableResync> resyncList;
  /// <summary>
  /// This is nullable, so a reply may carry no user id.
  /// </summary>
  public long? userId;
  public string userName;
  public bool isInPVP;
  public bool isForceLose;
  public Dictionary<long, UserCacheItem> userCaches;

  public Ret(List<SilvervineServerEngine.DocumentTableResync> resyncList, long? userId, string userName, bool isInPVP, bool isForceLose, Dictionary<long, UserCacheItem> userCaches) {
   this.resyncList = resyncList;
   this.userId = userId;
   this.userName = userName;
   this.isInPVP = isInPVP;
   this.isForceLose = isForceLose;
   this.userCaches = userCaches;
   // These checks run after all fields are assigned, and empty collections pass them.
   SilvervineServerEngine.Assert.IsNotNull<List<SilvervineServerEngine.DocumentTableResync>>(resyncList, "must not be null: resyncList List<DocumentTableResync>");
   SilvervineServerEngine.Assert.IsNotNull<Dictionary<long, UserCacheItem>>(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
  }
 }
	}
}
