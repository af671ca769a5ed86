/*
 * Sends a winCount int, stored without range checks; the reply constructor takes the resulting
 * user DocumentPatch and assigns it unchecked.
 */
namespace ZenviRen.Protocol {
	public class Testing_SetChallengeDailyWinCount {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public int winCount;

  public Arg(int winCount) {
   this.winCount = winCount;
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
