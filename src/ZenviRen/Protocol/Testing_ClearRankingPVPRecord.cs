/*
 * Empty request; the reply constructor takes the resulting user DocumentPatch and stores it
 * unchecked.
 */
namespace ZenviRen.Protocol {
	public class Testing_ClearRankingPVPRecord {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;

  public Ret(SilvervineServerEngine.DocumentPatch userPatch) {
   this.userPatch = userPatch;
  }
 }
	}
}
