/*
 * Sends a tier as a string together with an int tierScore; neither is validated here, and the
 * reply constructor stores the resulting user DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Testing_SetRankingPVPTier {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string tier;
  public int tierScore;
			public Arg(string tier, int tierScore)
			{
				this.tier = tier;
				this.tierScore = tierScore;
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
