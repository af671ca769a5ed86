/*
 * Sends toyToken then coupon; both are strings, so swapping them at a call site still compiles.
 * The reply carries a user DocumentPatch.
 */
namespace ZenviRen.Protocol {
	public class Account_ReceiveTenCouponItem {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public string toyToken;
  public string coupon;
			public Arg(string toyToken, string coupon)
			{
				this.toyToken = toyToken;
				this.coupon = coupon;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
		}
	}
}
