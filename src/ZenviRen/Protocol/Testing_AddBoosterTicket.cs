/*
 * Sends a boosterPackKey string; unlike the add-and-use variant, the reply carries only a user
 * DocumentPatch and no ParcelOutput.
 */
namespace ZenviRen.Protocol {
	public class Testing_AddBoosterTicket {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string boosterPackKey;
			public Arg(string boosterPackKey)
			{
				this.boosterPackKey = boosterPackKey;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
