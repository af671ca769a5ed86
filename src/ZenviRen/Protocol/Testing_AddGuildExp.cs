/*
 * Sends an int amount, stored unchecked, and the reply is empty.
 */
namespace ZenviRen.Protocol {
	public class Testing_AddGuildExp {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public int amount;

  public Arg(int amount) {
   this.amount = amount;
  }
 }

		public class Ret : SilvervineServerEngine.IJsonMessage {
		}
	}
}
