/*
 * Same shape as the add-money messages: a string money type and an int amount, answered with a
 * user DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Testing_ConsumeMoney {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string moneyType;
  public int amount;
			public Arg(string moneyType, int amount)
			{
				this.moneyType = moneyType;
				this.amount = amount;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
