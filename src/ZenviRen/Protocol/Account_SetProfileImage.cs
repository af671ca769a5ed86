/*
 * Sends one profileImage string and receives a user DocumentPatch; Ret has no constructor, so
 * userPatch stays null until it is assigned.
 */
namespace ZenviRen.Protocol {
	public class Account_SetProfileImage {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string profileImage;
			public Arg(string profileImage)
			{
				this.profileImage = profileImage;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
