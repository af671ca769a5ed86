/*
 * Pairs an empty request with a reply listing EventNewsItem entries.
 */
using System.Collections.Generic;

namespace ZenviRen.Protocol {
	public class Account_ReadEventNews {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public List<EventNewsItem> news;

  public Ret(List<EventNewsItem> news) {
   this.news = news;
   // The check runs after the assignment; an empty list passes, and only null trips it.
   SilvervineServerEngine.Assert.IsNotNull<List<EventNewsItem>>(news, "must not be null: news List<EventNewsItem>");
  }
 }
	}
}
