/*
 * Empty request; the reply's constructor takes the user DocumentPatch and assigns it without a
 * null check.
 */
namespace ZenviRen.Protocol {
	public class Testing_AddAllLeader {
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
