/*
 * Carries a new name string in the request, and the reply returns a user DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Account_ChangeUserName {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string name;
			public Arg(string name)
			{
				this.name = name;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
