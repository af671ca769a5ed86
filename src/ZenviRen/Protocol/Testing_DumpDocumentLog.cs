/*
 * Empty request; the reply reports only a success flag and carries no patch.
 */
namespace ZenviRen.Protocol {
	public class Testing_DumpDocumentLog {
		public class Arg : SilvervineServerEngine.IJsonMessage {
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public bool success;

  public Ret(bool success) {
   this.success = success;
  }
 }
	}
}
