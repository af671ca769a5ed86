/*
 * Carries no arguments; the reply exposes one user DocumentPatch, which is null until assigned.
 */
namespace ZenviRen.Protocol {
	public class Testing_IncreaseRankingArenaLose {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
