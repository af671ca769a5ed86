/*
 * Contract for looking up card data by descriptor or by name, and for listing every card name.
 */
using System.Collections.Generic;
using EvtaRel.Data;

namespace EvtaRel
{
	public interface ICardFactory
	{
		CardData GetCardData(CardDesc desc);

		CardData GetCardData(string name);

		List<string> GetAllCardNames();
	}
}
