/*
 * Defines the login request and reply. The request bundles twelve client values: login type,
 * account id, token, locale, device details, version and timezone offset. The reply returns resync
 * data, an optional user id and name, two PVP flags and a map of user cache entries.
 */
using System.Collections.Generic;

namespace ZenviRen.Protocol {
	public class Anonymous_LoginSession {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public LoginType type;
  public string accountId;
  public string token;
  public string locale;
  public string country;
  public string osType;
  public string osVersion;
  public string market;
  public VersionInfo version;
  public string deviceInfo;
  public EvtaRel.TimezoneOffset timezoneOffset;
  public string adid;
			/// <summary>
			/// Arguments bind by position, and nine of the twelve are strings, so a swapped pair
			/// such as locale and country still compiles.
			/// </summary>
			public Arg(LoginType type, string accountId, string token, string locale, string country, string osType, string osVersion, string market, VersionInfo version, string deviceInfo, EvtaRel.TimezoneOffset timezoneOffset, string adid)
			{
				this.type = type;
				this.accountId = accountId;
				this.token = token;
				this.locale = locale;
				this.country = country;
				this.osType = osType;
				this.osVersion = osVersion;
				this.market = market;
				this.version = version;
				this.deviceInfo = deviceInfo;
				this.timezoneOffset = timezoneOffset;
				this.adid = adid;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public List<SilvervineServerEngine.DocumentTableResync> resyncList;
  /// <summary>
  /// This is nullable, so a reply may carry no user id, and readers must check HasValue first.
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
   // Only resyncList and userCaches are asserted, after every field is set; userId and userName
   // may be null, and empty collections pass.
   SilvervineServerEngine.Assert.IsNotNull<List<SilvervineServerEngine.DocumentTableResync>>(resyncList, "must not be null: resyncList List<DocumentTableResync>");
   SilvervineServerEngine.Assert.IsNotNull<Dictionary<long, UserCacheItem>>(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
  }
 }
	}
}
