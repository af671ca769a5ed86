/*
 * Empty request with a reply carrying one user DocumentPatch; no constructor is defined.
 */
namespace ZenviRen.Protocol {
	public class Testing_IncreaseRankingPVPWin {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
