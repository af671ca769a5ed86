/*
 * Sends the new tutorial progress as a string, not a number, and the reply carries a user
 * DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Account_SetTutorialProgress {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string newProgress;
			public Arg(string newProgress)
			{
				this.newProgress = newProgress;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
