/*
 * Sends an int score, and the constructor accepts any value; the reply wraps a user DocumentPatch
 * passed to its constructor.
 */
namespace ZenviRen.Protocol {
	public class Testing_SetChallengeScore {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public int score;

  public Arg(int score) {
   this.score = score;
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
