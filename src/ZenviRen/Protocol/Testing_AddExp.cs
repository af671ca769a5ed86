/*
 * Sends an int amount, and the constructor stores any value unchecked, including zero or
 * negatives; the reply wraps a user DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Testing_AddExp {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public int amount;

  public Arg(int amount) {
   this.amount = amount;
  }
 }

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;

  public Ret(SilvervineServerEngine.DocumentPatch userPatch) {
   this.userPatch = userPatch;
  }
 }
	}
}
