/*
 * Pairs an empty request with a reply that carries one user DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Account_Attend {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
