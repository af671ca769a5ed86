using EvtaRel.Data;
using Melvezo;
using IxmeZa;



namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 카드 획득 희귀도를 높여주는 IPower 구현
	/// PowerUp_A2를 위한 클래스
	/// </summary>
	public class HigherCardRarity : IPower
	{
		public void Process(RoguelikeModule roguelikeModule)
		{
			var cardRarityDice = new NonUniformDice<CardRarity>();

			// The weights total 100, so each reads as a percent: 15 of 100 rolls give Epic. This
			// replaces the module's rarity dice rather than adjusting it.
			cardRarityDice.Add(25, CardRarity.Common);
			cardRarityDice.Add(35, CardRarity.Uncommon);
			cardRarityDice.Add(25, CardRarity.Rare);
			cardRarityDice.Add(15, CardRarity.Epic);

			roguelikeModule.SetCardRarityDice(cardRarityDice);
		}
	}
}
