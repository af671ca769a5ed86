/*
 * Sends level then exp, both int; swapped arguments still compile, so order matters at call sites.
 * The reply carries a DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Testing_EnforceSetLevelAndExp {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public int level;
  public int exp;
			public Arg(int level, int exp)
			{
				this.level = level;
				this.exp = exp;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
