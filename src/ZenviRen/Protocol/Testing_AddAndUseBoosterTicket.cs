/*
 * Sends a boosterPackKey string; the reply carries both a user DocumentPatch and a ParcelOutput,
 * set directly because Ret has no constructor.
 */
namespace ZenviRen.Protocol {
	public class Testing_AddAndUseBoosterTicket {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string boosterPackKey;
			public Arg(string boosterPackKey)
			{
				this.boosterPackKey = boosterPackKey;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
  public ParcelOutput parcel;
		}
	}
}
