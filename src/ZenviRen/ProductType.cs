/*
 * Product kinds, with None as the zero value and so the default.
 */
namespace ZenviRen
{
	public enum ProductType
	{
		None,
		Card,
		Deck,
		Leader,
		RandomBox,
		Money,
		Package,
		Exp,
		CardPack,
		Subscription,
		Cash,
		Achieve
	}
}
