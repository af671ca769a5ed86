/*
 * Sends a single data string, with no structure checked here, and receives a user DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Account_WritePlayerPrefs {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string data;
			public Arg(string data)
			{
				this.data = data;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
