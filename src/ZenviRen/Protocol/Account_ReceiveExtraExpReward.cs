/*
 * Pairs an empty request with a reply carrying a user DocumentPatch and a ParcelOutput.
 */
namespace ZenviRen.Protocol {
	public class Account_ReceiveExtraExpReward {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
  public ParcelOutput parcel;
		}
	}
}
